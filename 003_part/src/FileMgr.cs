/*
 * Writes byte arrays to files under the app's persistent data folder.
 */
using UnityEngine;
using System.IO;

public class FileMgr
{

    public FileMgr()
    {
    }
    static string filePath = Application.persistentDataPath + @"/";

    /// <summary>
    /// 檔案存取 
    /// </summary>
    public static void SaveFile(string name, byte[] data)
    {
        // FileMode.Create replaces any existing file of that name; the using block closes the
        // stream.
        using (System.IO.FileStream sw = new FileStream(filePath + name, FileMode.Create))
        {
            sw.Write(data, 0, data.Length);
        }
    }


}
