/*
 * Holds one pending message dialog and shows it from MessageUI's Update. OpenMessage and
 * OpenMessageChoice store title, message and keyword in TempMsgData. The next frame calls
 * OpenMessageStart or OpenMessageChoiceStart, which clear that data, build the dialog if needed,
 * place the buttons, fill the labels and move the dialog on screen. A second request before that
 * frame replaces the first. ChoiceSystemKeyWord carries the keyword to the Yes/No handlers.
 * CallReLogin listens for the Yes event and acts on the keywords it knows.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageUIMgr : Singleton<MessageUIMgr> {

    /// <summary>
    /// Empty means the dialog has no action attached, which changes how ChoiceYes and ChoiceNo
    /// behave.
    /// </summary>
    public string ChoiceSystemKeyWord = string.Empty;

    public MsgData TempMsgData;

    MessageUIMgr() {

        var mgrGO = GameObject.Find("__LoadingMgr__") ;
        if ( mgrGO == null ) {
            mgrGO = new GameObject("__LoadingMgr__") ;
        }
        mgrGO.AddComponent<MessageUI>() ;

        RegisterEvent();

        TempMsgData = new MsgData();
        TempMsgData.HasMsg = false;
        TempMsgData.HasChoose = false;
        TempMsgData.MsgString = new List<string>();
    }

    public void SetMsgData(bool HasChoose, List<string> MsgArg)
    {
        TempMsgData.HasMsg = true;
        TempMsgData.HasChoose = HasChoose;
        // The caller's list is stored by reference, and ClearMsgData later clears that same list.
        TempMsgData.MsgString = MsgArg;
    }

    public void ClearMsgData()
    {
        TempMsgData.HasMsg = false;
        // The Start methods read every entry before calling this.
        TempMsgData.MsgString.Clear();
    }

	public void RegisterEvent()
	{
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_Message_Choice_Res, new EventSystemMgr.OnEventCallback(CallReLogin));
	}

    void PushUIToCamera() {
        GameObject Sender = GameObject.Find("__LoadingMgr__") ;
        Sender.SendMessage("AddMessageUI") ;
    }

    public void OpenMessage(string Title, string Msg, string ChoiceKeyWord = "")
    {
        bool HasChoose = false;

        List<string> MsgArg = new List<string>();
        MsgArg.Add(Title);
        MsgArg.Add(Msg);
        MsgArg.Add(ChoiceKeyWord);

        SetMsgData(HasChoose, MsgArg);
    }

    //在主執行續上執行
	public void OpenMessageStart()
    {
        // Both Open methods add three entries. A list set through SetMsgData with fewer than two
        // throws here.
        string Title = TempMsgData.MsgString[0];
        string Msg = TempMsgData.MsgString[1];
        if (TempMsgData.MsgString.Count >= 3)
        {
            ChoiceSystemKeyWord = TempMsgData.MsgString[2];
        }
        else
        {
            ChoiceSystemKeyWord = string.Empty;
        }

        // Cleared before the lookups, so an early return below drops the message instead of
        // retrying it each frame.
        ClearMsgData();

        var UI = GameObject.Find("LoadingGameObject");
        if (UI == null)
        {
            PushUIToCamera();
            UI = GameObject.Find("LoadingGameObject");
            if (UI == null)
            {
                return;
            }
        }

        //關閉ButtonYes、ButtonNo
        GameObject YesCloseObject = GameObject.Find("ButtonYes");
        // Hiding moves a button to y 2000 and showing moves it to y -178, keeping x and z. Here
        // only the single Yes button stays in view.
        SetGameObjectHide(YesCloseObject, true);

        GameObject NoCloseObject = GameObject.Find("ButtonNo");
        SetGameObjectHide(NoCloseObject, true);

        GameObject YesObject = GameObject.Find("ButtonYesOnly");
        SetGameObjectHide(YesObject, false);
        
        GameObject Label = GameObject.Find("MessageUITitle");
        // A missing label returns before SetVisible, so the dialog stays wherever it was.
        if (Label == null || Label.GetComponent<UILabel>() == null)
        {
            return;
        }
        Label.GetComponent<UILabel>().text = Msg;
        Label.GetComponent<UILabel>().lineWidth = 500;


        GameObject Msgtext = GameObject.Find("MessageUIText");
        if ( Msgtext == null || Msgtext.GetComponent<UILabel>() == null) {
            return;
        }
        Msgtext.GetComponent<UILabel>().text = Title ;
        SetVisible(true);
    }

    public void OpenMessageChoice(string Title, string Msg, string ChoiceKeyWord)
    {
        bool HasChoose = true;

        List<string> MsgArg = new List<string>();
        MsgArg.Add(Title);
        MsgArg.Add(Msg);
        MsgArg.Add(ChoiceKeyWord);
        SetMsgData(HasChoose, MsgArg);
    }

    //在主執行續上執行
    public void OpenMessageChoiceStart()
    {
        string Title = TempMsgData.MsgString[0];
        string Msg = TempMsgData.MsgString[1];
        // A choice message needs a third entry, or this index throws.
        string KeyWord = TempMsgData.MsgString[2];

        ClearMsgData();

        var UI = GameObject.Find("LoadingGameObject");
        if (UI == null)
        {
            PushUIToCamera();
            UI = GameObject.Find("LoadingGameObject");
            if (UI == null)
            {
                return;
            }
        }
        
        //開啟ButtonYes、ButtonNo
        GameObject YesCloseObject = GameObject.Find("ButtonYes");
        SetGameObjectHide(YesCloseObject, false);
        
        GameObject NoCloseObject = GameObject.Find("ButtonNo");
        SetGameObjectHide(NoCloseObject, false);

        GameObject YesObject = GameObject.Find("ButtonYesOnly");
        SetGameObjectHide(YesObject, true);


        GameObject Label = GameObject.Find("MessageUITitle");
        if (Label == null || Label.GetComponent<UILabel>() == null)
        {
            return;
        }
        Label.GetComponent<UILabel>().text = Msg;
        Label.GetComponent<UILabel>().lineWidth = 500;


        GameObject Msgtext = GameObject.Find("MessageUIText");
        if (Msgtext == null || Msgtext.GetComponent<UILabel>() == null)
        {
            return;
        }
        Msgtext.GetComponent<UILabel>().text = Title;
        SetVisible(true);
        // Set only after both labels are found; an early return above leaves the previous keyword
        // in place.
        ChoiceSystemKeyWord = KeyWord;

    }

    private void SetGameObjectHide(GameObject Obj, bool IsHide)
    {
        if (Obj == null)
        {
            return;
        }

        if (IsHide == true)
        {
            Obj.transform.localPosition = new Vector3(Obj.transform.localPosition.x, 2000, Obj.transform.localPosition.z);
        }
        else
        {
            Obj.transform.localPosition = new Vector3(Obj.transform.localPosition.x, -178, Obj.transform.localPosition.z);
        }
    }

    private void CallReLogin(string eventName, params object[] args)
    {
        // The keyword arrives as args[0], and a non-string argument throws on the cast. Unknown
        // keywords fall through every branch and do nothing.
        string StrReturn = (string)args[0];
        if (StrReturn == "NetWorkError")
        {
            LoginController.Instance.TryReConnection();

            //收不到UserLogin時的Retry
            DownloadMgr.instance().RetryError();
        }
        else if (StrReturn == "NetWorkErrorEndBattle1001")
        {
            LoginController.Instance.TryReConnection();
        }
        else if ( StrReturn == "NetWorkError_Logout" ) {
            LoginController.Instance.TryReConnection();
            Singleton<EventSystemMgr>.instance().OnEvent( Const.Event_Game_Logout ) ;
        }
        else if (StrReturn == "VersionIsOld")
        {
            Application.OpenURL(StringMap.instance().Get("APP_DOWNLOAD_ANDROID"));
        }
        else if (StrReturn == "NetWorkError_Quit")
        {
            Application.Quit();
            // Kill ends the process right after the quit request.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        else if (StrReturn == "StartNoNetWork")
        {
            Application.Quit();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        else if (StrReturn == "BuyGameMoney")
        {
            Singleton<PataponNetwork>.instance().Net_Shop_ChangeGemToMoney(10);
        }
    }

    public void SetVisible(bool IsVisible)
    {
        // The dialog is looked up by name on each call. When it is missing the call logs and
        // returns without creating it.
        var UI = GameObject.Find( "LoadingGameObject" ) ;
        if ( UI == null ) {
            Debug.Log("[MessageUI] SetVisible Error!!");
            return;
        }

        if (IsVisible == false)
        {
            //右邊畫面位置
            UI.transform.localPosition = new Vector3(3000, 0, -775);
        }
        else
        {
            // Shown at x 0 with z -775; hiding uses x 3000, off the visible area.
            UI.transform.localPosition = new Vector3(0, 0, -775);
        }
    }
}
