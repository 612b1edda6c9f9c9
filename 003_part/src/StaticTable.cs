/*
 * Wraps one static table file, addressed by its path, and reads typed cell values from it through
 * StaticTableMgr. The constructor asks StaticTableMgr to load the file only when it has not been
 * read yet, so wrappers for the same path share one load. Each typed reader fetches the raw cell
 * by row key and column name and converts it with System.Convert. On a conversion error it logs a
 * CRITICAL entry and returns a fallback value instead of throwing.
 */
using UnityEngine;
using System;

// 客端可用靜態表管理器
// 因為客端開啟靜態表時，不是使用Stream，而是使用Resource.Load讀取，所以不能使用標準靜態表管理器（它不能讀取客戶端的靜態表）
public class StaticTable
{
    private string entireFilePath;

    public StaticTable(string filePath)
    {
        entireFilePath = filePath;
        // Every reader below relies on the file having been read here.
        if (StaticTableMgr.CheckFileReaded(filePath) == false)
        {
            StaticTableMgr.ReadFileTable(filePath);
        }
    }
    public int ReadField_AsInt(string FieldName, int RowKey)
    {
        object obj = StaticTableMgr.ReadField(entireFilePath, RowKey, FieldName);
        int Answer = 0;
        try
        {
            // Convert.ToInt32 returns 0 for a null cell and parses strings such as "12". It rounds
            // fractional numbers to the even side, so 2.5 becomes 2 and 3.5 becomes 4.
            Answer = Convert.ToInt32(obj);
        }
        catch (FormatException)
        {
            Singleton<DebugLogger>.instance().WriteLog("StaticTableManager", LogPriority.CRITICAL,
                string.Format("Table : {0} FieldName : {1} RowKey = {2} , input value = {3} is not in the correct format to convert to int.", entireFilePath, FieldName, RowKey, obj));
            // Every failed int conversion reports -1 after logging.
            return -1;
        }
        catch (OverflowException)
        {
            Singleton<DebugLogger>.instance().WriteLog("StaticTableManager", LogPriority.CRITICAL,
                string.Format("Table : {0} FieldName : {1} RowKey = {2} , input value is outside the range of int32.", entireFilePath, FieldName, RowKey));
            return -1;
        }
        catch (InvalidCastException)
        {
            Singleton<DebugLogger>.instance().WriteLog("StaticTableManager", LogPriority.CRITICAL,
                string.Format("Table : {0} FieldName : {1} RowKey = {2} , Cannot convert to int32 from {3} .", entireFilePath, FieldName, RowKey, obj.GetType()));
            return -1;
        }
        return Answer;
    }

    public uint ReadField_AsUInt(string FieldName, int RowKey)
    {
        object obj = StaticTableMgr.ReadField(entireFilePath, RowKey, FieldName);
        uint Answer = 0;
        try
        {
            // A negative value such as -1 is outside uint and goes to the OverflowException
            // branch.
            Answer = Convert.ToUInt32(obj);
        }
        catch (FormatException)
        {
            Singleton<DebugLogger>.instance().WriteLog("StaticTableManager", LogPriority.CRITICAL,
                string.Format("Table : {0} FieldName : {1} RowKey = {2} , input value = {3} is not in the correct format to convert to uint.", entireFilePath, FieldName, RowKey, obj));
            // Every failure of the uint reader reports 0.
            return 0;
        }
        catch (OverflowException)
        {
            Singleton<DebugLogger>.instance().WriteLog("StaticTableManager", LogPriority.CRITICAL,
                string.Format("Table : {0} FieldName : {1} RowKey = {2} , its value is outside the range of uint32.", entireFilePath, FieldName, RowKey));
            return 0;
        }
        catch (InvalidCastException)
        {
            Singleton<DebugLogger>.instance().WriteLog("StaticTableManager", LogPriority.CRITICAL,
                string.Format("Table : {0} FieldName : {1} RowKey = {2} , Cannot convert to uint32 from {3} .", entireFilePath, FieldName, RowKey, obj.GetType()));
            return 0;
        }
        return Answer;
    }

    public float ReadField_AsFloat(string FieldName, int RowKey)
    {
        object obj = StaticTableMgr.ReadField(entireFilePath, RowKey, FieldName);
        float Answer = 0;
        try
        {
            // Convert.ToSingle also returns 0 for a null cell.
            Answer = Convert.ToSingle(obj);
        }
        catch (FormatException)
        {
            Singleton<DebugLogger>.instance().WriteLog("StaticTableManager", LogPriority.CRITICAL,
                string.Format("Table : {0} FieldName : {1} RowKey = {2} , input value = {3} is not in the correct format to convert to float.", entireFilePath, FieldName, RowKey, obj));
            // The fallback values differ here: a bad format gives 0, while overflow or a wrong
            // type gives -1.
            return 0;
        }
        catch (OverflowException)
        {
            Singleton<DebugLogger>.instance().WriteLog("StaticTableManager", LogPriority.CRITICAL,
                string.Format("Table : {0} FieldName : {1} RowKey = {2} , its value is outside the range of float.", entireFilePath, FieldName, RowKey));
            return -1;
        }
        catch (InvalidCastException)
        {
            Singleton<DebugLogger>.instance().WriteLog("StaticTableManager", LogPriority.CRITICAL,
                string.Format("Table : {0} FieldName : {1} RowKey = {2} , Cannot convert to float from {3} .", entireFilePath, FieldName, RowKey, obj.GetType()));
            return -1;
        }
        return Answer;
    }

    public string ReadField_AsString(String FieldName, int RowKey)
    {
        object obj = StaticTableMgr.ReadField(entireFilePath, RowKey, FieldName);
        // Convert.ToString gives an empty string for a null cell and the value's own string form
        // otherwise, and nothing is caught here.
        return Convert.ToString(obj);
    }

    /// <summary>
    /// This method and the two below pass the stored path to StaticTableMgr unchanged.
    /// </summary>
    public string[] GetColumnNames()
    {
        return StaticTableMgr.GetColumnNames(entireFilePath);
    }

    public int[] GetRowKeys()
    {
        return StaticTableMgr.GetRowKeys(entireFilePath);
    }

    public bool HasKey(int RowKey)
    {
        return StaticTableMgr.HasKey(entireFilePath, RowKey);
    }
}
