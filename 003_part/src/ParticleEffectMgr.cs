/*
 * Spawns pooled particle effects from prefabs loaded by path, in three modes: placed at a
 * position, parented to a target, or tweened between two transforms with a notification on
 * arrival. Static entry points route to one lazily created instance. Each request becomes a
 * ParticleMgrData queued under its full prefab path in that mode's pending dictionary, and only
 * the first request for a path starts a load. LoadCachedParticle either dispatches at once from
 * particleCache or waits for ResourceMgrEX to call DownloadCallBack. The mode's _2 method then
 * drains every pending request, taking instances from GetParticle's per-path pool and answering
 * each callback with the instance or null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ParticleEffectMgr : MonoBehaviour {

    #region æ­æ¾ç¹æç¸å³

    private const string particlePathPrefix = "Assets/ParticleData/";
    private const string sParticleEditorPath = "Assets/ParticleData/";
	
	
    private static ParticleEffectMgr _instance;

    /// <summary>
    /// Resolves in order: an existing component anywhere in the scene, else a new component on the
    /// "__ManagedGameObject__" object, which is created and kept across scene loads if absent.
    /// Unity's overloaded null check also treats a destroyed instance as missing, so a replacement
    /// is made after OnDestroy.
    /// </summary>
    static ParticleEffectMgr Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ParticleEffectMgr)) as ParticleEffectMgr;
                if (_instance)
                    return _instance;

                GameObject go = GameObject.Find("__ManagedGameObject__");
                if (go == null)
                {
                    go = new GameObject("__ManagedGameObject__");
                    DontDestroyOnLoad(go);
                }
                _instance = go.AddComponent<ParticleEffectMgr>();
            }
            return _instance;
        }
    }
	
    /// <summary>
    /// Loaded prefabs keyed by full path. The field is static, so it outlives any one manager
    /// instance and is emptied only by ClearCache.
    /// </summary>
    private static Dictionary<string, ParticleSystem> particleCache = new Dictionary<string, ParticleSystem>();
	
	public static void ClearCache()
	{
		Instance._ClearCache();
	}
	
	/// <summary>
	/// Empties the prefab cache, the pools and the pending request lists. Instances already spawned
	/// in the scene are not destroyed here.
	/// </summary>
	private void _ClearCache()
	{
		particleCache.Clear();
        dParticlesMap.Clear();
        dParticlesCount.Clear();
        dParticlesAlive.Clear();
        dParticleData.Clear();
        dAttachedData.Clear();
        dMoveData.Clear();
	}
    /// <summary>
    /// The effect appears at the transform's position plus the world offset, with the transform's
    /// rotation, but is not parented to it.
    /// </summary>
    public static void ShowParticle(string path, Transform transform, Vector3 posOffset,float destroyTime , ParticleCallBack callBack = null, object userType = null)
    {
        Instance.loadAndShowParticle(path,transform.position + posOffset,transform.rotation,destroyTime,callBack,userType);
    }
	
	public static void ShowParticle(string path, Vector3 pos, Quaternion rot, Vector3 posOffset,float destroyTime , ParticleCallBack callBack = null, object userType = null)
    {
        Instance.loadAndShowParticle(path,pos + posOffset,rot,destroyTime,callBack,userType);
    }
	
	/// <summary>
	/// Attaches at zero local offset. The destroy time is handed to the instance's SelfDestroy
	/// component.
	/// </summary>
	public static void ShowAttachedParticle(string path, GameObject target,float destroyTime, ParticleCallBack callBack = null, object userType = null)
    {
        Instance.loadAndAttachedParticle(path,target,new Vector3(0f,0f,0f),Quaternion.identity,destroyTime,callBack,userType);
    }

    public static void ShowAttachedParticle(string path, GameObject target, Vector3 locOffset, Quaternion rotation,float destroyTime, ParticleCallBack callBack = null, object userType = null)
    {
        Instance.loadAndAttachedParticle(path, target, locOffset, rotation, destroyTime, callBack, userType);
    }



    /// <summary>
    /// The default type 0 has no dispatch case, so InitParticle only fills the cache. A path
    /// already cached dispatches synchronously, before the caller returns. path is the cache key,
    /// while originalPath is the bare name passed to the asset bundle's Load.
    /// </summary>
    private void LoadCachedParticle(string path, string originalPath, int type = 0)
    {
        // 1: type   Show
        // 2: type   Attachted
        // 3: type   Moving

        if (particleCache.ContainsKey(path))
        {
            DownloadCallBack_1(type, path);
            return;
        }

        CallbackData data = new CallbackData(path,  originalPath, type);
        ResourceMgrEX resMgr = Singleton<ResourceMgrEX>.instance();
        int seqID;
        Dictionary<string, System.Type> resType = new Dictionary<string, System.Type>();
        resType.Add(path, typeof(Object));
        // The request's CallbackData travels as user state, so DownloadCallBack knows which path,
        // asset name and mode it belongs to.
        resMgr.LoadRes(resType, DownloadCallBack, data, out seqID,false,true);
    }

    private void DownloadCallBack(Dictionary<string, object> successPath, List<string> failedPath, object userState)
    {
        CallbackData data = (CallbackData)userState;
        ParticleSystem prefab = null;

        // Each loaded bundle is queried for the bare asset name and then unloaded with false,
        // which keeps the loaded prefab alive. If several entries succeed, the last one's result
        // is kept.
        foreach (KeyValuePair<string, object> pair in successPath)
        {
            AssetBundleWrapper resInBundle = pair.Value as AssetBundleWrapper;

            // load from file 
            Object obj = resInBundle.Load(data.OriginalPath, typeof(ParticleSystem));
            resInBundle.Unload(false);

            prefab = obj as ParticleSystem;
        }

        // On failure the pending requests for this path are answered with null and their list is
        // removed.
        if (prefab == null)
        {
            Singleton<DebugLogger>.instance().WriteLog("ParticleEffectManager", LogPriority.CRITICAL,
                string.Format("Particle Load Failure: {0} , please check the resouce exist and make sure it is ParticleSystem", data.Path));
            DownloadCallBack_1(data.Type, data.Path);
            return;
        }

        // Guarded because a path can be loaded twice, for example by a preload and a show request
        // both in flight.
        if (!particleCache.ContainsKey(data.Path))
        {
            particleCache.Add(data.Path, prefab);
        }

        DownloadCallBack_1(data.Type, data.Path);
    }

    private void DownloadCallBack_1(int Type,string path)
    {
        switch (Type)
        {
            case 1:
                    loadAndShowParticle_2(path);
                break;
            case 2:
                    loadAndAttachedParticle_2(path);
                break;  
            case 3:
                    LoadAndShowMovingParticle_2(path);
                break;
        }
    }

    /// <summary>
    /// An empty path returns without queuing anything, so the callback is never invoked.
    /// </summary>
    private void loadAndShowParticle(string path, Vector3 pos, Quaternion rot , float destroyTime, ParticleCallBack callBack, object userType)
    {
        if (path == string.Empty)
        {
            return;
        }

        loadAndShowParticle_1(path, pos, rot, destroyTime, callBack, userType);
    }

    private void loadAndShowParticle_1(string path, Vector3 pos, Quaternion rot, float destroyTime, ParticleCallBack callBack, object userType)
    {
        string namePath = path;
        // Turns a bare name like "Fire" into "Assets/ParticleData/Fire.prefab", which keys the
        // pending list, the cache and the pool.
        path = sParticleEditorPath + path + ".prefab";
        ParticleMgrData data = new ParticleMgrData();
		data.callback = callBack;
        data.userData = userType;
        data.destroyTime = destroyTime;
        data.pos = pos;
        data.rot = rot;
        // A later request for a path that is already loading is only appended. The single load in
        // flight serves the whole list.
        if (dParticleData.ContainsKey(path))
        {
            dParticleData[path].Add(data);
        }
        else
        {
            dParticleData.Add(path, new List<ParticleMgrData>() { data });
            LoadCachedParticle(path,namePath, 1);
        }
    }

    private void loadAndShowParticle_2(string path)
    {
        if (particleCache.ContainsKey(path))
        {
            foreach (ParticleMgrData data in dParticleData[path])
            {
                // Each request takes its own instance, so a large batch can exhaust the
                // ten-instance cap and later requests receive null.
                ParticleSystem ps = GetParticle(path);

                if (ps != null)
                {
                    // localPosition acts as a world position here, because pooled and freshly
                    // instantiated instances have no parent.
                    ps.gameObject.transform.localPosition = data.pos;
                    // Identity means "leave as is", so a pooled instance keeps the rotation it had
                    // last time.
                    if (data.rot != Quaternion.identity)
                    {
                        ps.gameObject.transform.localRotation = data.rot;
                    }
                    // GetParticle adds SelfDestroy to every instance it creates, so this lookup
                    // finds one.
                    SelfDestroy compSelf = ps.gameObject.GetComponent<SelfDestroy>();
                    compSelf.destroyTime = data.destroyTime;
                }
				
				// The callback fires even when no instance was available, and then receives null.
				if (data.callback != null) {
					data.callback(ps, data.userData);
				}
			}
            // Removing the list lets the next request for this path start a new dispatch.
            dParticleData.Remove(path);
		} else {
            foreach (ParticleMgrData data in dParticleData[path])
            {
                if (data.callback != null)
                {
                    data.callback(null, data.userData);
                }
            }
            dParticleData.Remove(path);
		}
		
	}
	
	private void loadAndAttachedParticle(string path, GameObject target,Vector3 posOffset, Quaternion rotation,float destroyTime, ParticleCallBack callBack, object userType)
    {
        if (path == string.Empty)
        {
            return;
        }

        loadAndAttachedParticle_1(path, target, posOffset, rotation, destroyTime, callBack, userType);
    }

    private void loadAndAttachedParticle_1(string path, GameObject target, Vector3 posOffset, Quaternion rotation, float destroyTime, ParticleCallBack callBack, object userType)
    {
        string namePath = path;
        path = sParticleEditorPath + path + ".prefab";

        ParticleMgrData data = new ParticleMgrData();
        data.callback = callBack;
        data.userData = userType;
        data.destroyTime = destroyTime;
        data.pos = posOffset;
        data.rot = rotation;
		data.target = target;
		if (dAttachedData.ContainsKey(path))
        {
            dAttachedData[path].Add(data);
        }
        else
        {
            dAttachedData.Add(path, new List<ParticleMgrData>() { data });
            LoadCachedParticle(path,namePath, 2);
        }

    }

	private void loadAndAttachedParticle_2(string path)
    {
        if (particleCache.ContainsKey(path))
        {
            foreach (ParticleMgrData data in dAttachedData[path])
            {
				// A target destroyed while loading is skipped entirely, and that request's
				// callback is not invoked.
				if (data.target == null) {
					continue;
				}
				
                ParticleSystem ps = GetParticle(path);
				if (ps != null) {
                    // Parented to the target so the effect follows it. The offset is local, and
                    // scale is reset to one so a pooled instance does not keep an old scale.
                    ps.gameObject.transform.parent = data.target.transform;
                    ps.gameObject.transform.localPosition = data.pos;
					ps.gameObject.transform.localScale = new Vector3(1f,1f,1f);

                    SelfDestroy compSelf = ps.gameObject.GetComponent<SelfDestroy>();
                    compSelf.destroyTime = data.destroyTime;
                }
                if (data.callback != null)
                {
                    data.callback(ps, data.userData);
                }
            }
            dAttachedData.Remove(path);
		} else {
            foreach (ParticleMgrData data in dAttachedData[path])
            {
                if (data.callback != null)
                {
                    data.callback(null, data.userData);
                }
            }
            dAttachedData.Remove(path);
		}
		
	}

    #endregion
    /// <summary>
    /// Root objects of moving effects. Entries leave the list on immediate arrival cleanup or
    /// through clearAllMovingParticle.
    /// </summary>
    private List<GameObject> MovingParticleList = new List<GameObject>();
    public static void clearAllMovingParticle()
	{
		Instance._clearAllMovingParticle();
	}
	
    /// <summary>
    /// For each root, the child carrying ParticleRecord is detached and handed to its SelfDestroy,
    /// and the "AttachGO" holding its tween endpoints is destroyed; then the root itself is
    /// destroyed. Null entries left by roots destroyed elsewhere are only passed to Destroy.
    /// </summary>
    private void _clearAllMovingParticle()
    {
        for (int i = 0; i < MovingParticleList.Count; i++)
        {
            ParticleRecord os = null;
            if (MovingParticleList[i] != null)
            {
                for (int j = 0; j < MovingParticleList[i].transform.childCount; j++)
                {
                    Transform trans = MovingParticleList[i].transform.GetChild(j);
                    os = trans.gameObject.GetComponent<ParticleRecord>();
                    if (os)
                    {
                        trans.transform.parent = null;
                        trans.gameObject.GetComponent<SelfDestroy>().SetParticel();
                        Destroy(os.attachGameObject);
                        break;
                    }
                }
            }
            Destroy(MovingParticleList[i]);
        }
        MovingParticleList.Clear();
    }
     /// <summary>
     /// Arrival notifications keyed by the index stored in each moving effect's ParticleRecord.
     /// Filled when a moving effect spawns and read back in OnMovingParticleArrive.
     /// </summary>
     private static Dictionary<int, NotisfyRecord> movingParticleRecord = new Dictionary<int, NotisfyRecord>();

    public static void showMovingParticle(string particlePath, Transform fromTrans, Vector3 fromOffset, Transform toTrans, Vector3 toOffset, Quaternion particleRotate, GameObject notifyObj, string notiyFuncName, MovingStyle movStyle, 
        bool destroyWhenArrived = false, float destroyOffset = 0f, ParticleCallBack callBack = null, object userType = null)
    {
        Instance.LoadAndShowMovingParticle(particlePath, fromTrans, fromOffset, toTrans, toOffset, particleRotate, notifyObj, notiyFuncName, movStyle, destroyWhenArrived, destroyOffset,callBack,userType);
    }

    public static void showMovingParticle(string particlePath, Transform fromTrans, Transform toTrans, Vector3 transformOffset, Quaternion particleRotate, GameObject notifyObj, string notiyFuncName, MovingStyle movStyle,
        bool destroyWhenArrived = false, float destroyOffset = 0f, ParticleCallBack callBack = null, object userType = null)
    {
        // The single offset is applied to both endpoints.
        Instance.LoadAndShowMovingParticle(particlePath, fromTrans, transformOffset, toTrans, transformOffset, particleRotate, notifyObj, notiyFuncName, movStyle, destroyWhenArrived, destroyOffset, callBack, userType);
    }

    public static void showMovingParticle(string particlePath, Transform fromTrans, Transform toTrans, Vector3 transformOffset, Quaternion particleRotate, GameObject notifyObj, string notiyFuncName,
        bool destroyWhenArrived = false, float destroyOffset = 0f, ParticleCallBack callBack = null, object userType = null)
    {
        // Default style: half a second, linear, played once, steeper curves off, group 0.
        MovingStyle movStyle = new MovingStyle(0.5f, UITweener.Method.Linear, UITweener.Style.Once, false, 0);
        Instance.LoadAndShowMovingParticle(particlePath, fromTrans, transformOffset, toTrans, transformOffset, particleRotate, notifyObj, notiyFuncName, movStyle, destroyWhenArrived, destroyOffset, callBack, userType);
    }

    /// <summary>
    /// Snapshots the world pose at spawn time, so the tween endpoints do not follow the source or
    /// destination if they move later.
    /// </summary>
    private void CopyTransform(Transform src, Transform tgt, Vector3 offset)
    {
        tgt.position = src.position + offset;
		tgt.rotation = src.rotation;
    }
	
	private void LoadAndShowMovingParticle(string particlePath, Transform fromTrans, Vector3 fromOffset, Transform toTrans, Vector3 toOffset, Quaternion particleRotate, GameObject notifyObj, string notiyFuncName, MovingStyle movStyle,
        bool destroyWhenArrived = false, float destroyTimeGap = 0f, ParticleCallBack callBack = null, object userType = null)
    {
        if (particlePath == string.Empty)
        {
            return;
        }

        LoadAndShowMovingParticle_1(particlePath, fromTrans, fromOffset, toTrans, toOffset, particleRotate, notifyObj, notiyFuncName, movStyle, destroyWhenArrived, destroyTimeGap, callBack, userType);
    }

    private void LoadAndShowMovingParticle_1(string particlePath, Transform fromTrans, Vector3 fromOffset, Transform toTrans, Vector3 toOffset, Quaternion particleRotate, GameObject notifyObj, string notiyFuncName, MovingStyle movStyle,
        bool destroyWhenArrived , float destroyTimeGap, ParticleCallBack callBack, object userType)
    {
        string namePath = particlePath;
        particlePath = sParticleEditorPath + particlePath + ".prefab";
        ParticleMgrData data = new ParticleMgrData();
		data.callback = callBack;
        data.userData = userType;
        data.destroyTime = destroyTimeGap;
        data.rot = particleRotate;

		data.fromTrans = fromTrans;
        data.pos = fromOffset;
		data.toTrans = toTrans;
        data.toOffset = toOffset;
		data.target = notifyObj;
		data.notiyFuncName = notiyFuncName;
        data.movStyle = movStyle;
        data.destroyWhenArrived = (destroyWhenArrived);
        if (dMoveData.ContainsKey(particlePath))
        {
            dMoveData[particlePath].Add(data);
        }
        else
        {
            dMoveData.Add(particlePath, new List<ParticleMgrData>() { data });
            LoadCachedParticle(particlePath, namePath, 3);
        }

    }
    private void LoadAndShowMovingParticle_2(string path)
    {
        if (particleCache.ContainsKey(path))
        {
            foreach (ParticleMgrData data in dMoveData[path])
            {
                ParticleSystem ps = GetParticle(path);

                if (ps != null)
                {
                    // Zeroed while unparented and kept when reparented, so the effect sits at the
                    // root's origin and moves with it.
                    ps.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                    GameObject root = new GameObject("moving particle");
                    MovingParticleList.Add(root);
                    ps.gameObject.transform.parent = root.transform;
                    // "AttachGO" holds both endpoint objects so they can be destroyed together on
                    // arrival.
                    GameObject record = new GameObject("AttachGO");

                    GameObject fromObject = new GameObject("FromTransform");

                    CopyTransform(data.fromTrans, fromObject.transform, data.pos);
                    fromObject.transform.parent = record.transform;

                    GameObject toObject = new GameObject("ToTransform");
                    CopyTransform(data.toTrans, toObject.transform, data.toOffset);
                    toObject.transform.parent = record.transform;
                    // The root was just created, so this lookup finds nothing and the component is
                    // always added.
                    TweenTransform tween = root.GetComponent<TweenTransform>();
                    if (tween == null)
                    {
                        tween = root.AddComponent<TweenTransform>();
                    }
                    tween.from = fromObject.transform;
                    tween.to = toObject.transform;
                    tween.method = data.movStyle.tweenMethod;
                    tween.style = data.movStyle.tweenStyle;
                    tween.duration = data.movStyle.tweenDuration;
                    tween.steeperCurves = data.movStyle.tweenSteeperCurve;
                    tween.tweenGroup = data.movStyle.tweenGroup;
                    // On finish, the tween sends this message to the manager's own GameObject,
                    // which runs OnMovingParticleArrive.
                    tween.callWhenFinished = "OnMovingParticleArrive";
                    tween.eventReceiver = _instance.gameObject;

                    int index = GetRecordIndex();
                    // A pooled instance may already carry a ParticleRecord. It is overwritten with
                    // the new index and endpoint holder.
                    ParticleRecord parRecord = ps.gameObject.GetComponent<ParticleRecord>();
                    if (parRecord == null)
                    {
                        parRecord = ps.gameObject.AddComponent<ParticleRecord>();
                    }
                    parRecord.particleIndex = index;
                    parRecord.attachGameObject = record;
                    NotisfyRecord nRecord = new NotisfyRecord(data.target, data.notiyFuncName, data.destroyWhenArrived, data.destroyTime);
                    // Dictionary.Add throws on a used key; GetRecordIndex supplies a free one.
                    movingParticleRecord.Add(index, nRecord);
                }

                if (data.callback != null)
                {
                    data.callback(ps, data.userData);
                }
            }
            dMoveData.Remove(path);

        }
        else
        {
            foreach (ParticleMgrData data in dMoveData[path])
            {
                if (data.callback != null)
                {
                    data.callback(null, data.userData);
                }
            }
            dMoveData.Remove(path);
        }
    }
    /// <summary>
    /// Finds the particle under the finished root by its ParticleRecord and looks up its
    /// notification by index; the indexer throws if that index is absent. The notify object
    /// receives SendMessage with the stored function name, and then the endpoints are destroyed.
    /// </summary>
    private void OnMovingParticleArrive(TweenTransform tweenTrans)
    {
        ParticleRecord os = null;
        Transform par = null;
        for (int i = 0; i < tweenTrans.gameObject.transform.childCount; i++)
        {
            par = tweenTrans.gameObject.transform.GetChild(i);
            os = par.gameObject.GetComponent<ParticleRecord>();
            if (os)
            {
                break;
            }
        }
        if (os)
        {
            NotisfyRecord record = movingParticleRecord[os.particleIndex];

            if (record.gameObject != null)
            {
                record.gameObject.SendMessage(record.notisfyName);
            }
            Destroy(os.attachGameObject);
            // Without destroyWhenArrived, the root and particle stay where they arrived and remain
            // in MovingParticleList until clearAllMovingParticle.
            if (record.destroyWhenArrived)
            {
                // A zero or negative delay tears down at once: the root leaves the list, the
                // particle is detached and passed to its SelfDestroy, and the root is destroyed. A
                // positive delay instead adds a SelfDestroy to the root with that time and the
                // particle as its child.
                if (record.destroyTimeOffset <= 0f)
                {
                    if (MovingParticleList.Contains(tweenTrans.gameObject))
                    {
                        MovingParticleList.Remove(tweenTrans.gameObject);
                    }
                    par.transform.parent = null;
                    Destroy(tweenTrans.gameObject);
                    par.gameObject.GetComponent<SelfDestroy>().SetParticel();
                }
                else
                {
                    SelfDestroy selfDes = tweenTrans.gameObject.AddComponent<SelfDestroy>();
                    selfDes.isDestory = true;
                    selfDes.destroyTime = record.destroyTimeOffset;
                    selfDes.Child = par;
                }
            }
            // Frees the index for reuse by GetRecordIndex.
            movingParticleRecord.Remove(os.particleIndex);
        }
    }
    /// <summary>
    /// Returns the smallest non-negative index not in use. Checking 0 through Count is enough,
    /// since Count keys cannot fill Count + 1 slots. For example, keys {0, 1, 3} give 2, and keys
    /// {0, 1, 2} give 3.
    /// </summary>
    private int GetRecordIndex()
    {
        int i = 0;
        for (; i < movingParticleRecord.Count + 1; i++)
        {
            if (!movingParticleRecord.ContainsKey(i))
            {
                return i;
            }
        }
        return i;
    }

    #region Initing

    public static void InitLevelParticle(List<string> paths)
    {
        Instance.InitParticle(paths);
    }

    private void InitParticle(List<string> paths)
    {
        InitParticle_1(paths);
    }

    private void InitParticle_1(List<string> paths)
    {
        for (int i = 0; i < paths.Count; i++)
        {
            // Takes the third path segment up to its first dot, so
            // "Assets/ParticleData/Fire.prefab" gives "Fire". A path with fewer than three
            // segments throws.
            string namePath = paths[i].Split('/')[2].Split('.')[0];
            LoadCachedParticle(paths[i], namePath);
        }
    }
  
    #endregion

    #region  particles


    /// <summary>
    /// Pool per full path: dParticlesMap queues idle instances, dParticlesCount counts instances
    /// created, and dParticlesAlive lists them, idle ones included, for pruning.
    /// </summary>
    private static Dictionary<string, Queue<ParticleSystem>> dParticlesMap = new Dictionary<string, Queue<ParticleSystem>>();
    private static Dictionary<string, int> dParticlesCount = new Dictionary<string, int>();
    private static Dictionary<string, List<ParticleSystem>> dParticlesAlive = new Dictionary<string, List<ParticleSystem>>();
    
    //è°ç¨è¯ªæ¯åï¼å³ç²å­æ¾åº
    public static void SetParticle(string path, ParticleSystem p)
    {
        Instance.SetParticle_1(path, p);
    }
    /// <summary>
    /// Stops, deactivates and detaches the instance. It is queued only if the pool already knows
    /// the path, so an unknown path leaves it inactive in the scene outside the pool.
    /// </summary>
    private void SetParticle_1(string path, ParticleSystem p)
    {
        p.Stop();
        p.gameObject.SetActive(false);
        p.gameObject.transform.parent = null;
        if (dParticlesMap.ContainsKey(path))
        { 
            dParticlesMap[path].Enqueue(p);
        }
    }

    /// <summary>
    /// An idle instance is reused first, reactivated with its create time reset and set playing.
    /// Otherwise a new one is instantiated from the cached prefab, which must be present, up to ten
    /// instances per path counting idle ones. At the cap it returns null.
    /// </summary>
    private ParticleSystem GetParticle(string path)
    {
        ParticleSystem effect = null;
        if (dParticlesMap.ContainsKey(path) && dParticlesMap[path].Count != 0)
        {
            effect = dParticlesMap[path].Dequeue();
            effect.gameObject.SetActive(true);
            effect.GetComponent<SelfDestroy>().SetCreateTime();
            effect.Play();
            
        }
        else
        {
            if (dParticlesCount.ContainsKey(path))
            {
                // At the cap, destroyed instances are pruned and the count reset before checking
                // again. For example, with 10 counted and 3 destroyed, the count becomes 7, then 8
                // for the new instance.
                if (dParticlesCount[path] >= 10)
                {
                    dParticlesAlive[path].RemoveAll(p => p == null);
                    dParticlesCount[path] = dParticlesAlive[path].Count;
                }
                if (dParticlesCount[path] >= 10)
                {
                    return effect;
                }
                dParticlesCount[path]++;
            }
            else
            {
                dParticlesCount.Add(path, 1);
                Queue<ParticleSystem> temp = new Queue<ParticleSystem>();
                dParticlesMap.Add(path, temp);
                dParticlesAlive.Add(path, new List<ParticleSystem>());
            }
            ParticleSystem pre = particleCache[path];
            effect = (ParticleSystem)(GameObject.Instantiate(pre));
            // SelfDestroy is given the full path, the same key this pool uses.
            SelfDestroy selfDestroy = effect.gameObject.AddComponent<SelfDestroy>();
            selfDestroy.SetPathName(path);
            dParticlesAlive[path].Add(effect);
        }
        return effect;
    }

    #endregion

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Only the per-instance pending lists are dropped. The static cache, pools and arrival records
    /// remain for the next instance.
    /// </summary>
    void OnDestroy()  
    {
        dParticleData.Clear();
        dParticleData = null;
        dAttachedData.Clear();
        dAttachedData = null;
        dMoveData.Clear();
        dMoveData = null;
    }  	

    private Dictionary<string, List<ParticleMgrData>> dParticleData = new Dictionary<string, List<ParticleMgrData>>();
    private Dictionary<string, List<ParticleMgrData>> dAttachedData = new Dictionary<string, List<ParticleMgrData>>();
    private Dictionary<string, List<ParticleMgrData>> dMoveData = new Dictionary<string, List<ParticleMgrData>>();

    


}

/// <summary>
/// One pending request, with fields shared across modes. pos is a world position when showing, a
/// local offset when attaching and the start offset when moving. target is the parent when
/// attaching and the notify object when moving. destroyTime is the SelfDestroy time, or the delay
/// after arrival for moving effects.
/// </summary>
class ParticleMgrData
{
	//ç¹æåæè°
    public ParticleCallBack callback;
	//ç¨æ·æ°æ®ï¼ç¨äºè°ç¨åè°ç¨
	public object userData;
	//æ¶é´
	public float destroyTime;
	//ä½ç½®
	public Vector3 pos;
	//æè½¬
	public Quaternion rot;
	
	//ç®æ ç©ä½
	public GameObject target;
	public Transform fromTrans;
    //ç¶åå§æç»éç¹åç§»
    public Vector3 toOffset;

	public Transform toTrans;
	//å®ç¾çå½æ°å
	public string notiyFuncName;
	//ä½ç§»æ¹å¼
	public MovingStyle movStyle;

	public bool destroyWhenArrived;
}
