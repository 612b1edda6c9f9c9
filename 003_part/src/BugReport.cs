/*
 * Collects Unity error and exception logs in a mutex-guarded static queue and sends them, with
 * device info and analytics events, to a game web service. The constructor hooks the Unity log
 * callback, the service's completion events and an event that writes to ClientSaveFile.
 * fireBugLogHandler and AddBugReportMsg enqueue, and GetBugReportMsg hands out one entry per call
 * for GM_ReportCriticalLogToServer. Uploads carry a header of "AOS" plus the app version, and the
 * device UID, both cached after the first lookup.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using muse;

public class BugReport : Singleton<BugReport>
{
    /// <summary>
    /// All hooks are registered here, so none exist until an instance is constructed.
    /// </summary>
    BugReport()
    {
        WebServices.Instance.mGameService.GM_ReportCriticalLogCompletedEX += GM_ReportCriticalLogComplete;
        WebServices.Instance.mGameService.GM_ReportPlayerDeviceCompletedEX += GM_ReportPlayerDeviceComplete;
        Application.RegisterLogCallback(fireBugLogHandler);


        // 当ClientSaveFile需要设置的时候就会发一个EVENT给BugReport
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_ClientSaveFile_SetString, SaveCallback);
    }

    /// <summary>
    /// 收到事件就让ClientSaveFile保存
    /// </summary>
    /// <param name="strEventName_"></param>
    /// <param name="args_"></param>
    public void SaveCallback(string strEventName_, params object[] args_)
    {
        // Expects at least two arguments, tag then value, each turned into a string before
        // storing.
        string strTag = args_[0].ToString();
        string strValue = args_[1].ToString();
        ClientSaveFile.instance().SetString(strTag, strValue);

    }

    /// <summary>
    /// Guards listLogMsg, which fireBugLogHandler and AddBugReportMsg add to and GetBugReportMsg
    /// removes from.
    /// </summary>
    private static System.Threading.Mutex mut = new System.Threading.Mutex();
    public static List<string> listLogMsg = new List<string>();
    string strHead;

    string GetStrHead()
    {
        if (strHead == null)
            strHead = "AOS " + muse.Muse.getAppVersion() + " ";
        return strHead;
    }
    string strUID = string.Empty;
    string GetUID()
    {
        if (strUID != string.Empty)
            return strUID;
        Dictionary<string, string> dictDeviceInfo = DeviceInfo.instance().GetFullInfoDict();
        strUID = dictDeviceInfo["UID"];
        return strUID;
    }

    /// <summary>
    /// Errors and exceptions are queued with their type as prefix; other types are queued only when
    /// the stack trace contains "An error occurred". Every message is then passed to
    /// AppLogReport.AppLog, outside the lock.
    /// </summary>
    public static void fireBugLogHandler(string logString, string stackTrace, LogType logType)
    {
        mut.WaitOne();
        if (logType == LogType.Error)
        {
            string strRet = string.Format("[LogType.Error] {0} {1}", logString, stackTrace);
            listLogMsg.Add(strRet);
        }
        else if (logType == LogType.Exception)
        {
            string strRet = string.Format("[LogType.Exception] {0} {1}", logString, stackTrace);
            listLogMsg.Add(strRet);
        }
        else if(stackTrace.Contains("An error occurred"))
        {
            string strRet = string.Format("[LogType.EventException] {0} {1}", logString, stackTrace);
            listLogMsg.Add(strRet);
        }

        mut.ReleaseMutex();
        AppLogReport.AppLog(logString, stackTrace, logType);
    }

    public static void AddBugReportMsg(string strMsg)
    {
        mut.WaitOne();
        listLogMsg.Add(strMsg);
        mut.ReleaseMutex();
    }

    /// <summary>
    /// Returns the oldest entry first, or an empty string when the queue is empty.
    /// </summary>
    public string GetBugReportMsg()
    {
        if (listLogMsg.Count == 0)
            return string.Empty;

        mut.WaitOne();
        string ret = listLogMsg[0];
        listLogMsg.RemoveAt(0);
        mut.ReleaseMutex();

        return ret;
    }

    public void GM_ReportPlayerDeviceToServer()
    {
        Dictionary<string, string> dictDeviceInfo = DeviceInfo.instance().GetFullInfoDict();

        WebServices.Instance.mGameService.GM_ReportPlayerDeviceAsyncEX(
                    WebServices.Instance.sessionKey,
                    WebServices.Instance.OTP,
                    Json.Serialize(dictDeviceInfo),
                    null/*user_state*/
                    );
    }

    void GM_ReportPlayerDeviceComplete(int errorCode, object result, object userState)
    {
        // The result must be a JSON object whose "Result" field holds an integer.
        Dictionary<string, object> dict = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        int Ret = System.Convert.ToInt32(dict["Result"].ToString());
        Debug.Log("[GM_ReportPlayerDeviceComplete] finish, Result=" + Ret.ToString());
    }

    /// <summary>
    /// GM_ReportAnalyzeLog
    /// </summary>
    /// <param name="strInfo"></param>
    /// <param name="v"></param>
    public void GM_ReportAnalyzeLog(string strInfo, Vector3 v)
    {
        GA.API.Design.NewEvent(strInfo, v);
    }

    public void GM_ReportAnalyzeLog(string strInfo)
    {
        // Upload is off when the "AnalzyLogUpload" value is "0" or empty.
        string bAnalzyLogUpload = Config.instance().Get("AnalzyLogUpload");
        if (bAnalzyLogUpload == "0" || bAnalzyLogUpload == string.Empty) return;

        int AccountID = PlayerInfo.instance().AccountID;
        if (AccountID == 0)
        {
            Debug.Log("[GM_ReportCriticalLogToServer] Error before get the AccountID");
            return;
        }

        // The server id sent is 1 on devices and 0 in the editor.
        int iGameServerID = -1;
        iGameServerID = 1;
        if (Application.isEditor) iGameServerID = 0;

        WebServices.Instance.mGameService.GM_ReportAnalyzeLogAsyncEX(
            AccountID,
            iGameServerID,
            GetUID(), // UID
            GetStrHead() + strInfo, // strInfo
            null/*user_state*/ );
    }

    /// <summary>
    /// An AccountID of 0 stops the report; otherwise the same text goes to the web service and, as
    /// a critical error, to GA.API.Error.
    /// </summary>
    public void GM_ReportCriticalLogToServer(string strMsg_)
    {
        int AccountID = PlayerInfo.instance().AccountID;

        if (AccountID == 0)
        {
            Debug.Log("[GM_ReportCriticalLogToServer] Error before get the AccountID");
            return;
        }

        int iGameServerID = -1;
        iGameServerID = 1;
        if(Application.isEditor) iGameServerID = 0;


        // 这里是来通知Server的log
        WebServices.Instance.mGameService.GM_ReportCriticalLogAsyncEX(
            AccountID,
            iGameServerID,
            GetUID(), // UID
            GetStrHead() + strMsg_, // strMsg_
            null/*user_state*/);

        // 这里是通知GA的log
        GA.API.Error.NewEvent(GA_Error.SeverityType.critical, GetStrHead() + strMsg_);
    }

    void GM_ReportCriticalLogComplete(int errorCode, object result, object userState)
    {
    }
}
