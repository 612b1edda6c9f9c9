/*
 * Shows a two-button confirmation window when the choice-open event fires, storing the keyword and
 * a copy of the event arguments. On OK or Cancel it raises the choice-result event with the
 * keyword, the answer and those arguments, then forgets them. The result methods do not hide the
 * window. CloseUI hides it, and through OnDisable that raises the clear-UI-group event.
 */
using UnityEngine;

public class SystemMsgChoice : MonoBehaviour
{
    public UILabel UITextData;
    public UILabel UITextTital;
    /// <summary>
    /// Starts false, so a first ChangeMode(false) returns early and leaves the buttons as they were
    /// set up.
    /// </summary>
    private bool OnlyYesMode;
    public UIButton UIButtonYes;
    public UIButton UIButtonNo;
    public UIButton UIButtonOnlyYes;
    public UISprite UIBackground;
    private object[] TmpData;
    private string ChoiceKeyWord = string.Empty;

    void Awake()
    {
        Singleton<EventSystemMgr>.instance().RegisterEvent( Const.m_strEvent_Open_SystemMsg_Choice ,OpenSystemMsgChoice);
    }

    // Use this for initialization
    void Start()
    {

    }
    void OnDestroy()
    {
        UITextData = null;
        UITextTital = null;
        UIButtonYes = null;
        UIButtonNo = null;
        UIButtonOnlyYes = null;
        UIBackground = null;
    }

    //-- 切換觀看的MODE
    void ChangeMode( bool IsOnlyYes )
    {
        if(OnlyYesMode == IsOnlyYes)
        {
            return;
        }

        if( IsOnlyYes )
        {
            NGUITools.SetActive(UIButtonYes.gameObject ,false);
            NGUITools.SetActive(UIButtonNo.gameObject, false);
            NGUITools.SetActive(UIButtonOnlyYes.gameObject, true);
            OnlyYesMode = true;
        }
        else
        {
            NGUITools.SetActive(UIButtonYes.gameObject ,true);
            NGUITools.SetActive(UIButtonNo.gameObject ,true);
            NGUITools.SetActive(UIButtonOnlyYes.gameObject ,false);
            OnlyYesMode = false;
        }
    }

    //--------------------------
    // Event 開啟系統訊息視窗
    // OpenSystemMsg
    //--------------------------
    void OpenSystemMsg( string eventName,object[] args )
    {
        NGUITools.SetActive(this.gameObject, true);
        NGUITools.SetActive(UIBackground.gameObject, true);
        Animation anim = GetComponent<Animation>();
        if (anim != null)
        {
            anim.Play();
        }

        ChangeMode(true);

        string Msg = "這是測試";
        if( args.Length > 0 )
        {
            Msg = (string)args[0];
        }
        UITextData.text = Msg;
    }

    /// <summary>
    /// Hides the window and its background; deactivating the object also triggers OnDisable.
    /// </summary>
    void CloseUI()
    {
        NGUITools.SetActive(this.gameObject, false);
        NGUITools.SetActive(UIBackground.gameObject, false);
    }

    //--------------------------
    // Event 開啟系統或訊息選擇視窗
    // OpenSystemMsgChoice
    //--------------------------
    void OpenSystemMsgChoice( string eventName ,object[] args  )
    {
        // Unity's equality reports a destroyed component as null, so an event reaching a destroyed
        // window returns here.
        if(this == null)
        {
            return;
        }

        NGUITools.SetActive(this.gameObject, true);
        NGUITools.SetActive(UIBackground.gameObject, true);

        Animation anim = GetComponent<Animation>();
        if( anim != null )
        {
            anim.Play();
        }

        ChangeMode(false);

        // The first two arguments must be strings, the message and the keyword; fewer than two
        // throw.
        string Msg = (string)args[0];
        ChoiceKeyWord = (string)args[1];

        // A new array holding the same elements, so later changes to the caller's array do not
        // reach the result event.
        TmpData = new object[args.Length];
        for (int i = 0; i < args.Length; ++i)
        {
            TmpData[i] = args[i];
        }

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

        // Cleared after sending so a later result carries no stale keyword or data.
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
        Debug.Log("[SystemMsgChoice] Click");
    }
}
