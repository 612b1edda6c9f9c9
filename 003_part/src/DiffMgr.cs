/*
 * Maps config names to text asset paths, e.g. Shop becomes Assets/JsonTxt/Shop.txt; filenames pass
 * through unchanged.
 */
using UnityEngine;
using System;

public class DiffMgr: Singleton<DiffMgr>
{
    private DiffMgr() { }

    public string GetTxtFilename(string Filename)
    {
            return Filename;
    }

    public string GetTxtConfig(string ConfigName)
    {
        return String.Format("Assets/JsonTxt/{0}.txt", ConfigName);
    }
}
