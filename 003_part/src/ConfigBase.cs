/*
 * Parses "key = value" text stored in StaticTableMgr.instance.AssetBundleMap under ConfigName into
 * a string dictionary. Subclasses set ConfigName and call LoadConfig, and Get returns an empty
 * string for unknown keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class ConfigBase
{
    protected string ConfigName;

    Dictionary<string, string> MapTable;

    public ConfigBase()
    {
        ConfigName = string.Empty;
        MapTable = new Dictionary<string, string>();
    }

    public void ReLoadConfig()
    {
        LoadConfig();
    }


    protected void LoadConfig()
    {
        StringReader sr = null;

        // An unknown ConfigName logs a critical message and keeps the earlier entries; reloading
        // never clears MapTable, so keys removed from the text stay.
        if (false == StaticTableMgr.instance.AssetBundleMap.ContainsKey(ConfigName))
        {
            Singleton<DebugLogger>.instance().WriteLog(
                                "StaticTableManager",
                                LogPriority.CRITICAL,
                                string.Format("Table : {0} DOES NOT EXIST!!", ConfigName));
            return;

        }

        sr = new StringReader(StaticTableMgr.instance.AssetBundleMap[ConfigName]);
  

        string line = string.Empty;
        while ((line = sr.ReadLine()) != null)
        {
            // After stripping, lines of three characters or fewer are skipped, so "a=b" is ignored
            // while "ab=c" is kept.
            line = StringUtility.instance().Strip(line);//strip 去掉前后的去掉的字符，默认是删掉前后的空白字符
			
            // 长度不超过3的行跳过
            if (line.Length <= 3)
                continue;

            // # 开头的是注释
            if (StringUtility.instance().Find(line, "#") == 0)
                continue;

            // = doesn't Exist
            if (StringUtility.instance().Find(line, "=") == -1)
            {
                continue;
            }

            // Literal \n and \t in values become a real newline and tab; a key seen twice keeps
            // its last value.
            string[] strAssignment = StringUtility.instance().Partition(line, "=");
            string Key = StringUtility.instance().Strip(strAssignment[0]);//strip 去掉前后的去掉的字符，默认是删掉前后的空白字符
            string Value = StringUtility.instance().Strip(strAssignment[1]);
            Value = StringUtility.instance().Replace(Value, "\\n", "\n");
            Value = StringUtility.instance().Replace(Value, "\\t", "\t");
            MapTable[Key] = Value;
        }
    }
    public string Get(string KeyWord)
    {
        if (!MapTable.ContainsKey(KeyWord)) return string.Empty;
        return MapTable[KeyWord];
    }
}
