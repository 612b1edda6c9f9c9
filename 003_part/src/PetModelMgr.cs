/*
 * Loads pet prefabs by id through ResourceMgrEX and returns them as an id-to-object map.
 * getPetPrefab turns each id into a prefab path, remembers it in PetPathMap, and sends a
 * RecordAPData holding the caller's callback and state through LoadResEX as user state. GetPetData
 * reads that record back, loads each asset from its AssetBundleWrapper, unloads the bundles and
 * calls the caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;
 
 /// <summary>
 /// 宠物列表prefab取得管理类
 /// </summary>
public class PetModelMgr:Singleton<PetModelMgr>
{
    
    private PetModelMgr()
    {
    }
	public void getPetPrefab( List<string> PetPrefabNameList,object userState,PetPrefabLoadCompleted callBack)
    {
        Dictionary<string, Object> PetPrefabMap = new Dictionary<string, Object>();
        // An empty list completes at once, inside this call, with an empty map and no load
        // request.
        if (PetPrefabNameList.Count == 0)
        {
            callBack(PetPrefabMap, userState);
            return;
        }
        List<string> petList = new List<string>();
        foreach (string petId in PetPrefabNameList)
        {
            // For example, id p01 becomes Assets/CharactersData/p01.prefab; the map is shared
            // across calls and keyed by id so GetPetData can look the path up again.
            PetPathMap[petId] = PetPath + petId + ".prefab";
            petList.Add(PetPath + petId + ".prefab");
        }

        RecordAPData userData = new RecordAPData();
        userData.callBack = callBack;
        userData.mID = getAPId();
        userData.userData = userState;
        userData.PetPrefabNameList = PetPrefabNameList;
        Singleton<ResourceMgrEX>.instance().LoadResEX(petList, GetPetData, userData, true, true);
    }

    /// <summary>
    /// 预设加载完毕,Dicionary:key：Path  Value：Assetbundle
    /// </summary>
    /// <param name="successPath"></param>
    /// <param name="failedPath"></param>
    /// <param name="userState"></param>
    private void GetPetData(Dictionary<string, object> successPath, List<string> failedPath, object userState)
    {
        // On any failure only a log entry is written and the caller's callback is not invoked, so
        // the caller gets no result for this request.
        if (failedPath.Count != 0)
        {
            Singleton<DebugLogger>.instance().WriteLog("PetModelMgr", LogPriority.CRITICAL, "下載寵物prefab失敗!!");
            return;
        }
        RecordAPData record = userState as RecordAPData;
        // This local map shadows the field of the same name.
        Dictionary<string,Object> PetPrefabMap = new Dictionary<string,Object>();
        List<AssetBundleWrapper> tmpUsedBundle = new List<AssetBundleWrapper>();
        //pathが戻ってくるのでロードする
        foreach (string petId in record.PetPrefabNameList)
        {
            string petPath = PetPathMap[petId];
            // Ids whose path is missing from successPath are left out of the result map.
            if (successPath.ContainsKey(petPath))
            {
				AssetBundleWrapper ab = successPath[petPath] as AssetBundleWrapper;
                // The asset is loaded by pet id from its bundle; each bundle is unloaded with
                // true once, after every pet has been loaded.
                Object o = ab.Load(petId);
                PetPrefabMap[petId] = o;
                if (!tmpUsedBundle.Contains(ab))
                    tmpUsedBundle.Add(ab);
            }
        }
        foreach (AssetBundleWrapper tmpUsed in tmpUsedBundle)
            tmpUsed.Unload(true);
        record.callBack(PetPrefabMap,record.userData);
        // The map is emptied right after the callback returns, so the callback must copy any
        // entries it wants to keep.
        PetPrefabMap.Clear();
        PetPrefabMap = null;
    }
    /// <summary>
    /// 采番
    /// </summary>
    /// <returns></returns>
    private int getAPId()
    {
        // Incremented before returning, so the first id handed out is 1.
        ApID++;
        return ApID;
    }

    /// <summary>
    /// 记录采番对应值
    /// </summary>
    class RecordAPData
    {
        public int mID;
        public PetPrefabLoadCompleted callBack;
        public object userData;
        public List<string> PetPrefabNameList;
    }

    private int ApID;
    private string PetPath = "Assets/CharactersData/";
    //当前キャラ名称,当前キャラプレハブ
    private Dictionary<string, Object> PetPrefabMap = new Dictionary<string, Object>();
    //当前キャラ名称,当前キャラパス
    private Dictionary<string, string> PetPathMap = new Dictionary<string, string>();
}
