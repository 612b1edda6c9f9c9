/*
 * Resolves asset-bundle dependencies and batches resource loads through DownloadMgr. init fetches
 * a JSON file that maps each bundle to its dependency list, fills assetBundleDependDic from it and
 * then sets isReady. LoadRes adds the dependencies to the requested paths and stores a
 * ResourceData under a new counter id in resourceMap. It passes that id to DownloadMgr as
 * userState, and DownloadFinish uses it to find the request, wrap the bundles, try Resources.Load
 * for failed paths, then call the caller's callback or keep the results in objMap for getObj.
 * LoaddAllRes walks all known bundles in chunks by chaining LoadResEX callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Receives the loaded objects keyed by path, the paths that failed, and the caller's state object
/// as it was given.
/// </summary>
public delegate void ResourceLoadCompleted(Dictionary<string, object> successPath, List<string> failedPath, object userState);

public class ResourceMgrEX : Singleton<ResourceMgrEX>
{
    /// <summary>
    /// Pending requests keyed by the id LoadRes returns; an entry stays until DownloadFinish
    /// removes it, and LoadResCoroutine waits on exactly that.
    /// </summary>
    private Dictionary<int, ResourceData> resourceMap;
	/// <summary>
	/// Results of callback-less requests, kept per path as a stack so that repeated loads of one
	/// path each leave an object for getObj to pop.
	/// </summary>
	private Dictionary<string, Stack<object>> objMap; 
    /// <summary>
    /// Incremented before each request is stored, so the first id is 1.
    /// </summary>
    private int counter;
    /// <summary>
    /// Bundle path to its direct dependency paths, as read from the scene data file.
    /// </summary>
    private Dictionary<string, List<string>> assetBundleDependDic;
    /// <summary>
    /// LoadRes only logs an error while this is false; it still goes ahead with the load.
    /// </summary>
    public bool isReady;
    private ResourceMgrEX()
    {
        isReady = false;
        counter = 0;
        resourceMap = new Dictionary<int, ResourceData>();
        objMap = new Dictionary<string, Stack<object>>();
        assetBundleDependDic = new Dictionary<string, List<string>>();
		loadAllState = new LoadAllData();

    }

    public void init()
    {
        string path = "Assets/AssetBundle/Android/allSceneData.txt";

        // The path doubles as userState so getDependencyData can find its own result by key.
        DownloadMgr.instance().DownloadRes(new List<string>() { path },
            getDependencyData, path, true, true, true);
    }
    /// <summary>
    /// Expects the JSON root to be an object whose values are arrays of path strings; each key
    /// replaces any entry already in the dependency map.
    /// </summary>
    private void getDependencyData(Dictionary<string, object> successPath, List<string> failedPath, object userState)
    {
        Singleton<DebugLogger>.instance().WriteLog("ResourceMgrEX", LogPriority.DEBUG, "getDependencyData:" + failedPath.Count);
        string filePath = (string)userState;
        AssetBundleData abdata = successPath[filePath] as AssetBundleData;
		TextAsset allSceneDataAsset = abdata.assetBundle.mainAsset as TextAsset;
        string allSceneDataText = allSceneDataAsset.text;
        Dictionary<string, object> allSceneData = Json.Deserialize(allSceneDataText) as Dictionary<string, object>;

        foreach (KeyValuePair<string, object> kv in allSceneData)
        {
             
            IList _dependencyList = (IList)kv.Value;
            List<string> _list = new List<string>();
            foreach (object path in _dependencyList)
            {
                _list.Add((string)path);
            }
           
            updateAssetBundleDepend(kv.Key, _list);
        }
        isReady = true;

    }
    /// <summary>
    /// Completion handler for every LoadRes request; userState here is the int id from LoadRes, and
    /// the caller's own state comes from ResourceData instead.
    /// </summary>
    private void DownloadFinish(Dictionary<string, object> successPath, List<string> failedPath, object userState)
    {
        Singleton<DebugLogger>.instance().WriteLog("ResourceMgrEX", LogPriority.DEBUG, string.Format("ResourceMgrEX DownloadFinish start path:{0},failedPath:{1},userState:{2}",
                                                                successPath.Count,
                                                                failedPath.Count,
                                                                userState));
		Singleton<DebugLogger>.instance().WriteLog("ResourceMgrEX", LogPriority.DEBUG, string.Format("---------ResourceMgrEX DownloadFinish start path:{0},failedPath:{1},userState:{2}",
																successPath.Count,
																failedPath.Count,
																userState));
        int id = (int)userState;
		 
        ResourceData resdata = resourceMap[id];
        Dictionary<string, object> result = resdata.resultPath;
        Dictionary<string, int> dependCounter = new Dictionary<string, int>();
		
		int i;
        // With isDownload false, the callback gets the empty result dictionary and nothing from
        // successPath or failedPath is added.
        if (resdata.isDownload == true)
        {
            foreach (KeyValuePair<string, object> kv in successPath)
            {
                if (VersionMgr.instance().IsAssetBundle(kv.Key))
                {
                    // Bundles are returned only if the caller asked for them; dependency bundles
                    // added by getAllDepends are downloaded but left out of the result.
                    if (resdata.typeDic.ContainsKey(kv.Key))
                    {
                        result.Add(kv.Key, new AssetBundleWrapper((AssetBundleData)successPath[kv.Key]));
                    }
                }
                else
                {
                    result.Add(kv.Key, successPath[kv.Key]);
                }
            }
            // Counts, for each downloaded bundle, how many requested bundles need it, the bundle
            // itself included. Example: requests A and B that both depend on C give C 2, A 1, B 1.
            foreach (KeyValuePair<string, System.Type> kp in resdata.typeDic)
            {
                if (successPath.ContainsKey(kp.Key) && VersionMgr.instance().IsAssetBundle(kp.Key))
                {
                    List<string> resAndDepends = getAllDepends(new List<string> { kp.Key });
                    foreach (string path in resAndDepends)
                    {
                        if (successPath.ContainsKey(path))
                        {
                            if (!dependCounter.ContainsKey(path))
                            {
                                dependCounter[path] = 0;
                            }
                            dependCounter[path]++;
                        }
                    }
                }
            }
            foreach (var kv in dependCounter)
            {
                // Starting at 1 adds one reference fewer than the count, so in the example C gets
                // one extra call and A and B get none.
                for (i = 1; i < kv.Value; i++)
                {
                    Singleton<AssetBundleMgr>.instance().updateResRef(kv.Key, true);
                }
            }
            foreach (string path in failedPath)
            {
                // Drops everything from the first dot on, as Resources.Load takes paths without
                // extensions; ui/main.prefab becomes ui/main.
                string pathWithoutExt = path.Split('.')[0];
                System.Type t = null;
                if (resdata.typeDic.ContainsKey(path))
                {
                    t = resdata.typeDic[path];
                }

                object o = null;

                // A requested type narrows Resources.Load; paths not in typeDic, such as failed
                // dependencies, load with no type given.
                if (t != null)
                {
                    o = Resources.Load(pathWithoutExt, t);
                }
                else
                {
                    o = Resources.Load(pathWithoutExt);
                }
                if (o != null)
                {
                    // The path still stays in failedPath when the callback runs, even though an
                    // object was found for it.
                    result.Add(path, o);
                }
                else
                {
                }
            }

            if (resdata.callback != null)
            {
                resdata.callback(result, failedPath, resdata.userState);
            }
            else
            {
                // Without a callback the results are pushed onto objMap, where LoadResCoroutine
                // callers can take them with getObj once the wait ends.
                foreach (var kv in result)
                {
                    if (!objMap.ContainsKey(kv.Key))
                    {
                        objMap[kv.Key] = new Stack<object>();
                    }
                    objMap[kv.Key].Push(kv.Value);
                }
            }
        }
        else
        {
            if (resdata.callback != null)
            {
                resdata.callback(result, failedPath, resdata.userState);
            }
        }
        // The entry is removed only after the results are delivered, so a coroutine polling
        // resourceMap resumes once objMap is filled.
        resourceMap.Remove(id);

    }
    /// <summary>
    /// Pops the newest object stored for the path and drops the stack once it is empty; returns
    /// null if nothing is stored.
    /// </summary>
    public object getObj(string path)
    {
        object result = null;
        if (objMap.ContainsKey(path))
        {
            result = objMap[path].Pop();
            if (objMap[path].Count == 0)
            {
                objMap.Remove(path);
            }
        }
        return result;
    }
    /// <summary>
    /// Returns the inputs followed by their direct dependencies, skipping any already present;
    /// dependencies of dependencies are not followed. Example: A needs B and B needs C, so [A]
    /// gives [A, B].
    /// </summary>
    public List<string> getAllDepends(List<string> needRes)
    {
        List<string> result = new List<string>(needRes);
        foreach (string path in needRes)
        {
            if (assetBundleDependDic.ContainsKey(path))
            {
                foreach (string dependPath in assetBundleDependDic[path])
                {
                    if (!result.Contains(dependPath))
                    {
                        result.Add(dependPath);
                    }

                }
            }

        }
        return result;
    }
    public void updateAssetBundleDepend(string res, List<string> depend)
    {
        assetBundleDependDic[res] = depend;
    }
	/// <summary>
	/// Loads every bundle in the dependency map, allowing 4 downloads at once, and calls callback a
	/// single time with an empty result and all the failed paths.
	/// </summary>
	public void LoaddAllRes(ResourceLoadCompleted callback, object userState)
	{
		DownloadMgr.instance().setCurDownloadMax(4);
		// Takes a copy of the keys, so the batches below can remove entries without touching the
		// dependency map.
		loadAllState.LoadAllList = new List<string>(assetBundleDependDic.Keys);
		loadAllState.failedPath.Clear();
		loadAllState.callback = callback;
		// Starts the chain with empty results, so the first pass only sends out a batch.
		LoaddAllResEX(new Dictionary<string, object>(), new List<string>(), userState);
	}
	LoadAllData loadAllState; 
	/// <summary>
	/// Shared by the chained LoaddAllResEX calls; there is one instance, so a new LoaddAllRes
	/// replaces the list and callback of any run still going.
	/// </summary>
	private class LoadAllData
	{
		public List<string> LoadAllList;
		public List<string> failedPath;
		public ResourceLoadCompleted callback;
		public LoadAllData()
		{
			failedPath = new List<string>();
			 
		}
	}
	/// <summary>
	/// Acts as both the starter and the completion callback: it unloads each returned wrapper with
	/// Unload(false), sends the next batch of up to 20 paths, and reports when the list is empty.
	/// Example: 45 bundles go as 20, 20 and then 5.
	/// </summary>
	private void LoaddAllResEX(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		loadAllState.failedPath.AddRange(failedPath);
		foreach (object o in successPath.Values)
		{
			var item = o as AssetBundleWrapper;
			item.Unload(false);
		}

		if (loadAllState.LoadAllList.Count > 0)
		{
			int count = Mathf.Min(loadAllState.LoadAllList.Count, 20);

			var req = loadAllState.LoadAllList.GetRange(0, count);
			loadAllState.LoadAllList.RemoveRange(0, count);

			// Passes this method as the callback with highPriority false and isDownload true, so
			// DownloadFinish returns the requested bundles themselves.
			LoadResEX(req, LoaddAllResEX, userState, false, true);

		}
		else
		{
			Debug.Log("-----Load all finish failed count:" + loadAllState.failedPath.Count);
			loadAllState.callback(new Dictionary<string, object>(), loadAllState.failedPath, userState);
		}
	}
    /// <summary>
    /// Calls LoadRes with no type for each path; a path listed twice becomes one key. Returns
    /// LoadRes's out count of paths to download, not the request id.
    /// </summary>
    public int LoadResEX(List<string> path, ResourceLoadCompleted callback, object userState, bool highPriority = false, bool isDownload = true)
    {

        Singleton<DebugLogger>.instance().WriteLog("ResourceMgrEX", LogPriority.DEBUG, string.Format("ResourceMgrEX LoadResEX start {0},{1},{2}", path.Count, userState, callback));
        int resultKey = 0;
        Dictionary<string, System.Type> needRes = new Dictionary<string, System.Type>();
        foreach (string s in path)
        {
            needRes[s] = null;
        }
        LoadRes(needRes, callback, userState, out resultKey, highPriority, isDownload);
        return resultKey;
    }
	/// <summary>
	/// Starts a request with no callback and yields once per frame until DownloadFinish removes its
	/// entry; the results are then in objMap.
	/// </summary>
	public IEnumerator LoadResCoroutine( 
		Dictionary<string, System.Type> needRes,   object userState, bool highPriority = false, bool isDownload = true)
	{
		Singleton<DebugLogger>.instance().WriteLog("ResourceMgrEX", LogPriority.DEBUG, string.Format("ResourceMgrEX LoadResCoroutine start {0},{1}",
																needRes.Count,
																userState));
		int totalCount;
		int getCounter = LoadRes(needRes, null, userState, out totalCount, highPriority, isDownload);
		while (resourceMap.ContainsKey(getCounter))
		{
			yield return 1;
		}
	}
    /// <summary>
    /// Returns the request id; totalDLCount gets the number of distinct paths sent to download,
    /// dependencies included.
    /// </summary>
    public int LoadRes(Dictionary<string, System.Type> needRes, ResourceLoadCompleted callback, object userState, out int totalDLCount, bool highPriority = false, bool isDownload = true)
    {

        Singleton<DebugLogger>.instance().WriteLog("ResourceMgrEX", LogPriority.DEBUG, string.Format("ResourceMgrEX LoadRes start {0},{1},{2}", 
																needRes.Count, 
																userState, 
																callback));
        if (!isReady)
        {
            Debug.LogError("version mgr is not ready!!!");
        }
        counter++;

        Dictionary<string, object> result = new Dictionary<string, object>();
        List<string> totalRes = new List<string>();
        List<string> needResourece = new List<string>(needRes.Keys);
        foreach (string eachresource in needResourece)
        {
            List<string> resAndDepends = getAllDepends(new List<string> { eachresource });
            foreach (string res in resAndDepends)
            {
                if (!totalRes.Contains(res))
                {
                    Singleton<DebugLogger>.instance().WriteLog("ResourceMgrEX", LogPriority.DEBUG, "--------new res:" + res);
                    totalRes.Add(res);
                }
            }
        }
        // Keeps the caller's needRes dictionary itself as typeDic, so DownloadFinish filters
        // results against that same object.
        ResourceData resdata = new ResourceData(userState, callback, needRes, result, isDownload);
        resourceMap[counter] = resdata;
        totalDLCount = totalRes.Count;

        // The id travels to DownloadMgr as userState and returns to DownloadFinish.
        DownloadMgr.instance().DownloadRes(totalRes, DownloadFinish, counter, highPriority, isDownload, true);
        return counter;
    }

    /// <summary>
    /// One pending request, holding the caller's state and callback, the requested paths with
    /// optional types, the result dictionary that DownloadFinish fills, and whether downloading is
    /// allowed.
    /// </summary>
    private class ResourceData
    {
        public object userState;
        public ResourceLoadCompleted callback;
        public Dictionary<string, System.Type> typeDic;
        public Dictionary<string, object> resultPath;
        public bool isDownload;
        public ResourceData(object userObj, ResourceLoadCompleted cb, Dictionary<string, System.Type> dic, Dictionary<string, object> result, bool downloadFlag)
        {
            userState = userObj;
            callback = cb;
            typeDic = dic;
            resultPath = result;
            isDownload = downloadFlag;
        }
    }
}
