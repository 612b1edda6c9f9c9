/*
 * Fetches version data in a fixed chain. initVersionData downloads mainVersion.txt, whose JSON
 * gives the main version and the cache flag. The CRC bundle follows; its text asset is parsed into
 * a map of per-bundle CRCs, and then isReady becomes true. A failed step logs an error and ends
 * the chain, leaving isReady false. GetVersion and the path helpers convert asset paths into the
 * names used in that map.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Collections.Generic;

/// <summary>
/// 负责版本请求
/// </summary>
public class VersionMgr : MonoBehaviour
{
    public bool isReady; // 所有的crc下载完成
    
    string mainTxtName = "mainVersion.txt";
    string AllBundleCRCPath = "Assets/AssetBundle/Android/AllBundleCRC.txt";
	
    
    static VersionMgr mInstance = null;   
    Dictionary<string, object> bundleVersionMap = new Dictionary<string, object>();
	bool isCache = false;
	int mainVersion;
	
    public static VersionMgr instance()
    {        
        return mInstance;
    }
	
	void Awake()
	{
        isReady = false;		
		isCache = false;
		mInstance = this;
		GameObject.DontDestroyOnLoad(this);		 
        
        bundleVersionMap = new Dictionary<string, object>();
	}
	
	public void initVersionData()
	{		
		Debug.Log("initVersionData mainVersion.txt");
        DownloadMgr.instance().DownloadRes(new List<string>() { mainTxtName }, mvDownloadCompleted);
    }

    void mvDownloadCompleted(Dictionary<string, object> successPath, List<string> failedPath, object userState)
    {
        if (failedPath.Count > 0)
        {
            Debug.LogError(string.Format("{0} download failed!!!", mainTxtName));
           
        }
        else
        {
			// MainVersion and CacheEnable are read as JSON strings and then parsed; a missing key
			// or unparsable text throws here, and the CRC download never starts.
			string ms = successPath[mainTxtName] as string;
                Dictionary<string, object> data = Json.Deserialize(ms) as Dictionary<string, object>;
                string mainVersion_str = (string)data["MainVersion"];
                this.mainVersion = int.Parse(mainVersion_str);
                string cacheEnable_str = (string)data["CacheEnable"];
                this.isCache = Boolean.Parse(cacheEnable_str);
                Debug.Log("initVersionData mainVersion:" + this.mainVersion + ",isCache:" + this.isCache);
            
			DownloadMgr.instance().DownloadRes(new List<string>() { AllBundleCRCPath }, allCRCDownloadCompleted);
        }
    }

    void allCRCDownloadCompleted(Dictionary<string, object> successPath, List<string> failedPath, object userState)
    {
        if (failedPath.Count > 0)
        {
            Debug.LogError(string.Format("{0} download failed!!!", AllBundleCRCPath));
            
        }
        else
        {
                AssetBundleData assetbundleData = successPath[AllBundleCRCPath] as AssetBundleData;
                TextAsset versionText = assetbundleData.assetBundle.mainAsset as TextAsset;
                string data = versionText.text;
                bundleVersionMap = Json.Deserialize(data) as Dictionary<string, object>;
                assetbundleData.decRef();

                isReady = true;
        }
        
    }

    public bool isCacheEnable()
	{
		return this.isCache;
	}

    /// <summary>
    /// The CRC bundle's own path returns the main version. Other paths return their CRC, or -1 when
    /// the path is not a bundle or has no entry.
    /// </summary>
    public int GetVersion(string path)
    {
        // 根目录的crc，从mainVersion获取
        if (path == AllBundleCRCPath)
        {
            return this.mainVersion;
        }
        
        path = this.getOutName(path);
        if (IsAssetBundle(path) && this.bundleVersionMap.ContainsKey(path))
        {
            Dictionary<string, object> crcData = this.bundleVersionMap[path] as Dictionary<string, object>;
            int crc = System.Int32.Parse(crcData["CRC"] as string);
            return crc;
        }
		
		return -1;
    }   

    public bool IsAssetBundle(string path)
    {
        path = this.getOutName(path);
        return path.Contains(".unity3D");
    }
    
    /// <summary>
    /// Checks the converted name in this order, so any non-URL path with a slash after its first
    /// character reports .unity3D; names that match nothing default to .texture.
    /// </summary>
    public string GetFileType(string path)
    {
        path = this.getOutName(path);
        if (path.Contains(".unity3D"))
        {
            return ".unity3D";
        }
        else if (path.Contains(".txt"))
        {
            return ".txt";
        }
        else if (path.Contains(".bytes"))
        {
            return ".bytes";
        }
        else if (path.Contains(".texture"))
        {
            return ".texture";
        }
        else if (path.Contains(".movie"))
        {
            return ".movie";
        }
        return ".texture";
    }
	
	/// <summary>
	/// URLs pass through unchanged. A path with a slash after its first character has slashes and
	/// spaces replaced by underscores and .unity3D appended; then every path gets the Android/
	/// prefix. So "Assets/UI/a b.png" becomes "Android/Assets_UI_a_b.png.unity3D", and
	/// "mainVersion.txt" becomes "Android/mainVersion.txt".
	/// </summary>
	public string getOutName(string assetPath)
	{
        if (assetPath.Contains("http") || assetPath.Contains("https")) 
        {
            return assetPath;
        }
		string name = assetPath;
		if(assetPath.IndexOf("/")>0){
			name = assetPath.Replace("/","_")+ ".unity3D";
			name = name.Replace(" ","_");	
		}
        name = name.Replace("\\", "/");
        name = "Android/" + name;

		return name;
	}
}
