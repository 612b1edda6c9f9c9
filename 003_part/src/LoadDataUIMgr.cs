/*
 * Holds the loading screen's progress state and the app's quit prompt. Open sets the description
 * and the total and resets the installed count. Each UI_Update callback counts one more item,
 * capped at the total, and forwards to LoadDataUI, which reads initCount and TotalCount to draw
 * the bar. Escape opens a yes/no message and pauses the game; the answer comes back as one of two
 * events handled by __LeaveGameProcess.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;


public class LoadDataUIMgr : MonoBehaviour
{

    public static LoadDataUIMgr instance;

    /// <summary>
    /// 下載中的內容 EX . Client Myth : a.pack
    /// </summary>
    private string mDesc = null;

    /// <summary>
    /// 目前安裝了幾個
    /// </summary>
    private int mInitCount = 0;

    /// <summary>
    /// 下載總數
    /// </summary>
    private int mTotalCount = 0;

    /// <summary>
    /// Set true by LoadDataUI once its UI is set up and false when it is destroyed; its texture
    /// callback returns early while this is false.
    /// </summary>
    private bool mIsCreateUI = false;

    /// <summary>
    /// Paths handed to Open that no UI_Update has reported yet; Open adds to it without clearing,
    /// so entries from earlier calls remain.
    /// </summary>
    private Dictionary<string, int> DownloadAllPath = new Dictionary<string, int>();

    public string Desc
    {
        get
        {
            return mDesc;
        }
        set
        {
            mDesc = value;
        }
    }

    public int initCount
    {
        get
        {
            return mInitCount;
        }
    }

    public int TotalCount
    {
        get
        {
            return mTotalCount;
        }
        set
        {
            mTotalCount = value;
        }
    }

    public bool IsCreteUI
    {
        get
        {
            return mIsCreateUI;
        }
        set
        {
            mIsCreateUI = value;
        }
    }
    private void OnDestroy()
    {
        instance = null;
        DownloadAllPath.Clear();
    }
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        RegisterEvent();
    }

    /// <summary>
    /// 註冊事件
    /// </summary>
    public void RegisterEvent()
    {
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_Message_Choice_Res, LeaveGameMessageOK);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_Message_Choice_Res_No, LeaveGameMessageNo);
    }

    /// <summary>
    /// 離開遊戲
    /// </summary>
    private void LeaveGameMessageOK(string eventName, params object[] args)
    {
        __LeaveGameProcess(true, args);

    }
    /// <summary>
    /// 取消離開遊戲
    /// </summary>
    private void LeaveGameMessageNo(string eventName, params object[] args)
    {
        __LeaveGameProcess(false, args);
    }

    private void __LeaveGameProcess(bool IsOK, params object[] args)
    {
        // Only the choice keyed EscapeLeveMessage, the key Update passes to OpenMessageChoice, is
        // handled; other choices are ignored.
        string keyName = (string)args[0];
        if (keyName != "EscapeLeveMessage")
            return;
        if (IsOK)
        {
            AppLogReport.Release();
            Application.Quit();
            Process.GetCurrentProcess().Kill();
        }
        // On No, the game, paused when the prompt opened, resumes.
        GameStateController.ControlGameStatePause(false);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Singleton<MessageUIMgr>.instance().OpenMessageChoice(string.Empty, "是否要離開遊戲?", "EscapeLeveMessage");
            GameStateController.ControlGameStatePause(true);

        }
    }


    public void Open(string Desc, int ResourceCount)
    {
        mDesc = Desc;
        mInitCount = 0;
        mTotalCount = ResourceCount;
    }

    public void Open(string Desc, List<string> DownloadPathList)
    {
        mDesc = Desc;
        mInitCount = 0;

        // tmp counts each distinct path once, so a list of a, b, a gives a total of 2.
        Dictionary<string, int> tmp = new Dictionary<string, int>();

        for (int i = 0; i < DownloadPathList.Count; i++)
        {
            DownloadAllPath[DownloadPathList[i]] = 0;
            tmp[DownloadPathList[i]] = 0;
        }

        mTotalCount = tmp.Count;

    }

    public void UI_Update(int Count, object UserState)
    {
        string strPath = UserState.ToString();

        if (DownloadAllPath.ContainsKey(strPath))
        {
            DownloadAllPath.Remove(strPath);
        }

        // The count rises on every callback, even for paths not in DownloadAllPath; with a total
        // of 2, a third callback leaves it at 2, keeping the bar at 100%.
        mInitCount++;
        if (mInitCount > mTotalCount)
        {
            mInitCount = mTotalCount;
        }

        (LoadDataUI.instance as LoadDataUI).UI_Update(Count, UserState);
    }
}
