// Stand-in for UnityEngine.PlayerPrefs: typed key/value pairs kept in a JSON file under persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object sync = new object();
		static Dictionary<string, string[]> values;
		static string loadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		// Caller holds sync.
		static Dictionary<string, string[]> Values()
		{
			string path = FilePath;
			if (values == null || loadedFrom != path)
			{
				loadedFrom = path;
				values = File.Exists(path)
					? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path))
					: new Dictionary<string, string[]>();
			}
			return values;
		}

		/// <summary>
		/// Each change is written to the file at once; Unity keeps changes in memory and writes
		/// them on Save or when the application quits.
		/// </summary>
		static void Set(string key, string type, string value)
		{
			lock (sync)
			{
				Values()[key] = new string[] { type, value };
				Write();
			}
		}

		static string Get(string key, string type)
		{
			lock (sync)
			{
				string[] v;
				return Values().TryGetValue(key, out v) && v[0] == type ? v[1] : null;
			}
		}

		static void Write()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
		}

		public static void SetInt(string key, int value)
		{
			Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, "int");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get(key, "float");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetString(string key, string value)
		{
			Set(key, "string", value ?? "");
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, "string") ?? defaultValue;
		}

		public static bool HasKey(string key)
		{
			lock (sync)
			{
				return Values().ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			lock (sync)
			{
				Values().Remove(key);
				Write();
			}
		}

		public static void DeleteAll()
		{
			lock (sync)
			{
				Values().Clear();
				Write();
			}
		}

		public static void Save()
		{
			lock (sync)
			{
				Values();
				Write();
			}
		}
	}
}
