// Stands in for the game's server: its read-only view of the data tables and Config under the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	// Reads "<Table>.txt" files found anywhere under the data folder, in the tables' form
	// [ [rowKeys], [columnNames], {"<row>":{"<column>":value}} ], and "Config.txt" as "key = value" lines.
	// A table or key that is not there gives the caller's default.
	public class GameData
	{
		private readonly string folder;
		private readonly Dictionary<string, Dictionary<int, Dictionary<string, string>>> tables = new Dictionary<string, Dictionary<int, Dictionary<string, string>>>();
		private Dictionary<string, string> config;

		public GameData(string folder)
		{
			this.folder = folder;
		}

		private string FindText(string fileName)
		{
			if (!Directory.Exists(folder))
			{
				return null;
			}
			EnumerationOptions options = new EnumerationOptions();
			options.RecurseSubdirectories = true;
			options.MatchCasing = MatchCasing.CaseInsensitive;
			string path = Directory.EnumerateFiles(folder, fileName, options).FirstOrDefault();
			return path == null ? null : File.ReadAllText(path);
		}

		public Dictionary<int, Dictionary<string, string>> Table(string name)
		{
			Dictionary<int, Dictionary<string, string>> rows;
			if (tables.TryGetValue(name, out rows))
			{
				return rows;
			}
			rows = new Dictionary<int, Dictionary<string, string>>();
			tables[name] = rows;
			string text = FindText(name + ".txt");
			if (text == null)
			{
				return rows;
			}
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(text))
				{
					if (doc.RootElement.ValueKind != JsonValueKind.Array || doc.RootElement.GetArrayLength() < 3)
					{
						return rows;
					}
					foreach (JsonProperty row in doc.RootElement[2].EnumerateObject())
					{
						int key;
						if (!int.TryParse(row.Name, out key) || row.Value.ValueKind != JsonValueKind.Object)
						{
							continue;
						}
						Dictionary<string, string> cells = new Dictionary<string, string>();
						foreach (JsonProperty cell in row.Value.EnumerateObject())
						{
							cells[cell.Name] = cell.Value.ValueKind == JsonValueKind.String ? cell.Value.GetString() : cell.Value.GetRawText();
						}
						rows[key] = cells;
					}
				}
			}
			catch (JsonException)
			{
			}
			return rows;
		}

		public List<int> Keys(string table)
		{
			List<int> keys = Table(table).Keys.ToList();
			keys.Sort();
			return keys;
		}

		public string Field(string table, int row, string column)
		{
			Dictionary<string, string> cells;
			string v;
			if (Table(table).TryGetValue(row, out cells) && cells.TryGetValue(column, out v))
			{
				return v ?? string.Empty;
			}
			return string.Empty;
		}

		public int FieldInt(string table, int row, string column, int def)
		{
			int v;
			return int.TryParse(Field(table, row, column), out v) ? v : def;
		}

		// Raw JSON text stored under a table name (e.g. SceneDropItem: {"<scene>":[ids]}).
		public string Raw(string name)
		{
			return FindText(name + ".txt");
		}

		public int Config(string key, int def)
		{
			if (config == null)
			{
				config = new Dictionary<string, string>();
				string text = FindText("Config.txt");
				if (text != null)
				{
					foreach (string line in text.Split('\n'))
					{
						string l = line.Trim();
						int eq = l.IndexOf('=');
						if (l.StartsWith("#") || eq <= 0)
						{
							continue;
						}
						config[l.Substring(0, eq).Trim()] = l.Substring(eq + 1).Trim();
					}
				}
			}
			string v;
			int n;
			return config.TryGetValue(key, out v) && int.TryParse(v, out n) ? n : def;
		}
	}
}
