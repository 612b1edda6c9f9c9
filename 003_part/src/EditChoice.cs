/*
 * Drives a pop-up with an editable label. On the open event it fills the heading, editable text
 * and message from the event arguments and remembers a keyword. On OK or Cancel it raises the
 * result event with that keyword, the choice and, for OK, the label's current text. Awake caches
 * the labels, subscribes to the open event and then hides the window, so only that event brings it
 * back. The result methods leave the window open, and CloseUI must run after them because it
 * clears the keyword.
 */
using UnityEngine;

public class EditChoice : MonoBehaviour
{
    private UILabel[] LabelList;
    private UILabel EditLabel;
    private string KeyWord;
    
    #region Init
    //---------------------------------------------
    //初始化
    // Awake()
    //---------------------------------------------
    void Awake()
    {
        // The label array is gathered once here and reused by OpenUIEvent, so labels added later
        // are not seen.
        LabelList = GetComponentsInChildren<UILabel>();

        foreach (UILabel lab in LabelList)
        {
            switch (lab.name)
            {
                case "Edit_Label":
                    EditLabel = lab;
                    break;
            }
        }

        RegisterEvent();

        transform.localPosition = new Vector3(0, 0, 0);

        CloseUI();
    }
    #endregion

    #region 資料方法功能
    //---------------------------------------------
    //註冊 Event
    // RegisterEvent()
    //---------------------------------------------
    public void RegisterEvent()
    {
        EventSystemMgr.instance().RegisterEvent(Const.m_strEvent_Open_Editor_SystemMsg_Choice, OpenUIEvent);
    }
    #endregion
    //---------------------------------------------
    //固定功能
    //---------------------------------------------
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    #region Event Function

    //--------------------------
    // Event 開啟系統或訊息選擇視窗
    // OpenUIEvent
    //--------------------------
    private void OpenUIEvent(string eventName, object[] args)
    {
        gameObject.SetActive(true);

        // At least three arguments are required, and a missing or null one throws here. The first
        // fills the editable label, the second the message, and the third is the keyword echoed
        // back in the result.
        string StrTitle = args[0].ToString();
        string Message = args[1].ToString();
        KeyWord = args[2].ToString();

        string StrTitleMessage = "系統訊息";
        // A fourth argument, when present, replaces the default heading text.
        if (args.GetLength(0) >= 4)
        {
            StrTitleMessage = args[3].ToString();
        }

        foreach (UILabel lab in LabelList)
        {
            switch (lab.name)
            {
                case "Label_Title":
                    lab.text = StrTitleMessage;
                    break;
                case "Edit_Label":
                    lab.text = StrTitle;
                    break;
                case "Label_message":
                    lab.text = Message;
                    break;
            }
        }
    }

    //--------------------------
    // Event 關閉彈出式視窗
    // CloseUI
    //--------------------------
    public void CloseUI()
    {
        KeyWord = string.Empty;
        gameObject.SetActive(false);
    }

    //--------------------------
    // Event 訊息視窗隱藏
    // OnPressCancel
    //--------------------------
    public void OnPressCancel()
    {
        // 傳送回去
        EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_Editor_SystemMsg_Choice_Res, new object[]
        {
            KeyWord,
            false,
            string.Empty
        });
    }

    public void OnPressOK()
    {
        string msg = EditLabel.text;

        // 傳送回去
        EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_Editor_SystemMsg_Choice_Res, new object[]
        {
            KeyWord,
            true,
            msg
        });
    }
    #endregion
}
