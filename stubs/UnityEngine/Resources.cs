// Stand-in for UnityEngine.Resources and TextAsset: loads from <DataFolder>/Resources; a missing asset gives a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset()
		{
			data = new byte[0];
		}

		internal TextAsset(string name, byte[] data)
		{
			this.name = name;
			this.data = data;
		}

		public byte[] bytes
		{
			get { return data; }
		}

		public string text
		{
			get { return Assets.DecodeText(data); }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path)
		{
			return Load(path, null);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + (systemTypeInstance == null ? "" : systemTypeInstance.FullName);
			lock (cache)
			{
				Object found;
				if (cache.TryGetValue(key, out found) && !Object.IsNull(found))
				{
					return found;
				}
				string file = FindFile(path);
				string name = Path.GetFileName(path);
				// A missing file gives a blank placeholder of the asked type, where Unity's
				// Resources.Load returns null.
				found = file != null
					? Assets.FromBytes(name, Path.GetExtension(file), File.ReadAllBytes(file), systemTypeInstance)
					: Assets.Placeholder(name, systemTypeInstance);
				cache[key] = found;
				return found;
			}
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(EngineHost.DataFolder, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			foreach (string f in Directory.GetFiles(dir))
			{
				if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
				{
					return f;
				}
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded and cached objects stay; Unity unloads assets that nothing
			// references.
			AsyncOperation op = new AsyncOperation();
			op.done = true;
			return op;
		}

		internal static void Clear()
		{
			lock (cache)
			{
				cache.Clear();
			}
		}
	}

	// Makes asset objects from file bytes (Resources folder, asset bundle entries) or as blank placeholders.
	internal static class Assets
	{
		static readonly string[] imageExts = { ".png", ".jpg", ".jpeg" };
		static readonly string[] audioExts = { ".ogg", ".mp3", ".wav" };

		internal static string DecodeText(byte[] data)
		{
			int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(data, skip, data.Length - skip);
		}

		static bool IsAny(Type t)
		{
			return t == null || t == typeof(object) || t == typeof(Object);
		}

		internal static Object FromBytes(string name, string ext, byte[] data, Type type)
		{
			ext = ext.ToLowerInvariant();
			if (Array.IndexOf(imageExts, ext) >= 0 && (IsAny(type) || type.IsAssignableFrom(typeof(Texture2D))))
			{
				Texture2D tex = new Texture2D(2, 2);
				tex.LoadImage(data);
				tex.name = name;
				return tex;
			}
			if (Array.IndexOf(audioExts, ext) >= 0 && (IsAny(type) || type.IsAssignableFrom(typeof(AudioClip))))
			{
				// The audio bytes are not decoded, so the clip is a blank placeholder with no
				// sound data, unlike Unity.
				return Placeholder(name, typeof(AudioClip));
			}
			if (ext == ".prefab" && (IsAny(type) || type == typeof(GameObject)))
			{
				return Placeholder(name, typeof(GameObject));
			}
			if (IsAny(type) || type.IsAssignableFrom(typeof(TextAsset)))
			{
				return new TextAsset(name, data);
			}
			return Placeholder(name, type);
		}

		// A blank object of the asked type: a prefab-like GameObject (not in the scene) by default, holding what the host says it holds.
		internal static Object Placeholder(string name, Type type)
		{
			if (IsAny(type) || type == typeof(GameObject))
			{
				return EngineHost.AssetMade(name, new GameObject(name, true));
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				return EngineHost.AssetMade(name, new GameObject(name, true)).AddComponent(type);
			}
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
			{
				return null;
			}
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}
	}
}
