/*
 * Loads particle prefabs through ResourceMgrEX, caches each loaded object by full prefab path and
 * pools spawned instances by short name. LoadSkillObject either answers from the cache, joins a
 * load already in flight, or starts a new one. DownloadCallBack then caches the object, creates
 * its empty pool and fires every waiting callback. GetParticle reuses a pooled instance or makes a
 * new one, and SetParticle hides an instance and queues it back after one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void SkillCallBack(bool result, object userState);
class SkillMgrData
{
	public object UserData;
	public string path;
	public SkillCallBack callBack;
}

public class SkillMgr : MonoBehaviour {
    [System.NonSerialized]
    public static SkillMgr instance;
    private string sParticlePath = "Assets/ParticleData/";
    private string sParticleEditorPath = "Assets/ParticleData/";
    private Dictionary<string, object> dSkillObject = new Dictionary<string, object>();
    /// <summary>
    /// Callbacks waiting on a load, keyed by full path. A key present here means that path is still
    /// loading.
    /// </summary>
    private Dictionary<string, List<SkillMgrData>> dCallback = new Dictionary<string, List<SkillMgrData>>();
    /// <summary>
    /// Keyed by the short name, e.g. P_stg_EnergyPoint, unlike the two maps above, which use the
    /// full Assets/ParticleData/...prefab path.
    /// </summary>
    private Dictionary<string, Queue<GameObject>> dParticlesMap = new Dictionary<string, Queue<GameObject>>();

    void Start()
    {
    }

    void Awake()
    {
        instance = this;
    }
    void Update()
    {

    }

	void OnDestroy()
	{
		dSkillObject.Clear();
		dCallback.Clear();
		dParticlesMap.Clear();
	}

	/// <summary>
	/// Also drops pending callbacks, so loads still in flight are ignored when they finish and
	/// their callers never hear back.
	/// </summary>
	public void ClearCache()
	{
		OnDestroy();
	}

    public void LoadSkillObject(string path, SkillCallBack callback, object AIData, bool highPriority = true)
    {
		SkillMgrData data = new SkillMgrData(); 
		data.path = path;
		data.UserData = AIData;
		data.callBack = callback;
		// e.g. "P_stg_EnergyPoint" becomes "Assets/ParticleData/P_stg_EnergyPoint.prefab"; the
		// cache and callback maps are keyed by this full form.
		path = sParticlePath + path + ".prefab";
        if (dSkillObject.ContainsKey(path))
        {
            callback(true, AIData);            
        }
        else if (dCallback.ContainsKey(path))
        {
            // A load for this path is already under way, so this caller joins its list and is
            // answered with the rest.
            dCallback[path].Add(data);
        }
        else
        {
            dCallback.Add( path, new List<SkillMgrData>(new SkillMgrData[] { data }));
            Dictionary<string, System.Type> dWaitAdd = new Dictionary<string,System.Type>{{path, typeof(Object)}};
			int count = 0;
			Singleton<ResourceMgrEX>.instance().LoadRes(dWaitAdd,DownloadCallBack, data,out count, highPriority);
        }
    }

    void DownloadCallBack(Dictionary<string, object> successPath, List<string> failedPath, object userState)
    {
		// The user state is the SkillMgrData of the request that started the load, so its short
		// path names the asset pulled from each bundle.
		SkillMgrData skilldata = (SkillMgrData)userState;
        //成功List
        foreach (var entry in successPath)
		{
			if (this.dCallback.ContainsKey (entry.Key)) {
				AssetBundleWrapper assetBundleEX = entry.Value as AssetBundleWrapper;
				object obj = assetBundleEX.Load (skilldata.path);
				assetBundleEX.Unload (false);
				// The object is cached and its pool created before the callbacks run, so a
				// callback can call GetParticle or LoadSkillObject for this path and be served at
				// once.
				if (!dSkillObject.ContainsKey (entry.Key)) {
					dSkillObject.Add (entry.Key, obj);
				}

				if (!dParticlesMap.ContainsKey (skilldata.path)) {
					Queue<GameObject> queue = new Queue<GameObject> ();
					dParticlesMap.Add (skilldata.path, queue);
				}

				//process callback
				foreach (SkillMgrData ss in this.dCallback[entry.Key]) {
					SkillCallBack callback = ss.callBack;
					callback (true, ss.UserData);
				}

				this.dCallback.Remove (entry.Key);
			}
        }
        //失败List
        for (int i = 0; i < failedPath.Count; ++i)
        {
            if (this.dCallback.ContainsKey(failedPath[i]))
            {
                //process callback
                foreach (SkillMgrData ss in this.dCallback[failedPath[i]])
                {
                    SkillCallBack callback = ss.callBack;
					callback(false, ss.UserData);
                }

                this.dCallback.Remove(failedPath[i]);
            }
        }
    }
    // 取出一個要用的粒子
    public GameObject GetParticle(string name, bool AddBattleSC = false)
    {
        string path = sParticlePath + name + ".prefab";
        // Both a pool and a cached prefab are needed; null means the prefab was never loaded
        // through this class.
        if (!dParticlesMap.ContainsKey(name) || !dSkillObject.ContainsKey(path))
        {
            return null;
        }

        if (dParticlesMap[name].Count > 0)
        {
            GameObject tmp = dParticlesMap[name].Dequeue();
            tmp.SetActive(true);
			if(AddBattleSC)
            {
            	// Expects the pooled instance to carry a Battle component already, which it gets
            	// when it is first created with AddBattleSC set to true.
            	Battle tmpBattle = tmp.GetComponent<Battle>();
            	tmpBattle.Init();
			}
        	tmp.particleSystem.Clear();
        	tmp.particleSystem.Play();

            return tmp;
        }

        object obj = dSkillObject[path];
        // A new instance is not added to the pool here; it joins only when it is handed back
        // through SetParticle.
        GameObject g = Instantiate((Object)obj) as GameObject;
		if(AddBattleSC)
		{
        	g.AddComponent<Battle>();
        	g.GetComponent<Battle>().AIName = name;
		}
		else
		{
			g.AddComponent<SuperEnergy>();
		}
		return g;
    }
    //回收粒子
    public void SetParticle(string name, GameObject gP)
    {
        // The object is hidden at once but queued only after a one-second delay. A name with no
        // pool just logs, leaving the object inactive and untracked.
        gP.SetActive(false);
        
        if (dParticlesMap.ContainsKey(name))
        {
            StartCoroutine(PushParticles(name, gP));
            gP.transform.position = Vector3.zero;
        }
        else
        {
            Debug.Log("看到鬼 這是誰的particle " + name);
        }
    }
	
	IEnumerator PushParticles(string name, GameObject gP)
	{
        yield return new WaitForSeconds(1.0f);
        // The object may have been destroyed during the wait; in that case it is dropped rather
        // than queued.
        if (gP != null)
        {
            gP.particleSystem.Stop();
            dParticlesMap[name].Enqueue(gP);
        }
	}

	/// <summary>
	/// On a successful load, pre-fills the energy-point pool with ten hidden instances, which
	/// GetParticle can hand out one second later.
	/// </summary>
	void DownloadCompleted(bool result, object userState)
	{
	    string path = sParticlePath + "P_stg_EnergyPoint.prefab";
        if (result)
        {
            object EnergyParticle = dSkillObject[path];
            for( int i = 0; i < 10; ++i )
            {
                GameObject obj = Instantiate((Object)EnergyParticle) as GameObject;
                obj.AddComponent<SuperEnergy>();
                SetParticle("P_stg_EnergyPoint", obj);
            }
        }
	}

    public void InitPetParticle()
    {

        List<string> theList = new List<string>();
        List<string> theList2 = new List<string>();
        LoadSkillObject("P_stg_EnergyPoint", DownloadCompleted, null);
        theList2.Add("Assets/ParticleData/P_stg_TouchEffect_01_01.prefab");
        ParticleEffectMgr.InitLevelParticle(theList2);
    }

    public void GetParticleData(Dictionary<string, object> successPath, List<string> failedPath, object userState)
    {
        foreach (var entry in successPath)
        {
            AssetBundleWrapper assetBundleEX = entry.Value as AssetBundleWrapper;
            // Takes the third path segment without its extension, e.g.
            // Assets/ParticleData/P_x.prefab gives P_x, so keys need at least three segments.
            string goName = entry.Key.Split('/')[2].Split('.')[0];
            object obj = assetBundleEX.Load(goName);
            assetBundleEX.Unload(false);

            if (!dSkillObject.ContainsKey(entry.Key))
            {
                dSkillObject.Add(entry.Key, obj);
            }

            if (!dParticlesMap.ContainsKey(goName))
            {
                Queue<GameObject> queue = new Queue<GameObject>();
                dParticlesMap.Add(goName, queue);
            }
        }

        if (userState != null)
        {
            string loadSceneName = (string)userState;
            Singleton<SceneMgrEX>.instance().GetPetSkillData(loadSceneName);
        }
    }

    // 屬性相剋 用在戰鬥算式
    public float GetSelfAttrBonus(PetAttr SelfAttr, PetAttr EnemyAttr)
    {
        // Returns 1.0 unless a pair below matches. With Fire as the enemy, Wood gives 1.25 and
        // Water 0.75, and Wood and Water follow the same cycle. Gold and Dust give only 1.25, each
        // when facing the other.
        float mul = 1.0f;
        float good = 1.25f;
        float bad = 0.75f;
        switch(EnemyAttr)
        {
            case PetAttr.Fire: //火剋木 被水剋
                if( SelfAttr == PetAttr.Wood )
                {
                   mul = good;
                }
                else if( SelfAttr == PetAttr.Water)
                {
                    mul = bad;
                }
                break; 
            case PetAttr.Wood: //木剋水 被火剋
                if( SelfAttr == PetAttr.Water )
                {
                   mul = good;
                }
                else if( SelfAttr == PetAttr.Fire)
                {
                    mul = bad;
                }
                break; 
            case PetAttr.Water: //水剋火  被木剋
                if( SelfAttr == PetAttr.Fire )
                {
                   mul = good;
                }
                else if( SelfAttr == PetAttr.Wood)
                {
                    mul = bad;
                }
                break; 
            case PetAttr.Gold: //金剋土  被土剋
                if( SelfAttr == PetAttr.Dust )
                {
                    mul = good;
                }
                break; 

            case PetAttr.Dust: //土剋金   被金剋
                if( SelfAttr == PetAttr.Gold )
                {
                    mul = good;
                }
                break; 
        }
         
        return mul;
    }
}
