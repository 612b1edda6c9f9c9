/*
 * Drives startup: Start initializes the Facebook plugin, starts tracking and tries to log in. Once
 * the login check returns true, Update runs one stage per frame: it opens the loading UI and loads
 * version data, then starts the resource manager when versions are ready, then loads the StartPage
 * scene when resources are ready.
 */
using UnityEngine;

public class PlatformLoginControl : MonoBehaviour {
    
	/// <summary>
	/// Each flag is cleared when its stage starts, so every stage runs only once.
	/// </summary>
	bool goToInitVerMgr = true;
	bool goToInitResmgr = true;
	bool goToStart = true;
	// Use this for initialization
	void Awake () {
		NetworkCompleteFunction.Instance.ToString ();
		AppLogReport.Initialize();
	}
    void Start()
    {
        FacebookAndroid.init(true);

        Partytrack.start(0, "YOUR_PARTYTRACK_APP_KEY");

        LoginController.Instance.TryLogin();
    }

	// Update is called once per frame
	void Update () {

        if (LoginController.Instance.CheckLoginResult())
        {

            if (goToInitVerMgr)
            {
                UnityEngine.Debug.Log("---------- init verMgr");
                Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty, null);
                goToInitVerMgr = false; VersionMgr.instance ().initVersionData ();
            }
            else if (goToInitResmgr && VersionMgr.instance ().isReady)
            {
                UnityEngine.Debug.Log("---------- init resMgr");
                goToInitResmgr = false; Singleton<ResourceMgrEX>.instance ().init ();
            }
            else if (goToStart && Singleton<ResourceMgrEX>.instance().isReady)
            {
                UnityEngine.Debug.Log("---------- all ready");
                goToStart = false;
                Singleton<SceneMgrEX>.instance ().LoadLevel ("StartPage", null, null);
            }
        }

	}
}
