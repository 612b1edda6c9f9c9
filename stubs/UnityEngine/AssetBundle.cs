// Stand-in for UnityEngine.AssetBundle: a zip whose entries are the assets (text entries give TextAssets).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly List<string> entryNames = new List<string>();
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		bool unloaded;

		AssetBundle()
		{
		}

		// Null (with an error logged) when the bytes are not a zip, as Unity gives null for a bundle it can't read.
		internal static AssetBundle FromBytes(byte[] data, string source)
		{
			AssetBundle b = new AssetBundle();
			b.name = Path.GetFileNameWithoutExtension(source.Split('?')[0]);
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
				{
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/"))
						{
							continue;
						}
						MemoryStream ms = new MemoryStream();
						using (Stream s = e.Open())
						{
							s.CopyTo(ms);
						}
						b.entryNames.Add(e.FullName);
						b.entries[e.FullName] = ms.ToArray();
					}
				}
			}
			catch (InvalidDataException)
			{
				Debug.LogError("The asset bundle '" + source + "' can't be loaded (not a zip).");
				return null;
			}
			return b;
		}

		// The entry named exactly, else the one whose file name (with or without extension) matches.
		string FindEntry(string name)
		{
			if (entries.ContainsKey(name))
			{
				return name;
			}
			foreach (string e in entryNames)
			{
				string file = Path.GetFileName(e);
				if (string.Equals(file, name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
				{
					return e;
				}
			}
			return null;
		}

		Object LoadEntry(string entry, Type type)
		{
			string key = entry + "|" + (type == null ? "" : type.FullName);
			Object o;
			if (!loaded.TryGetValue(key, out o) || IsNull(o))
			{
				o = Assets.FromBytes(Path.GetFileNameWithoutExtension(entry), Path.GetExtension(entry), entries[entry], type);
				loaded[key] = o;
			}
			return o;
		}

		public Object mainAsset
		{
			// The first file entry in the zip serves as the main asset here, whereas in Unity it
			// is the asset named when the bundle was built.
			get { return unloaded || entryNames.Count == 0 ? null : LoadEntry(entryNames[0], null); }
		}

		public Object Load(string name)
		{
			return Load(name, null);
		}

		public Object Load(string name, Type type)
		{
			if (unloaded)
			{
				return null;
			}
			string entry = FindEntry(name);
			return entry == null ? null : LoadEntry(entry, type);
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			unloaded = true;
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in loaded.Values)
				{
					EngineHost.DestroyNow(o);
				}
			}
			loaded.Clear();
		}
	}
}
