/*
 * Runs login-time server requests one at a time, in push order, and retries the ones reported as
 * errors. PushProtocal queues a keyword. Each CheckReportProtocol call advances the head of the
 * queue: it raises Event_Send_Server_Info, waits while that request is in flight, and drops it
 * once ReportProtocolFinish marks it done. SetErrorProcotol maps an error response name to its
 * keyword, puts the keyword on a retry list and starts a timer; until that timer runs out and
 * every retry is reported finished, the normal queue does not advance. The logout and reconnect
 * handlers reset this state, and they are registered again after EventSystemMgr clears its maps.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LoginProtocolMgr : Singleton<LoginProtocolMgr> {

    //Protocal狀況類型
    public enum EnumInfoType{
        /// <summary>
        /// None and INIT share the value 0, so a freshly pushed entry also reads as None; the lists
        /// store states as int.
        /// </summary>
        None = 0,
        ///<summary>状态管理旗标,初始</summary>
        INIT = 0, //State is initiate
        ///<summary>状态管理旗标,处理中</summary>
        PROCESSING = 1, //State is excuting
        ///<summary>状态管理旗标,处理完成</summary>
        FINISHED = 2, //State is complete  
    }

    // Token:连线是否遇到Error识别Token
    private bool ConnectSuccess;

    // Token:遇到Error识别Token
    private DateTime ProtocolTimeStamp = default(DateTime);

    //Thread Mutex
    private System.Threading.Mutex mut = new System.Threading.Mutex();

    //连线Protocol状况清单
    private List<KeyValuePair<string, int>> listModifyProcotol = new List<KeyValuePair<string, int>>();


    //Dictionary<封包识别字段,对应方法名称>
    //需要再Rebuild Method Name Map

    private Dictionary<string, string> ProcotolKeyWordMap = new Dictionary<string, string>();

    //Error时,重发连线要求Protocol的清单
    private List<KeyValuePair<string, int>> listErrorMethod = new List<KeyValuePair<string, int>>();

    //建构式
    private LoginProtocolMgr()
    {
        RegisterEvent();
        // SetErrorProcotol ignores any name not added here.
        BuildProcotolKeyWordMap();
    }

    //此Mgr需要监听事件
    public void RegisterEvent()
    {
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Game_Logout, new EventSystemMgr.OnEventCallback(ReceiveLogout));
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Game_Start_Reset, new EventSystemMgr.OnEventCallback(ReceiveReconnect));
    }

    //创造封包识别字段 及 Method Name Key-Value正确表
    private void BuildProcotolKeyWordMap()
    {
        // A new dictionary is built on each call, so rebuilding does not hit the duplicate-key
        // exception that Add throws.
        ProcotolKeyWordMap = new Dictionary<string,string>();
        ProcotolKeyWordMap.Add("Player_GetPlayerAttr", Const.Login_Net_GetPlayerAttr);
        ProcotolKeyWordMap.Add("Gift_GetAllGift", Const.Login_GetAllGiftFromServer);
        ProcotolKeyWordMap.Add("FB_QueryInstallPush", Const.Login_Net_QueryIntallPush);
        ProcotolKeyWordMap.Add("GM_GetGMMessage", Const.Login_GetGMFromServer);
        ProcotolKeyWordMap.Add("GM_GetAllGMMessage", Const.Login_GetAllGMFromServer);
        ProcotolKeyWordMap.Add("Pet_GetAllPetInfo", Const.Login_Net_GetAllPetInfo);
        ProcotolKeyWordMap.Add("Friend_GetMaxOutPose", Const.Login_Friend_GetMaxOutPoseFromServer);
        ProcotolKeyWordMap.Add("Friend_GetFriendInfo", Const.Login_GetFriendListFromServer);
        ProcotolKeyWordMap.Add("Friend_GetRandomPlayer", Const.Login_GetOtherPlayerFromServer);
        ProcotolKeyWordMap.Add("Friend_GetAllAddFriendReq", Const.Login_GetAddFriendReqFromServer);
        ProcotolKeyWordMap.Add("Player_GetGameTowerGift", Const.Login_Player_GetGameTowerGiftFromServer);
        ProcotolKeyWordMap.Add("Friend_GetParentStage", Const.Login_Friend_GetParentStage);
        ProcotolKeyWordMap.Add("Player_GetItemBackpackInfo", Const.UpdateItemBackpack);
        ProcotolKeyWordMap.Add("Player_GetEquipBackpackInfo", Const.UpdateEquipBackpack);
        ProcotolKeyWordMap.Add("Friend_SynClientFriendValue", Const.Net_SynFriendValue);
        ProcotolKeyWordMap.Add("Player_SyncServerEnergy", Const.Net_SyncServerEnergy);
        ProcotolKeyWordMap.Add("Shop_SynGemNumber", Const.Net_SynGemNumber);
        ProcotolKeyWordMap.Add("EndBattle", Const.Net_SendEndBattle);
        ProcotolKeyWordMap.Add("PK_GetChallengeList",Const.NetPK_GetChallengeData);
        ProcotolKeyWordMap.Add("PK_GetSelfPKData",Const.NetPK_GetSelfPKData);
        ProcotolKeyWordMap.Add("PK_GetBillBoard",Const.NetPK_GetGlobalBillBoard);
        ProcotolKeyWordMap.Add("Player_GetAchievement", Const.Net_GetAchievement);
        ProcotolKeyWordMap.Add("PK_GetFightingTeamInfo",Const.Net_GetAccountTeamInfo);
        ProcotolKeyWordMap.Add("BoardCast_GetMsgID", Const.BoardCast_GetMsgID);
        ProcotolKeyWordMap.Add("BoardCast_GetGMMsgID", Const.BoardCast_GetGMMsgID);
        ProcotolKeyWordMap.Add("BoardCast_GetMsgListByIDList", Const.BoardCast_GetMsgListByIDList);
        ProcotolKeyWordMap.Add("BoardCast_GetGMMsgListByIDList", Const.BoardCast_GetGMMsgListByIDList);
    }

    //推入需要连线Protocol关键字
    public void PushProtocal(string strProtocolKeyWord) {
        // A keyword already in the queue, in any state, is not added again; an empty keyword is
        // ignored.
        if (strProtocolKeyWord == string.Empty) return;
        
        // 如果pushProtol是新加的
        int IsFind = -1;
        if (!IndexOfList(listModifyProcotol, strProtocolKeyWord, out IsFind))
        {
            listModifyProcotol.Add(new KeyValuePair<string,int>(strProtocolKeyWord, (int)EnumInfoType.INIT));
        }
    }

    // Protocol接受到Response后, 要回报已收到
    public void ReportProtocolFinish(string strProtocolKeyWord) { 
        int iIndex = -1;

        // Marking the entry finished instead of removing it lets CheckReportProtocol drop it when
        // it reaches the head.
        if(IndexOfList(listModifyProcotol, strProtocolKeyWord, out iIndex)){
            listModifyProcotol[iIndex] = new KeyValuePair<string,int>(strProtocolKeyWord, (int)EnumInfoType.FINISHED);
        }

        // Removing the keyword from the retry list is what lets the error queue drain and the
        // normal queue resume.
        if (IndexOfList(listErrorMethod, strProtocolKeyWord, out iIndex)) {
            listErrorMethod.RemoveAt(iIndex);
        }
    }

    // 确认目前是否需要再连线要求回报
    public void CheckReportProtocol() {
        if (listModifyProcotol.Count == 0) return;

        // While retries are pending, or a reported error's window is still open, the normal queue
        // stays frozen.
        if (!ChkErrorQueue()) return;

        //状态管理旗标, 处理中
        if (listModifyProcotol[0].Value == (int)EnumInfoType.PROCESSING)
            return;

        //状态管理旗标, 处理完后删除
        if (listModifyProcotol[0].Value == (int)EnumInfoType.FINISHED) {
            // Only one finished entry is dropped per call; the next entry is sent on a later call.
            listModifyProcotol.RemoveAt(0);
            return;
        }
            

        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, new object[] { listModifyProcotol[0].Key });
        // Example: after A and B are pushed, the first call sends A and marks it processing. Later
        // calls wait until A is reported finished; then one call removes A and the next call sends
        // B.
        listModifyProcotol[0] = new KeyValuePair<string, int>(listModifyProcotol[0].Key, (int) EnumInfoType.PROCESSING);
    }

    // 连线Reset时
    public void ReceiveReconnect(string eventName, object[] args) {
        // Setting this lets the queues move on even inside an open error window.
        ConnectSuccess = true;
    }

    // 登出游戏时
    public void ReceiveLogout(string eventName, object[] args) {
        listModifyProcotol.Clear();
        listErrorMethod.Clear();
        ConnectSuccess = true;
    }

    // 错误封包处理
    public void SetErrorProcotol(string ProcotolName) {
        int iResult = -1;

        if (ProcotolKeyWordMap.ContainsKey(ProcotolName)) {

            // This is set before the queue check below, so a keyword that was never queued still
            // blocks the queues until ChkErrorQueue finds the timer unset or expired.
            ConnectSuccess = false;

            // 转换为关键字
            string ProcotolKeyWord = ProcotolKeyWordMap[ProcotolName];


            //确认是否曾收到这个关键字(这边主要是检查, 理论上都会有这个关键字)
            if (!IndexOfList(listModifyProcotol, ProcotolKeyWord, out iResult))
            {
                return;
            }

            // A repeated error for the same keyword resets its entry to INIT so it is sent again,
            // instead of adding a second entry.
            if (IndexOfList(listErrorMethod, ProcotolKeyWord, out iResult)) {
                // 把这个错误的关键字状态重新初始化
                listErrorMethod[iResult] = new KeyValuePair<string, int>(ProcotolKeyWord, (int)EnumInfoType.INIT);
           }
           else {
                listErrorMethod.Add(new KeyValuePair<string, int>(ProcotolKeyWord, (int)EnumInfoType.INIT));
           }

            // Each error restarts the timer and extends the window.
            SetTimeStamp();
       }
    }



    //id 为 (Method name)(key word)
    //檢查截取列表中是否有相同(Method name), 如果有就回传Index值从0~n, 并回传true(非常见的List类.IndexOf)
    private bool IndexOfList(List<KeyValuePair<string, int>> SearchList, string MethodName, out int OutIndex) {
        //return = true is Find
        bool bRes = false;
        // Returns the first match only; OutIndex stays -1 when nothing matches.
        OutIndex = -1;

        for (int i = 0; i < SearchList.Count; ++i) {
            KeyValuePair<string, int> pair = SearchList[i];
            if (pair.Key == MethodName) {
                OutIndex = i;
                bRes = true;
                break;
            }
        }
        return bRes;
    }


    // 检查错误站列
    private bool ChkErrorQueue() {

        // ConnectSuccess
        //(true)  => 网络链接正常 (false)=> 已经告知服务器 但是 时间到了仍然没有收到服务器回应
        //(false) => 可能正在处理一个封包 或 时间还没到

        if (!ChkTimeStamp()) {
            // Once the timer is unset or expired, the connection is treated as usable again.
            ConnectSuccess = true;
        }

        if (!ConnectSuccess) 
            return false;

        // With no retries pending, the normal queue may proceed.
        if (listErrorMethod.Count == 0)
            return true;

        if (listErrorMethod[0].Value == (int)EnumInfoType.PROCESSING)
            return false;

        if (listErrorMethod[0].Value == (int)EnumInfoType.INIT) {
            // Resends go through the same event as normal sends, and returning false keeps the
            // normal queue waiting until the retry is reported finished.
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, new object[] { listErrorMethod[0].Key });
            listErrorMethod[0] = new KeyValuePair<string, int>(listErrorMethod[0].Key, (int)EnumInfoType.PROCESSING);
            return false;
        }

        return false;
    }


    // 封包确认时间是否还没到
    private bool ChkTimeStamp() {

        bool bResult = false;

        // 如果计时器还没被设置, 回传False (可能是正在发送封包, 计时器还没被设置)
        if (ProtocolTimeStamp == default(DateTime)) {
            bResult = false;
        }
        // 还没超时
        else if (ProtocolTimeStamp.AddMilliseconds(Const.Service_TimeOut * 4) > DateTime.Now) {
            // Example: if Const.Service_TimeOut were 3000, the window would last 12000 ms after
            // the last error. The timestamp is never set back to default, so after the first error
            // this only tells whether that window has passed.
            bResult = true;
        }

        return bResult;
    }

    // 设置计时器为目前时间
    private void SetTimeStamp() {
        ProtocolTimeStamp = DateTime.Now;
    }
}
