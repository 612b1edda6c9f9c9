/*
 * Keeps one object alive across scene loads that asks AssetBundleMgr each frame to clean up unused
 * bundles. sceneData holds a level-load callback, the caller's state, and lists of scene objects
 * and bundles.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneControler : MonoBehaviour
{ 
    void Awake()
    {
        GameObject.DontDestroyOnLoad(this);
    }
	// Use this for initialization
	void Start () { 
	
	}
	
	// Update is called once per frame
	void Update () {
         Singleton<AssetBundleMgr>.instance().cleanUnusedAssetBundle();
	}
    void OnLevelWasLoaded(int index)
    {
    }


}
public class sceneData
{
    public LoadLevelCompleted callback;
    public List<string> sceneObj;
    public List<object> bundleList;
    public object userState;

    public sceneData(LoadLevelCompleted cb, object userObj)
    {
        callback = cb;
        userState = userObj;
        sceneObj = new List<string>();
        bundleList = new List<object>();
    }
}
