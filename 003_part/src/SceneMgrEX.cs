/*
 * Moves the game between scenes through a chain of asynchronous download callbacks. LoadLevel
 * stores the target and its callback, then shows ADSceen. LoadLevelContinue either first downloads
 * the data tables and the effect and music lists, or goes straight to Preload. Reaching Preload
 * starts the real target through LoadLevelEX, which fetches a per-scene file list and then three
 * asset groups in parallel; _AssetDownloadFinish waits on their flags before the scene bundle is
 * fetched and loaded. curSceneName, curSceneData, sceneLoadMap and the download lists are shared
 * by these callbacks, and any failed download goes to retryLoadLevel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SceneMgrEX : Singleton<SceneMgrEX>
{
	/// <summary>
	/// Format for a scene's file-list path: level AS05 gives ScenesData\AS05.txt. GetSceneData
	/// rebuilds the same string to find the result.
	/// </summary>
	const string levelAssetBundleStr = "ScenesData\\{0}.txt";
	
	/// <summary>
	/// Holds each level's callback and user state, keyed by level name. LoadLevelEX writes entries,
	/// and LoadFinish and GetSceneData read them with the indexer, so a level must be registered
	/// before its callbacks arrive.
	/// </summary>
	private Dictionary<string, sceneData> sceneLoadMap;
	
	/// <summary>
	/// GetJsonData fills AllFileMap with table name to bundle path, and GetAllJsonDataOK walks it
	/// again later. It must not change between those two calls.
	/// </summary>
	private string AllFilePath = "Assets/JsonTxt/AllFileTxt.txt";
	private Dictionary<string, object> AllFileMap = new Dictionary<string, object>();
	
	/// <summary>
	/// Seven JSON list files are downloaded together in LoadLevelContinue. Each map pairs a scene
	/// name or pet ID with a list of asset paths, and GetScenesParticle passes these to
	/// SceneParticleMgr.
	/// </summary>
	private string ScenesParticlePath = "Assets/ParticleData/ScenesParticle.txt";
	private Dictionary<string, object> ScenesParticleMap = new Dictionary<string, object>();
	private string PetParticlePath = "Assets/ParticleData/PetParticle.txt";
	private Dictionary<string, object> PetParticleMap = new Dictionary<string, object>();
	
	private string ScenesFlyEffectPath = "Assets/ParticleData/ScenesFlyEffect.txt";
	private Dictionary<string, object> ScenesFlyEffectMap = new Dictionary<string, object>();
	private string PetFlyEffectPath = "Assets/ParticleData/PetFlyEffect.txt";
	private Dictionary<string, object> PetsFlyEffectMap = new Dictionary<string, object>();
	private string PetSuperManPath = "Assets/ParticleData/SuperManEffect.txt";
	private Dictionary<string, object> PetSuperManMap = new Dictionary<string, object>();
	
	private string ScenesMusicPath = "Assets/Game_Music/ScenesMusic.txt";
	private Dictionary<string, object> ScenesMusicMap = new Dictionary<string, object>();
	private string PetMusicPath = "Assets/Game_Music/PetMusic.txt";
	private Dictionary<string, object> PetMusicMap = new Dictionary<string, object>();
	
	/// <summary>
	/// These are the completion gates for the three parallel requests started in GetMusicData.
	/// _AssetDownloadFinish goes on only when all three are true.
	/// </summary>
	private bool sceneObjDownFinish_Flag = false;
	private bool scenePackDownFinish_Flag = false;
	private bool petSkillPack_Flag = false;
	
	/// <summary>
	/// Counts failed downloads of the current load. retryLoadLevel allows one restart, and
	/// GetScenBundle resets the count on success.
	/// </summary>
	private int RetryCount = 0;
	
	/// <summary>
	/// Paths gathered for the current level: particle and music paths for GetSceneObj's request,
	/// scene objects and pet prefabs for GetSceneObjUnpack's, and skill effects for SkillMgr.
	/// startDownloadSceneList clears all three before each level.
	/// </summary>
	private List<string> AllDownloadPathList = new List<string>();
	private List<string> AllDownloadPathList_NoUnpack = new List<string>();
	private List<string> PetSkillDownload = new List<string>();
	
	/// <summary>
	/// _AssetDownloadFinish refreshes StartLoadTime, reads LoadSceneName, then empties it.
	/// AssetDownloadFinish sets LoadSceneName to the level whose download just completed.
	/// </summary>
	public DateTime StartLoadTime = DateTime.Now;
	public string LoadSceneName = string.Empty;
	/// <summary>
	/// Holds Time.time when a downloaded level starts. GetScenBundle uses it to report the elapsed
	/// time.
	/// </summary>
	float LoadTimeCount = 0;
	
	/// <summary>
	/// Target of the pending LoadLevel call. LoadLevelFromPreLoad uses it to resume the load after
	/// Preload, and retryLoadLevel uses it to restart the load.
	/// </summary>
	string curSceneName;
	sceneData curSceneData;
	
	private SceneMgrEX()
	{
		sceneLoadMap = new Dictionary<string, sceneData>();
		sceneBundle = null;
	}
	
	/// <summary>
	/// Level that last reached LoadFinish. cleanSceneData falls back on it when Unity reports no
	/// loaded level name.
	/// </summary>
	string lastLoadLevelName;
	
	public string getCurSceneName()
	{
		return curSceneName;
	}
	
	/// <summary>
	/// Bundle of the last scene fetched by GetScenBundle. releaseAllAssetBundle unloads it along
	/// with the manager's bundles.
	/// </summary>
	AssetBundleWrapper sceneBundle;
	
	/// <summary>
	/// Unloads each bundle recorded for the current level, passing false to Unload. It then removes
	/// the map entry stored under lastLoadLevelName.
	/// </summary>
	public void cleanSceneData()
	{			
		string levelName = lastLoadLevelName;
		// An empty loadedLevelName means Unity reports no level, so the name last passed to
		// LoadFinish is used instead.
		if(Application.loadedLevelName.Length > 0)
			levelName = Application.loadedLevelName;
		Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, "------cleanSceneData:" + levelName);
		
		if(sceneLoadMap.ContainsKey(levelName))
		{
			sceneData data = sceneLoadMap[levelName];
			
			foreach(object obj in data.bundleList)
			{
				AssetBundleWrapper bundle = obj as AssetBundleWrapper;
				bundle.Unload(false);
			}
			
			sceneLoadMap.Remove(lastLoadLevelName);
		}
	}
	
	public void releaseAllAssetBundle()
	{
		Singleton<AssetBundleMgr>.instance().releaseAllAssetBundles();
		if(sceneBundle != null)
		{
			sceneBundle.Unload(false);
		}
	}
	
	/// <summary>
	/// Final step of every load path: remembers the level and passes success and the stored user
	/// state to the callback registered by LoadLevelEX. The indexer throws if the level was never
	/// registered.
	/// </summary>
	void LoadFinish(string levelName, bool success)
	{		
		Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, "------LoadFinish:" + levelName);
		
		lastLoadLevelName = levelName;
		
		sceneData data = sceneLoadMap[levelName];
		if(data.callback != null)
		{
			data.callback(success, data.userState);
		}
		
		Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, "------LoadFinish finish");
	}
	
	/// <summary>
	/// Callback registered for Preload. When Preload is reached it starts the real target with the
	/// caller's original callback and user state, then tells the event system the scene is being
	/// destroyed.
	/// </summary>
	void LoadLevelFromPreLoad(bool result, object userState)
	{		
		Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, "LoadLevelFromPreLoad start load " + curSceneName);
		LoadLevelEX(curSceneName, curSceneData.callback, curSceneData.userState);
		Singleton<EventSystemMgr>.instance().OnDestroyScene();
		
	}
	
	/// <summary>
	/// Entry point: raises the download concurrency limit to 4, stores the target and callback, and
	/// switches to ADSceen. The download itself starts later, from LoadLevelContinue.
	/// retryLoadLevel also calls this to restart from the beginning.
	/// </summary>
	public void LoadLevel(string levelName, LoadLevelCompleted callback = null, object userState = null)
	{
		DownloadMgr.instance().setCurDownloadMax(4);
		
		curSceneName = levelName;
		curSceneData = new sceneData(callback, userState);
		
		Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, "--------load ADSceen");
		Application.LoadLevel("ADSceen");
	}
	
	/// <summary>
	/// Second stage after ADSceen. If the static tables are not loaded yet, it shows Preload and
	/// starts two requests: one for the table index and one for the seven effect and music lists.
	/// The progress UI is given the sum of both request counts.
	/// </summary>
	public void LoadLevelContinue()
	{		
		UnityEngine.Debug.Log("--------LoadLevel continue:" + curSceneName);
		
		if(!StaticTableMgr.getIsDataDone())
		{
			Application.LoadLevel("Preload");
			int count = 0;
			
			// 讀取檔案數量
			Singleton<ResourceMgrEX>.instance().LoadRes(
				new Dictionary<string, System.Type>
				{
					{ AllFilePath, typeof(string) },
				}, 
				new ResourceLoadCompleted(GetJsonData), 
				"AssetBundle", out count, true,
				true);

			int count2;
			Singleton<ResourceMgrEX>.instance().LoadRes(
				new Dictionary<string, System.Type>
				{
					{ ScenesParticlePath, typeof(string) },
					{ PetParticlePath, typeof(string) },
					{ ScenesMusicPath, typeof(string) },
					{ PetMusicPath, typeof(string) },
					
					{ ScenesFlyEffectPath, typeof(string) },
					{ PetFlyEffectPath, typeof(string) },
					{ PetSuperManPath, typeof(string) },
				},
				new ResourceLoadCompleted(GetScenesParticle),
				null, out count2, true,
				true);

			LoadDataUIMgr.instance.Open("文字列表下載中", count + count2);
		}
		else
		{
			LoadLevelEX("Preload", new LoadLevelCompleted(LoadLevelFromPreLoad), null);
		}
	}

	/// <summary>
	/// Reads the JSON index, requests each listed bundle path as a TextAsset, and hands completion
	/// to GetAllJsonDataOK. Any failure only logs and returns, so the load chain stops there.
	/// </summary>
	public void GetJsonData(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{		
		Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, "GetJsonData start!!! userState = " + userState);
		if (failedPath.Count > 0) 
		{
			Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.CRITICAL, "找不到AllFileTxt檔案!!");
			return;
		}

        if (!successPath.ContainsKey(AllFilePath))
        {
            Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.CRITICAL, "載入表單資料失敗!!");
            return;
        }

		AssetBundleWrapper odd = successPath[AllFilePath] as AssetBundleWrapper;
		TextAsset td = odd.Load("AllFileTxt.txt") as TextAsset;
		
		string strAllFile = td.text;
		AllFileMap = Json.Deserialize (strAllFile) as Dictionary<string, object>;
		
		// Keying by path merges duplicates: two tables in one bundle lead to one request, while
		// AllFileList keeps both.
		Dictionary<string, System.Type> AllFileDic = new Dictionary<string, System.Type>();
		List<string> AllFileList = new List<string>();
		foreach(KeyValuePair<string, object> mapItem in AllFileMap)
		{
			string value = (string)mapItem.Value;
			AllFileDic[value] = typeof(TextAsset);
			AllFileList.Add(value);
		}
		
		int count = 0;
		Singleton<ResourceMgrEX>.instance().LoadRes(AllFileDic, new ResourceLoadCompleted(GetAllJsonDataOK), "AssetBundle2", out count, true, true);
		LoadDataUIMgr.instance.Open("文字資料下載中", count);

		Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, "GetJsonData end!!!");
	}
	
	/// <summary>
	/// Turns each of the seven JSON lists into string lists for SceneParticleMgr. The load chain
	/// goes on from GetAllJsonDataOK, not from this callback.
	/// </summary>
	void GetScenesParticle(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		if (failedPath.Count > 0) 
		{
			Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.CRITICAL, "下載關卡特效資料 or PetParticleMap 失敗!");
			return;
		}
		
		AssetBundleWrapper odd = successPath[ScenesParticlePath] as AssetBundleWrapper;
		// The asset name inside each of these bundles is the file name without an extension,
		// unlike AllFileTxt.txt in GetJsonData.
		TextAsset td = odd.Load("ScenesParticle") as TextAsset;
		
		string scenesStr = td.text;
		ScenesParticleMap = Json.Deserialize (scenesStr) as Dictionary<string, object>;
		
		foreach(KeyValuePair<string, object> mapItem in ScenesParticleMap)
		{
			// Each JSON value must be an array of strings, because each element is cast with
			// (string).
			List<object> pathList = mapItem.Value as List<object>;
			List<string> strList = new List<string>();
			foreach(object path in pathList)
			{
				strList.Add((string)path);
			}
			SceneParticleMgr.instance.SetSceneParticleInfo(mapItem.Key, strList);
		}
		
		AssetBundleWrapper odd2 = successPath[PetParticlePath] as AssetBundleWrapper;
		TextAsset td2 = odd2.Load("PetParticle") as TextAsset;
		
		string petStr = td2.text;
		PetParticleMap = Json.Deserialize (petStr) as Dictionary<string, object>;
		
		foreach(KeyValuePair<string, object> mapItem in PetParticleMap)
		{
			List<object> pathList = mapItem.Value as List<object>;
			List<string> strList = new List<string>();
			foreach(object path in pathList)
			{
				strList.Add((string)path);
			}
			// Pet lists use numeric keys, converted with Convert.ToInt32: "1203" becomes pet ID
			// 1203. Scene lists keep string keys.
			SceneParticleMgr.instance.SetPetParticleInfo(Convert.ToInt32(mapItem.Key), strList);
		}
		
		AssetBundleWrapper odd3 = successPath[ScenesFlyEffectPath] as AssetBundleWrapper;
		TextAsset td3 = odd3.Load("ScenesFlyEffect") as TextAsset;
		
		string scenesFlyStr = td3.text;
		ScenesFlyEffectMap = Json.Deserialize (scenesFlyStr) as Dictionary<string, object>;
		
		foreach(KeyValuePair<string, object> mapItem in ScenesFlyEffectMap)
		{
			List<object> pathList = mapItem.Value as List<object>;
			List<string> strList = new List<string>();
			foreach(object path in pathList)
			{
				strList.Add((string)path);
			}
			SceneParticleMgr.instance.SetSceneFlyEffectInfo(mapItem.Key, strList);
		}
		
		AssetBundleWrapper odd4 = successPath[PetFlyEffectPath] as AssetBundleWrapper;
		TextAsset td4 = odd4.Load("PetFlyEffect") as TextAsset;
		
		string petFlyStr = td4.text;
		PetsFlyEffectMap = Json.Deserialize (petFlyStr) as Dictionary<string, object>;
		
		foreach(KeyValuePair<string, object> mapItem in PetsFlyEffectMap)
		{
			List<object> pathList = mapItem.Value as List<object>;
			List<string> strList = new List<string>();
			foreach(object path in pathList)
			{
				strList.Add((string)path);
			}
			SceneParticleMgr.instance.SetPetFlyEffectInfo(Convert.ToInt32(mapItem.Key), strList);
		}
		
		AssetBundleWrapper odd5 = successPath[ScenesMusicPath] as AssetBundleWrapper;
		TextAsset td5 = odd5.Load("ScenesMusic") as TextAsset;
		
		string scenesMStr = td5.text;
		ScenesMusicMap = Json.Deserialize (scenesMStr) as Dictionary<string, object>;
		
		foreach(KeyValuePair<string, object> mapItem in ScenesMusicMap)
		{
			List<object> pathList = mapItem.Value as List<object>;
			List<string> strList = new List<string>();
			foreach(object path in pathList)
			{
				strList.Add((string)path);
			}
			SceneParticleMgr.instance.SetSceneMusicInfo(mapItem.Key, strList);
		}
		
		AssetBundleWrapper odd6 = successPath[PetMusicPath] as AssetBundleWrapper;
		TextAsset td6 = odd6.Load("PetMusic") as TextAsset;
		
		string petMStr = td6.text;
		PetMusicMap = Json.Deserialize (petMStr) as Dictionary<string, object>;
		
		foreach(KeyValuePair<string, object> mapItem in PetMusicMap)
		{
			List<object> pathList = mapItem.Value as List<object>;
			List<string> strList = new List<string>();
			foreach(object path in pathList)
			{
				strList.Add((string)path);
			}
			SceneParticleMgr.instance.SetPetMusicInfo(Convert.ToInt32(mapItem.Key), strList);
		}
		
		AssetBundleWrapper odd7 = successPath[PetSuperManPath] as AssetBundleWrapper;
		TextAsset td7 = odd7.Load("SuperManEffect") as TextAsset;
		
		string petSpStr = td7.text;
		PetSuperManMap = Json.Deserialize (petSpStr) as Dictionary<string, object>;
		
		foreach(KeyValuePair<string, object> mapItem in PetSuperManMap)
		{
			List<object> pathList = mapItem.Value as List<object>;
			List<string> strList = new List<string>();
			foreach(object path in pathList)
			{
				strList.Add((string)path);
			}
			SceneParticleMgr.instance.SetSuperManInfo(Convert.ToInt32(mapItem.Key), strList);
		}
		
	}

	/// <summary>
	/// For each table in AllFileMap, loads name.txt from the bundle at its path and registers it
	/// with both table managers. It then marks the data done, so later LoadLevelContinue calls skip
	/// these downloads, and moves on to Preload.
	/// </summary>
	public void GetAllJsonDataOK(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, "GetAllJsonDataOK Start!!!!");
		if (failedPath.Count > 0) 
		{
			Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.CRITICAL, "下載Txt檔案失敗!!");
			return;
		}
		
		foreach(KeyValuePair<string, object> mapItem in AllFileMap)
		{
			// The lookup uses the path as its key, so a table that shares a bundle with another
			// reads its own asset from the same wrapper.
			AssetBundleWrapper odd = successPath[(string)mapItem.Value] as AssetBundleWrapper;
			TextAsset td = odd.Load(mapItem.Key + ".txt") as TextAsset;

            StaticTableMgr.setAssetBundleMapData(mapItem.Key, td);
            StaticTableExMgr.setAssetBundleMapData(mapItem.Key, td);
		}
        StaticTableMgr.setIsDataDone();
		
		LoadLevelEX("Preload", new LoadLevelCompleted(LoadLevelFromPreLoad), null);
	}
	
	/// <summary>
	/// Registers the callback and user state under levelName, replacing any earlier entry, then
	/// starts that level's download.
	/// </summary>
	void LoadLevelEX(string levelName, LoadLevelCompleted callback, object userState)
	{		
        Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, string.Format("SceneMgrEX LoadLevelEX:{0} callback:{1}", levelName, callback));
		
		sceneData data = new sceneData(callback, userState);
		sceneLoadMap[levelName] = data;
		
		startDownloadSceneList(levelName);
	}
	
	/// <summary>
	/// Either loads a built-in scene directly or fetches the scene's file list. The level name is
	/// passed as user state so GetSceneData knows which level it is.
	/// </summary>
	void startDownloadSceneList(string levelName)
	{
		List<string> srcList = new List<string>()
		{
			string.Format(levelAssetBundleStr, levelName),					//file list
		};
		
		// Clearing here keeps paths from an earlier level or a failed attempt out of this level's
		// requests.
		AllDownloadPathList.Clear();
		AllDownloadPathList_NoUnpack.Clear();
		PetSkillDownload.Clear();
		
		// These scenes need no downloaded assets. The async load is started, and LoadFinish runs
		// at once, before that load completes.
		if(levelName == "PlatformLogin" || levelName == "Preload" || levelName == "StartPage" || levelName == "sc001" || levelName == "BattleFinish"
		|| levelName == "CreateRole" || levelName == "NewPlayer_Story")
		{
			Application.LoadLevelAsync(levelName);
			LoadFinish(levelName, true);
		}
		else
		{
			LoadTimeCount = Time.time;
			Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("[Download] SceneName,{0},Start", levelName));
			// Fourth and fifth arguments are true here but false for the particle request in
			// GetMusicData.
			int count = Singleton<ResourceMgrEX>.instance().LoadResEX(srcList, new ResourceLoadCompleted(GetSceneData), levelName, true, true);
			LoadDataUIMgr.instance.Open("場景列表資料載入中", count);
		}
	}
	
	/// <summary>
	/// Receives the scene's file list. Scenes matched by the NS01 to NS04 checks, or named
	/// NewPlayer, ignore the list. Other scenes deserialize it as a JSON string array into
	/// data.sceneObj and the unpack list. Both cases continue to LoadParticle.
	/// </summary>
	public void GetSceneData(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		string levelName = (string)userState;
		Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, string.Format("SceneMgrEX GetSceneData:{0}", levelName));
		
		sceneData data = sceneLoadMap[levelName];
		
		if(failedPath.Count > 0)
		{
			retryLoadLevel();
			return;
		}
		
		string filePath = string.Format(levelAssetBundleStr, levelName);
		// The file list arrives as text, so the result is cast to string, not to a bundle.
		string sceneDataStr = (string)successPath[filePath];
		Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, "---------sceneDataStr" + sceneDataStr);

		// 不等新手 Server 更新場景檔資料，故場景檔不可放在一般 Server 裡頭
		if(Singleton<StringUtility>.instance().Find(levelName, "NS01") == -1 && 
		   Singleton<StringUtility>.instance().Find(levelName, "NS02") == -1 && 
		   Singleton<StringUtility>.instance().Find(levelName, "NS03") == -1 && 
		   Singleton<StringUtility>.instance().Find(levelName, "NS04") == -1 &&
		   levelName != "NewPlayer" )
		{
			List<object> objList = Json.Deserialize (sceneDataStr) as List<object>;
			foreach(object obj in objList)
			{
				data.sceneObj.Add((string)obj);
			}
			
			AllDownloadPathList_NoUnpack.AddRange(data.sceneObj);
		}
		LoadParticle(levelName);
	}
	
	/// <summary>
	/// Runs only for levels whose names contain NS, AS, SS or NewPlayer, such as AS03. It gathers
	/// particle paths of the active team's pets and of the scene, plus fly effects and super-man
	/// effects for PetSkillDownload, each without duplicates. In every case it then calls
	/// GetMusicData.
	/// </summary>
	private void LoadParticle(string levelName)
	{
		List<string> pathList = new List<string>();
		
		SceneParticleMgr.instance.SetSceneName(levelName);
		
		if(levelName.IndexOf("NS") != -1 ||
			levelName.IndexOf("AS") != -1 ||
			levelName.IndexOf("SS") != -1 ||
			levelName.IndexOf("NewPlayer") != -1 )
		{
			
			foreach(UsedPet pet in PetTeamManager.instance.UsingTeamData.Pet_List)
			{
				// A pet ID of 0 marks an empty team slot.
				if(pet.ID == 0)
				{
					continue;
				}
				
				List<string> petPList = SceneParticleMgr.instance.GetPetParticles(pet.ID);
				// continue skips the rest of this pet, so a pet with no particle list adds no fly
				// or super-man effects either.
				if(petPList == null)
					continue;
				for(int i = 0; i < petPList.Count; i++)
				{
					if(!pathList.Contains(petPList[i]))
						pathList.Add(petPList[i]);
				}
				
				List<string> petFList = SceneParticleMgr.instance.GetPetFlyEffect(pet.ID);
				if(petFList == null)
					continue;
				for(int i = 0; i < petFList.Count; i++)
				{
					if(!PetSkillDownload.Contains(petFList[i]))
						PetSkillDownload.Add(petFList[i]);
				}
				
				List<string> petCList = SceneParticleMgr.instance.GetSuperMan(pet.ID);
				if(petCList == null)
					continue;
				for(int i = 0; i < petCList.Count; i++)
				{
					if(!PetSkillDownload.Contains(petCList[i]))
						PetSkillDownload.Add(petCList[i]);
				}
			}
			
			List<string> sceneList = SceneParticleMgr.instance.GetScenesParticle(levelName);
			if(sceneList != null)
			{
				for(int i = 0; i < sceneList.Count; i++)
				{
					if(!pathList.Contains(sceneList[i]))
						pathList.Add(sceneList[i]);
				}
			}
			
			List<string> sceneFList = SceneParticleMgr.instance.GetScenesFlyEffect(levelName);
			if(sceneFList != null)
			{
				for(int i = 0; i < sceneFList.Count; i++)
				{
					if(!PetSkillDownload.Contains(sceneFList[i]))
						PetSkillDownload.Add(sceneFList[i]);
				}
			}
			
			// Only particle paths go to the general list; effect paths stay in PetSkillDownload
			// for SkillMgr.
			AllDownloadPathList.AddRange(pathList);
		}
		GetMusicData(levelName);
	}
	
	private void LoadMusic(string levelName)
	{
		List<string> pathList = new List<string>();
		
		if(levelName.IndexOf("NS") != -1 ||
			levelName.IndexOf("AS") != -1 ||
			levelName.IndexOf("SS") != -1 ||
			levelName.IndexOf("NewPlayer") != -1 )
		{
			foreach(UsedPet pet in PetTeamManager.instance.UsingTeamData.Pet_List)
			{
				if(pet.ID == 0)
				{
					continue;
				}
				
				List<string> petPList = SceneParticleMgr.instance.GetPetMusic(pet.ID);
				if(petPList == null)
					continue;
				for(int i = 0; i < petPList.Count; i++)
				{
					if(!pathList.Contains(petPList[i]))
						pathList.Add(petPList[i]);
				}
			}
			
			List<string> sceneList = SceneParticleMgr.instance.GetScenesMusic(levelName);
			if(sceneList != null)
			{
				for(int i = 0; i < sceneList.Count; i++)
				{
					if(!pathList.Contains(sceneList[i]))
						pathList.Add(sceneList[i]);
				}
			}
			
			AllDownloadPathList.AddRange(pathList);
		}
		GetMusicData(levelName);
	}
	
	/// <summary>
	/// For the same level types as LoadParticle, gathers prefab paths for the pets in both the
	/// active and PK teams. A Pet_Model value of m01 gives Assets/CharactersData/m01.prefab. It
	/// then resets the three flags and starts the three parallel requests.
	/// </summary>
	public void GetMusicData(string levelName)
	{
		List<string> pathList = new List<string>();
		
		if(levelName.IndexOf("NS") != -1 ||
			levelName.IndexOf("AS") != -1 ||
			levelName.IndexOf("SS") != -1 ||
			levelName.IndexOf("NewPlayer") != -1 )
		{
			if(PetTeamManager.instance.UsingTeamData.Pet_List != null)
			{
				foreach(UsedPet pet in PetTeamManager.instance.UsingTeamData.Pet_List)
				{
					if(pet.ID == 0)
					{
						continue;
					}
					
					string petModel = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Model", pet.ID);
					// An empty Pet_Model field means the pet has no prefab to download.
					if(petModel == string.Empty)
						continue;
					petModel = string.Format("Assets/CharactersData/{0}.prefab", petModel);
					if(!pathList.Contains(petModel))
						pathList.Add(petModel);
				}
			}
			
			if(PetTeamManager.instance.PkTeamData.Pet_List != null)
			{
				foreach(UsedPet pet in PetTeamManager.instance.PkTeamData.Pet_List)
				{
					if(pet.ID == 0)
					{
						continue;
					}
					
					string petModel = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Model", pet.ID);
					if(petModel == string.Empty)
						continue;
					petModel = string.Format("Assets/CharactersData/{0}.prefab", petModel);
					if(!pathList.Contains(petModel))
						pathList.Add(petModel);
				}
			}
		}
		
		if(pathList.Count > 0)
		{
			AllDownloadPathList_NoUnpack.AddRange(pathList);
		}
		
		// Flags are cleared before the requests start, so only callbacks from this round can set
		// them.
		sceneObjDownFinish_Flag = false;
		scenePackDownFinish_Flag = false;
		petSkillPack_Flag = false;
		// The three requests run at the same time, and the UI is given their combined count. The
		// skill-effect request reports to SkillMgr.GetParticleData; within this class, only
		// GetPetSkillData sets the third flag.
		int objCount = Singleton<ResourceMgrEX>.instance().LoadResEX(AllDownloadPathList, new ResourceLoadCompleted(GetSceneObj), levelName, false, false);
		int unpackCount = Singleton<ResourceMgrEX>.instance().LoadResEX(AllDownloadPathList_NoUnpack, new ResourceLoadCompleted(GetSceneObjUnpack), levelName, false, true);
		int petSkillCount = Singleton<ResourceMgrEX>.instance().LoadResEX(PetSkillDownload, new ResourceLoadCompleted(SkillMgr.instance.GetParticleData), levelName, false, true);
		
		LoadDataUIMgr.instance.Open("資料載入中", objCount + unpackCount + petSkillCount);
	}
	
	/// <summary>
	/// Particle request done: any failure restarts through retryLoadLevel, and success sets its
	/// flag and records the level.
	/// </summary>
	public void GetSceneObj(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		string levelName = (string)userState;
		if(failedPath.Count > 0)
		{
			retryLoadLevel();
			return;
		}
		sceneObjDownFinish_Flag = true;
		AssetDownloadFinish(levelName);
	}
	
	/// <summary>
	/// Unpacked-asset request done: same rules as GetSceneObj, for the second flag.
	/// </summary>
	public void GetSceneObjUnpack(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		string levelName = (string)userState;
        Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, string.Format("SceneMgrEX GetSceneObj:{0}", levelName));
		
		if(failedPath.Count > 0)
		{
			retryLoadLevel();
			return;
		}
		
		scenePackDownFinish_Flag = true;
		AssetDownloadFinish(levelName);
	}
	
	public void GetPetSkillData(string levelName)
	{		
		petSkillPack_Flag = true;
		AssetDownloadFinish(levelName);
	}
	
	/// <summary>
	/// Only records the level; the flags are checked later, when _AssetDownloadFinish runs.
	/// </summary>
	private void AssetDownloadFinish(string levelName)
	{
		LoadSceneName = levelName;
	}
	
	/// <summary>
	/// Takes the recorded level and, once all three flags are set, clears them. NS01 to NS04 scenes
	/// and NewPlayer load directly; others first download their .unity3D bundle for GetScenBundle.
	/// Each call empties LoadSceneName, so if flags are still missing the name is lost until
	/// another completion sets it again.
	/// </summary>
	public void _AssetDownloadFinish()
	{
		string levelName = LoadSceneName;
		StartLoadTime = DateTime.Now;
		LoadSceneName = string.Empty;
		if(sceneObjDownFinish_Flag &&
		   scenePackDownFinish_Flag &&
		   petSkillPack_Flag
		   )
		{
			sceneObjDownFinish_Flag = false;
			scenePackDownFinish_Flag = false;
			petSkillPack_Flag = false;
			
			LoadDataUIMgr.instance.Open("場景下載完成,初始化中", new List<string>{"ScenesData\\" + levelName + ".unity3D"});
			
			if(Singleton<StringUtility>.instance().Find(levelName, "NS01") != -1 || 
				Singleton<StringUtility>.instance().Find(levelName, "NS02") != -1 || 
				Singleton<StringUtility>.instance().Find(levelName, "NS03") != -1 || 
				Singleton<StringUtility>.instance().Find(levelName, "NS04") != -1 ||
				levelName == "NewPlayer")
			{
				Application.LoadLevelAsync(levelName);
				LoadFinish(levelName, true);
			}
			else
			{
				Singleton<ResourceMgrEX>.instance().LoadResEX(new List<string>{"ScenesData\\" + levelName + ".unity3D"}, new ResourceLoadCompleted(GetScenBundle), levelName, true, true);
			}
		}
	}
	
	/// <summary>
	/// Last download step: stores the scene bundle and lowers download concurrency to 1, except for
	/// Preload. It reports the time since LoadTimeCount, clears the retry counter, starts the async
	/// load, and calls LoadFinish straight away.
	/// </summary>
	public void GetScenBundle(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		string levelName = (string)userState;
        Singleton<DebugLogger>.instance().WriteLog("AssetBundle", LogPriority.DEBUG, string.Format("SceneMgrEX GetScenBundle:{0}", levelName));
		
		if(failedPath.Count > 0)
		{
			retryLoadLevel();
			return;
		}
		
		sceneBundle = successPath["ScenesData\\" + levelName + ".unity3D"] as AssetBundleWrapper;

        if (levelName != "Preload")
		    DownloadMgr.instance().setCurDownloadMax(1);

        Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("[Download] SceneName,{0},End,TotalTime,{1}", levelName, Time.time - LoadTimeCount));
		LoadTimeCount = 0;
		RetryCount = 0;
		Application.LoadLevelAsync(levelName);
		LoadFinish(levelName, true);
	}
	
	/// <summary>
	/// Allows one automatic restart per load. The first failure raises RetryCount to 1 and calls
	/// LoadLevel again, which goes back through ADSceen. The second failure raises it to 2, resets
	/// it to 0, and shows a message asking the player to log out and check the network.
	/// </summary>
	void retryLoadLevel()
	{
		RetryCount++;
		if(RetryCount <= 1)
		{
			Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("[DownloadRetry] SceneName,{0}", curSceneName));
			LoadLevel(curSceneName, curSceneData.callback, curSceneData.userState);
		}
		else
		{
			RetryCount = 0;
			Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("[DownloadRetry] SceneName,{0},Failed", curSceneName));
			Singleton<MessageUIMgr>.instance().OpenMessage("【下載資料失敗】", "請登出遊戲\n並確保網路狀態", string.Empty);
		}
	}
}
