/*
 * Keeps the loading overlay's requested state in flags, so OpenLoadingUI and CloseLoadingUI can be
 * called from anywhere. The flags are applied in OpenLoadingUINow and CloseLoadingUINow, which
 * LoadingUI calls each frame. The constructor makes sure a "__LoadingMgr__" GameObject exists,
 * attaches LoadingUI to it and asks it by SendMessage to build the overlay. The overlay is shown
 * or hidden by moving it on or off screen, not by deactivating it.
 */
using UnityEngine;
using System;

public class LoadingMgr : Singleton<LoadingMgr> {

    public bool bIsOpen = false;
    public bool IsCloseLoadingUI = false;

    public string IsOpenLoadingUIText = string.Empty;

    LoadingMgr() {
        PrintLog("[LoadingMgr] initialize");

        var mgrGO = GameObject.Find("__LoadingMgr__") ;
        if ( mgrGO == null ) {
            mgrGO = new GameObject("__LoadingMgr__") ;
        }
        // LoadingUI's Awake runs during AddComponent, which marks this object to survive scene
        // loads.
        mgrGO.AddComponent<LoadingUI>() ;

        RegisterEvent();
    }

    /// <summary>
    /// The body is empty, so every log call in this class produces no output.
    /// </summary>
    public void PrintLog( string Msg ) {
    }

	public void RegisterEvent()
	{
        PrintLog("[LoadingMgr] RegisterEvent") ;

        PushUIToCamera();
	}

    void PushUIToCamera()
	{
        PrintLog("[LoadingMgr] PushUIToCamera");
        GameObject Sender = GameObject.Find("__LoadingMgr__") ;
        // SendMessage reaches AddLoadingUI on the attached LoadingUI. If Find returns null, this
        // line throws.
        Sender.SendMessage("AddLoadingUI") ;
    }

    public void OpenLoadingUI(string EventName = "", object[] args = null)
    {
        PrintLog("[LoadingMgr] OpenLoadingUI");
        PrintLog(Singleton<StringUtility>.instance().GetCallStack());
        
        bIsOpen = true;
        // Default text when no argument is given. A non-string args[0] throws on the cast.
        String Text = "與網路連線中\n請耐心等候";
        if ( args != null && args.Length > 0 ) {
            Text = (string)args[0] ;
        }
        IsOpenLoadingUIText = Text;
    }

    //在主執行續上執行
    public void OpenLoadingUINow()
    {
        // Consumes the request flag, so several OpenLoadingUI calls between frames show the
        // overlay once, with the latest text.
        if (bIsOpen == false)
	    {
            return;
	    }

        PrintLog("[LoadingMgr] OpenLoadingUINow");
        bIsOpen = false;

        var UI = GameObject.Find("Loading_UI");
        if (UI == null)
        {
            PushUIToCamera();
            // If AddLoadingUI could not build the overlay, UI stays null and nothing is
            // shown.
            UI = GameObject.Find("Loading_UI");
        }
        if (UI == null)
        {
            return;
        }

        UILabel TextLabel = UI.GetComponentInChildren<UILabel>();
        if (TextLabel != null)
        {
            TextLabel.text = IsOpenLoadingUIText;
        }

        // The text is used once; each OpenLoadingUI sets it again.
        IsOpenLoadingUIText = string.Empty;
        SetUIVisible(UI, true);
    }

    private void SetUIVisible(GameObject UI, bool IsVisible)
    {
        if (UI == null)
        {
            return;
        }

        if (UI.gameObject == null)
        {
            return;
        }

        if (IsVisible == true)
        {
            // Centred at x 0; hiding moves it to x 3000, off the visible area, with the same z.
            UI.gameObject.transform.localPosition = new Vector3(0, 0, -725);
        }
        else
        {
            UI.gameObject.transform.localPosition = new Vector3(3000, 0, -725);
        }
    }

    public void CloseLoadingUI(string EventName = "", object[] args = null)
	{
        // Only raises a flag. LoadingUI applies open before close each frame, so an open and a
        // close requested in the same frame leave the overlay hidden.
        PrintLog( Singleton<StringUtility>.instance().GetCallStack() );

		// 有時候 loading 會被設定好幾次開啟，關閉的訊息卻沒有進來
		// 搬出EventSystemMgr後，讓loading的開關不設定在Event裡，改由多方控制
		// 但是也造成loading的關閉時機不一定是在開啟後
		// 有時候開啟後會關閉，有時候開啟會沒有被關閉(可能會鎖死)
		IsCloseLoadingUI = true ;
    }

    //在主執行續上執行
    public void CloseLoadingUINow()
    {
        if (IsCloseLoadingUI == false)
        {
            return;
        }

		// Consumed before the lookup, so if the overlay cannot be found the close request is
		// dropped, not retried.
		IsCloseLoadingUI = false ;
        PrintLog("[LoadingMgr] CloseLoadingUINow");

        var UI = GameObject.Find("Loading_UI");
        if (UI == null)
        {
            PushUIToCamera();
            UI = GameObject.Find("Loading_UI");
        }

        SetUIVisible(UI, false);
    }
}
