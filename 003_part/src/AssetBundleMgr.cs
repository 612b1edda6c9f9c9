/*
 * Keeps reference-counted AssetBundleData entries per path in two maps: bundles in use and bundles
 * marked for cleanup. addNewAssetBundle registers a loaded bundle with one reference, and
 * getAssetBundle hands out an entry and adds a reference, first reviving it from the cleanup map
 * if it waits there. setNeedCleanAssetBundle adjusts dependency counts through
 * ResourceMgrEX.getAllDepends and parks the entry in the cleanup map until cleanUnusedAssetBundle
 * unloads it. releaseAllAssetBundles unloads both maps and clears caches in other managers.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 对AssetBundle进行引用计数,和释放的操作
/// </summary>
public class AssetBundleMgr : Singleton<AssetBundleMgr>
{
    private Dictionary<string, AssetBundleData> assetBundleMap, waitCleanAssetBundleMap;
    private AssetBundleMgr()
    {
        assetBundleMap = new Dictionary<string, AssetBundleData>();
        waitCleanAssetBundleMap = new Dictionary<string, AssetBundleData>();
    }

    public AssetBundleData addNewAssetBundle(string path, AssetBundle bundle)
    {
        // Dictionary.Add throws when the path is already in the active map, so a path must not be
        // added twice while active; the new entry starts with one reference.
        assetBundleMap.Add(path, new AssetBundleData(path, bundle));
        assetBundleMap[path].incRef();
        return assetBundleMap[path];
    }
	//得到AssetBundle
    public AssetBundleData getAssetBundle(string path)
    {
        AssetBundleData assetBundle = null;
		//待dispose状态的话 返回
        if (waitCleanAssetBundleMap.ContainsKey(path))
        {
            // A bundle marked for cleanup but not yet unloaded goes back to the active map, so it
            // is reused instead of reloaded and cleanUnusedAssetBundle no longer unloads it.
            assetBundleMap[path] = waitCleanAssetBundleMap[path];
            waitCleanAssetBundleMap.Remove(path);
        }
        if (assetBundleMap.ContainsKey(path))
        {
            assetBundle = assetBundleMap[path];
            assetBundle.incRef();
        }
		
        return assetBundle;
    }
    public void setNeedCleanAssetBundle(string bundleName)
    {
        if (assetBundleMap.ContainsKey(bundleName))
        {
            ResourceMgrEX resMgr = Singleton<ResourceMgrEX>.instance();
            List<string> dependResList = resMgr.getAllDepends(new List<string>() { bundleName });
            dependResList.Remove(bundleName);
            if (dependResList.Count > 0)
            {
                // Decrements every path of a fresh getAllDepends list for this bundle, then adds
                // one back to the bundle itself; if that list contains the bundle, its own count
                // ends unchanged while each dependency loses one reference.
                updateResRelatedRef(bundleName, false);
                updateResRef(bundleName, true);
            }
            AssetBundleData assetBundleData = assetBundleMap[bundleName];
            // The entry is parked whatever its reference count; nothing is unloaded until
            // cleanUnusedAssetBundle runs.
            waitCleanAssetBundleMap[bundleName] = assetBundleData;
            assetBundleMap.Remove(bundleName);
        }
    }

    public void updateResRelatedRef(string resPath, bool addFlag)
    {
        ResourceMgrEX resMgr = Singleton<ResourceMgrEX>.instance();
        List<string> dependList = resMgr.getAllDepends(new List<string>() { resPath });
        foreach (string path in dependList)
        {
            updateResRef(path, addFlag);
        }
    }
    public void updateResRef(string resPath, bool addFlag)
    {
        if (assetBundleMap.ContainsKey(resPath))
        {
            if (addFlag)
            {
                assetBundleMap[resPath].incRef();
            }
            else
            {
                assetBundleMap[resPath].decRef();
            }
        }
        else
        {
            Debug.LogError("updateResRef res is not exist:" + resPath + "," + addFlag);
        }
    }
	//清理丢弃资源
    public void cleanUnusedAssetBundle()
    {
        foreach (var assetBundleKeyValue in waitCleanAssetBundleMap)
        {
            AssetBundleData assetBundleData = assetBundleKeyValue.Value;
            if (assetBundleData.assetBundle != null)
            {
                // Unload(false) frees the bundle but leaves objects already loaded from it in
                // memory.
                assetBundleData.assetBundle.Unload(false);
            }
        }
        // Cleared after the loop, since removing entries from a Dictionary while enumerating it
        // throws.
        waitCleanAssetBundleMap.Clear();
    }
	// 全部释放掉
    public void releaseAllAssetBundles()
    {
        Debug.Log("------------releaseAllAssetBundles");
        foreach (var assetBundleKeyValue in waitCleanAssetBundleMap)
        {
            if (assetBundleKeyValue.Value.assetBundle != null)
            {
                Debug.Log("Warnning not release asset bundle:" + assetBundleKeyValue.Key);
                Singleton<DebugLogger>.instance().WriteLog("ResourceMgrEX", LogPriority.DEBUG, "Warnning not release asset bundle:" + assetBundleKeyValue.Key);
                // Unload(true) also destroys every object loaded from the bundle, so references
                // held elsewhere become invalid.
                assetBundleKeyValue.Value.assetBundle.Unload(true);
            }
        }
        foreach (var assetBundleKeyValue in assetBundleMap)
        {
            if (assetBundleKeyValue.Value.assetBundle != null)
            {
                Singleton<DebugLogger>.instance().WriteLog("ResourceMgrEX", LogPriority.DEBUG, "Warnning not release asset bundle:" + assetBundleKeyValue.Key);
                assetBundleKeyValue.Value.assetBundle.Unload(true);
            }
        }
        MusicMgr.instance.dMusicAsset.Clear();
        ParticleEffectMgr.ClearCache();
        waitCleanAssetBundleMap.Clear();
        assetBundleMap.Clear();
        SkillMgr.instance.ClearCache();
        Debug.Log("------------releaseAllAssetBundles finish");
    }
}
