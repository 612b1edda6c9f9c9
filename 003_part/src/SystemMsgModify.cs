/*
 * Shows a one-button notice when the system-message event fires, filling the message and title
 * from the arguments or from default texts. Clicking the object itself sends an OK result through
 * the choice-result event and then hides the window. Hiding raises the clear-UI-group event. It
 * also holds the two-button choice code, which keeps the caller's argument array itself rather
 * than a copy.
 */
using UnityEngine;

// 訊息視窗以及OK or CANCEL訊息視窗
public class SystemMsgModify : MonoBehaviour
{
	public UILabel UITextData;
	public UILabel UITextTital;
	private bool OnlyYesMode;
	public UIButton UIButtonYes;
	public UIButton UIButtonNo;
	public UIButton UIButtonOnlyYes;
	public UISprite UIBackground;
    private object[] TmpData;
    private string ChoiceKeyWord = string.Empty;

    //-- 當透明黑窗口物件被刪除
    void OnDestroy()
    {
        UITextData = null;
        UITextTital = null;
        UIButtonYes = null;
        UIButtonNo = null;
        UIButtonOnlyYes = null;
        UIBackground = null;
    }

    void Awake()
    {
        Singleton<EventSystemMgr>.instance().RegisterEvent( Const.m_strEvent_Open_SystemMsg ,OpenSystemMsg);
	}

	// Use this for initialization
	void Start () 
	{
		
	}
	
	//-- 切換觀看的MODE
	void ChangeMode( bool IsOnlyYes )
	{
		if(OnlyYesMode == IsOnlyYes)
		{
			return;
		}

		if(IsOnlyYes)
		{
            NGUITools.SetActive( UIButtonYes.gameObject ,false);
            NGUITools.SetActive( UIButtonNo.gameObject, false);
            NGUITools.SetActive( UIButtonOnlyYes.gameObject, true);
			OnlyYesMode = true;
		}
		else
		{
            NGUITools.SetActive( UIButtonYes.gameObject ,true);
            NGUITools.SetActive( UIButtonNo.gameObject ,true);
            NGUITools.SetActive( UIButtonOnlyYes.gameObject ,false);
			OnlyYesMode = false;
		}
		
	}
	
	//--------------------------
	// Event 開啟系統訊息視窗
	// OpenSystemMsg
	//--------------------------
	void OpenSystemMsg( string eventName,object[] args )
	{
        // A destroyed component compares equal to null in Unity, so an event that still reaches it
        // stops here.
        if (this == null)
        {
            return;
        }

        NGUITools.SetActive( this.gameObject, true );
        // The background is optional in this window; a missing one is skipped here and in CloseUI.
        if( UIBackground != null )
        {
            NGUITools.SetActive( UIBackground.gameObject, true );
        }

        Animation anim = GetComponent<Animation>();
        if (anim != null)
        {
            anim.Play();
        }
		
		ChangeMode(true);
		
		string Msg = "這是測試";
		// Message and title are each optional and must be strings when given. No arguments give
		// the default message, one replaces the message, and two also replace the title.
		if( args.Length > 0 )
		{
			Msg = (string)args[0];
		}
        UITextData.text = Msg;

        string Title = "系統提示";
        if (args.Length > 1)
        {
            Title = (string)args[1];
        }
        UITextTital.text = Title;
	}

	void CloseUI()
	{
        NGUITools.SetActive( this.gameObject, false );
        if (UIBackground != null)
        {
            NGUITools.SetActive( UIBackground.gameObject, false );
        }
	}

	//--------------------------
	// Event 開啟系統或訊息選擇視窗
	// OpenSystemMsgChoice
	//--------------------------
	void OpenSystemMsgChoice( string eventName ,object[] args  )
	{
        NGUITools.SetActive(this.gameObject, true);
        NGUITools.SetActive(UIBackground.gameObject, true);

	    Animation anim = GetComponent<Animation>();
        if( anim != null)
        {
            anim.Play();
        }

        ChangeMode(false);

		string Msg = (string)args[0];
        ChoiceKeyWord = (string)args[1];
        // Stores the caller's own array, so changes the caller makes to it later show up in the
        // result event.
        TmpData = args;


		UITextData.text = Msg;
	}

    void ClearTempData()
    {
        ChoiceKeyWord = string.Empty;
        TmpData = null;
    }
    
    //--------------------------
    // Event 訊息視窗隱藏
    // OnPressOK
    //--------------------------
    void OnPressOK()
    {
        // 傳送回去
         Singleton<EventSystemMgr>.instance().OnEvent( Const.Event_Open_SystemMsg_Choice_Res,new object[]
         {
             ChoiceKeyWord,
             true,
             TmpData,
         });
    
        ClearTempData();
    }

    void OnPressCancel()
    {
        // 傳送回去
        Singleton<EventSystemMgr>.instance().OnEvent( Const.Event_Open_SystemMsg_Choice_Res,new object[]
        {
            ChoiceKeyWord,
            false,
            TmpData,
        });
    
        ClearTempData();
    
    }

    void OnDisable()
    {
        // Raised on every disable, including the one CloseUI causes.
        Singleton<EventSystemMgr>.instance().OnEvent( Const.Event_Clear_UI_Group,new object[]
        {
            10,
        });
    }

    void OnClick()
    {
        Debug.Log("[SystemMsgModify] Click");
        // OnPressOK runs before CloseUI so the result is sent first. OpenSystemMsg never sets the
        // keyword, so the result carries its current value, which is empty after any earlier
        // clear.
        OnPressOK();
        CloseUI();
    }
}
