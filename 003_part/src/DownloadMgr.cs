/*
 * Queues file downloads per request, runs a bounded number of them at once as coroutines, and
 * calls each request's callback once all of its paths have succeeded or failed. addToQueue tags
 * each path with a request serial and adds it to the wait list. Update starts waiting paths while
 * fewer than maxConcurDownload are active, and watches progress for stalls. StartDownload tries
 * URLs in turn, using Unity's cache or AssetBundleMgr where it can, and ProcessDownloadFinish
 * converts each result by file type and files it under its request. Stalled or failed downloads
 * are parked until the user confirms a retry message, after which RetryError puts them back in the
 * wait list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public delegate void DownloadCompleted(Dictionary<string, object> successPath, List<string> failedPath, object userState);

public class DownloadData
{
	/// <summary>
	/// The deduplicated path list built in addToQueue. It shrinks as each path finishes, and the
	/// request is complete when it is empty.
	/// </summary>
	public List<string> neededPath;
	public List<string> failedPath;
	public Dictionary<string, object> successPath;
	public DownloadCompleted callback;
	public object userState;
	/// <summary>
	/// When false, successPath values are not built from the download; only an object handed in by
	/// StartDownload is stored.
	/// </summary>
	public bool isDownload;
	public bool m_isReTry;
	public DownloadData(List<string> path, DownloadCompleted cb, object userObj,bool downloadFlag, bool isReTry)
	{
		neededPath = path;
		failedPath = new List<string>();
		successPath = new Dictionary<string, object>();
		callback = cb;
		userState = userObj;
		isDownload = downloadFlag;
		m_isReTry = isReTry;
	}
}

/// <summary>
/// Tracks one running download for the stall watchdog in Update and for RetryError, which rebuilds
/// a DLFileData from path, isDownload and serialNum.
/// </summary>
public class WWWData 
{
	public WWW downloadUnit;
	public float progress;
	public long lastTouch;
	public bool IsRetry;
	public string path;
	public int version;
	public bool isDownload;	
	public int serialNum;
	int DownLoadFailureCount;

	public WWWData()
	{
		downloadUnit = null;
		progress = 0f;
		lastTouch = 0;
		IsRetry = false;		
		DownLoadFailureCount = 0;
	}

	public void ProccessDownLoadFailure()
	{
		DownLoadFailureCount ++;
	}

	/// <summary>
	/// A retry is offered only when IsRetry is set and fewer than 3 failures have been counted by
	/// ProccessDownLoadFailure.
	/// </summary>
	public bool NeedRetry()
	{
		if (IsRetry == false)
		{
			return false;
		}
		if (DownLoadFailureCount >= 3)
		{
			return false;
		}
		return true;
	}
}

public struct DLFileData
{
	public string path;	
	public bool isDownload;	
	public int serialNum;
	
	public DLFileData(string newPath, bool downloadFlag, int serial)
	{
		path = newPath;
		isDownload = downloadFlag;
		serialNum = serial;
	}
}


public class DownloadMgr : MonoBehaviour
{
	//time out的長度時間常數
	const int timeout = 150000000;
	//下載資料id、下載資訊的表
	Dictionary<int, DownloadData> downloadInfoDic;
	//下載中的名單
	List<string> curDownloadList;
	//等待下載的資料
	List<DLFileData> waitDownloadList;
	/// <summary>
	/// Holds the same paths as waitDownloadList at the same indices. Every add, insert and remove
	/// is mirrored so the two lists stay aligned.
	/// </summary>
	List<string> waitDownloadPathList;
	//下載中的資訊
	List<WWWData> curDownloadData;
	//下載的表單ID記錄
	int serialNum;
	//重試時間
	float RetryTime;
	//最大下載數
	int maxConcurDownload = 4;
	/// <summary>
	/// tryCount must exceed this value to stop, so a single URL is tried at most four times after
	/// "already loaded" errors.
	/// </summary>
	int maxLoadedRetry = 3;

	//InstanceID
	static DownloadMgr mInstance;
	static Dictionary<string, int> fz;
	//========================================================================
	// Public methods.
	//========================================================================

	public static DownloadMgr instance()
	{
		return mInstance;
	}

	//設置最多可以幾個同時下載
	public void setCurDownloadMax(int count)
	{
		maxConcurDownload = count;
	}
	
	//========================================================================    
	//Private methods.
	//========================================================================
	void Awake()
	{
		downloadInfoDic = new Dictionary<int, DownloadData>(); 
		curDownloadList = new List<string>();
		curDownloadData = new List<WWWData>();
		waitDownloadList = new List<DLFileData>();
		waitDownloadPathList = new List<string>();

		// Set in Awake and kept across scene loads. instance() returns null until a DownloadMgr
		// has woken.
		mInstance = this;

		DontDestroyOnLoad(this);
	}


	//註冊網路Error事件
	public void RegisterEvent()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_Message_Choice_Res, RetryDownLoad);
	}

	void Start()
	{
		RegisterEvent();
	}

	void NetWorkError(string eventName, params object[] args) 
	{
	}

	//重試連線
	void RetryDownLoad(string eventName, params object[] args) 
	{
		// Message choices share one event. Only the choice tagged RetryDownload, as passed to
		// OpenMessage in Update and StartDownload, triggers a retry.
		string tmpString = (string)args[0];
		if (tmpString != "RetryDownload")
		{
			return;
		}
		RetryError();
	}

	WWWData checkHasRetryData()
	{
		for (int i = 0; i < curDownloadData.Count; i++)
		{
			if (curDownloadData[i].IsRetry == true)
			{
				return curDownloadData[i];
			}
		}
		return null;
	}

	//重新設定下載資料沒有下載完成的資料
	public void RetryError()
	{
		// Walks backwards so RemoveAt(i) does not shift entries not yet visited. Each parked entry
		// loses its WWW and returns to the end of the wait list with its original serial, freeing
		// its slot in curDownloadList.
		for (int i = curDownloadData.Count - 1; i >= 0; i--)
		{
			if (curDownloadData[i].IsRetry == false)
			{
				continue;
			}
			//把下載那筆資料刪掉
			curDownloadData[i].downloadUnit = null;
			DLFileData newData = new DLFileData(curDownloadData[i].path, curDownloadData[i].isDownload, curDownloadData[i].serialNum);
			waitDownloadList.Add(newData);
			waitDownloadPathList.Add(curDownloadData[i].path);
			//把下載名單那筆資料刪掉
			if (curDownloadList.Contains(curDownloadData[i].path) == true)
			{
				curDownloadList.Remove(curDownloadData[i].path);
			}
			curDownloadData.RemoveAt(i);
		}
	}

	void Update()
	{
		// Fills free slots from the front of the wait list. A parked download keeps its path in
		// curDownloadList, so it holds a slot until RetryError removes it.
		while (curDownloadList.Count < maxConcurDownload)
		{
			if (waitDownloadList.Count > 0)
			{
				DLFileData downloadData = waitDownloadList[0];
				// The version is looked up when the download starts, not when it is queued.
				int tmpVersion = VersionMgr.instance().GetVersion(downloadData.path);
				curDownloadList.Add(downloadData.path);
				waitDownloadList.RemoveAt(0);
				waitDownloadPathList.RemoveAt(0);
				StartCoroutine(StartDownload(downloadData.path, tmpVersion, downloadData.isDownload, downloadData.serialNum));
			}
			else
			{
				break;
			}
		}

		for (int i = 0; i < curDownloadData.Count; i++)
		{
			WWWData tmpData = curDownloadData[i];
			if (tmpData.downloadUnit != null)
			{
				// DateTime ticks are 100 ns each, so the timeout of 150,000,000 ticks means 15
				// seconds without any rise in progress.
				long curTime = System.DateTime.Now.Ticks;

				// The clock restarts on the first check and while progress is 1, so a download
				// that has finished receiving but is not yet collected never counts as stalled.
				if (tmpData.lastTouch == 0 || tmpData.progress == 1f)
				{
					tmpData.lastTouch = curTime;
				}

				if (tmpData.downloadUnit.progress > tmpData.progress)
				{
					tmpData.progress = tmpData.downloadUnit.progress;
					tmpData.lastTouch = curTime;
				}
				else if ((curTime - tmpData.lastTouch) > timeout && tmpData.IsRetry == false)
				{
					// IsRetry is set once, so the message opens only once per stall. The entry
					// stays where it is until RetryError requeues it.
					tmpData.IsRetry = true;
					DebugLogger.instance().WriteLog("[DownloadMgr]", LogPriority.CRITICAL,
					                                string.Format("Download TimeOut : {0}", tmpData.path));
					//顯示詢問訊息，可以重試連線
					MessageUIMgr.instance().OpenMessage("連線發生異常-1", "連線發生異常\n請檢查網路連線正常後\n再按確認重連\n(建議使用Wi-Fi進行遊戲)", "RetryDownload");
				}
			}
		}
	}

	//下載資料(優先權、強型下傳)
	public void DownloadRes(List<string> path, DownloadCompleted callback, object userState = null, 
	                        bool highPriority = false, bool isDownload = true, bool isReTry = true)
	{
		DebugLogger.instance().WriteLog("DownLoadMgr", LogPriority.INFO,
		                                string.Format("DownloadRes start:{0},{1},{2}", 
		              path.Count, callback, highPriority));
		
		//判斷是否下載list長度為0
		if (path.Count == 0)
		{
			// An empty request calls back at once, inside this call, with empty results, because
			// no finish would ever fire for it.
			callback(new Dictionary<string, object>(), new List<string>(), userState);
			return;
		}
		addToQueue(path, callback, userState, highPriority, isDownload, isReTry);
	}
	
	//將要下載的資料加入到等待佇列
	public void addToQueue(List<string> path, DownloadCompleted callback, object userState,
	                       bool highPriority, bool isDownload = true, bool isReTry = true)
	{
		//去除重複檔名
		List<string> actualPath = new List<string>();
		foreach (string tmpPath in path)
		{
			if (actualPath.Contains(tmpPath) == true)
			{
				continue;
			}
			actualPath.Add(tmpPath);

			// Each path of this call carries the current serialNum, which links its finish back to
			// the DownloadData stored below.
			DLFileData tmpData = new DLFileData(tmpPath, isDownload, serialNum);
			//優先權為真時，把此筆資料往前插
			if (!highPriority)
			{
				waitDownloadList.Add(tmpData);
				waitDownloadPathList.Add(tmpPath);
			}
			else
			{
				// Each path is inserted at index 0 in turn, so a high-priority batch A, B ends up
				// as B, A, ahead of everything already waiting.
				waitDownloadList.Insert(0, tmpData);
				waitDownloadPathList.Insert(0, tmpPath);
			}
		}
		DownloadData downloadData = new DownloadData(actualPath, callback, userState, isDownload, isReTry);
		// serialNum advances only after the record is stored, so the next call gets a new key.
		downloadInfoDic[serialNum] = downloadData;
		serialNum ++;
	}
	
	//重新拆解路徑字串取得檔名
	private string getFileName(string path)
	{
		// Builds a local name from the Base64 of the whole path plus its extension. The extension
		// is kept only when the last dot follows the last slash, so a/b.png keeps .png while a.b/c
		// keeps none.
		string filename = string.Empty;
		//先把原先的路徑予以base64編碼
		string componentpath = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(path));
		//取得檔名
		//取得最後位置.
		int dotIndex = path.LastIndexOf(".");
		//取得最後位置/
		int slashIndex = path.LastIndexOf("/");
		
		if (dotIndex > -1 && dotIndex > slashIndex)
		{
			filename = path.Substring(dotIndex,path.Length - dotIndex);
		}
		return componentpath + filename;
	}

	//真正去下載動作
	IEnumerator StartDownload(string path, int version, bool isDownload, int serialNum)
	{
		// Paths containing http are tried first as the saved copy in persistentDataPath and then
		// as the path itself. Other paths try each configured download base URL in order.
		string[] urlList = WebServices.Instance.DLUrl;
		bool saveFile = false;
		long newVersion = version;

		if (path.Contains("http") || path.Contains("https"))
		{
			string fileName = getFileName(path);
			urlList = new string[]{"file://" + Application.persistentDataPath + "/" + fileName, path};
			saveFile = true;
		}

		bool success = false;
		WWW download = null;
		WWWData dlData = new WWWData();
		dlData.path = path;
		dlData.version = version;
		dlData.isDownload = isDownload;
		dlData.serialNum = serialNum;
		// Registered before any yield so that Update's watchdog and RetryError can see this
		// download.
		curDownloadData.Add(dlData);
		int tryCount = 0;
		
		for (int i = 0; i < urlList.Length; i++)
		{
			if (tryCount > maxLoadedRetry)
			{
				Debug.LogError("-----reach max retry count!");
				break;
			}
			string downloadUrl = urlList[i];
			string url = string.Empty;
			
			dlData.progress = 0f;
			dlData.lastTouch = 0;

			if (saveFile)
			{
				url = downloadUrl;
			}
			else
			{
				// A version of -1 is replaced by the current tick count, giving the query a fresh
				// value.
				if (newVersion == -1)
				{
					newVersion = System.DateTime.Now.Ticks;
				}
				url = downloadUrl + VersionMgr.instance().getOutName(path) + "?version=" + newVersion;
			}
			
			if (!isDownload && version != -1 && Caching.enabled && VersionMgr.instance().IsAssetBundle(path))
			{
				//可以開啟快取
				if (VersionMgr.instance().isCacheEnable())
				{
					//等待快取
					while (!Caching.ready)
					{
						yield return null;
					}
					
					//若已有快取並且快取版本正確下面的條件式就會為true
					//判斷是否cache版本有對上
					if (Caching.IsVersionCached(url, version))
					{
						DebugLogger.instance().WriteLog("DownLoadMgr", LogPriority.DEBUG, "======== Cached version:"+path);
						ProcessDownloadFinish(null, path, true, serialNum);
						success = true;
						break;
					}
				}
			}
			
			//確定檔名是可以cache後，再去下載assetbundle
			if (Caching.enabled && VersionMgr.instance().IsAssetBundle(path) && VersionMgr.instance().isCacheEnable())
			{
				while (!Caching.ready)
				{
					yield return null;
				}
				// A bundle already held by AssetBundleMgr is handed over as the result instead of
				// being downloaded again.
				System.Object tmpABInAssetManager = AssetBundleMgr.instance().getAssetBundle(path);
				//存在於AssetMgr時候
				if (tmpABInAssetManager != null)
				{
					ProcessDownloadFinish(null, path, true, serialNum, tmpABInAssetManager);
					
					success = true;
					break;
				}
				download = WWW.LoadFromCacheOrDownload(url, version);
				dlData.downloadUnit = download;
			} 
			//沒有存cache下存到本機
			else 
			{
				download = new WWW(url);
				dlData.downloadUnit = download;
			}
			
			yield return download;
			// RetryError removes the entry when it requeues the path. This coroutine then drops
			// its result and stops, so only the requeued download reports.
			if (!curDownloadData.Contains(dlData))
			{
				download.Dispose();
				yield break;
			}
			
			if (download.error != null)
			{
				if (download.error.Contains("A file of the same name is already loaded from another AssetBundle"))
				{
					Debug.Log("-----loaded asset bundle:"+url);
					System.Object tmpABInAssetManager = AssetBundleMgr.instance().getAssetBundle(path);
					//存在於AssetMgr時候
					if (tmpABInAssetManager != null)
					{
						ProcessDownloadFinish(null, path, true, serialNum, tmpABInAssetManager);
						
						success = true;
						break;
					}
					else
					{
						Debug.Log("-----already loaded, then retry:"+url);
						// Together with the loop's ++i, this repeats the same URL, counted by
						// tryCount against maxLoadedRetry.
						--i;
						++tryCount;
					}
				}
				else 
				{
					if ((download.error.Contains("(No such file or directory)")
					     || download.error.Contains("Couldn't open file")
					     || download.error.Contains("The requested URL was not found on this server"))
					    && download.url.Contains("file:"))
					{
						continue;		// ignore file is not found in persitent data path. (save file error)
					}
					// Any other error marks the entry for retry, and the loop still goes on to the
					// next URL.
					dlData.IsRetry = true;
					DebugLogger.instance().WriteLog("DownLoadMgr", LogPriority.INFO,
					                                download.error+","+url);
				}
			}
			else
			{
				DebugLogger.instance().WriteLog("DownLoadMgr", LogPriority.INFO,
				                                "StartDownload res:"+url+" success!");
				ProcessDownloadFinish(download, path, true, serialNum);

				success = true;
				break;
			}
		}
		
		// When the request allows retries and this entry wants one, the coroutine stops without
		// reporting. The entry stays in curDownloadData, and its path in curDownloadList, until
		// the user confirms and RetryError requeues it.
		if (dlData.NeedRetry() == true && success == false && downloadInfoDic[serialNum].m_isReTry == true)
		{
			DebugLogger.instance().WriteLog("[DownloadMgr]", LogPriority.CRITICAL,
			                                string.Format("Download Error : {0}", dlData.path));
			dlData.ProccessDownLoadFailure();
			MessageUIMgr.instance().OpenMessage("連線發生異常-2", "連線發生異常\n請檢查網路連線正常後\n再按確認重連\n(建議使用Wi-Fi進行遊戲)", "RetryDownload");
			yield break;
		}
		
		// Otherwise the path is reported as failed, so the request can still complete.
		if (!success)
		{
			ProcessDownloadFinish(null, path, false, serialNum);
		}
		if (curDownloadData.Contains(dlData))
		{
			curDownloadData.Remove(dlData);
		}
		if (download != null)
		{
			download.Dispose();
		}
		download = null;
	}
	
	void ProcessDownloadFinish(WWW downloadUnit, string path, bool success, int serialNum, System.Object Obj = null)
	{		
		// Called once per path outcome. The request's callback fires when its last outstanding
		// path is removed from neededPath.
		curDownloadList.Remove(path);
		DownloadData tmpData = downloadInfoDic[serialNum];
		tmpData.neededPath.Remove(path);
		
		if (success)
		{
			System.Object tmpObjCache = Obj;
			if (tmpData.isDownload == true)
			{
				string fileType = VersionMgr.instance().GetFileType(path);


				if(LoadDataUIMgr.instance.IsCreteUI)
				{
					LoadDataUIMgr.instance.UI_Update(1, path);
				}

				switch (fileType)
				{
				// A bundle found by the cache check or by AssetBundleMgr arrives in Obj and is
				// kept. Otherwise the downloaded bundle is registered with AssetBundleMgr and the
				// object it returns is stored.
				case ".unity3D":
					//Object, realsize
					if (tmpObjCache == null)
					{
						tmpObjCache = AssetBundleMgr.instance().addNewAssetBundle(path, downloadUnit.assetBundle);
					}
					break;
				case ".bytes":
					//byte[], realsize
					tmpObjCache = downloadUnit.bytes;
					break;
				// .movie files store only whatever was passed in Obj.
				case ".movie":
					break;
				case ".txt":
					//string, org size = #.#Kb
					tmpObjCache = downloadUnit.text;
					break;
				case ".texture":
					//Texture2D, size/2
					tmpObjCache = downloadUnit.texture;
					break;
				default:
					//Texture2D, size/2
					tmpObjCache = downloadUnit.texture;
					break;
				}
			}
			tmpData.successPath[path] = tmpObjCache;

			// The remote copy of an http path is saved under its getFileName name, which is the
			// first URL StartDownload tries for that path next time.
			if (path.Contains("http") || path.Contains("https"))
			{
				if (downloadUnit.url.Contains("file:") == false)
				{
					string fileName = getFileName(path);
					FileMgr.SaveFile(fileName, downloadUnit.bytes);
				}
			}
		}
		else
		{
			tmpData.failedPath.Add(path);
		}
		
		if (tmpData.neededPath.Count == 0)
		{			
			DebugLogger.instance().WriteLog("DownLoadMgr", LogPriority.INFO,
			                                string.Format("ProcessDownloadFinish callback:{0}", tmpData.callback));
			foreach (string missPath in tmpData.failedPath)
			{
				DebugLogger.instance().WriteLog("DownLoadMgr", LogPriority.INFO,
				                                string.Format("Error path:{0}", missPath));
			}
			// The record is removed before the callback runs. An exception thrown by the callback
			// is logged here and does not reach the caller.
			downloadInfoDic.Remove(serialNum);

			try
			{
				tmpData.callback(tmpData.successPath, tmpData.failedPath, tmpData.userState);
			}
			catch (Exception e)
			{
				DebugLogger.instance().WriteLog("DownLoadMgr", LogPriority.CRITICAL,
				                                string.Format("Download error occurred: {0}", e));
			}
		}
	}
}
