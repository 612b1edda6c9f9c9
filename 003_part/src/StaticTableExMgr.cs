/*
 * Keeps raw table text by path and a static cache of parsed tables. setAssetBundleMapData stores
 * text, and LoadTable parses it into a CStaticTableEx on the first request and returns the cached
 * instance afterwards.
 */
using UnityEngine;
using System.Collections.Generic;


public class StaticTableExMgr {

	public static Dictionary<string, string> AssetBundleMap = new Dictionary<string, string>();

	public static Dictionary<string, CStaticTableEx> m_dictMap = new Dictionary<string, CStaticTableEx>();
	public static void setAssetBundleMapData(string Path, TextAsset AssetData)
	{
		_setAssetBundleMapData(Path, AssetData);
	}
	private static void _setAssetBundleMapData(string Path, TextAsset AssetData)
	{
		AssetBundleMap[Path] = AssetData.text;
	}

	public static CStaticTableEx LoadTable(string filePath){
		
		// Replacing the text for a path after it is cached does not refresh the cached table.
		if(m_dictMap.ContainsKey(filePath)){
			return m_dictMap[filePath];
		}
		
		if(!AssetBundleMap.ContainsKey(filePath))
		{
			Singleton<DebugLogger>.instance().WriteLog("StaticTableManager",LogPriority.CRITICAL,
			                                           string.Format("Table : {0} DOES NOT EXIST!!",filePath)
			);
			// A missing path is not cached, so a later call succeeds once its text has been set.
			return null;
		}
		
		List<object> temp = Json.Deserialize(AssetBundleMap[filePath]) as List<object>;
		
		CStaticTableEx newTable = new CStaticTableEx(temp);
		m_dictMap[filePath] = newTable;
		return newTable;
	}
}
