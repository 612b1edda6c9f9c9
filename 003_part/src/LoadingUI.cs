/*
 * Attached to "__LoadingMgr__", it keeps that object across scene loads. Each frame it polls
 * LoadingMgr to apply pending open and close requests. On AddLoadingUI it instantiates the
 * Loading_UI prefab under Camera2D.
 */
using UnityEngine;

class LoadingUI : MonoBehaviour {

void Awake() {
    DontDestroyOnLoad( GameObject.Find( "__LoadingMgr__" ) );
    Singleton<MessageUIMgr>.instance();
}
	
	// Update is called once per frame
	void Update () {
        // Open runs before Close, so when both are pending the overlay ends hidden.
        Singleton<LoadingMgr>.instance().OpenLoadingUINow();
        Singleton<LoadingMgr>.instance().CloseLoadingUINow();
	}

    void AddLoadingUI()
    {
        // The search covers the whole scene by name, so an existing overlay prevents a second
        // copy.
        if (GameObject.Find("Loading_UI") != null)
        {
            Debug.Log("[LoadingUI] Loading_UI Exist");
            return;
        }

        var ParentUI = GameObject.Find("Camera2D");
        if ( ParentUI == null ) {
            Debug.Log( "[LoadingUI] Cannot Find the Camera2D" ) ;
            return ;
        }

        Debug.Log( "[LoadingUI] AddLoadingUI" ) ;

        // Resources.Load returns null for a missing prefab, and Instantiate then throws.
        var UI = (GameObject)Instantiate(Resources.Load("Prefab/Loading_UI")) ;
        UI.name = "Loading_UI";

        UI.gameObject.transform.parent = ParentUI.gameObject.transform;

        //右邊畫面位置
        UI.gameObject.transform.localPosition = new Vector3(3000, 0, -130);

        UI.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    void OnDestroy()
    {
        // Drops a pending open request so no later frame tries to show the overlay.
        if (Singleton<LoadingMgr>.instance().bIsOpen == true)
            Singleton<LoadingMgr>.instance().bIsOpen = false;
    }
}
