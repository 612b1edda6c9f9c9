/*
 * Shows prefabs loaded from Resources under particlePathPrefix, caching the loaded asset per path
 * and counting the live instances made from it. Each public static entry point goes through the
 * lazily created Instance to a private loader, which wraps the remaining work in a Functor and
 * hands it to LoadCachedPrefab. The continuation receives the loaded prefab after its bound
 * arguments and instantiates it at a point, attached to a target, or tweening between two
 * transforms. PrefabSelfDestroy reports each destroyed instance through NotisfyPrefabDestroy,
 * which lowers the counts and drops a path's cache entry at zero. Moving prefabs keep an
 * ObjNotisfyRecord by index until their tween calls OnMovingPrefabArrive.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabMgr : MonoBehaviour {

	private static PrefabMgr _instance;

	/// <summary>
	/// Applies only to paths that already have live instances; see CheckLegalToCreate.
	/// </summary>
	private const int MAX_PREFAB_SIZE = 10;			// 同屏最大同时显示prefab数量
	private const string particlePathPrefix = "testPart/";
	/// <summary>
	/// Counted instances over all paths; raised in LoadCachedPrefab and FinishGameObjectLoading,
	/// lowered in _NotisfyPrefabDestroy.
	/// </summary>
	private int currentPrefabSize = 0;
	/// <summary>
	/// Holds the loaded prefab asset per path, not instantiated copies; an entry exists only while
	/// its path has a count in prefabInstanceTimes.
	/// </summary>
	private Dictionary<string, GameObject> prefabCache = new Dictionary<string, GameObject >();		// 粒子缓存
	private Dictionary<string, int> prefabInstanceTimes = new Dictionary<string, int> ();				// 粒子根据路径被呼出的粒子实例数量
	/// <summary>
	/// Keyed by an index from GetRecordIndex, which is also stored on the instance's
	/// MovingObjectRecord so the arrival handler can find its entry.
	/// </summary>
	private Dictionary<int ,ObjNotisfyRecord> movingObjectRecord = new Dictionary<int,ObjNotisfyRecord> ();		// 存储到达目标点时的回掉函数

	private static PrefabMgr Instance
	{
		get
		{
			// Prefers a PrefabMgr already in the scene; otherwise adds one to a holder found by
			// name or newly created and kept across scene loads.
			if( _instance == null )
			{
				_instance = (PrefabMgr)FindObjectOfType( typeof( PrefabMgr ) );
				
				if( _instance != null )
				{
					return _instance;
				}
				
				GameObject holder = GameObject.Find("__ManagedGameObject__");		// 一切被创建的Object都放在下面
				
				if( holder == null )
				{
						holder = new GameObject("__ManagedGameObject__");
						DontDestroyOnLoad(holder);
				}
	
				_instance = holder.AddComponent<PrefabMgr>();
			}
			return _instance;
		}
	}

	private bool CheckLegalToCreate(string path){
		// A path with no live instances is always allowed, so the total can pass the limit: with
		// 10 instances of A, another A is refused but a first B is created, making 11. Moving
		// prefabs skip this check.
		if (prefabInstanceTimes.ContainsKey (path) && currentPrefabSize >= MAX_PREFAB_SIZE) {
			return false;
		}
		return true;
	}


	public static void NotisfyPrefabDestroy( string path ){
		Instance._NotisfyPrefabDestroy (path);
	}

	private void _NotisfyPrefabDestroy( string path ){
		// Unknown paths are ignored, which covers an empty prefabPath and instances that outlive a
		// clear() call.
		if (prefabInstanceTimes.ContainsKey (path)) {
			prefabInstanceTimes[path] -= 1;
			currentPrefabSize -= 1;
			// When the last instance of a path goes, the cached asset is dropped and the next
			// request loads it again.
			if( prefabInstanceTimes[path] <= 0 ){
				prefabCache[path] = null;
				prefabCache.Remove( path );
				prefabInstanceTimes.Remove( path );
			}
		}
	}

	/// <summary>
	/// 显示prefab
	/// </summary>
	/// <param name="path">粒子路径</param>
	/// <param name="transform">发出的位置</param>
	/// <param name="posOffset">相对于发出位置的偏移值</param>
	/// <param name="destroyTime">prefab自动销毁时间间隔(seconds)(注意, 如果不自动销毁, 将destroyTime设为0)</param>
	/// <param name="callback">callback</param>
	public static void ShowPrefab(string path, Transform transform, Vector3 posOffset, float destroyTime, PrefabLoadedCallback callback)
	{
		Instance.loadAndShowPrefab (path, transform.position + posOffset, transform.rotation, destroyTime, callback );
	}

	/// <summary>
	/// 显示prefab
	/// </summary>
	/// <param name="path">粒子路径</param>
	/// <param name="pos">显示位置</param>
	/// <param name="rot">显示方向</param>
	/// <param name="posOffset">显示位置偏移值</param>
	/// <param name="destroyTime">prefab自动销毁时间间隔(seconds)(注意, 如果不自动销毁, 将destroyTime设为0)</param>
	/// <param name="callback">callback</param>
	public static void ShowPrefab(string path, Vector3 pos, Quaternion rot, Vector3 posOffset, float destroyTime, PrefabLoadedCallback callback)
	{
		Instance.loadAndShowPrefab (path, pos+posOffset, rot, destroyTime, callback );
	}

	private void loadAndShowPrefab(string path,  Vector3 pos, Quaternion rot, float destroyTime, PrefabLoadedCallback callback){
		// A refused request does nothing: no instance is made and the callback is not called.
		if (CheckLegalToCreate (path)) {
			Functor func = new Functor (new CallableFunction (loadAndShowPrefab_Step2), new object[] { path, pos, rot, destroyTime, callback });
			LoadCachedPrefab (path, func);
		}
	}

	// 加载完粒子之后的回掉
	private object loadAndShowPrefab_Step2(object[] args){
		string path = (string)args[0];
		Vector3 p = (Vector3)args[1];
		Quaternion q = (Quaternion)args[2];
		float destroyTime = (float)args[3];
		PrefabLoadedCallback callback = (PrefabLoadedCallback)args[4];
		// The loaded prefab sits after the five bound arguments, at index 5.
		GameObject loadedPrefab = (GameObject)args[5];

		// 在制定地点生成particle
		GameObject prefabGO = (GameObject)Instantiate (loadedPrefab, p, q);

		// PrefabSelfDestroy removes the instance after destroyTime seconds unless it is 0, and its
		// OnDestroy lowers this path's count however the instance is destroyed.
		PrefabSelfDestroy prefabDestroy = prefabGO.gameObject.AddComponent<PrefabSelfDestroy> ();
		prefabDestroy.destroyTime = destroyTime;
		prefabDestroy.prefabPath = path;
		
		// Runs after the component is added, so the caller receives an instance that is already
		// tracked.
		if (callback != null) {
			callback (prefabGO);
		}
		return null;
	}

	/// <summary>
	/// 将prefab附属到对象上
	/// </summary>
	/// <param name="path">粒子路径</param>
	/// <param name="target">需要附属的目标对象</param>
	/// <param name="destroyTime">自动销毁时间</param>
	/// <param name="callback">创建回调</param>
	public static void ShowAttachedPrefab(string path, GameObject target, float destroyTime, PrefabLoadedCallback callback)
	{
		Instance.loadAndAttachedPrefab (path, target, new Vector3(0.0f, 0.0f, 0.0f),
		                                Quaternion.identity, destroyTime, callback );
	}
	/// <summary>
	/// 将prefab附属到对象上
	/// </summary>
	/// <param name="path">粒子路径</param>
	/// <param name="target">需要附属的目标对象</param>
	/// <param name="posOffset">相对于附属对象的偏移值</param>
	/// <param name="rotation">偏移旋转</param>
	/// <param name="destroyTime">自动销毁时间</param>
	/// <param name="callback">创建回调</param>
	public static void ShowAttachedPrefab(string path, GameObject target, Vector3 posOffset, Quaternion rotation,
	                                      float destroyTime, PrefabLoadedCallback callback)
	{
		Instance.loadAndAttachedPrefab (path, target, posOffset, rotation, destroyTime, callback);
	}

	// 创建并附着到某对象, 主动销毁, 销毁时间destroyTime
	private void loadAndAttachedPrefab(string path, GameObject target, 
	                                   Vector3 posOffset, Quaternion rotation, float destroyTime, PrefabLoadedCallback callback){
		if (CheckLegalToCreate (path)) {
			Functor func = new Functor (new CallableFunction (loadAndAttachedPrefab_Step2), new object[] { 
				path, target, posOffset, rotation, destroyTime, callback });
			LoadCachedPrefab (path, func);	
		}
	}

	private object loadAndAttachedPrefab_Step2(object[] args){
		string path = (string)args [0];
		GameObject target = (GameObject)args [1];
		Vector3 posOffset = (Vector3)args [2];
		Quaternion rotation = (Quaternion)args [3];
		float destroyTime = (float)args [4];
		PrefabLoadedCallback callback = (PrefabLoadedCallback)args [5];
		GameObject loadedPrefab = (GameObject)args [6];


		// 生成particle并拴在target身上
		GameObject prefabGO = (GameObject)Instantiate (loadedPrefab);
		// Setting parent keeps the world pose, so the local values are set afterwards to place the
		// instance relative to target; scale is reset to 1 because parenting under a scaled target
		// alters local scale.
		prefabGO.gameObject.transform.parent = target.transform;
		prefabGO.gameObject.transform.localRotation = rotation;
		prefabGO.gameObject.transform.localPosition = posOffset;
		prefabGO.gameObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

		PrefabSelfDestroy prefabDestroy = prefabGO.gameObject.AddComponent<PrefabSelfDestroy> ();
		prefabDestroy.destroyTime = destroyTime;
		prefabDestroy.prefabPath = path;

		if (callback != null) {
			callback (prefabGO);
		}
		return null;
	}

	// 只是Demo...
	private void AssetBundleResLoading (string path, Functor callback)
	{
		// The load is synchronous and the Functor is called before returning, so the whole chain
		// from a Show call to the caller's callback runs inside that one call.
		GameObject result = Resources.Load (particlePathPrefix+path, typeof(GameObject)) as GameObject;
		callback.call (new object[] {result});
	}

	/// <summary>
	/// Every successful call adds one to the path count and to currentPrefabSize, whether from
	/// cache or a fresh load; the matching decrement comes from PrefabSelfDestroy.OnDestroy, or
	/// from a moving prefab's arrival with no destroy offset.
	/// </summary>
	private void LoadCachedPrefab(string path, Functor nextStep){
		GameObject result = null;
		// 加载过其实直接使用, 不再通过Resource去跑下, 这样性能会好一些. 
		if (prefabCache.ContainsKey (path)) {
			result = prefabCache[path];
			// A cache hit counts the new instance here; a miss is counted in
			// FinishGameObjectLoading.
			prefabInstanceTimes[path] += 1;
			currentPrefabSize += 1;
			nextStep.call( new object[]{result});
		}else{
			AssetBundleResLoading (path, 
                                       new Functor (new CallableFunction (FinishGameObjectLoading),
                                                    new object[]{path, nextStep}));
		}
	}

	// 加载完粒子之后的回掉
	private object FinishGameObjectLoading(object[] args){
		string path = (string)args [0];
		Functor nextStep = (Functor)args [1];

		// Follows the bound path and nextStep, at index 2.
		GameObject loadedPrefab = (GameObject)args [2];	// 加载的时候传入的...
		// Count and cache entry are stored before nextStep runs, so a callback that requests the
		// same path again gets a cache hit rather than a second Add for it.
		prefabInstanceTimes.Add (path, 1);
		currentPrefabSize += 1;
		prefabCache.Add (path ,loadedPrefab);			// 添加到cache里面
		nextStep.call (new object[]{loadedPrefab});
		return null;
	}

	/// <summary>
	/// 清除缓存的所有预设
	/// </summary>
	public static void clear()
	{
		Instance._clear ();
	}

	private void _clear(){
		// Live instances are not destroyed; their later NotisfyPrefabDestroy calls find no entry
		// and are ignored. Moving-prefab records are kept.
		prefabCache.Clear ();
		prefabInstanceTimes.Clear();

		currentPrefabSize = 0;
		
		// With the cache references gone, assets no longer referenced elsewhere can be freed.
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// 在制定位置随时间均匀移动一个prefab到目标位置上,并且该prefab朝向不变
	/// </summary>
	/// <param name="path">特效路径</param>
	/// <param name="fromTrans">目标移动的起始位置</param>
	/// <param name="fromOffset">起始位置偏移</param>
	/// <param name="toTrans">目标移动的结束位置</param>
	/// <param name="toOffset">结束位置偏移</param>
	/// <param name="rotation">特效的朝向</param>
	/// <param name="notisfyFunctor">目标到位后的回掉函数</param>
	public static void showMovingPrefab(string path, Transform fromTrans, Vector3 fromOffset,
	                                        Transform toTrans, Vector3 toOffset,
	                                        Quaternion rotation,
	                                        Functor notisfyFunctor,
	                                        ObjMovingStyle movStyle,
	                                        bool destroyWhenArrived = false, float destroyTimeOffset=0){
		Instance.LoadAndShowMovingPrefab (path, fromTrans, fromOffset,
		                                  toTrans, toOffset, rotation, notisfyFunctor, movStyle, destroyWhenArrived, destroyTimeOffset);
	}

	/// <summary>
	/// 在制定位置随时间均匀移动一个prefab到目标位置上,并且该prefab朝向不变
	/// </summary>
	/// <param name="path">特效路径</param>
	/// <param name="fromTrans">目标移动的起始位置</param>
	/// <param name="toTrans">目标移动的结束位置</param>
	/// <param name="transformOffset">偏移值</param>
	/// <param name="rotation">特效的朝向</param>
	/// <param name="notisfyFunctor">目标到位后的回掉函数</param>
	public static void showMovingPrefab(string path, Transform fromTrans, Transform toTrans,
	                                        Vector3 transformOffset,
	                                        Quaternion rotation,
	                                        Functor notisfyFunctor,
	                                        ObjMovingStyle movStyle,
	                                        bool destroyWhenArrived = false, float destroyTimeOffset=0){
		// This overload uses transformOffset for both ends of the path.
		Instance.LoadAndShowMovingPrefab (path, fromTrans, transformOffset,
		                                  toTrans, transformOffset, rotation, notisfyFunctor, movStyle, destroyWhenArrived, destroyTimeOffset);
	}

	public static void showMovingPrefab(string path, Transform fromTrans, Transform toTrans, Vector3 transformOffset,
	                                        Quaternion rotation, Functor notisfyFunctor, bool destroyWhenArrived = false, float destroyTimeOffset = 0){
		// Default style for callers that give none: linear easing, played once.
		ObjMovingStyle movStyle = new ObjMovingStyle ( 3.0f , UITweener.Method.Linear, UITweener.Style.Once, false, 0);
		Instance.LoadAndShowMovingPrefab (path, fromTrans, transformOffset, toTrans, transformOffset,
		                                  rotation, notisfyFunctor, movStyle, destroyWhenArrived, destroyTimeOffset);
	}

	private void LoadAndShowMovingPrefab(string particlePath,
	                                                 Transform fromTrans, Vector3 fromOffset,
	                                                 Transform toTrans, Vector3 toOffset,
	                                                 Quaternion prefabRotation,
	                                                 Functor notisfyFunctor, ObjMovingStyle movStyle, 
	                                     bool destroyWhenArrived, float destroyTimeGap){
		Functor func = new Functor (new CallableFunction(LoadAndShowMovingPrefab_Step2), 
		                            new object[]{particlePath, fromTrans, fromOffset, toTrans, toOffset, prefabRotation,
			notisfyFunctor, movStyle, destroyWhenArrived, destroyTimeGap});
		LoadCachedPrefab (particlePath, func);
	}
	
	private object LoadAndShowMovingPrefab_Step2(object[] args){
		string particlePath = (string)args[0];
		Transform fromTrans = (Transform)args[1];
		Vector3 fromOffset = (Vector3)args[2];
		Transform toTrans = (Transform)args[3];
		Vector3 toOffset = (Vector3)args[4];
		Quaternion prefabRotation = (Quaternion)args[5];
		Functor notisfyFunctor = (Functor)args[6];
		ObjMovingStyle movingStyle = (ObjMovingStyle)args[7];
		bool destroyWhenArrived = (bool)args[8];
		float destroyTimeOffset = (float)args[9];
		GameObject loadedPrefab = (GameObject)args[10];

		// Both the instance and its new parent start at the world origin, so the instance sits at
		// the parent's origin and the tween on parentGO alone sets where it appears.
		GameObject rootGO = (GameObject)Instantiate (loadedPrefab, new Vector3(0,0,0), prefabRotation);
		GameObject parentGO = new GameObject ("moving particle"); 
		rootGO.gameObject.transform.parent = parentGO.transform;

		// tween transform的父节点没有相对位置
		GameObject fromToGO = new GameObject ("AttachGO");
		
		// 设置from位置
		GameObject fromGo = new GameObject ("FromTransform");
		// From and to are copies taken now with offsets added, so the path does not follow later
		// movement of fromTrans or toTrans; their parent AttachGO is destroyed on arrival.
		CopyTransform (fromTrans, fromGo.transform, fromOffset);
		fromGo.transform.parent = fromToGO.transform;
		
		// 设置to位置
		GameObject toGo = new GameObject ("ToTransform");
		CopyTransform (toTrans, toGo.transform, toOffset);
		toGo.transform.parent = fromToGO.transform;

		// 对该节点添加移动tween
		TweenTransform tweenTrans = parentGO.AddComponent<TweenTransform> ();
		tweenTrans.from = fromGo.transform;
		tweenTrans.to = toGo.transform;
		tweenTrans.method = movingStyle.tweenMethod;
		tweenTrans.style = movingStyle.tweenStyle;
		tweenTrans.duration = movingStyle.tweenDuration;
		tweenTrans.steeperCurves = movingStyle.tweenSteeperCurve;
		tweenTrans.tweenGroup = movingStyle.tweenGroup;
		// The finish event is sent by method name to this manager's object, so
		// OnMovingPrefabArrive must keep that name.
		tweenTrans.callWhenFinished = "OnMovingPrefabArrive";
		tweenTrans.eventReceiver = _instance.gameObject;

		int recordIndex = GetRecordIndex ();
		// Lets OnMovingPrefabArrive find the record index and AttachGO by searching the tweened
		// object's children.
		MovingObjectRecord movingObjectRecord = rootGO.gameObject.AddComponent<MovingObjectRecord> ();
		movingObjectRecord.recordIndex = recordIndex;
		movingObjectRecord.attachGameObject = fromToGO;

		ObjNotisfyRecord notRecord = new ObjNotisfyRecord (notisfyFunctor, destroyWhenArrived, destroyTimeOffset, particlePath);
		this.movingObjectRecord.Add (recordIndex, notRecord);

		return null;
	}

	private void OnMovingPrefabArrive(TweenTransform tweenTrans){
		// 从子节点里得到notisf callback
		
		MovingObjectRecord movingObjectRecord = null;
		// The instance is a direct child of the tweened object; the first child with a record is
		// used.
		for( int i = 0; i < tweenTrans.gameObject.transform.childCount; i++ ) {
			Transform child = tweenTrans.gameObject.transform.GetChild( i ); 
			movingObjectRecord = child.gameObject.GetComponent<MovingObjectRecord>();
			if(movingObjectRecord){
				break;
			}
		}

		if (movingObjectRecord) {
			ObjNotisfyRecord notrecord = this.movingObjectRecord[movingObjectRecord.recordIndex];
			// The notify functor runs with no arguments before any cleanup.
			notrecord.notisfyFunctor.call(new object[]{});

			GameObject.Destroy(movingObjectRecord.attachGameObject);

			if(notrecord.destroyWhenArrived){
				// With no delay the count is lowered and the object destroyed here; with a delay a
				// PrefabSelfDestroy on the parent does both later, timed from its own Start, so
				// either branch lowers the count once.
				if(notrecord.destroyTimeOffset<=0){
					_NotisfyPrefabDestroy(notrecord.prefabPath);
					GameObject.Destroy(tweenTrans.gameObject);
				}else{
					PrefabSelfDestroy prefabDestroy = tweenTrans.gameObject.AddComponent<PrefabSelfDestroy> ();
					prefabDestroy.destroyTime = notrecord.destroyTimeOffset;
					prefabDestroy.prefabPath = notrecord.prefabPath;
				}
			}

			// Frees the index for reuse by GetRecordIndex.
			this.movingObjectRecord.Remove (movingObjectRecord.recordIndex);
		}
	}
	
	private void CopyTransform (Transform src, Transform tgt, Vector3 offset)
	{
		tgt.position = src.position + offset;
		tgt.rotation = src.rotation;
	}

	/// <summary>
	/// 返回一个数组中未被使用的idx
	/// </summary>
	/// <returns>The record index.</returns>
	private int GetRecordIndex(){
		int idx = 0;
		// Count keys cannot fill all Count+1 values from 0 to Count, so a free index is always
		// found: with keys 0 and 2, Count is 2 and the result is 1.
		for (; idx < movingObjectRecord.Count + 1; idx++) {
			if(!movingObjectRecord.ContainsKey(idx )){
				break;
			}
		}
		return idx;
	}

	void Start () {
	
	}
	
	void Update () {
	}

	void OnLevelWasLoaded(int level){
		// Each scene load frees assets that nothing references any more.
		Resources.UnloadUnusedAssets ();
	}
}
