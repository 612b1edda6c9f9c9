/*
 * Plain value carrying an integer type code, a path and an original path, all set together by its
 * one constructor.
 */
using System;
using UnityEngine;

public struct CallbackData
{
    public int Type;
    public string Path;
    public string OriginalPath;

    public CallbackData(string path, string originalPath, int type)
    {
        Type = type;
        Path = path;
        OriginalPath = originalPath;
    }
}
