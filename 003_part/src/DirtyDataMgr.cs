/*
 * Decides when to re-sync stale client data with the server, and at most once per 60 seconds
 * requests the list of data to refresh. DirtyDataUpdate checks the time window, subscribes
 * GM_SynDirtyDataComplete on first use, sends the sync request and two broadcast protocol
 * requests, then restarts the window. The completion handler merges the returned action names into
 * listAction without duplicates. DoDrityAction later walks that list, starts the matching refresh
 * for each known name and empties it. PreActionTime and IsNetworkAction are the shared throttle
 * state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// 髒資料下載管理器
/// </summary>
public class DirtyDataMgr : Singleton<DirtyDataMgr>
{
    /// <summary>
    /// Seconds; used together with IsNetworkAction in CheckTimeInterval, while MustIntervalValue
    /// alone sets the minimum gap between syncs.
    /// </summary>
    private const int IntervalValue = 300; 
    private const int MustIntervalValue = 60;

    /// <summary>
    /// 針對在戰鬥結算後的資料下載
    /// </summary>
    public bool IsNetworkAction = false;

    /// <summary>
    /// Guards Initial so the completion handler is subscribed only once; a second subscription
    /// would run it twice for each reply.
    /// </summary>
    private bool IsInit = false;

    /// <summary>
    /// 要進行的動作(列表)
    /// </summary>
    public List<String> listAction = new List<string>();

    /// <summary>
    /// 單次動作與完成動作的時間間隔基數
    /// </summary>
    private DateTime PreActionTime = DateTime.Now;

    /// <summary>
    /// Private, so no other code can construct it; because PreActionTime is set when the instance
    /// is built, DirtyDataUpdate does nothing until 60 seconds after that.
    /// </summary>
    private DirtyDataMgr()
    {

    }

    void Initial()
    {
        if (IsInit == true)
        {
            return;
        }

        IsInit = true;

        WebServices.Instance.mGameService.GM_SynDirtyDataCompletedEX += new GameService.CompleteCallback(GM_SynDirtyDataComplete);
    }

    bool CheckTimeInterval()
    {
        // Example: 59 seconds after the last sync this test is false, and 61 seconds after it the
        // test is true.
        if (PreActionTime.AddSeconds(MustIntervalValue) < DateTime.Now)
        {
            return true;
        }

        if (PreActionTime.AddSeconds(IntervalValue) < DateTime.Now && IsNetworkAction)
        {
            return true;
        }

        return false;
    }

    void ResetTimeInterval()
    {
        PreActionTime = DateTime.Now;
    }

    /// <summary>
    /// 進行髒資料更新
    /// </summary>
    public void DirtyDataUpdate()
    {
        if ( !CheckTimeInterval() )
        {
            return;
        }

        // Subscribing before the request goes out means its reply cannot arrive before the handler
        // is attached.
        Initial();

        WebServices.Instance.mGameService.GM_SynDirtyDataAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
        //好友賜福&&公告
        Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.BoardCast_GetMsgID);
        Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.BoardCast_GetGMMsgID);

        // Cleared after every sync that is sent, so a flag set beforehand counts toward one
        // interval only.
        IsNetworkAction = false;

        // Only a sync that is actually sent restarts the window; calls that return early leave
        // PreActionTime as it was.
        ResetTimeInterval();
    }

    void GM_SynDirtyDataComplete(int errorCode, object result, object userState)
    {
        string resultString = result.ToString();

        // An empty reply leaves listAction unchanged and also skips the level-15 PK entry below.
        if (resultString == string.Empty)
        {
            return;
        }

        string[] tempString = Singleton<StringUtility>.instance().Split(resultString, ";");

        foreach (string tempActionName in tempString)
        {
            // Keeps names unique, e.g. a reply of "Energy;Backpack;Energy" onto an empty list
            // gives [Energy, Backpack].
            if (listAction.Contains(tempActionName) == false)
            {
                listAction.Add(tempActionName);
            }
        }

        // At level 15 or above, every non-empty reply also queues a PK point sync, even when the
        // server did not list it.
        if ( Singleton<PlayerInfo>.instance().PlayerLevel >= 15 && listAction.Contains("Player_Update_PKValue") == false )
        {
            listAction.Add("Player_Update_PKValue");
        }
    }

    /// <summary>
    /// 進行動作
    /// </summary>
    /// <returns>進行的要求數量</returns>
    public int DoDrityAction()
    {
        // Taken before Clear, so the caller gets the number of names handled, unrecognised ones
        // included, or 0 when the list is empty.
        int ActionMaxCount = listAction.Count;

        if (listAction.Count <= 0)
        {
            return ActionMaxCount;
        }

        for (int i = 0; i < listAction.Count; i++)
        {
            string tempString = listAction[i];

            if (tempString == "Energy")
            {
                Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, new object[] { Const.Net_SyncServerEnergy }); 
            }
            else if (tempString == "PlayerAttr")
            {
                Singleton<PataponNetwork>.instance().Net_GetPlayerAttr();
            }
            else if (tempString == "Backpack")
            {
                Singleton<BackpackMgr>.instance().UpdateBackpack();
            }
            else if (tempString == "InstallPush")
            {
                Singleton<FriendDataMgr>.instance().Net_QueryIntallPush();
            }
            else if (tempString == "FriendList")
            {
                Singleton<FriendDataMgr>.instance().GetFriendListFromServer_New();
            }
            else if (tempString == "FriendReq")
            {
                Singleton<FriendDataMgr>.instance().GetAddFriendReqFromServer();
            }
            else if (tempString == "UpdateGift")//更新禮物
            {
                Singleton<GiftMgr>.instance().GetAllGiftFromServer();
            }
            else if (tempString == "FriendValue")
            {
                Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, new object[] { Const.Net_SynFriendValue }); 
            }
            else if (tempString == "Player_UpdateCRC")
            {
                Singleton<MessageUIMgr>.instance().OpenMessage("【資料有異動】", StringMap.instance().Get("NetError_CRC"), "NetWorkError_Quit");
            }
            else if (tempString == "Player_Update_PKValue")
            {
                Singleton<PataponNetwork>.instance().Net_SyncPKPoint();
            }
            else if ( tempString == Const.NetPK_GetGlobalBillBoard )
            {
                Singleton<PataponNetwork>.instance().Net_GetBillBoardData();
            }
        }

        // Names with no matching branch are dropped here as well; nothing is kept for a retry.
        listAction.Clear();

        return ActionMaxCount;
    }
}
