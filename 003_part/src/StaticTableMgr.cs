using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the downloaded text of every table and config by name (AssetBundleMap), and the tables
/// parsed from it. A table is the JSON that CStaticTableEx reads, with int row keys; it is parsed
/// on its first read and kept.
/// </summary>
public class StaticTableMgr
{
	public static StaticTableMgr instance = new StaticTableMgr();

	public Dictionary<string, string> AssetBundleMap = new Dictionary<string, string>();

	Dictionary<string, CStaticTableEx> m_dictTable = new Dictionary<string, CStaticTableEx>();
	bool m_bIsDataDone = false;

	public static void setAssetBundleMapData(string Path, TextAsset AssetData)
	{
		instance.AssetBundleMap[Path] = AssetData.text;
	}

	public static bool getIsDataDone()
	{
		return instance.m_bIsDataDone;
	}

	public static void setIsDataDone()
	{
		instance.m_bIsDataDone = true;
	}

	public static bool CheckFileReaded(string Path)
	{
		return instance.m_dictTable.ContainsKey(Path);
	}

	public static void ReadFileTable(string Path)
	{
		if (!instance.AssetBundleMap.ContainsKey(Path))
		{
			Singleton<DebugLogger>.instance().WriteLog("StaticTableManager", LogPriority.CRITICAL,
				string.Format("Table : {0} DOES NOT EXIST!!", Path));
			return;
		}

		List<object> listInfo = Json.Deserialize(instance.AssetBundleMap[Path]) as List<object>;
		instance.m_dictTable[Path] = new CStaticTableEx(listInfo);
	}

	/// <summary>
	/// A StaticTable made before the tables arrived finds nothing at first; the table is read here
	/// once its text is there.
	/// </summary>
	static CStaticTableEx GetTable(string Path)
	{
		if (!CheckFileReaded(Path) && instance.AssetBundleMap.ContainsKey(Path))
		{
			ReadFileTable(Path);
		}

		CStaticTableEx table = null;
		instance.m_dictTable.TryGetValue(Path, out table);
		return table;
	}

	/// <summary>
	/// Returns the cell as text, or null when the table, the row or the field is missing.
	/// </summary>
	public static object ReadField(string Path, int RowKey, string FieldName)
	{
		CStaticTableEx table = GetTable(Path);
		string key = RowKey.ToString();
		if (table == null || !table.GetKeys().Contains(key) || !table.GetColumns().Contains(FieldName))
		{
			return null;
		}
		return table.Get(key, FieldName);
	}

	public static string[] GetColumnNames(string Path)
	{
		CStaticTableEx table = GetTable(Path);
		if (table == null)
		{
			return null;
		}
		return table.GetColumns().ToArray();
	}

	public static int[] GetRowKeys(string Path)
	{
		CStaticTableEx table = GetTable(Path);
		if (table == null)
		{
			return null;
		}

		List<string> keys = table.GetKeys();
		int[] rowKeys = new int[keys.Count];
		for (int i = 0; i < keys.Count; i++)
		{
			rowKeys[i] = int.Parse(keys[i]);
		}
		return rowKeys;
	}

	public static bool HasKey(string Path, int RowKey)
	{
		CStaticTableEx table = GetTable(Path);
		return table != null && table.GetKeys().Contains(RowKey.ToString());
	}
}
