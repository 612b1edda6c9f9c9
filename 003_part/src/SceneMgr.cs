using UnityEngine;
using System.Collections;

/// <summary>
/// Keeps one load-finished callback per scene name; a later load of the same scene replaces the
/// earlier one.
/// </summary>
public class SceneMgr : MonoBehaviour
{
	public static SceneMgr m_intstance = null;
	public delegate void SceneLoadFinishCallBack();
	private Hashtable SceneNameMap;
	void Awake ()
	{
		m_intstance = this;
		SceneNameMap = new Hashtable ();
	}

	public void loadScene (string SceneName, SceneLoadFinishCallBack callBack)
	{
		SceneNameMap [SceneName] = callBack;
		// The callback runs from OnLevelWasLoaded, once the scene has loaded.
		Application.LoadLevel (SceneName);
	}

	IEnumerator loadAsyncScene (string SceneName, SceneLoadFinishCallBack callBack)
	{
		SceneNameMap [SceneName] = callBack;
		AsyncOperation AsyncOp = Application.LoadLevelAsync (SceneName);
		if (!AsyncOp.isDone) {
			yield return AsyncOp;
		}
	}

	/// <summary>
	/// Unity calls this after a level loads; the callback runs only if one was registered under the
	/// loaded scene's name.
	/// </summary>
	void OnLevelWasLoaded (int Level)
	{
		if (SceneNameMap.Contains (Application.loadedLevelName)) {
			((SceneLoadFinishCallBack)SceneNameMap [Application.loadedLevelName]) ();
		}
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
