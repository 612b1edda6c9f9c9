/*
 * Drives the startup data load as two separate callback chains through ResourceMgrEX. One chain
 * reads an index whose JSON maps table names to bundle paths, loads every listed bundle and hands
 * each table's text to StaticTableMgr and StaticTableExMgr. It then reads a character dependency
 * list, and only after that tries login and switches to the StartPage scene. The other chain reads
 * scene particle JSON into SceneParticleMgr. A failed load in either chain logs a critical message
 * and ends that chain at that step.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetBundleStart : MonoBehaviour 
{
	string AllFilePath = "Assets/JsonTxt/AllFileTxt.txt";
	string ScenesParticlePath = "Assets/ParticleData/ScenesParticle.txt";
	/// <summary>
	/// Filled by GetJsonData and walked again by GetAllJsonDataOK. Each value is a bundle path, and
	/// that path must also be a key of the second request's successPath.
	/// </summary>
	Dictionary<string, object> AllFileMap = new Dictionary<string, object>();
	Dictionary<string, object> ScenesParticleMap = new Dictionary<string, object>();

	// Use this for initialization
	void Start () 
	{
		Debug.Log("AssetBundleStart start!!!");

		int tmp = 0;

		// Both LoadRes calls only start loads. GetJsonData and GetScenesParticle run later as
		// their callbacks, and nothing here orders the two callbacks relative to each other.
		LoadDataUIMgr.instance.Open("文字列表下載中", new List<string>(){AllFilePath});
		//先把json字串存下來
		ResourceMgrEX.instance().LoadRes(new Dictionary<string, System.Type>(){{AllFilePath,typeof(string)}}, GetJsonData, "AssetBundle", out tmp,true,true);
		
		//下載粒子播放資料
		ResourceMgrEX.instance().LoadRes(new Dictionary<string, System.Type>(){{ScenesParticlePath,typeof(string)}}, GetScenesParticle, null, out tmp,true,true);
	}

	public void GetJsonData(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		Debug.Log("GetJsonData start!!! userState = "+userState);
		//檢查是否有載入失敗的assetbundle
		if(failedPath.Count > 0) //Json檔案載入失敗
		{
			DebugLogger.instance().WriteLog("AssetBundle", LogPriority.CRITICAL, "找不到AllFileTxt檔案!!");
			return;
		}
		
		//檢查是否有載入成功的assetbundle
		if( successPath.ContainsKey(AllFilePath) == false)
		{
			DebugLogger.instance().WriteLog("AssetBundle", LogPriority.CRITICAL, "載入表單資料失敗!!");
			return;
		}
		
		//取出json字串
		AssetBundleWrapper tmpAssetBundle = successPath[AllFilePath] as AssetBundleWrapper;

		// The index is read from the asset AllFileTxt.txt inside the loaded bundle.
		TextAsset tmpText = tmpAssetBundle.Load("AllFileTxt.txt") as TextAsset;
		string tmpJsonData = tmpText.text;
		AllFileMap = MiniJSON_ByUnity.Json.Deserialize(tmpJsonData) as Dictionary<string, object>;
		
		//開始抓取txt檔案
		Dictionary<string, System.Type> tmpTxtPath = new Dictionary<string, System.Type>();
		List<string> needDownloadMap = new List<string>();
		foreach(KeyValuePair<string, object> row in AllFileMap)
		{
			//沒版本號
			string tmpAssetPath = (string)row.Value;
			// Keyed by bundle path, so tables that share a bundle request it once. Keys Item and
			// Skill both mapped to a.unity3D give one entry here but two entries in
			// needDownloadMap, which only feeds the progress UI.
			tmpTxtPath[tmpAssetPath] = typeof(TextAsset);
			needDownloadMap.Add(tmpAssetPath);
		}
		
		LoadDataUIMgr.instance.Open("文字資料下載中", needDownloadMap);
		int tmp = 0;
		ResourceMgrEX.instance().LoadRes(tmpTxtPath, GetAllJsonDataOK, "AssetBundle2", out tmp,true,true);

		// Frees the index bundle while keeping assets already loaded from it. The JSON has already
		// been parsed into AllFileMap by this point.
		tmpAssetBundle.Unload(false);

		Debug.Log("GetJsonData end!!!");
	}
	
	public void GetAllJsonDataOK(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		Debug.Log("GetAllJsonDataOK Start!!!!");
		//檢查是否有載入失敗的assetbundle
		//沒版本號
		if(failedPath.Count > 0) //Json檔案載入失敗
		{
			DebugLogger.instance().WriteLog("AssetBundle", LogPriority.CRITICAL, "下載Txt檔案失敗!!");
			return;
		}
		
		// Each table lives in its bundle as "<key>.txt". A bundle shared by two tables is unloaded
		// only once, after every table has been read.
		List<AssetBundleWrapper> tmpUsedBundle = new List<AssetBundleWrapper>();
		foreach(KeyValuePair<string, object> row in AllFileMap)
		{
			//沒版本號
			AssetBundleWrapper tmpAssetBundle = successPath[(string)row.Value] as AssetBundleWrapper;
			TextAsset tmpText = tmpAssetBundle.Load(row.Key+".txt") as TextAsset;
			// The same TextAsset goes to both table managers.
			StaticTableMgr.setAssetBundleMapData(row.Key, tmpText);
			StaticTableExMgr.setAssetBundleMapData(row.Key, tmpText);
			if(!tmpUsedBundle.Contains(tmpAssetBundle))
				tmpUsedBundle.Add(tmpAssetBundle);
		}
		// Bundles are unloaded only after the loop, so no later key reads from a bundle that is
		// already unloaded.
		foreach(AssetBundleWrapper tmpUsed in tmpUsedBundle)
			tmpUsed.Unload(false);


		// Dependency data is requested only after every table is stored, so login cannot start
		// before the tables exist.
		ResourceMgrEX.instance().LoadResEX(new List<string>(){"ScenesData\\ResourcesCharacters.txt"}, GetPetData,null,true,true);
	}

	public void GetPetData(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		//檢查是否有載入失敗的assetbundle
		//沒版本號
		if(failedPath.Count != 0) //Json檔案載入失敗
		{
			DebugLogger.instance().WriteLog("AssetBundle", LogPriority.CRITICAL, "下載寵物資料失敗!");
			return;
		}

		// The result for this .txt path arrives as a string. Its JSON maps each name to a list of
		// paths, which is converted to List<string> for updateAssetBundleDepend.
		string tmpGetData = successPath["ScenesData\\ResourcesCharacters.txt"] as string;
		Dictionary<string, object> tmpResult = MiniJSON_ByUnity.Json.Deserialize(tmpGetData) as Dictionary<string,object>;
		foreach (KeyValuePair<string,object> tmpElement in tmpResult)
		{
			List<object> tmpRelativePath = tmpElement.Value as List<object>;
			List<string> tmpRelativePathList = new List<string>();
			foreach (object tmpPath in tmpRelativePath)
			{
				tmpRelativePathList.Add((string)tmpPath);
			}
			
			ResourceMgrEX.instance().updateAssetBundleDepend(tmpElement.Key, tmpRelativePathList);
		}
		// Login and the scene switch happen only on this success path. A failure in any earlier
		// step of this chain never reaches here.
		LoginController.Instance.TryLogin();

		//切換到登入畫面
		SceneMgrEX.instance().LoadLevel("StartPage", null, null);
	}

	void PrefabLoadCompleted(Dictionary<string, Object> PetDataMap, object userState)
	{
		Debug.Log("PrefabLoadCompleted!!!!!!");
		Debug.Log("1111111111111"+PetDataMap["pig1_Prefab"]);
		GameObject tmpPetPrefab = UnityEngine.Object.Instantiate(PetDataMap["pig1_Prefab"]) as GameObject;
	}
	
	void __ChangeTryLogin()
	{
	}
	
	void GetScenesParticle(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		//檢查是否有載入失敗的assetbundle
		//沒版本號
		if(failedPath.Count != 0) //Json檔案載入失敗
		{
			DebugLogger.instance().WriteLog("AssetBundle", LogPriority.CRITICAL, "下載關卡特效資料失敗!");
			return;
		}
		
		AssetBundleWrapper tmpAssetBundle = successPath[ScenesParticlePath] as AssetBundleWrapper;
		
		TextAsset tmpText = tmpAssetBundle.Load("ScenesParticle") as TextAsset;
		string tmpJsonData = tmpText.text;
		// The bundle is freed right after its text is read; parsing uses the string already taken
		// from it.
		tmpAssetBundle.Unload(false);
		
		// Unlike GetPetData, the parsed map is kept in a field. Each key's list of paths is handed
		// to SceneParticleMgr.
		ScenesParticleMap = MiniJSON_ByUnity.Json.Deserialize(tmpJsonData) as Dictionary<string, object>;
		foreach (KeyValuePair<string,object> tmpElement in ScenesParticleMap)
		{
			List<object> tmpRelativePath = tmpElement.Value as List<object>;
			List<string> tmpRelativePathList = new List<string>();
			foreach (object tmpPath in tmpRelativePath)
			{
				tmpRelativePathList.Add((string)tmpPath);
			}
			
			SceneParticleMgr.instance.SetSceneParticleInfo(tmpElement.Key, tmpRelativePathList);
		}
	}


	// Update is called once per frame
	void Update () 
	{
	
	}
}
