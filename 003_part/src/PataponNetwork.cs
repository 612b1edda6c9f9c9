/*
 * Client-side bridge between the game's managers and the remote GameService. Public Net_ methods
 * build a request payload, usually a JSON string from Json.Serialize, and call the matching
 * AsyncEX method with the shared sessionKey and OTP. Private …Complete handlers are attached once
 * in the constructor; each one parses the JSON reply and either writes the results into singleton
 * managers or raises them through EventSystemMgr. Context that a reply does not include travels in
 * the last AsyncEX argument, which reaches the handler as userState: an AccountID, an achievement
 * ID, or a dictionary of 0-based indexes. Most handlers stop early on an error reply, and
 * login-driven handlers report their protocol constant to LoginProtocolMgr. SendServerInfo turns
 * named requests into calls, and DoActionString applies reward and follow-up keys that several
 * replies share.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;

/// <summary>
/// Derives from Singleton&lt;PataponNetwork&gt;. Several handlers call their own methods, such as
/// DoActionString, through Singleton&lt;PataponNetwork&gt;.instance() instead of through this.
/// </summary>
public class PataponNetwork : Singleton<PataponNetwork>
{
    /// <summary>
    /// Counts failed reachability probes inside IsHasNetwork. It is reset to 0 at the start of
    /// every call and compared there against a limit of 3.
    /// </summary>
    private int TryConnectNetWorkCount;		//最多試測次數

    /// <summary>
    /// Attaches every handler group (player, pet, shop, other, PK) to its GameService CompletedEX
    /// event, then registers the two EventSystemMgr listeners. The Net_ methods only send requests,
    /// so a reply is processed here only if its handler was attached first.
    /// </summary>
    private PataponNetwork()
    {
        Net_Player_Init();
        Net_Pet_Init();
        Net_Shop_Init();
        Net_Other_Init();
        Net_PK_Init();
        RegisterEvent();
    }

    /// <summary>
    /// Pairs each PK, achievement, leaderboard and PK-point CompletedEX event with the private
    /// handler that parses that reply.
    /// </summary>
    private void Net_PK_Init()
    {
        WebServices.Instance.mGameService.PK_GetChallengeListCompletedEX += new GameService.CompleteCallback(PK_GetChallengeListComplete);
        WebServices.Instance.mGameService.PK_GetFightingTeamInfoCompletedEX += new GameService.CompleteCallback(PK_GetFightingTeamInfoComplete);
        WebServices.Instance.mGameService.PK_GetSelfPKDataCompletedEX += new GameService.CompleteCallback(PK_GetSelfPKDataComplete);
        WebServices.Instance.mGameService.PK_StartCompletedEX += new GameService.CompleteCallback(PK_StartComplete);
        WebServices.Instance.mGameService.PK_EndCompletedEX += new GameService.CompleteCallback(PK_EndComplete);
        WebServices.Instance.mGameService.Player_GetAchievementCompletedEX += new GameService.CompleteCallback(Player_GetAchievementComplete);
        WebServices.Instance.mGameService.Player_GetAchievementGiftCompletedEX += new GameService.CompleteCallback(Player_GetAchievementGiftComplete);
        WebServices.Instance.mGameService.BillBoard_GetTWTop50CompletedEX += new GameService.CompleteCallback(BillBoard_GetTWTop50Complete);
        WebServices.Instance.mGameService.Player_SyncPKPointCompletedEX += new GameService.CompleteCallback(Player_SyncPKPointComplete);
    }

    public void Net_GetChallengeData()
    {
        // Sends no payload and no userState. PK_GetChallengeListComplete stores the reply in
        // PKDataMgr.
        WebServices.Instance.mGameService.PK_GetChallengeListAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void PK_GetChallengeListComplete(int errorCode, object result, object userState)
    {
        // Reports the protocol as finished before any parsing, so LoginProtocolMgr is notified
        // even when the reply carries a server error.
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.NetPK_GetChallengeData);
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;

        // CheckServerError returns true for an error reply. In that case every later key is
        // skipped and PKDataMgr keeps whatever it held before.
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }
        

        // Percentage and ChallengeInfo are both optional. A missing key leaves that part of
        // PKDataMgr untouched instead of clearing it. ChallengeInfo is passed on as a
        // List<object>, or as null if it has any other shape.
        if (Json_Object.ContainsKey("Percentage"))
        {
            Singleton<PKDataMgr>.instance().OrderPercentage = Convert.ToSingle(Json_Object["Percentage"]);
        }

        if (Json_Object.ContainsKey("ChallengeInfo"))
        {
            Singleton<PKDataMgr>.instance().PK_SetChallengeData(Json_Object["ChallengeInfo"] as List<object>);
        }
    }

    public void Net_GetTeamInfoByAccountID(int AccountID)
    {
        Dictionary<string, object> Json_Object = new Dictionary<string, object>();
        // The AccountID goes into the payload and is also passed as userState, so
        // PK_GetFightingTeamInfoComplete knows whose team the reply describes.
        Json_Object.Add("ChallengeAccountID", AccountID);
        WebServices.Instance.mGameService.PK_GetFightingTeamInfoAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(Json_Object), AccountID);
    }

    private void PK_GetFightingTeamInfoComplete(int errorCode, object result, object userState)
    {
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Net_GetAccountTeamInfo);
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }
        // Unboxes the AccountID that Net_GetTeamInfoByAccountID supplied as userState. The direct
        // cast requires a boxed int there.
        int iAccountID = (int)userState;
        Singleton<PKTeamInfo>.instance().SetPetTeamInfoByAccountID(iAccountID, Json_Object);
    }


    //取得Server存的PK資料 (勝利敗北隻數與連勝數)
    public void Net_GetSelfPKData()
    {
        WebServices.Instance.mGameService.PK_GetSelfPKDataAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    //取得Server存的PK資料 (勝利敗北隻數與連勝數)
    private void PK_GetSelfPKDataComplete(int errorCode, object result, object userState)
    {
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.NetPK_GetSelfPKData);
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;

        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }

        // The whole reply dictionary is passed on unparsed, and PKDataMgr reads the fields it
        // needs from it.
        Singleton<PKDataMgr>.instance().PK_SetSelfPKData(Json_Object);
    }



    //送出PK請求
    public void Net_PK_Start(int AccountID, int MailIndex = -1)
    {
        // MailIndex defaults to -1, which means a plain challenge. Only an index inside the
        // current revenge list adds revenge fields. Example: with 3 revenge entries, MailIndex 2
        // adds RevengeMailIndex 2, while 3 or -1 sends ChallengeAccountID alone.
        Dictionary<string, object> Json_Object = new Dictionary<string, object>();
        Json_Object.Add("ChallengeAccountID", AccountID);
        if (MailIndex >= 0 && MailIndex < Singleton<PKDataMgr>.instance().GetRevengeList().Count)
        {
            Json_Object.Add("RevengeMailIndex", MailIndex);
            PKData tempData = Singleton<PKDataMgr>.instance().GetRevengeList()[MailIndex];
            // RevengeSerialID is added only when it is positive, so an entry whose serial is 0 is
            // sent with just its mail index.
            if (tempData.RevengeSerialID > 0)
                Json_Object.Add("RevengeSerialID", tempData.RevengeSerialID);
        }

        WebServices.Instance.mGameService.PK_StartAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(Json_Object), null);
        Debug.Log("[Net_PK_Start]"+Json.Serialize(Json_Object));
        // The loading UI opened here is closed by PK_StartComplete only on its failure path. On
        // success that handler only raises Event_PK_StartComplete.
        Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty, null);
        // The opponent's AccountID is handed to PetTeamManager right after the request is queued,
        // before any server answer.
        PetTeamManager.instance.SetPKTeamID(AccountID); // 設定PK對戰隊伍ID
    }

    private void PK_StartComplete(int errorCode, object result, object userState)
    {
        // Reports completion first. On an error it raises Event_PK_StartFaild and closes the
        // loading UI that Net_PK_Start opened.
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.NetPK_Start);
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_PK_StartFaild);
            Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty, null);
            return;
        }

        // 通知Event_PK_StartComplete
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_PK_StartComplete);
        
    }

    //PK結束, 送出Request記錄PK資訊
    public void Net_PK_End(bool IsWin)
    {
        // Serialises both line-ups with GetBattleInfo: the player's UsingTeamData and the
        // PkTeamData held by PetTeamManager. The payload becomes {IsWin,
        // BattleInfo:{Mine:{Pet0:…}, Enemy:{Pet0:…}}}.
        Dictionary<string,Dictionary<string, object>> BattleInfo_Mine = GetBattleInfo(PetTeamManager.instance.UsingTeamData.Pet_List);
        Dictionary<string,Dictionary<string, object>> BattleInfo_Enemy = GetBattleInfo(PetTeamManager.instance.PkTeamData.Pet_List);

        Dictionary<string, object> Json_BattleInfo = new Dictionary<string, object>();
        Json_BattleInfo.Add("Mine", BattleInfo_Mine);
        Json_BattleInfo.Add("Enemy", BattleInfo_Enemy);

        Dictionary<string, object> Json_Object = new Dictionary<string, object>();
        Json_Object.Add("IsWin", IsWin);
        Json_Object.Add("BattleInfo", Json_BattleInfo);

        WebServices.Instance.mGameService.PK_EndAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(Json_Object), null);
    }

    private void PK_EndComplete(int errorCode, object result, object userState)
    {
        // Only reports completion and runs the error check; no field of the reply is read.
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.NetPK_End);
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }
    }


    /// <summary>
    /// Builds a dictionary keyed "Pet0", "Pet1", … by list position. Each entry holds ItemID, LV
    /// and one sub-dictionary per equipped item, keyed by the item's UID text. Example: two pets,
    /// the first with Equip_List [0, 123] and the second with a null list, give
    /// {Pet0:{ItemID,LV,"123":{StrengthLV,StrengthValue1,StrengthValue2,Addition}},
    /// Pet1:{ItemID,LV}}. A null source list returns an empty dictionary.
    /// </summary>
    private Dictionary<string, Dictionary<string, object>> GetBattleInfo(List<UsedPet> SrcData)
    {
        var Json_List = new Dictionary<string, Dictionary<string, object>>();
        if (SrcData == null) return Json_List;
        for(int PetSlot=0;PetSlot<SrcData.Count;PetSlot++)
        {
            UsedPet Pet = SrcData[PetSlot];
            Dictionary<string, object> Json_Pet = new Dictionary<string, object>();
            Json_Pet.Add("ItemID", Pet.ID);  
            Json_Pet.Add("LV", Pet.LV);      
            // A pet with no equipment list is still written, with only ItemID and LV, and the loop
            // moves to the next slot.
            if (Pet.Equip_List == null)
            {
                Json_List.Add(string.Format("Pet{0}",PetSlot), Json_Pet);
                continue;
            }
            foreach (ulong Equip_Uid in Pet.Equip_List)
            {
                // UID 0 is skipped, and so is any UID that ItemDataMgr cannot resolve. The pet
                // entry therefore lists only equipment known locally.
                if (Equip_Uid == 0) continue;
                CItemData cItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(Equip_Uid);
                if (cItemData == null) continue;
                Dictionary<string, object> Json_Equip = new Dictionary<string, object>();
                Json_Equip.Add("StrengthLV", cItemData.Get("StrengthLV"));
                Json_Equip.Add("StrengthValue1", cItemData.Get("StrengthValue1"));
                Json_Equip.Add("StrengthValue2", cItemData.Get("StrengthValue2"));
                Json_Equip.Add("Addition", cItemData.GetAddition());

                // Keys use the UID text. The same nonzero UID appearing twice in one Equip_List
                // would make Dictionary.Add throw ArgumentException.
                Json_Pet.Add(Equip_Uid.ToString(),Json_Equip);
            }
            Json_List.Add(string.Format("Pet{0}",PetSlot), Json_Pet);
        }
        return Json_List;
    }

    //成就資料
    public void Net_GetAchievement()
    {
        WebServices.Instance.mGameService.Player_GetAchievementAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }
    private void Player_GetAchievementComplete(int errorCode, object result, object userState)
    {
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Net_GetAchievement);
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }
        // The complete reply is stored in PlayerAchieveData, which reads the achievement fields
        // itself.
        Singleton<PlayerAchieveData>.instance().SetPlayerAchieveData(Json_Object);
    }
    public void Net_GetAchievementGiftByAchieveID(int AchieveID)
    {
        // Reads the achievement's Award and Number before sending. Only for award ID 199994 does
        // it check whether FriendValue plus Number would exceed the MaxFriendValue config.
        // Example: FriendValue 950, Number 100 and MaxFriendValue 1000 give 1050 > 1000. The
        // over-limit message and AchievementGift_Fail are raised, and no request is sent.
        Dictionary<string, object> AchievementData = Singleton<AchievementMgr>.instance().GetGroupAchievementByID(AchieveID);
        int iRewardID = Convert.ToInt32(AchievementData["Award"]);
        if (iRewardID == 199994)
        {
            int iNumber = Convert.ToInt32(AchievementData["Number"]);
            if (Singleton<PlayerInfo>.instance().FriendValue + iNumber > Convert.ToInt32(Config.instance().Get("MaxFriendValue")))
            {
                string Msg = StringMap.instance().Get("Gift_FriendValue_Over");
                Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, Msg);
                Singleton<EventSystemMgr>.instance().OnEvent(Const.AchievementGift_Fail, AchieveID);
                return;
            }
        }
        // AchieveID is sent and also passed as userState so the handler can mark the right
        // achievement. The loading UI opened next is closed first thing in
        // Player_GetAchievementGiftComplete.
        WebServices.Instance.mGameService.Player_GetAchievementGiftAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, AchieveID, AchieveID);
        Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty, null);
    }
    private void Player_GetAchievementGiftComplete(int errorCode, object result, object userState)
    {
        
        Debug.Log(string.Format("[Player_GetAchievementGiftComplete] : {0}", result));
        // The loading UI is closed before the error check, so it closes on success and on failure
        // alike. Unlike most handlers here, this one reports nothing to LoginProtocolMgr.
        Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty, null);
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        int AchieveID = (int)userState;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.AchievementGift_Fail, AchieveID);
            return;
        }

        // On success the gift is marked as received before DoActionString applies the reward keys.
        // AchievementGift_Success then carries the ID to listeners.
        Singleton<PlayerAchieveData>.instance().SetGiftReceived(AchieveID);
        DoActionString(Json_Object);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.AchievementGift_Success, AchieveID);

    }

    // 取得排行榜資料
    public void Net_GetBillBoardData()
    {
        WebServices.Instance.mGameService.BillBoard_GetTWTop50AsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void BillBoard_GetTWTop50Complete(int errorCode, object result, object userState)
    {
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.NetPK_GetGlobalBillBoard);

        // This reply is a JSON array rather than an object, and it gets no CheckServerError pass.
        // Whatever Deserialize yields as a List<object>, or null, goes straight to PKDataMgr.
        var Json_Object = Json.Deserialize(result.ToString()) as List<object>;
        Singleton<PKDataMgr>.instance().SetBillBoardData(Json_Object);
    }


    //主動同步PK點
    public void Net_SyncPKPoint()
    {
        // Skips the sync when the player is below the CanPKLevel config level, or when no
        // PKDataMgr instance exists. Example: with CanPKLevel 10, a level-9 player sends nothing.
        if (Singleton<PlayerInfo>.instance().PlayerLevel < Convert.ToInt32(Config.instance().Get("CanPKLevel"))||Singleton<PKDataMgr>.instance()==null)
        {
            return;
        }
        WebServices.Instance.mGameService.Player_SyncPKPointAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }
    private void Player_SyncPKPointComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }
        // PKPoint and LastRecoverTime overwrite the local values outright. LastRecoverTime must be
        // text that Convert.ToDateTime can parse, or the handler throws.
        Singleton<PKDataMgr>.instance().PKPoint = Convert.ToInt32(Json_Object["PKPoint"]);
        Singleton<PKDataMgr>.instance().RecoverTimePoint = Convert.ToDateTime(Json_Object["LastRecoverTime"]);
    }

    public void RegisterEvent()
    {
        // Called once from the constructor. SendServerInfo receives every Event_Send_Server_Info
        // name, and GameTowerChange receives Event_GameTower_Change.
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Send_Server_Info, new EventSystemMgr.OnEventCallback(SendServerInfo));
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_GameTower_Change, new EventSystemMgr.OnEventCallback(GameTowerChange));
    }

    private void GameTowerChange(string eventName, object[] args)
    {
        // Queues a gem sync and the full gift fetch through LoginProtocolMgr. The game-tower gift
        // request is issued directly between them rather than queued.
        Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Net_SynGemNumber);
        Singleton<FriendDataMgr>.instance().Player_GetGameTowerGiftFromServer();
        Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_GetAllGiftFromServer);
    }

    /// <summary>確認網路是否可連線</summary>
    public bool IsHasNetwork()
    {
        // Runs up to three probes. Each failure is followed by a 5-second sleep on the calling
        // thread, so an unreachable network blocks the caller for about 15 s, plus request time,
        // before false is returned. The first successful probe returns true at once.
        TryConnectNetWorkCount = 0;
        while (TryConnectNetWorkCount < 3)
        {
            if (TryConnect() == false)
            {
                TryConnectNetWorkCount = TryConnectNetWorkCount + 1;
                System.Threading.Thread.Sleep(5000);
            }
            else
                return true;
        }

        return false;
    }
    /// <summary>
    /// Counts the network as reachable once a POST request stream to a fixed external URL can be
    /// opened and an empty body written to it. The response is never requested. Any exception, such
    /// as a name lookup or connection failure, yields false.
    /// </summary>
    private bool TryConnect()
    {
        try
        {
            // Send HTTP request to Google
            HttpWebRequest objRequest = (HttpWebRequest)HttpWebRequest.Create("http://www.google.com/");

            objRequest.AllowAutoRedirect = true;
            // Turning off Expect100Continue sends the body without waiting for a 100-Continue
            // reply. ContentLength is 0 to match the empty ASCII body.
            objRequest.ServicePoint.Expect100Continue = false;
            objRequest.Method = "POST";
            byte[] btPostData = Encoding.ASCII.GetBytes(string.Empty);
            objRequest.ContentLength = btPostData.Length;
            objRequest.ContentType = "application/x-www-form-urlencoded";

            Stream objPostStream = objRequest.GetRequestStream();
            objPostStream.Write(btPostData, 0, btPostData.Length);
            objPostStream.Close();
        }
        catch (System.Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Applies the generic action keys that a reply may carry, in a fixed order: AddPet, AddGem,
    /// AddMoney, UpdatePetInfo, ShowMsg, ClientActionList. Each key that is present is handled
    /// independently, so one reply can grant pets, gems and money together. Completion handlers
    /// call it only after their own error check, passing the whole reply dictionary.
    /// </summary>
    public void DoActionString(Dictionary<string, object> dictResult)
    {
        
        if (dictResult.ContainsKey("AddPet"))
        {
            // AddPet is encoded twice. Its value is a JSON string of a list whose items are
            // themselves JSON strings, and each item is deserialised again into a pet dictionary.
            // Each pet raises one AddPet event with DBID, ID, LV, Exp and four skills.
            List<object> Json_PetList = Json.Deserialize(dictResult["AddPet"].ToString()) as List<object>;
            for(int i = 0; i < Json_PetList.Count; i++)
            {
                Debug.Log(Json_PetList[i].ToString());
                var Json_Pet = Json.Deserialize(Json_PetList[i].ToString()) as Dictionary<string, object>;
                Debug.Log(Json_Pet);
                int iDBID = System.Convert.ToInt32(Json_Pet["PetDBID"].ToString());
                int iID = System.Convert.ToInt32(Json_Pet["PetID"].ToString());
                int iLV = System.Convert.ToInt32(Json_Pet["LV"].ToString());
                int iExp = System.Convert.ToInt32(Json_Pet["Exp"].ToString());
                int iSkill1 = System.Convert.ToInt32(Json_Pet["Skill1"].ToString());
                int iSkill2 = System.Convert.ToInt32(Json_Pet["Skill2"].ToString());
                int iSkill3 = System.Convert.ToInt32(Json_Pet["Skill3"].ToString());
                int iSkill4 = System.Convert.ToInt32(Json_Pet["Skill4"].ToString());
                Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "AddPet", iDBID, iID, iLV, iExp, iSkill1, iSkill2, iSkill3, iSkill4);
            }
        }

        if (dictResult.ContainsKey("AddGem"))
        {
            int iAddGem = System.Convert.ToInt32(dictResult["AddGem"].ToString());
            // AddGem and AddMoney are deltas added to PlayerInfo, and the new total is then
            // broadcast for the UI. A negative value lowers the balance.
            Singleton<PlayerInfo>.instance().PlayerGem += iAddGem;
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_Coin_Money, Singleton<PlayerInfo>.instance().PlayerGem);
        }

        if (dictResult.ContainsKey("AddMoney"))
        {
            int iAddMoney = System.Convert.ToInt32(dictResult["AddMoney"].ToString());
            Singleton<PlayerInfo>.instance().PlayerGameMoney += iAddMoney;
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_GameMoney, Singleton<PlayerInfo>.instance().PlayerGameMoney);
        }

        if (dictResult.ContainsKey("UpdatePetInfo"))
        {
            // UpdatePetInfo carries a single pet. Its four skill numbers are cast to PetAttr and
            // raised as a ReplaceElement event, the same event shape that
            // Pet_ReplaceElementComplete produces.
            var Json_Pet = Json.Deserialize(dictResult["UpdatePetInfo"].ToString()) as Dictionary<string, object>;
            int iDBID = System.Convert.ToInt32(Json_Pet["PetDBID"].ToString());
            int iID = System.Convert.ToInt32(Json_Pet["PetID"].ToString());
            int iLV = System.Convert.ToInt32(Json_Pet["LV"].ToString());
            int iExp = System.Convert.ToInt32(Json_Pet["Exp"].ToString());
            int iSkill1 = System.Convert.ToInt32(Json_Pet["Skill1"].ToString());
            int iSkill2 = System.Convert.ToInt32(Json_Pet["Skill2"].ToString());
            int iSkill3 = System.Convert.ToInt32(Json_Pet["Skill3"].ToString());
            int iSkill4 = System.Convert.ToInt32(Json_Pet["Skill4"].ToString());
            List<PetAttr> SkillList = new List<PetAttr>();
            SkillList.Add((PetAttr)iSkill1);
            SkillList.Add((PetAttr)iSkill2);
            SkillList.Add((PetAttr)iSkill3);
            SkillList.Add((PetAttr)iSkill4);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "ReplaceElement", iDBID, SkillList);
        }

        if (dictResult.ContainsKey("ShowMsg"))
        {
            string strTemp = dictResult["ShowMsg"].ToString();
            // ShowMsg text passes through TxtColorMgr.TxTColorMap before it is shown in the system
            // message box.
            strTemp = TxtColorMgr.TxTColorMap(strTemp);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, strTemp);
        }

        if (dictResult.ContainsKey("ClientActionList"))
        {
            string strTemp = dictResult["ClientActionList"].ToString();
            // An empty ClientActionList returns from the whole method. Because this is the last
            // block, nothing else is skipped.
            if (strTemp == string.Empty)
                return;
            // Entries are separated by ';'. Whitespace is stripped only for the emptiness test;
            // the unstripped entry is what gets compared with Const.UpdateBackpack or pushed.
            // Example: if Split returns "A", " " and "B", the blank piece is skipped, and A and B
            // are each pushed to LoginProtocolMgr unless one equals Const.UpdateBackpack.
            string[] strTempArray = Singleton<StringUtility>.instance().Split(strTemp, ";");
            for (int iIdx = 0; iIdx < strTempArray.Length; iIdx++)
            {
                string strAction = Singleton<StringUtility>.instance().Strip(strTempArray[iIdx]);
                if (strAction.Length == 0)
                    continue;
                // The Const.UpdateBackpack entry refreshes the backpack immediately. Every other
                // name is handed to LoginProtocolMgr.PushProtocal.
                if (strTempArray[iIdx] == Const.UpdateBackpack)
                {
                    Singleton<BackpackMgr>.instance().UpdateBackpack();
                }
                else
                {
                    Singleton<LoginProtocolMgr>.instance().PushProtocal(strTempArray[iIdx]);
                }
                
            }
        }
    }

    /// <summary>
    /// Concatenates GetAwardString for every key of the reply into one message. The system message
    /// opens only when that text is non-empty.
    /// </summary>
    public void SetActionAwardMsg(Dictionary<string, object> dictResult)
    {
        string ActionAwardMsg = string.Empty;
        foreach (string key in dictResult.Keys)
        {
            ActionAwardMsg += GetAwardString(key, dictResult[key]);
        }
        if(ActionAwardMsg != string.Empty)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, ActionAwardMsg);
        }
    }

    private string GetAwardString(string ActionString, params object[] Args)
    {
        string AwardMsg = string.Empty;
        return AwardMsg;
    }

    private void SendServerInfo(string eventName, object[] args)
    {
        // args[0] names the request. Most branches only send a request and leave
        // ReportProtocolFinish to the matching handler. The two ByIDList branches also read
        // args[1]. A name that matches no branch is ignored.
        string strInfo = (string)args[0];
        Debug.Log("[SendServerInfo]" + strInfo);

        if (strInfo == Const.Login_Net_GetAllPetInfo)
        {
            Net_GetAllPetInfo();
        }
        else if (strInfo == "LoginWriteLog")
        {
            // LoginWriteLog is sent without userState, and no handler for it is attached in this
            // class.
            WebServices.Instance.mGameService.LoginWriteLogAsyncEX(
                WebServices.Instance.sessionKey,
                WebServices.Instance.OTP,
                null);
        }
        else if (strInfo == (Const.Net_SynGemNumber))
        {
            Net_SynGemNumber();
        }
        else if (strInfo == Const.Net_SyncServerEnergy)
        {
            Net_SyncServerEnergy();
        }
        else if (strInfo == Const.Net_SynFriendValue)
        {
            Singleton<FriendDataMgr>.instance().Net_SynFriendValue();
        }
        else if (strInfo == "Net_GetAccountID")
        {
            Net_GetAccountID();
        }
        else if (strInfo == Const.Login_GetAllGiftFromServer)
        {
            Singleton<GiftMgr>.instance().GetAllGiftFromServer();
        }
        else if (strInfo == Const.Login_Net_GetPlayerAttr)
        {
            Singleton<PataponNetwork>.instance().Net_GetPlayerAttr();
        }
        else if (strInfo == Const.Login_Net_QueryIntallPush)
        {
            Singleton<FriendDataMgr>.instance().Net_QueryIntallPush();
        }
        else if (strInfo == Const.Login_GetGMFromServer)
        {
            Singleton<PlayerInfo>.instance().GetGMFromServer();
        }
        else if (strInfo == Const.Login_GetAllGMFromServer)
        {
            Singleton<PlayerInfo>.instance().GetAllGMFromServer();
        }
        else if (strInfo == (Const.UpdateItemBackpack))
        {
            Singleton<PataponNetwork>.instance().Net_GetItemBackpack();
        }
        else if (strInfo == (Const.UpdateEquipBackpack))
        {
            Singleton<PataponNetwork>.instance().Net_GetEqBackpack();
        }
        else if (strInfo == Const.Login_Friend_GetMaxOutPoseFromServer)
        {
            Singleton<FriendDataMgr>.instance().Friend_GetMaxOutPoseFromServer();
        }
        else if (strInfo == (Const.Login_GetFriendListFromServer))
        {
            Singleton<FriendDataMgr>.instance().GetFriendListFromServer();
        }
        else if (strInfo == Const.Login_GetOtherPlayerFromServer)
        {
            Singleton<FriendDataMgr>.instance().GetOtherPlayerFromServer();
        }
        else if(strInfo == (Const.Login_GetAddFriendReqFromServer))
        {
            Singleton<FriendDataMgr>.instance().GetAddFriendReqFromServer();
        }
        else if (strInfo == (Const.Login_Player_GetGameTowerGiftFromServer))
        {
            Singleton<FriendDataMgr>.instance().Player_GetGameTowerGiftFromServer();
        }
        else if (strInfo == (Const.Login_Friend_GetParentStage))
        {
            Singleton<FriendDataMgr>.instance().Friend_GetParentStage();
        }
        else if (strInfo == Const.CloseLoadingUI)
        {
            // CloseLoadingUI and checkRetryData finish their work synchronously, so they report
            // the protocol done right here instead of in a handler.
            Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty, null);
            Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.CloseLoadingUI);
        }
        else if (strInfo == Const.checkRetryData)       //解析離線資料(試用Retry的方法)
        {
            WebServices.Instance.mGameService.checkRetryData();
            Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.checkRetryData);
        }
        else if (strInfo == Const.Net_GetAchievement)
        {
            Singleton<PataponNetwork>.instance().Net_GetAchievement();
        }
        else if (strInfo == (Const.BoardCast_GetMsgID))
        {
            Singleton<BoardCastMgr>.instance().BoardCast_GetMsgID();
        }
        else if (strInfo == Const.BoardCast_GetGMMsgID)
        {
            Singleton<BoardCastMgr>.instance().BoardCast_GetGMMsgID();
        }
        else if (strInfo == (Const.BoardCast_GetMsgListByIDList))
        {
            string strTemp = args[1].ToString();
            Singleton<BoardCastMgr>.instance().BoardCast_GetMsgListByIDList(strTemp);
        }
        else if (strInfo == Const.BoardCast_GetGMMsgListByIDList)
        {
            string strTemp = args[1].ToString();
            Singleton<BoardCastMgr>.instance().BoardCast_GetGMMsgListByIDList(strTemp);
        }
        else if (strInfo == (Const.Login_GetFriendListFromServer_New))
        {
            Singleton<FriendDataMgr>.instance().GetFriendListFromServer_New();
        }
        else if (strInfo == (Const.Login_GetFriendDetailInfo))
        {
            Singleton<FriendDataMgr>.instance().GetFriendDetailInfoByFriendID();
        }
    }

    #region Other

    /// <summary>
    /// Attaches only the energy sync handler in this group.
    /// </summary>
    private void Net_Other_Init()
    {
        WebServices.Instance.mGameService.Player_SyncServerEnergyCompletedEX += new GameService.CompleteCallback(Player_SyncServerEnergyComplete);
    }

    /// <summary>
    /// Writes an INFO line to the NetWork log with the handler name and its Result text. Callers
    /// pass Json_Object["Result"], which throws KeyNotFoundException if the reply has no Result
    /// key.
    /// </summary>
    private void ShowDebugLog(string strMethodName_, string Result_)
    {
        Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.INFO, string.Format("strMethodName_ = {0} , Result = {1}", strMethodName_, Result_));
    }

    public void Net_SyncServerEnergy()
    {
        WebServices.Instance.mGameService.Player_SyncServerEnergyAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void Player_SyncServerEnergyComplete(int errorCode, object result, object userState)
    {
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Net_SyncServerEnergy);

        // Result 0 means success. The nested ResultContent is a JSON string, parsed again for
        // LeftEnergy and PassTime. These are sent with the SyncEnergy event as the two-element
        // list [LeftEnergy, PassTime]. Any other Result is only logged as critical.
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Player_SyncServerEnergyComplete", Json_Object["Result"].ToString());
        if (Convert.ToInt32(Json_Object["Result"]) == 0)
        {
            List<object> energyInfo = new List<object>();
            var Json_Content = Json.Deserialize(Json_Object["ResultContent"].ToString()) as Dictionary<string, object>;
            
            energyInfo.Add(Convert.ToInt32(Json_Content["LeftEnergy"]));
            energyInfo.Add(Convert.ToInt32(Json_Content["PassTime"]));
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "SyncEnergy", energyInfo);
        }
        else
        {
            Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.CRITICAL, "同步體力失敗...");
        }
    }

    #endregion

    #region Pet

    /// <summary>
    /// Attaches the pet reply handlers; the trailing comment on each line names the request it
    /// serves.
    /// </summary>
    private void Net_Pet_Init()
    {
        WebServices.Instance.mGameService.Pet_SellPetFromClientCompletedEX += new GameService.CompleteCallback(Pet_SellPetFromClientComplete);   // 寵物出商店
        WebServices.Instance.mGameService.Pet_RandomItemCompletedEX += new GameService.CompleteCallback(Pet_RandomItemComplete);                 // 寵物轉換成材料
        WebServices.Instance.mGameService.Pet_ReplaceCompletedEX += new GameService.CompleteCallback(Pet_ReplaceComplete);                       // 重置寵物(要錢)
        WebServices.Instance.mGameService.Pet_ReplaceElementCompletedEX += new GameService.CompleteCallback(Pet_ReplaceElementComplete);         // 重置技能(免費)
        WebServices.Instance.mGameService.Pet_SetTeamMemberCompletedEX += new GameService.CompleteCallback(Pet_SetTeamMemberComplete);           // 排隊伍(3隻寵物 + 隊長)
        WebServices.Instance.mGameService.Pet_SetTeamLeaderCompletedEX += new GameService.CompleteCallback(Pet_SetTeamLeaderComplete);           // 換隊長
        WebServices.Instance.mGameService.Pet_GetAllPetInfoCompletedEX += new GameService.CompleteCallback(Pet_GetAllPetInfoComplete);           // 取得玩家所有寵物資料
        WebServices.Instance.mGameService.Pet_SetTeamEquipCompletedEX += new GameService.CompleteCallback(Pet_SetTeamEquipComplete);             // 裝備(隊伍專用)
        WebServices.Instance.mGameService.Pet_GetAllTeamInfoCompletedEX += new GameService.CompleteCallback(Pet_GetAllTeamInfoComplete);         // 取得玩家所有隊伍資料
        WebServices.Instance.mGameService.Pet_CompositingCompletedEX += new GameService.CompleteCallback(Pet_CompositingComplete);                 // 開始強化
        WebServices.Instance.mGameService.Pet_SetUsedTeamIndexCompletedEX += new GameService.CompleteCallback(Pet_SetUsedTeamIndexComplete);       // 設定玩家正在使用中的隊伍
        WebServices.Instance.mGameService.Pet_EvolutionCompletedEX += new GameService.CompleteCallback(Pet_EvolutionComplete);                     // 進化
        WebServices.Instance.mGameService.Pet_SetEquipmentCompletedEX += new GameService.CompleteCallback(Pet_SetEquipmentComplete);               // 裝備(PK專用)
        WebServices.Instance.mGameService.Pet_Reset_SkillCompletedEX += new GameService.CompleteCallback(Pet_Reset_SkillComplete);                // PK前出戰前隨機洗技能
    }

    /// <summary>設定玩家正在使用中的隊伍</summary>
    public void Net_SetUsedTeamIndex(int iIndex_)
    {
        // The index is also sent as userState, but Pet_SetUsedTeamIndexComplete only logs and
        // checks for errors, so no local team state changes here.
        WebServices.Instance.mGameService.Pet_SetUsedTeamIndexAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, iIndex_, iIndex_);
    }

    /// <summary>設定玩家正在使用中的隊伍Complete</summary>
    private void Pet_SetUsedTeamIndexComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Pet_SetUsedTeamIndexComplete", Json_Object["Result"].ToString());
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }
    }

    ///<summary> PK前出戰前隨機洗技能</summary>
    public void Net_Pet_Reset_Skill(int PetDBID, int PetID)
    {
        var Json_Object = new Dictionary<string, object>();
        // Uses index assignment instead of Add, so the payload holds exactly PetDBID and PetID
        // even if a key were written twice.
        Json_Object["PetDBID"] = PetDBID;
        Json_Object["PetID"] = PetID;
        WebServices.Instance.mGameService.Pet_Reset_SkillAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(Json_Object), null);
    }

    ///<summary> PK前出戰前隨機洗技能Complete</summary>
    private void Pet_Reset_SkillComplete(int errorCode, object result, object userState)
    {
        Debug.Log("[Pet_Reset_SkillComplete] " + result.ToString());
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }
        // Re-rolled skills arrive through the generic action keys. An UpdatePetInfo entry becomes
        // a ReplaceElement event inside DoActionString.
        Singleton<PataponNetwork>.instance().DoActionString(Json_Object);
    }

    /// <summary>寵物出商店</summary>
    public void Net_SellPet(List<int> SellPetIDlist)
    {
        // The sale total is priced locally. Each pet index is looked up in PetDict, and that pet's
        // ID is used to read Pet_Value from PetTable. Example: two pets valued 300 and 500 give
        // SellMoney 800. An index missing from PetDict throws KeyNotFoundException before anything
        // is sent.
        List<int> SellPetDBIDList = new List<int>();
        int TotalMoney = 0;
        for (int i = 0; i < SellPetIDlist.Count; i++)
        {
            int SellPetIDx = SellPetIDlist[i];
            TotalMoney = TotalMoney + EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Value", PetTeamManager.instance.PetDict[SellPetIDx].ID);
            SellPetDBIDList.Add(PetTeamManager.instance.PetDict[SellPetIDx].ID);
        }
        Debug.Log(Json.Serialize(SellPetIDlist));
        // Json_Ans is passed as userState, so the handler can credit SellMoney and remove the sold
        // indexes without reading them from the reply.
        var Json_Ans = new Dictionary<string, object>();
        Json_Ans.Add("SellPetIDList", SellPetIDlist);
        Json_Ans.Add("SellMoney", TotalMoney);
        
        WebServices.Instance.mGameService.Pet_SellPetFromClientAsyncEX(
            WebServices.Instance.sessionKey,
            WebServices.Instance.OTP,
            Json.Serialize(SellPetIDlist),
            Json.Serialize(SellPetDBIDList),
            Json_Ans);
    }

    private void Pet_SellPetFromClientComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Pet_SellPetFromClientComplete", Json_Object["Result"].ToString());
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }
        else
        {
            Dictionary<string, object> userData = userState as Dictionary<string, object>;
            // Unboxes the int SellMoney and the List<int> stored by Net_SellPet. Money is credited
            // by that client-computed total. RemovePet is then raised, and the success text is
            // formatted with the pet count and the money.
            int sellmoney = (int)userData["SellMoney"];
            Singleton<PlayerInfo>.instance().PlayerGameMoney += sellmoney;
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_GameMoney, Singleton<PlayerInfo>.instance().PlayerGameMoney);


            List<int> sellpetidlist = (List<int>)userData["SellPetIDList"];
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "RemovePet", sellpetidlist);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format(StringMap.instance().Get("Pet_Sell_Success"), sellpetidlist.Count, sellmoney));
        }
    }

    /// <summary>寵物轉換成材料</summary>
    public void Net_RandomItemPet(List<int> RandomItemIDlist)
    {
        // RemovePet is raised before the request is sent, so the pets leave local state whatever
        // the server answers. Pet_RandomItemComplete raises RemovePet again for the same list on
        // success.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "RemovePet", RandomItemIDlist);
        WebServices.Instance.mGameService.Pet_RandomItemAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(RandomItemIDlist), RandomItemIDlist);
    }

    private void Pet_RandomItemComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }
        Debug.Log(Json_Object["ItemIDListJson"]);
        // ItemIDListJson is a JSON string of the produced item IDs. They are shown in a result
        // list, and then the backpack is refreshed.
        var ItemIDList = Json.Deserialize(Json_Object["ItemIDListJson"].ToString()) as List<object>;
        ProcessingInfo.instance.ShowResultList(ItemIDList, "轉化結果", false);

        Singleton<BackpackMgr>.instance().UpdateBackpack();

        List<int> RandomItemIDlist = userState as List<int>;
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "RemovePet", RandomItemIDlist);

    }

    /// <summary>洗寵物</summary>
    public void Net_ReplacePet(List<int> ReplacePetIDlist, List<int> PetIDlist)
    {
        // The first list is sent and also kept as userState. On success Pet_ReplaceComplete
        // removes exactly those pets locally and refreshes the backpack.
        WebServices.Instance.mGameService.Pet_ReplaceAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(ReplacePetIDlist), Json.Serialize(PetIDlist), ReplacePetIDlist);
    }

    private void Pet_ReplaceComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }

        Singleton<BackpackMgr>.instance().UpdateBackpack();

        List<int> ReplacePetIDlist = userState as List<int>;
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "RemovePet", ReplacePetIDlist);
        Singleton<MessageUIMgr>.instance().OpenMessage("完成", "寵物變成重置丹", string.Empty);
    }

    /// <summary>重置寵物技能</summary>
    public void Net_ReplaceElement(int ReplaceElementPetID, ulong ReplaceItemUID)
    {
        // The pet ID doubles as userState, because the fields Pet_ReplaceElementComplete reads
        // from the reply are only the four skills.
        WebServices.Instance.mGameService.Pet_ReplaceElementAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, ReplaceElementPetID, ReplaceItemUID, ReplaceElementPetID);
    }

    private void Pet_ReplaceElementComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if(NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }

        // Parses the userState pet ID through its text. It then reads PetSkill0 to PetSkill3 in
        // order, casts each to PetAttr, raises ReplaceElement and refreshes the backpack.
        int iPetID = System.Convert.ToInt32(userState.ToString());
        List<PetAttr> AttrList = new List<PetAttr>(Const.Pet_Element_Number);
        int AttrValue = 0;
        AttrValue = Convert.ToInt32(Json_Object["PetSkill0"].ToString());AttrList.Add((PetAttr)AttrValue);
        AttrValue = Convert.ToInt32(Json_Object["PetSkill1"].ToString());AttrList.Add((PetAttr)AttrValue);
        AttrValue = Convert.ToInt32(Json_Object["PetSkill2"].ToString());AttrList.Add((PetAttr)AttrValue);
        AttrValue = Convert.ToInt32(Json_Object["PetSkill3"].ToString());AttrList.Add((PetAttr)AttrValue);

        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "ReplaceElement", iPetID, AttrList);
        Singleton<BackpackMgr>.instance().UpdateBackpack();
    }

    /// <summary>排隊伍(3隻寵物 + 隊長)</summary>
    public void Net_SetTeamMember(int iTeamIdx_, int iLeaderPetSlot_, int iPetIdx_1, int iPetIdx_2, int iPetIdx_3)
    {
        // The leader slot goes through its text into a short, so a value outside the short range
        // throws OverflowException.
        short iPetSlot = System.Convert.ToInt16(iLeaderPetSlot_.ToString());
        
        // Shifts members left so empty (0) positions end up last. Example: (0,5,7) becomes
        // (5,7,0), and (0,0,7) needs two passes to become (7,0,0). For (4,0,9) the loop is skipped
        // and the next check turns it into (4,9,0). All zeros stay all zeros.
        while (iPetIdx_1 == 0 && (iPetIdx_2 != 0 || iPetIdx_3 != 0))
        {
            iPetIdx_1 = iPetIdx_2;
            iPetIdx_2 = iPetIdx_3;
            iPetIdx_3 = 0;
        }
        // After the loop the first position is filled whenever any member exists, so only a gap in
        // the second position can remain, and one shift closes it.
        if (iPetIdx_2 == 0)
        {
            iPetIdx_2 = iPetIdx_3;
            iPetIdx_3 = 0;
        }
        // A leader slot that points at a position left empty after compaction falls back to slot
        // 0. Example: slot 2 with members (5,7,0) becomes 0, and so does slot 1 with (5,0,0). Slot
        // 0 and any other value pass through unchanged.
        switch (iPetSlot)
        {
            case 1:
                if (iPetIdx_2 == 0)
                    iPetSlot = 0;
                break;
            case 2:
                if (iPetIdx_3 == 0)
                    iPetSlot = 0;
                break;
        }

        // userState keeps the 0-based team and slot and the compacted pet indexes. The server
        // receives the team and slot plus 1, and the handler works with the 0-based copies.
        Dictionary<string, object> _DictTemp = new Dictionary<string, object>();
        _DictTemp.Add("TeamIdx", iTeamIdx_);
        _DictTemp.Add("PetSlot", iPetSlot);
        _DictTemp.Add("PetIdx_1", iPetIdx_1);
        _DictTemp.Add("PetIdx_2", iPetIdx_2);
        _DictTemp.Add("PetIdx_3", iPetIdx_3);

        //iTeamIdx_ 與 iPetSlot 必須+1
        WebServices.Instance.mGameService.Pet_SetTeamMemberAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, iTeamIdx_ + 1, (short)(iPetSlot + 1), iPetIdx_1, iPetIdx_2, iPetIdx_3, _DictTemp);
    }

    private void Pet_SetTeamMemberComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Pet_SetTeamMemberComplete", Json_Object["Result"].ToString());
        // This handler tests Result directly instead of calling CheckServerError, so a nonzero
        // Result is only logged and shows no message.
        if (Convert.ToInt32(Json_Object["Result"]) == 0)
        {

            Dictionary<string, object> data = userState as Dictionary<string, object>;
            int iTeamIdx_ = Convert.ToInt32(data["TeamIdx"]);
            short iPetSlot_ = Convert.ToInt16(data["PetSlot"]);

            // Stores the edited team in TempTeamID, then raises one SetTeamMember event per
            // position 0 to 2 with the compacted indexes. SetTeamLeader is raised last, with the
            // adjusted slot.
            PetTeamManager.instance.TempTeamID = iTeamIdx_;
            for (int i = 1; i <= 3; i++)
            {
                int iPetIdx_x = Convert.ToInt32(data["PetIdx_" + i]);
                Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "SetTeamMember", iTeamIdx_, i - 1, iPetIdx_x);
            }
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "SetTeamLeader", iTeamIdx_, iPetSlot_);
        }
        else
        {
            Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.CRITICAL, "設定隊伍寵物失敗");
        }
    }

    /// <summary>換隊長</summary>
    public void Net_SetTeamLeader(int TeamID_SetLeader, int MemberIndex_SetLeader)
    {
        // 設定隊長預備給Server存取使用
        Dictionary<string, object> _DictTemp = new Dictionary<string, object>();
        _DictTemp.Add("TeamIdx", TeamID_SetLeader);
        _DictTemp.Add("PetSlot", MemberIndex_SetLeader);

        //TeamID_SetLeader 與 MemberIndex_SetLeader 必須+1
        WebServices.Instance.mGameService.Pet_SetTeamLeaderAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, TeamID_SetLeader + 1, (short)(MemberIndex_SetLeader + 1), _DictTemp);
    }

    /// <summary>
    /// A nonzero Result is only logged. On success the 0-based team and slot from userState are
    /// raised as SetTeamLeader, with PetSlot converted to short.
    /// </summary>
    private void Pet_SetTeamLeaderComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Pet_SetTeamLeaderComplete", Json_Object["Result"].ToString());

        if (Convert.ToInt32(Json_Object["Result"]) == 0)
        {
            Dictionary<string, object> data = userState as Dictionary<string, object>;
            int iTeamIdx_ = Convert.ToInt32(data["TeamIdx"]);
            short iPetSlot_ = Convert.ToInt16(data["PetSlot"]);

            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "SetTeamLeader", iTeamIdx_, iPetSlot_);

        }
        else
        {
            Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.CRITICAL, "更換隊長失敗");
        }
    }

    /// <summary>取得玩家所有寵物資料</summary>
    public void Net_GetAllPetInfo()
    {
        WebServices.Instance.mGameService.Pet_GetAllPetInfoAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void Pet_GetAllPetInfoComplete(int errorCode, object result, object userState)
    {
        // ReportProtocolFinish runs before the Result check, so the login sequence is notified
        // even when Result is nonzero and no GetAllPetInfo event is raised.
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_Net_GetAllPetInfo);

        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("GetAllPetComplete", Json_Object["Result"].ToString());
        List<List<ulong>> resultList = new List<List<ulong>>();
        if (Convert.ToInt32(Json_Object["Result"]) == 0)
        {
            var Json_Content = Json.Deserialize(Json_Object["ResultContent"].ToString()) as Dictionary<string, object>;
            // ResultContent maps each pet key to an array of at least 13 values; a shorter array
            // throws ArgumentOutOfRangeException. The key is parsed as ulong and becomes element
            // 0. Array values follow in the order [0], [2] level, [3] level-up exp, [1], [4], then
            // [5]..[12], giving 14 elements per pet. Keys whose value is not an array are dropped.
            foreach (string key in Json_Content.Keys)
            {
                List<ulong> ItemList1 = new List<ulong>();
                ulong tempItemID = Convert.ToUInt64(key);
                ItemList1.Add(tempItemID);
                var Value = Json_Content[key] as List<object>;
                if (Value != null)
                {
                    tempItemID = Convert.ToUInt64(Value[0]);    ItemList1.Add(tempItemID);
                    ulong Pet_Lv = Convert.ToUInt64(Value[2]);         ItemList1.Add(Pet_Lv);
                    ulong Pet_LvUp_Exp = Convert.ToUInt64(Value[3]);   ItemList1.Add(Pet_LvUp_Exp);
                    ulong Pet_Atk_Count = Convert.ToUInt64(Value[1]);  ItemList1.Add(Pet_Atk_Count);
                    ulong Pet_Def_Count = Convert.ToUInt64(Value[4]);  ItemList1.Add(Pet_Def_Count);
                    ItemList1.Add(Convert.ToUInt64(Value[5]));
                    ItemList1.Add(Convert.ToUInt64(Value[6]));
                    ItemList1.Add(Convert.ToUInt64(Value[7]));
                    ItemList1.Add(Convert.ToUInt64(Value[8]));
                    ItemList1.Add(Convert.ToUInt64(Value[9]));
                    ItemList1.Add(Convert.ToUInt64(Value[10]));
                    ItemList1.Add(Convert.ToUInt64(Value[11]));
                    ItemList1.Add(Convert.ToUInt64(Value[12]));
                    resultList.Add(ItemList1);
                }
            }
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "GetAllPetInfo", resultList);
        }
        else
        {
            Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.DEBUG, "沒有寵物");
        }
    }

    /// <summary>裝備(隊伍專用)</summary>
    public void Net_SetTeamEquip(int TeamIndex_ChangeEquip, int EquipIndex_ChangeEquip, ulong ItemUID_ChangeEquip)
    {
        // userState keeps the 0-based team and slot together with the item UID. The server
        // receives the team and slot plus 1, while the UID goes unchanged.
        Dictionary<string, object> _DictTemp = new Dictionary<string, object>();
        _DictTemp.Add("TeamIdx", TeamIndex_ChangeEquip);
        _DictTemp.Add("EquipSlot", EquipIndex_ChangeEquip);
        _DictTemp.Add("EquipIdx", ItemUID_ChangeEquip);

        // TeamIndex_ChangeEquip以及EquipIndex_ChangeEquip必須+1
        WebServices.Instance.mGameService.Pet_SetTeamEquipAsyncEX
        (   WebServices.Instance.sessionKey, WebServices.Instance.OTP, 
            TeamIndex_ChangeEquip + 1, 
            (short)(EquipIndex_ChangeEquip + 1), 
            ItemUID_ChangeEquip, _DictTemp
        );
    }

    private void Pet_SetTeamEquipComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Pet_SetTeamEquipComplete", Json_Object["Result"].ToString());

        // On success the three userState values are converted back to int, short and ulong and
        // raised as SetTeamEquip; a nonzero Result is only logged.
        if (Convert.ToInt32(Json_Object["Result"]) == 0)
        {
            Dictionary<string, object> data = userState as Dictionary<string, object>;
            int iTeamIdx_ = Convert.ToInt32(data["TeamIdx"]);
            short iEquipSlot_ = Convert.ToInt16(data["EquipSlot"]);
            ulong iEquipIdx_ = Convert.ToUInt64(data["EquipIdx"]);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "SetTeamEquip", iTeamIdx_, iEquipSlot_, iEquipIdx_);
        }
        else
        {
            Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.CRITICAL, "設定隊伍裝備失敗");
        }
    }

    /// <summary>取得玩家所有隊伍資料</summary>
    public void Net_GetAllTeamInfo()
    {
        WebServices.Instance.mGameService.Pet_GetAllTeamInfoAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, 0, null);
    }

    private void Pet_GetAllTeamInfoComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Pet_GetAllTeamInfoComplete", Json_Object["Result"].ToString());

        // [Key ] : TeamIndex + 1
        // [Value] : 
        //     PetSlot + 1 (Index)
        //     PetIdx_0, PetIdx_1, PetIdx_2
        //     Equip_0 (UID)
        //     Equip_1 (UID)
        //     IsUsed
        if (Convert.ToInt32(Json_Object["Result"]) == 0)
        {
            Debug.Log(Json_Object["ResultContent"].ToString());
            var Json_Content = Json.Deserialize(Json_Object["ResultContent"].ToString()) as Dictionary<string, object>;
            List<List<object>> resultList = new List<List<object>>();
            foreach (string key in Json_Content.Keys)
            {
                var Value = Json_Content[key] as List<object>;
                if (Value != null)
                {
                    // Team keys and leader slots arrive 1-based and are shifted to 0-based here.
                    // Example: key "2" with value [3,11,12,13,900,901,1] gives info [1, 2, 900,
                    // 901, 11, 12, 13], and its last element 1 marks it as the team in use.
                    int iTeamIdx = Convert.ToInt32(key) - 1;
                    int iPetSlot_ = Convert.ToInt32(Value[0]) - 1;
                    ulong iEquip_0 = Convert.ToUInt64(Value[4]);
                    ulong iEquip_1 = Convert.ToUInt64(Value[5]);

                    int iPetIdx_0 = Convert.ToInt32(Value[1]);
                    int iPetIdx_1 = Convert.ToInt32(Value[2]);
                    int iPetIdx_2 = Convert.ToInt32(Value[3]);
                    int IsUsedBack = Convert.ToInt32(Value[6]);//最後一個是是否是正在使用的隊伍

                    // info reorders the fields as team, leader slot, equip 0, equip 1, then the
                    // three pet indexes. GetAllTeamInfo listeners read it in this order.
                    List<object> info = new List<object>() { iTeamIdx, iPetSlot_, iEquip_0, iEquip_1, iPetIdx_0, iPetIdx_1, iPetIdx_2 };
                    // TeamID receives the position this entry is about to take in resultList, not
                    // the team index from the key. The two agree only when keys are enumerated
                    // from 1 upward and no entry is dropped.
                    if (IsUsedBack == 1)
                    {
                        Singleton<PlayerInfo>.instance().TeamID = resultList.Count;
                    }
                    resultList.Add(info);
                    

                }
            }
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "GetAllTeamInfo", resultList);
        }
        else
        {
            Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.CRITICAL, "取得玩家所有隊伍資料失敗...");
        }
    }

    /// <summary>開始強化</summary>
    public void Net_StartCompositing(int CompositingIndex, List<ulong> ItemUIDList, int CompositingMoney)
    {
        // Predicts the pet's resulting level and leftover exp locally. These values only go into
        // userState and are applied in Pet_CompositingComplete after the server accepts.
        int iPetDBID = PetTeamManager.instance.PetDict[CompositingIndex].ID;
        int iPetJob = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", iPetDBID);
        
        
        int iPetMaxLV = EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", iPetDBID);
        int iToLV = iPetMaxLV;

        int iConsumptionEXP = 0;
        int iItemDBID = 0;
        int ItemProfession = 0;
        float iMaterialExp = 0;
        
        
        double AddedEXP = PetTeamManager.instance.PetDict[CompositingIndex].Exp;
        string strLVUp_EXP = EntityManager.Instance.PetTable.ReadField_AsString("Lvup_Exp", iPetDBID);

        

        // Each nonzero material UID adds its Item_exp. A material whose Item_Profession is 5 or
        // equals the pet's Pet_Job counts 1.5 times. Example: pet exp 20 plus one matching
        // material worth 100 gives AddedEXP 170.
        foreach (ulong index in ItemUIDList)
        {
            if (index == 0) continue;
            iItemDBID = Convert.ToInt32(Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(index).Get("ItemID"));
            iMaterialExp = EntityManager.Instance.ItemTable.ReadField_AsFloat("Item_exp", iItemDBID);
            ItemProfession = EntityManager.Instance.ItemTable.ReadField_AsInt("Item_Profession", iItemDBID);
            if (ItemProfession == 5 || ItemProfession == iPetJob)
            {
                iMaterialExp = iMaterialExp * 1.5f;
            }

            AddedEXP += iMaterialExp;
        }

        // 計算裡要升級最少要經驗
        for (int iLVx = PetTeamManager.instance.PetDict[CompositingIndex].LV; iLVx < iPetMaxLV; iLVx++)
        {
            // Adds each level's Lvup_Exp from the current level upward. The first level whose
            // running total reaches AddedEXP becomes ToLV, and AddedEXP becomes the exp inside
            // that level. Example: LV 3, AddedEXP 170, needs 100 then 150. The totals are 100,
            // then 250 ≥ 170 at level 4, so ToLV is 4 and AddedEXP is 170 − 250 + 150 = 70. If the
            // total is never reached, ToLV stays Max_Lv and AddedEXP keeps the full sum.
            iConsumptionEXP += EntityManager.getTableKeyValue("Lvup_Exp", iLVx, strLVUp_EXP, iPetDBID);
            if (iConsumptionEXP >= AddedEXP)
            {
                iToLV = iLVx;
                AddedEXP = AddedEXP - iConsumptionEXP + EntityManager.getTableKeyValue("Lvup_Exp", iLVx, strLVUp_EXP, iPetDBID);
                break;
            }
        }

        int[] MaterialIDs = new int[3];
        List<int> DbIds = new List<int>();
        for (int i = 0; i < ItemUIDList.Count; i++)
        {
            int DbId = NetworkConst.Instance.ConvertUIDToItemDBIDX(ItemUIDList[i]);
            MaterialIDs[i] = DbId;
            DbIds.Add(DbId);
        }

        var Json_Ans = new Dictionary<string, object>();
        Json_Ans.Add("CompositingPetIndex", CompositingIndex);
        Json_Ans.Add("ToLV", iToLV);
        Json_Ans.Add("AddedEXP", AddedEXP);
        // Money is stored negated, so adding it to PlayerGameMoney in the handler deducts
        // CompositingMoney.
        Json_Ans.Add("Money", -CompositingMoney);

        WebServices.Instance.mGameService.Pet_CompositingAsyncEX(
             WebServices.Instance.sessionKey,
             WebServices.Instance.OTP,
             CompositingIndex,
             iPetDBID,
             Json.Serialize(ItemUIDList),
             Json_Ans);
    }

    private void Pet_CompositingComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Pet_CompositingComplete", Json_Object["Result"].ToString());
        // On an error CompositeError is raised and no local value changes; the default pet error
        // text is passed to CheckServerError.
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object, StringMap.instance().Get("Pet_Default_Error_Msg")))
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "CompositeError");
            return;
        }

        Dictionary<string, object> data = userState as Dictionary<string, object>;
        int iCompositingIndex = Convert.ToInt32(data["CompositingPetIndex"]);
        // AddedEXP was stored as a double, and Convert.ToInt32 rounds it to the nearest integer,
        // with ties going to the even value. The backpack is refreshed first, then SetPetLV,
        // SetPetExp and UpdateCompositeInfo are raised, and the money is applied last.
        int iToEXP = Convert.ToInt32(data["AddedEXP"]);
        short iToLV = Convert.ToInt16(data["ToLV"]);
        int iMoney = Convert.ToInt32(data["Money"]);


        Singleton<BackpackMgr>.instance().UpdateBackpack();
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "SetPetLV", iCompositingIndex, iToLV);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "SetPetExp", iCompositingIndex, iToEXP);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "UpdateCompositeInfo");

        Singleton<PlayerInfo>.instance().PlayerGameMoney += iMoney;
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_GameMoney, Singleton<PlayerInfo>.instance().PlayerGameMoney);
    }

    /// <summary>進化</summary>
    public void Net_StartEvoluting(int EvolutingIndex)
    {
        // Evolution_ID gives the evolved pet ID, which travels back in userState. Evolution_Need
        // lists the materials as id|count pairs separated by ';'.
        int iPetDBID = PetTeamManager.instance.PetDict[EvolutingIndex].ID;

        #region Calculate Result
        int iPetEvoDBID = 0;
        int NeedMaterialCount = 0;
        List<ulong> DelItemIDList = new List<ulong>();

        //輸出為該寵物進化後的DBID
        iPetEvoDBID = EntityManager.Instance.PetTable.ReadField_AsInt("Evolution_ID", PetTeamManager.instance.PetDict[EvolutingIndex].ID);


        Debug.LogError("IDX : " + EvolutingIndex + "進化前的ID : " + PetTeamManager.instance.PetDict[EvolutingIndex].ID + " , 進化後的ID : " + iPetEvoDBID);


        var Json_Ans = new Dictionary<string, object>();
        Json_Ans.Add("PetIdx", EvolutingIndex);
        Json_Ans.Add("NewPetID", iPetEvoDBID);
        string MaterialIDString = EntityManager.Instance.PetTable.ReadField_AsString("Evolution_Need", PetTeamManager.instance.PetDict[EvolutingIndex].ID);
        Dictionary<int, int> MaterialIDDictionary = new Dictionary<int, int>();
        // Parses each pair into MaterialIDDictionary and sums the counts. Example: "A|2;B|1" needs
        // 3 items. A repeated id makes Dictionary.Add throw, and a piece without '|' throws on
        // index 1.
        foreach (string singleItem in MaterialIDString.Split(';'))
        {
            string[] itemInfoArray = singleItem.Split('|');
            MaterialIDDictionary.Add(Convert.ToInt32(itemInfoArray[0]), Convert.ToInt32(itemInfoArray[1]));
            NeedMaterialCount += Convert.ToInt32(itemInfoArray[1]);
        }
        // Walks the item backpack in order and takes one UID per matching item until each id's
        // count is used up; an id is removed once its count hits 0. Example: needs of A×2 and B×1
        // with backpack order A, C, A, B collect A, A, B and then stop. With too few matches, the
        // shorter list is sent anyway.
        foreach (CItemData ItemData in Singleton<BackpackMgr>.instance().GetItemBackpackData())
        {
            int tempItemID = (int)ItemData.Get("ItemID");
            if (MaterialIDDictionary.ContainsKey(tempItemID))
            {
                MaterialIDDictionary[tempItemID] -= 1;
                if (MaterialIDDictionary[tempItemID] == 0)
                {
                    MaterialIDDictionary.Remove(tempItemID);
                }
                DelItemIDList.Add(ItemData.GetItemUID());
                if (DelItemIDList.Count == NeedMaterialCount)
                {
                    break;
                }
            }
        }

        #endregion
        WebServices.Instance.mGameService.Pet_EvolutionAsyncEX(WebServices.Instance.sessionKey,
                                                                    WebServices.Instance.OTP,
                                                                    EvolutingIndex,
                                                                    iPetDBID,
                                                                    Json.Serialize(DelItemIDList),
                                                                    Json_Ans);
    }

    public void Pet_EvolutionComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Pet_EvolutionComplete", Json_Object["Result"].ToString());
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }

        // After success, UpdateEvolutionInfo is raised first. SetPetID then swaps the pet to the
        // evolved ID from userState, and the backpack is refreshed.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "UpdateEvolutionInfo");
        Dictionary<string, object> data = userState as Dictionary<string, object>;
        int iPetIdx = Convert.ToInt32(data["PetIdx"]);
        int iPetNewDBID = Convert.ToInt32(data["NewPetID"]);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "SetPetID", iPetIdx, iPetNewDBID);
        Singleton<BackpackMgr>.instance().UpdateBackpack();

        //Server增加回傳參數金錢的部分(進化扣除的錢)
        if (Json_Object.ContainsKey("Money"))
        {
            // The server's Money value is added to PlayerGameMoney as it stands, so its sign
            // decides whether the balance goes down or up.
            int iMoney = Convert.ToInt32(Json_Object["Money"]);
            Singleton<PlayerInfo>.instance().PlayerGameMoney += iMoney;
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_GameMoney, Singleton<PlayerInfo>.instance().PlayerGameMoney);
        }

    }

    /// <summary>PK中專用的換裝備 (能順便移除裝備)
    /// </summary>
    public void Pet_SetEquipment(int iPetID, int iPos, int iItemDBID, int iItemID)
    {
        Debug.Log(string.Format("ItemDBID:{0}, ItemID:{1}", iItemDBID, iItemID));
        // Sends no userState. Pet_SetEquipmentComplete reads the pet, position and item DBID back
        // from the reply fields instead.
        WebServices.Instance.mGameService.Pet_SetEquipmentAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, iPetID, iPos, iItemDBID, iItemID, null);
    }

    public void Pet_SetEquipmentComplete(int errorCode, object result, object userState)
    {
        Debug.Log("Pet_SetEquipmentComplete:" + result.ToString());
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }
        int iPetID = Convert.ToInt32(Json_Object["PetID"]);
        short iPos = Convert.ToInt16(Json_Object["Pos"]);
        int iItemDBID = Convert.ToInt32(Json_Object["ItemDBID"]);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "SetPetEquip", iPetID, iPos, iItemDBID);
    }

    #endregion

    #region Player

    /// <summary>
    /// Attaches the handlers for backpack purchases, player attributes, role creation checks and
    /// both backpack listings.
    /// </summary>
    private void Net_Player_Init()
    {
        WebServices.Instance.mGameService.Shop_BuyBackpackCompletedEX += new GameService.CompleteCallback(Shop_BuyBackpackComplete);                     //購買背包上限 
        WebServices.Instance.mGameService.Player_GetPlayerAttrCompletedEX += new GameService.CompleteCallback(Player_GetPlayerAttrComplete);           //取得玩家資料
        WebServices.Instance.mGameService.Player_CreateRoleSetInfoCompletedEX += new GameService.CompleteCallback(Player_CreateRoleSetInfoComplete);   //創建角色
        WebServices.Instance.mGameService.Player_CheckCreateRoleCompletedEX += new GameService.CompleteCallback(Player_CheckCreateRoleComplete);       //檢查是否有創角
        WebServices.Instance.mGameService.Player_GetItemBackpackInfoCompletedEX += new GameService.CompleteCallback(GetItemBackpackComplete);                   //取得角色道具背包
        WebServices.Instance.mGameService.Player_GetEquipBackpackInfoCompletedEX += new GameService.CompleteCallback(GetEquipBackpackComplete);         // 訊息名稱 : Player_GetEquipBackpackInfoCompleted; 解釋 : 取得角色裝備背包;
    }

    /// <summary>
    /// 取得玩家資料(包含道具)
    /// 訊息名稱 : Player_GetPlayerAttrCompleted;
    /// 解釋 : 取得玩家資料(包含道具);
    /// </summary>
    public void Net_GetPlayerAttr()
    {
        WebServices.Instance.mGameService.Player_GetPlayerAttrAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void Player_GetPlayerAttrComplete(int errorCode, object result, object userState)
    {
        // Reports completion before parsing, so the login step is marked done even when Result is
        // 1 and nothing is applied.
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_Net_GetPlayerAttr);

        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Player_GetPlayerAttrComplete", Json_Object["Result"].ToString());
        // Only Result 1 counts as failure here. Any other value goes on to parse AccountID and
        // AttrContent.
        if (Convert.ToInt32(Json_Object["Result"]) == 1)
        {
            Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.CRITICAL, "Server回應取得玩家資料失敗");
            return;
        }
        Singleton<PlayerInfo>.instance().AccountID = Convert.ToInt32(Json_Object["AccountID"].ToString());
        Debug.Log("[PlayerAccountID] " + Singleton<PlayerInfo>.instance().AccountID.ToString());
        // AttrContent is a nested JSON string. Profile values are collected into ResultTemp and
        // sent with GetPlayerAttrRes at the very end. Backpack and friend sizes, the recommender
        // flag and GT_Info are written straight into singletons before that event fires.
        var Json_Content = Json.Deserialize(Json_Object["AttrContent"].ToString()) as Dictionary<string, object>;
        Dictionary<string, object> ResultTemp = new Dictionary<string, object>();
        ResultTemp["PlayerName"] = Json_Content["PlayerName"].ToString();                                                        //玩家名字
        ResultTemp["PlayerSex"] = Convert.ToInt32(Json_Content["PlayerSex"]);                                                    //玩家性別
        ResultTemp["PlayerLevel"] = Convert.ToInt32(Json_Content["PlayerLevel"]);                                                //玩家等級
        ResultTemp["PlayerExp"] = Convert.ToInt32(Json_Content["PlayerExp"]);                                                    //玩家現有經驗
        ResultTemp["PlayerEnerge"] = Convert.ToInt32(Json_Content["PlayerEnerge"]);                                              //玩家現有體力
        ResultTemp["PlayerPassedRecoverTimer"] = Convert.ToInt32(Json_Content["PlayerPassedRecoverTimer"]);                      //玩家離線休息時間(單位:秒)
        ResultTemp["PlayerGameMoney"] = Convert.ToInt32(Json_Content["PlayerGameMoney"]);                                        //玩家遊戲幣
        ResultTemp["PlayerGem"] = Convert.ToInt32(Json_Content["PlayerGem"]);                                                    //玩家遊戲點數
        ResultTemp["NewPlayerState"] = Convert.ToInt32(Json_Content["NewPlayerState"]);                                          //玩家新手狀態
        ResultTemp["FriendValue"] = Convert.ToInt32(Json_Content["FriendValue"]);                                                //友情點數
        ResultTemp["PetCollection"] = Json_Content["PetCollection"].ToString();                                                  //PetCollection


        // The key is optional. A value of 1 sets the recommender flag, any other number clears it,
        // and a missing key leaves the flag as it was.
        if(Json_Content.ContainsKey("IsSendRecommander"))
        {
            int tempSend = Convert.ToInt32(Json_Content["IsSendRecommander"].ToString());
            if (tempSend == 1)
            {
                Singleton<SocialSystem>.instance().setRecommanderFlag(true);
            }
            else
            {
                Singleton<SocialSystem>.instance().setRecommanderFlag(false);
            }
        }

        Singleton<PlayerInfo>.instance().ItemBackpackSize = Convert.ToInt32(Json_Content["ItemBackpackSize"]);                                  //道具背包大小
        Singleton<PlayerInfo>.instance().PetBackpackSize = Convert.ToInt32(Json_Content["PetBackpackSize"]);                                    //寵物背包大小
        Singleton<PlayerInfo>.instance().FriendSize = Convert.ToInt32(Json_Content["FriendSize"]);                                              //好友欄大小
        Singleton<PlayerInfo>.instance().EqBackpackSize = Convert.ToInt32(Json_Content["EqBackpackSize"]);                                      //裝備背包大小

        // GT_Info is optional and must already be a dictionary object inside the reply. When it is
        // present, its three strings fill the PlayerInfo fields.
        var GTInfo = Json_Object.ContainsKey("GT_Info") ? Json_Object["GT_Info"] as Dictionary<string, object> : null;
        if (GTInfo != null)
        {
            Singleton<PlayerInfo>.instance().strSnsID = GTInfo["szSnsID"].ToString();
            Singleton<PlayerInfo>.instance().strImageURL = GTInfo["szImageURL"].ToString();
            Singleton<PlayerInfo>.instance().strGTName = GTInfo["szName"].ToString();
        }



        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "GetPlayerAttrRes", ResultTemp);
    }

    /// <summary>
    /// 購買道具背包
    /// 訊息名稱 : Shop_BuyBackpackCompleted;
    /// 說明 : 購買背包位置
    /// 回傳參數 :
    ///         0 : 正常
    ///         -3000 : 已到背包最大
    ///         -3002 : 鑽石不足
    /// </summary>
    public void Net_BuyItemBackpack()
    {
        //先檢查鑽石是否足夠
        int iGem = int.Parse(Config.instance().Get("GemItemBackpack"));
        // Gems and capacity are checked locally first. A refusal raises BuyItemBackpackRes with a
        // reason key and sends nothing. The byte passed last is userState, which
        // Shop_BuyBackpackComplete casts to NetworkConst.eBuyBackpackType to choose the result
        // event.
        if (Singleton<PlayerInfo>.instance().PlayerGem < iGem)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyItemBackpackRes", "Gem_Not_Enough");
            return;
        }

        //檢查道具背包是否已滿
        int StartItemBackpackSize = int.Parse(Config.instance().Get("StartItemBackpackSize"));
        int MaxItemBackpackSize = int.Parse(Config.instance().Get("MaxItemBackpackSize"));
        // Refuses once the current size plus StartItemBackpackSize reaches MaxItemBackpackSize.
        // Example: size 80, start 20 and max 100 give 100 ≥ 100, so Gem_Max_Item_Backpack is
        // raised.
        if (Singleton<PlayerInfo>.instance().ItemBackpackSize + StartItemBackpackSize >= MaxItemBackpackSize)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyItemBackpackRes", "Gem_Max_Item_Backpack");
            return;
        }

        //開始進行購買道具背包
        WebServices.Instance.mGameService.Shop_BuyBackpackAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, 0, (byte)0);
    }

    /// <summary>
    /// Same two checks as the item backpack, using the Eq config keys. The request sends 3 as the
    /// argument and as the userState byte.
    /// </summary>
    public void Net_BuyEqBackpack()
    {
        //先檢查鑽石是否足夠
        int iGem = int.Parse(Config.instance().Get("GemEqBackpack"));
        if (Singleton<PlayerInfo>.instance().PlayerGem < iGem)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyEqBackpackRes", "Gem_Not_Enough");
            return;
        }

        //檢查裝備背包是否已滿
        int StartEqBackpackSize = int.Parse(Config.instance().Get("StartEqBackpackSize"));
        int MaxEqBackpackSize = int.Parse(Config.instance().Get("MaxEqBackpackSize"));
        if (Singleton<PlayerInfo>.instance().EqBackpackSize + StartEqBackpackSize >= MaxEqBackpackSize)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyEqBackpackRes", "Gem_Max_Eq_Backpack");
            return;
        }

        //開始進行購買裝備背包
        WebServices.Instance.mGameService.Shop_BuyBackpackAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, 3, (byte)3);
    }

    /// <summary>
    /// Same gem and capacity checks, using the Pet config keys. The request sends 1 as the argument
    /// and as the userState byte.
    /// </summary>
    public void Net_BuyPetBackpack()
    {
        int iGem = int.Parse(Config.instance().Get("GemPetBackpack"));
        if (Singleton<PlayerInfo>.instance().PlayerGem < iGem)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyPetBackpackRes", "Gem_Not_Enough");
            return;
        }
        int StartPetBackpackSize = int.Parse(Config.instance().Get("StartPetBackpackSize"));
        int MaxPetBackpackSize = int.Parse(Config.instance().Get("MaxPetBackpackSize"));
        if (Singleton<PlayerInfo>.instance().PetBackpackSize + StartPetBackpackSize >= MaxPetBackpackSize)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyPetBackpackRes", "Gem_Max_Pet_Backpack");
            return;
        }
        WebServices.Instance.mGameService.Shop_BuyBackpackAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, 1, (byte)1);
    }

    /// <summary>
    /// Same gem and capacity checks, using the Friend config keys. The request sends 2 as the
    /// argument and as the userState byte.
    /// </summary>
    public void Net_BuyFriend()
    {
        int iGem = int.Parse(Config.instance().Get("GemFriend"));
        if (Singleton<PlayerInfo>.instance().PlayerGem < iGem)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyFriendRes", "Gem_Not_Enough");
            return;
        }
        int StartFriendSize = int.Parse(Config.instance().Get("StartFriendSize"));
        int MaxFriendSize = int.Parse(Config.instance().Get("MaxFriendSize"));
        if (Singleton<PlayerInfo>.instance().FriendSize + StartFriendSize >= MaxFriendSize)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyFriendRes", "Gem_Max_Friend_Backpack");
            return;
        }
        WebServices.Instance.mGameService.Shop_BuyBackpackAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, 2, (byte)2);
    }


    private void Shop_BuyBackpackComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Shop_BuyBackpackComplete", Json_Object["Result"].ToString());
        
        // userState is the byte that the Net_Buy… method sent. The outer switch picks the Result
        // branch and the inner switch picks the event name. Results other than 0, -3000 and -3002
        // raise nothing.
        byte BuyType = (byte)userState;
        switch (System.Convert.ToInt32(Json_Object["Result"]))
        {
            case 0:
                // On success a gem sync is requested through Event_Send_Server_Info, so
                // Shop_SynGemNumberComplete can report the gem difference against the server.
                Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.Net_SynGemNumber);
                switch ((NetworkConst.eBuyBackpackType)BuyType)
                {
                    case NetworkConst.eBuyBackpackType.eItemBackpack:
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyItemBackpackRes", string.Empty);
                        // Item and equipment purchases also raise a size-update event. Pet and
                        // friend purchases raise only their result event.
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Update_Item_Backpack_Size);
                        break;
                    case NetworkConst.eBuyBackpackType.ePetBackpack:
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyPetBackpackRes", string.Empty);
                        break;
                    case NetworkConst.eBuyBackpackType.eFriendBackpack:
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyFriendRes", string.Empty);
                        break;
                    case NetworkConst.eBuyBackpackType.eEquipmentBackpack:
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyEqBackpackRes", string.Empty);
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Update_Eq_Backpack_Size);
                        break;
                    default:
                        Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.CRITICAL, "檢查到位指定的enum : " + BuyType);
                        break;
                }
                break;

            case -3000: //已到背包最大
                switch ((NetworkConst.eBuyBackpackType)BuyType)
                {
                    case NetworkConst.eBuyBackpackType.eItemBackpack:
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyItemBackpackRes", "Gem_Max_Item_Backpack");
                        break;
                    case NetworkConst.eBuyBackpackType.ePetBackpack:
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyPetBackpackRes", "Gem_Max_Pet_Backpack");
                        break;
                    case NetworkConst.eBuyBackpackType.eFriendBackpack:
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyFriendRes", "Gem_Max_Friend_Backpack");
                        break;
                    case NetworkConst.eBuyBackpackType.eEquipmentBackpack:
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyEqBackpackRes", "Gem_Max_Eq_Backpack");
                        break;
                    default:
                        Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.CRITICAL, "檢查到位指定的enum : " + BuyType);
                        break;
                }
                break;

            case -3002: //鑽石不足
                switch ((NetworkConst.eBuyBackpackType)BuyType)
                {
                    case NetworkConst.eBuyBackpackType.eItemBackpack:
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyItemBackpackRes", "Gem_Not_Enough");
                        break;
                    case NetworkConst.eBuyBackpackType.ePetBackpack:
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyPetBackpackRes", "Gem_Not_Enough");
                        break;
                    case NetworkConst.eBuyBackpackType.eFriendBackpack:
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyFriendRes", "Gem_Not_Enough");
                        break;
                    case NetworkConst.eBuyBackpackType.eEquipmentBackpack:
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyEqBackpackRes", "Gem_Not_Enough");
                        break;
                    default:
                        Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.CRITICAL, "檢查到位指定的enum : " + BuyType);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// 創建角色設定註冊角色資料
    /// 訊息名稱 : Player_CreateRoleSetInfoCompleted;
    /// 說明 : 創建角色設定註冊角色資料;
    /// </summary>
    public void Net_CreateRoleSetInfo(int PlayerSex, string PlayerName)
    {
        Debug.Log("創角送出的資料 : Name : " + PlayerName + "  Sex : " + PlayerSex + "  FirstPetID : " + NewPlayerInfo.instance.FirstPetID);
        // PlayerSex is cast to byte. The first pet ID is read from NewPlayerInfo, so it must be
        // set before this call.
        WebServices.Instance.mGameService.Player_CreateRoleSetInfoAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, PlayerName, (byte)PlayerSex, NewPlayerInfo.instance.FirstPetID, null);
    }

    private void Player_CreateRoleSetInfoComplete(int errorCode, object result, object userState)
    {
        Debug.Log("[Player_CreateRoleSetInfoComplete]");
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        int iResult = Convert.ToInt32(Json_Object["Result"].ToString());
        // On failure the server message is shown and Event_Game_Start_Reset is raised; nothing
        // else from the reply is applied.
        if (iResult != 0)
        {
            NetworkCompleteFunction.Instance.ShowServerError(iResult, Json_Object["Msg"].ToString(), "發生問題");
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Game_Start_Reset);
            return;
        }

        var Json_Pet = Json.Deserialize(Json_Object["AddPetResultContent"].ToString()) as Dictionary<string, object>;
        // The new pet is added locally at level 1 with 0 exp, using the server UID and the four
        // PetSkill values from the reply. Event_Send_Server_Info is then raised with
        // "Net_GetAllPetInfo".
        int iPetUID = Convert.ToInt32(Json_Pet["UID"]);//對應寵物在Server端的Table ID
        int iPetID = NewPlayerInfo.instance.FirstPetID; // 寵物DBID
        int iSkill0 = Convert.ToInt32(Json_Object["PetSkill0"]);
        int iSkill1 = Convert.ToInt32(Json_Object["PetSkill1"]);
        int iSkill2 = Convert.ToInt32(Json_Object["PetSkill2"]);
        int iSkill3 = Convert.ToInt32(Json_Object["PetSkill3"]);

        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "AddPet", iPetUID, iPetID, 1, 0, iSkill0, iSkill1, iSkill2, iSkill3);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, "Net_GetAllPetInfo");
    }

    /// <summary>
    /// 檢查是否創過角
    /// 訊息名稱 : Player_CheckCreateRoleCompleted;
    /// 解釋 : 檢查是否創過角;
    /// </summary>
    public void Net_CheckCreateRole()
    {
        WebServices.Instance.mGameService.Player_CheckCreateRoleAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void Player_CheckCreateRoleComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Player_CheckCreateRoleComplete", Json_Object["Result"].ToString());
        // Result 0 sets bCreateRole to false; every other Result counts as a role already created.
        // The flag goes to NetworkConst.SetState and to the CheckCreateRole event, and GTName is
        // copied when present.
        bool bCreateRole = true;
        if (Convert.ToInt32(Json_Object["Result"]) == 0)
        {
            bCreateRole = false;
        }
        NetworkConst.Instance.SetState(true, bCreateRole);
        if (Json_Object.ContainsKey("GTName"))
        {
            Singleton<PlayerInfo>.instance().strGTName = Json_Object["GTName"].ToString();
        }
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "CheckCreateRole", bCreateRole);
    }

    /// <summary>
    /// 取得玩家道具背包內之道具
    /// 訊息名稱 : Player_GetItemBackpackInfoCompleted;
    /// 解釋 : 取得玩家道具背包內之道具;
    /// </summary>
    public void Net_GetItemBackpack()
    {
        WebServices.Instance.mGameService.Player_GetItemBackpackInfoAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void GetItemBackpackComplete(int errorCode, object result, object userState)
    {
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.UpdateItemBackpack);

        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("GetItemBackpackComplete", Json_Object["Result"].ToString());
        // Each ResultContent key becomes ID, and the first array element becomes ItemID. A nonzero
        // Result still raises GetItemBackpackRes with an empty list, so listeners get an answer
        // either way.
        if (Convert.ToInt32(Json_Object["Result"]) == 0)
        {
            var Json_Content = Json.Deserialize(Json_Object["ResultContent"].ToString()) as Dictionary<string, object>;
            var resultList = new List<Dictionary<string, object>>();
            foreach (string key in Json_Content.Keys)
            {
                var tempInfo = new Dictionary<string, object>();
                tempInfo["ID"] = Convert.ToInt32(key);
                var Value = Json_Content[key] as List<object>;
                int tempItemID = Convert.ToInt32(Value[0]);
                tempInfo["ItemID"] = tempItemID;

                resultList.Add(tempInfo);
            }
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "GetItemBackpackRes", resultList);
        }
        else
        {
            Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.DEBUG, "沒有素材");
            var resultList = new List<Dictionary<string, object>>();
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "GetItemBackpackRes", resultList);
        }
    }

    /// <summary>
    /// 取得玩家裝備背包內之裝備
    /// 訊息名稱 : Player_GetEquipBackpackInfoCompleted;
    /// 解釋 : 取得玩家裝備背包內之裝備;
    /// </summary>
    public void Net_GetEqBackpack()
    {
        WebServices.Instance.mGameService.Player_GetEquipBackpackInfoAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void GetEquipBackpackComplete(int errorCode, object result, object userState)
    {
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.UpdateEquipBackpack);

        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("GetEquipBackpackComplete", Json_Object["Result"].ToString());
        if (Convert.ToInt32(Json_Object["Result"]) == 0)
        {
            var Json_Content = Json.Deserialize(Json_Object["ResultContent"].ToString()) as Dictionary<string, object>;
            var resultList = new List<Dictionary<string, object>>();
            foreach (string key in Json_Content.Keys)
            {
                var tempInfo = new Dictionary<string, object>();
                tempInfo["ID"] = Convert.ToInt32(key);
                var Value = Json_Content[key] as List<object>;
                // Reads array elements 0, 2, 4, 5 and 6 of each entry; elements 1 and 3 are not
                // read. AdditionValue is kept as text. A nonzero Result raises GetEqBackpackRes
                // with an empty list.
                int ItemID = Convert.ToInt32(Value[0]);
                int StrengthLV = Convert.ToInt32(Value[2]);
                int StrengthValue1 = Convert.ToInt32(Value[4]);
                int StrengthValue2 = Convert.ToInt32(Value[5]);
                tempInfo["ItemID"] = ItemID;
                tempInfo["StrengthLV"] = StrengthLV;
                tempInfo["StrengthValue1"] = StrengthValue1;
                tempInfo["StrengthValue2"] = StrengthValue2;
                tempInfo["AdditionValue"] = Value[6].ToString();

                resultList.Add(tempInfo);
            }

            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "GetEqBackpackRes", resultList);
        }
        else
        {
            Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.DEBUG, "沒有裝備");
            var resultList = new List<Dictionary<string, object>>();
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "GetEqBackpackRes", resultList);
        }
    }

    #endregion

    #region Shop

    /// <summary>
    /// Attaches the handlers for gem sync, energy, spins, account ID, strengthening, upgrade,
    /// sub-attribute reset, gem exchange, PK point purchase and item exchange.
    /// </summary>
    private void Net_Shop_Init()
    {
        WebServices.Instance.mGameService.Shop_SynGemNumberCompletedEX += new GameService.CompleteCallback(Shop_SynGemNumberComplete);
        WebServices.Instance.mGameService.Shop_BuyEnergyCompletedEX += new GameService.CompleteCallback(Shop_BuyEnergyComplete);
        WebServices.Instance.mGameService.Shop_HappyRotateCompletedEX += new GameService.CompleteCallback(Shop_HappyRotateComplete);
        WebServices.Instance.mGameService.Net_GetAccountIDCompletedEX += new GameService.CompleteCallback(Net_GetAccountIDComplete);
        #region 強化
        WebServices.Instance.mGameService.Shop_EquipStrengthServerTwoCompletedEX += new GameService.CompleteCallback(Shop_EquipStrengthServerTwoComplete);             //裝備強化計算(Server)
        WebServices.Instance.mGameService.Shop_EquipStrengthSaveServerTwoCompletedEX += new GameService.CompleteCallback(Net_StrengthSaveServerTwoComplete);           //耀石存取
        #endregion
        #region 進化
        WebServices.Instance.mGameService.Shop_EquipUpgradeCompletedEX += new GameService.CompleteCallback(Shop_EquipUpgradeComplete);                     //裝備進化
        #endregion
        #region 燔祭
        WebServices.Instance.mGameService.Equip_Reset_SubCompletedEX += new GameService.CompleteCallback(Equip_Reset_SubComplete);                         //裝備子屬
        #endregion
        WebServices.Instance.mGameService.Shop_ChangeGemToMoneyCompletedEX += new GameService.CompleteCallback(Shop_ChangeGemToMoneyComplete);
        WebServices.Instance.mGameService.Shop_BuyPKPointCompletedEX += new GameService.CompleteCallback(Shop_BuyPKPointComplete);
        WebServices.Instance.mGameService.Exchange_ChangeItemCompletedEX += new GameService.CompleteCallback(Exchange_ChangeItemComplete);
        WebServices.Instance.mGameService.Exchange_GetAllRestTimeCompletedEX +=new GameService.CompleteCallback(Exchange_GetAllRestTimeComplete);
    }

    /// <summary>取得玩家AccountID</summary>
    public void Net_GetAccountID()
    {
        // Requests the ID only while AccountID is still 0. Player_GetPlayerAttrComplete also fills
        // AccountID.
        if (Singleton<PlayerInfo>.instance().AccountID == 0)
            WebServices.Instance.mGameService.Net_GetAccountIDAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void Net_GetAccountIDComplete(int errorCode, object result, object userState)
    {
        // This reply is a bare number rather than JSON. It is parsed with Convert.ToInt32 and
        // throws if the text is not numeric.
        Singleton<PlayerInfo>.instance().AccountID = Convert.ToInt32(result.ToString());
    }


    public void Net_SynGemNumber()
    {
        // The final false is the userState that Shop_SynGemNumberComplete reads back as bTemp.
        WebServices.Instance.mGameService.Shop_SynGemNumberAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, false);
    }

    private void Shop_SynGemNumberComplete(int errorCode, object result, object userState)
    {
        Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Net_SynGemNumber);

        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Shop_SynGemNumberComplete", Json_Object["Result"].ToString());
        if (Convert.ToInt32(Json_Object["Result"]) == 0)
        {
            bool bTemp = Convert.ToBoolean(userState);
            var Json_Content = Json.Deserialize(Json_Object["CurrentGem"].ToString()) as Dictionary<string, object>;
            var iCurGem = Convert.ToInt32(Json_Content["PlayerGem"].ToString());
            // BuyGemRes carries the server gem total minus the local PlayerGem, and PlayerGem
            // itself is not changed here. Example: server 150 and local 120 raise 30.
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "BuyGemRes", (iCurGem - (int)Singleton<PlayerInfo>.instance().PlayerGem), bTemp);
        }
    }

    public void Net_BuyEnergy()
    {
        // Checks gems first, then whether energy is already full. Either refusal opens a message
        // and sends nothing.
        int iGemCost = int.Parse(Config.instance().Get("GemEnergy"));
        if (Singleton<PlayerInfo>.instance().PlayerGem < iGemCost)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, StringMap.instance().Get("Shop_NoGem_GoTo_IAP"), "GemNotEnough");
            return;
        }
        if (Singleton<PlayerInfo>.instance().EnergyFull)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Msg_Energy_Full"));
            return;
        }
        WebServices.Instance.mGameService.Shop_BuyEnergyAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void Shop_BuyEnergyComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        ShowDebugLog("Shop_BuyEnergyComplete", Json_Object["Result"].ToString());
        int iResult = System.Convert.ToInt32(Json_Object["Result"]);
        if (iResult != 0)
        {
            NetworkCompleteFunction.Instance.ShowServerError(iResult, Json_Object["Msg"].ToString(), "發生問題");
            return;
        }
        // Success requests both a gem sync and an energy sync instead of adjusting local values,
        // then confirms with a system message.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.Net_SynGemNumber);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.Net_SyncServerEnergy);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, "能量己全部恢復");
    }

    public void Net_UseHappyRotate(string HappyRotateType, int RotateTime, int TicketItemID)
    {
        // Event_Rotate_Start is raised before any check, so listeners receive it even when a check
        // below returns early.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Rotate_Start, "UseHappyRotate", HappyRotateType, RotateTime);

        List<CItemData> resultList = new List<CItemData>();
        List<ulong> TicketItemList = Singleton<BackpackMgr>.instance().GetItemBackpackListByItemID(TicketItemID);
        // When some tickets exist but fewer than RotateTime, the method returns silently. With no
        // tickets at all, the spin is paid with gems or friend value. Example: 3 tickets and
        // RotateTime 5 return here, while 0 tickets fall through to the cost check.
        if (TicketItemList.Count != 0)
            if (TicketItemList.Count < RotateTime)
                return;
        // Copies the current pet collection into PlayerInfo.OldPetCollection before the request.
        // An empty type string still takes this copy but sends nothing.
        Singleton<PlayerInfo>.instance().OldPetCollection = new List<bool>(Singleton<PetBookMgr>.instance().GetPetCollectionInfo());
        if (HappyRotateType == string.Empty)
        {
        }
        else if (HappyRotateType == "Eq")
        {
            //檢查備包是否已滿
            Singleton<BackpackMgr>.instance().IsEqBackpackFull(RotateTime);
            int GemNeed = 0;
            //檢查是否有道具
            if (TicketItemList.Count == 0)
            {
                //檢查鑽石是否足夠
                GemNeed = int.Parse(Config.instance().Get("EqGem"));
                // The gem cost scales with the spin count. Example: EqGem 50 and RotateTime 10
                // need 500 gems, and 499 opens the go-to-shop prompt.
                if (Singleton<PlayerInfo>.instance().PlayerGem < GemNeed * RotateTime)
                {
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, StringMap.instance().Get("Shop_NoGem_GoTo_IAP"), "GemNotEnough");
                    return;
                }
                Debug.Log("[HappyRotate] Use Game Gem:" + GemNeed);
            }
            else
            {
                Debug.Log("[HappyRotate] Use Item");
            }
            List<ulong> TicketUIDList = new List<ulong>();
            // When tickets are used, the first RotateTime ticket UIDs are sent; otherwise an empty
            // list is serialised. The type string doubles as userState for
            // Shop_HappyRotateComplete.
            if (TicketItemList.Count != 0)
            {
                for (int i = 0; i < RotateTime; i++)
                    TicketUIDList.Add(TicketItemList[i]);
            }
            WebServices.Instance.mGameService.Shop_HappyRotateAsyncEX(WebServices.Instance.sessionKey,
                                                                     WebServices.Instance.OTP,
                                                                     HappyRotateType,
                                                                     RotateTime,
                                                                     Json.Serialize(TicketUIDList),
                                                                     HappyRotateType);

        }
        else if (HappyRotateType == "Pet")
        {
            int GemNeed = 0;
            if (TicketItemList.Count == 0)
            {
                //檢查鑽石是否足夠
                GemNeed = int.Parse(Config.instance().Get("PetRotateGem"));
                if (Singleton<PlayerInfo>.instance().PlayerGem < GemNeed * RotateTime)
                {
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, StringMap.instance().Get("Shop_NoGem_GoTo_IAP"), "GemNotEnough");
                    return;
                }
                Debug.Log("[HappyRotate] Use Game Gem:" + GemNeed);
            }
            else
            {
                Debug.Log("[HappyRotate] Use Item");
            }
            List<ulong> TicketUIDList = new List<ulong>();
            if (TicketItemList.Count != 0)
            {
                for (int i = 0; i < RotateTime; i++)
                    TicketUIDList.Add(TicketItemList[i]);
            }
            WebServices.Instance.mGameService.Shop_HappyRotateAsyncEX(WebServices.Instance.sessionKey, 
                                                                         WebServices.Instance.OTP, 
                                                                         HappyRotateType, 
                                                                         RotateTime, 
                                                                         Json.Serialize(TicketUIDList),
                                                                         HappyRotateType);
        }
        else if (HappyRotateType == "Friend")
        {
            int RorateValue = 0;
            if (TicketItemList.Count == 0)
            {
                //檢查友情點數是否足夠
                RorateValue = int.Parse(Config.instance().Get("FriendRotateValue"));
                // The shortage message shows how much friend value is missing. Example:
                // FriendRotateValue 200 and RotateTime 10 need 2000, so a player with 1500 is told
                // 500.
                if (Singleton<PlayerInfo>.instance().FriendValue < RorateValue * RotateTime)
                {
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format(StringMap.instance().Get("Rotate_FriendValue_Not_Enough"), (RorateValue * RotateTime) - Singleton<PlayerInfo>.instance().FriendValue));
                    return;
                }
                Debug.Log("[HappyRotate] Use Game FriendRotateValue:" + RorateValue);
            }
            else
            {
                Debug.Log("[HappyRotate] Use Item");
            }
            List<ulong> TicketUIDList = new List<ulong>();
            if (TicketItemList.Count != 0)
            {
                for (int i = 0; i < RotateTime; i++)
                    TicketUIDList.Add(TicketItemList[i]);
            }
            WebServices.Instance.mGameService.Shop_HappyRotateAsyncEX(WebServices.Instance.sessionKey, 
                                                                        WebServices.Instance.OTP, 
                                                                        HappyRotateType, 
                                                                        RotateTime, 
                                                                        Json.Serialize(TicketUIDList),
                                                                        HappyRotateType);
        }
    }

    /// <summary>
    /// Turns a reply into CItemData entries. ItemIDListJson gives the item IDs, and AttrContent
    /// gives the matching UIDs under keys UID1, UID2, … (1-based), so two items read UID1 and UID2.
    /// It also refreshes the backpack. result may be a full reply or, from the Friend branch, a
    /// nested sub-result string.
    /// </summary>
    private List<CItemData> HappyRotateComplete_Eq(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        var itemIDList = Json.Deserialize(Json_Object["ItemIDListJson"].ToString()) as List<object>;
        var AttrContent = Json.Deserialize(Json_Object["AttrContent"].ToString()) as Dictionary<string, object>;
        var result_cItemDatas = new List<CItemData>();
        for (int iLoop = 0; iLoop < itemIDList.Count; iLoop++)
        {
            Dictionary<string, object> tempTable = new Dictionary<string, object>();
            tempTable["ItemID"] = Convert.ToInt32(itemIDList[iLoop]);
            tempTable["ID"] = Convert.ToInt32(AttrContent["UID" + (iLoop + 1).ToString()]);
            result_cItemDatas.Add(new CItemData(tempTable));
        }
        Singleton<BackpackMgr>.instance().UpdateBackpack();
        return result_cItemDatas;
    }
    /// <summary>
    /// Pairs ItemIDs and UIDs the same way as HappyRotateComplete_Eq. The Skill1 to Skill4 arrays
    /// are indexed in parallel with the item list, and each pet raises AddPet at level 1 with 0
    /// exp.
    /// </summary>
    private List<CItemData> HappyRotateComplete_Pet(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        string HappyRotateType = userState as string;
        Debug.Log(result);
        var itemIDList = Json.Deserialize(Json_Object["ItemIDListJson"].ToString()) as List<object>;
        var AttrContent = Json.Deserialize(Json_Object["AttrContent"].ToString()) as Dictionary<string, object>;
        var result_cItemDatas = new List<CItemData>();

        for (int iLoop = 0; iLoop < itemIDList.Count; iLoop++)
        {
            Dictionary<string, object> tempTable = new Dictionary<string, object>();
            tempTable["ItemID"] = Convert.ToInt32(itemIDList[iLoop]);
            tempTable["ID"] = Convert.ToInt32(AttrContent["UID" + (iLoop + 1).ToString()]);
            result_cItemDatas.Add(new CItemData(tempTable));
        }
        var Skill_1 = Json.Deserialize(Json_Object["Skill1"].ToString()) as List<object>;
        var Skill_2 = Json.Deserialize(Json_Object["Skill2"].ToString()) as List<object>;
        var Skill_3 = Json.Deserialize(Json_Object["Skill3"].ToString()) as List<object>;
        var Skill_4 = Json.Deserialize(Json_Object["Skill4"].ToString()) as List<object>;
        for (int iLoop = 0; iLoop < result_cItemDatas.Count; iLoop++)
        {
            int iDBID = Convert.ToInt32(AttrContent["UID" + (iLoop + 1).ToString()]);
            int iID = Convert.ToInt32(itemIDList[iLoop]);
            int iSkill_1 = Convert.ToInt32(Skill_1[iLoop]);
            int iSkill_2 = Convert.ToInt32(Skill_2[iLoop]);
            int iSkill_3 = Convert.ToInt32(Skill_3[iLoop]);
            int iSkill_4 = Convert.ToInt32(Skill_4[iLoop]);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "AddPet", iDBID, iID, 1, 0, iSkill_1, iSkill_2, iSkill_3, iSkill_4);
        }
        return result_cItemDatas;
    }
    /// <summary>
    /// Item results share the Eq layout, so parsing and the backpack refresh are delegated to
    /// HappyRotateComplete_Eq.
    /// </summary>
    private List<CItemData> HappyRotateComplete_Item(int errorCode, object result, object userState)
    {
        return HappyRotateComplete_Eq(errorCode, result, userState);
    }

    private void Shop_HappyRotateComplete(int errorCode, object result, object userState)
    {
        string HappyRotateType = userState as string;
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        int iResult = Convert.ToInt32(Json_Object["Result"].ToString());
        Debug.Log("[Shop_HappyRotateComplete] " + HappyRotateType.ToString() + ", iResult:" + iResult.ToString());
        // The item backpack is refreshed before the Result check, so the refresh happens on
        // failure too.
        Singleton<BackpackMgr>.instance().UpdateItemBackpack();
        if (iResult != 0)
        {
            NetworkCompleteFunction.Instance.ShowServerError(iResult, Json_Object["Msg"].ToString(), "發生問題");
            return;
        }
        if (HappyRotateType == "Eq")
        {
            var Result_cItemDatas = HappyRotateComplete_Eq(errorCode, result, userState);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "UseHappyRotateRes", HappyRotateType, Result_cItemDatas);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.Net_SynGemNumber);
        }
        else if (HappyRotateType == "Pet")
        {
            var Result_cItemDatas = HappyRotateComplete_Pet(errorCode, result, userState);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "UseHappyRotateRes", HappyRotateType, Result_cItemDatas);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.Net_SynGemNumber);
        }
        else if (HappyRotateType == "Friend")
        {
            var result_cItemDatas = new List<CItemData>();
            // The Friend reply bundles EqResult, ItemResult and PetResult. Each is a nested JSON
            // string, passed as the result argument to the matching parser, and an empty string
            // skips that category. The combined list is shuffled before it is raised, and friend
            // value is re-synced instead of gems.
            var AttrContent = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
            if (AttrContent["EqResult"].ToString() != string.Empty)
            {
                var cItemDatas_Eq = HappyRotateComplete_Eq(errorCode, AttrContent["EqResult"].ToString(), userState);
                result_cItemDatas.AddRange(cItemDatas_Eq);
            }
            if (AttrContent["ItemResult"].ToString() != string.Empty)
            {
                var cItemDatas_Item = HappyRotateComplete_Item(errorCode, AttrContent["ItemResult"].ToString(), userState);
                result_cItemDatas.AddRange(cItemDatas_Item);
            }
            if (AttrContent["PetResult"].ToString() != string.Empty)
            {
                var cItemDatas_Pet = HappyRotateComplete_Pet(errorCode, AttrContent["PetResult"].ToString(), userState);
                result_cItemDatas.AddRange(cItemDatas_Pet);
            }

            //將物品隨機排序
            var ShuffleList = Singleton<StringUtility>.instance().SuffleList<CItemData>(result_cItemDatas);

            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "UseHappyRotateRes", HappyRotateType, ShuffleList);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.Net_SynFriendValue);
        }

    }

    public bool Net_GameMoneyStrengthServer_DoubleAttribute(ulong StrengthItemUID)
    {
        var Json_Info = new Dictionary<string, object>();
        Json_Info["ItemUID"] = StrengthItemUID;

        CItemData cItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(StrengthItemUID);
        // Compares the item's strengthening money cost with PlayerGameMoney. When money is short,
        // it shows a message and returns false without sending. Otherwise it sends MillStoneUID 0
        // and UseStrengthType 0 and returns true.
        int iGameMoney = cItemData.GetStrengthGameMoney();
        if (iGameMoney > Singleton<PlayerInfo>.instance().PlayerGameMoney)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Equip_Strength_No_Money"));
            return false;
        }
        Json_Info["MillStoneUID"] = 0;
        Json_Info["UseStrengthType"] = 0;
        WebServices.Instance.mGameService.Shop_EquipStrengthServerTwoAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(Json_Info), null);

        return true;
    }

    public bool Net_GameGemStrengthServer_DoubleAttribute(ulong StrengthItemUID)
    {
        var Json_Info = new Dictionary<string, object>();
        Json_Info["ItemUID"] = StrengthItemUID;

        CItemData cItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(StrengthItemUID);
        int iItemID = (int)cItemData.Get("ItemID");
        // For the gem route, money is the base cost scaled by the EqStrengtheningGem percentage
        // with integer division. Example: base 1000 at 50 gives 500, and base 999 at 50 gives 499.
        // Gems are checked before money, so a player short on both sees only the gem prompt.
        int iGameMoney = cItemData.GetStrengthGameMoney() * System.Convert.ToInt32(Config.instance().Get("EqStrengtheningGem").ToString()) / 100;
        int iGemMoney = cItemData.GetStrengthGameGem();
        if (iGemMoney > Singleton<PlayerInfo>.instance().PlayerGem)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice,
                                                            StringMap.instance().Get("Shop_NoGem_GoTo_IAP2"),
                                                            "GemNotEnough");
            return false;
        }
        if (iGameMoney > Singleton<PlayerInfo>.instance().PlayerGameMoney)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Equip_Strength_No_Money"));
            return false;
        }
        Json_Info["UseStrengthType"] = 1;
        WebServices.Instance.mGameService.Shop_EquipStrengthServerTwoAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(Json_Info), null);

        return true;
    }

    private void Shop_EquipStrengthServerTwoComplete(int errorCode, object result, object userState)
    {
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;

        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }

        // UseStrengthType comes back in the reply. Type 0 deducts only StrengthMoney; any other
        // value deducts both StrengthMoney and StrengthGem. The amounts deducted are the ones the
        // server reports, not the client's estimate.
        int iUseStrengthType = Convert.ToInt32(Json_Object["UseStrengthType"].ToString());

        if (iUseStrengthType == 0)
        {
            int iGameMoney = Convert.ToInt32(Json_Object["StrengthMoney"].ToString());
            Singleton<PlayerInfo>.instance().PlayerGameMoney -= iGameMoney;
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_GameMoney, Singleton<PlayerInfo>.instance().PlayerGameMoney);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "GameMoneyDoubleAttributeRes", Json_Object);
        }
        else
        {
            int iGameMoney = Convert.ToInt32(Json_Object["StrengthMoney"].ToString());
            Singleton<PlayerInfo>.instance().PlayerGameMoney -= iGameMoney;
            int iGameGem = Convert.ToInt32(Json_Object["StrengthGem"].ToString());
            Singleton<PlayerInfo>.instance().PlayerGem -= iGameGem;
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_Coin_Money, Singleton<PlayerInfo>.instance().PlayerGem);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_GameMoney, Singleton<PlayerInfo>.instance().PlayerGameMoney);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "GemDoubleAttributeRes", Json_Object);
        }


    }

    public bool Net_GameMoneyStrengthServer(ulong StrengthItemUID)
    {
        var Json_Info = new Dictionary<string, object>();
        Json_Info["ItemUID"] = StrengthItemUID;

        CItemData cItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(StrengthItemUID);
        int iItemID = (int)cItemData.Get("ItemID");
        // Returns false after showing the no-money message when the strengthening money cost
        // exceeds PlayerGameMoney, and true otherwise.
        int iGameMoney = cItemData.GetStrengthGameMoney();
        if (iGameMoney > Singleton<PlayerInfo>.instance().PlayerGameMoney)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Equip_Strength_No_Money"));

            return false;
        }
        ulong iMillStoneUID = 0;
        Json_Info["MillStoneUID"] = iMillStoneUID;
        Json_Info["UseStrengthType"] = 0;

        return true;
    }

    public bool Net_GameGemStrengthServer(ulong StrengthItemUID)
    {
        var Json_Info = new Dictionary<string, object>();
        Json_Info["ItemUID"] = StrengthItemUID;

        CItemData cItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(StrengthItemUID);
        int iItemID = (int)cItemData.Get("ItemID");
        // Uses the same gem-then-money check as Net_GameGemStrengthServer_DoubleAttribute and
        // returns true only when both are affordable.
        int iGameMoney = cItemData.GetStrengthGameMoney() * System.Convert.ToInt32(Config.instance().Get("EqStrengtheningGem").ToString()) / 100;
        int iGemMoney = cItemData.GetStrengthGameGem();
        if (iGemMoney > Singleton<PlayerInfo>.instance().PlayerGem)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice,
                                                            StringMap.instance().Get("Shop_NoGem_GoTo_IAP2"),
                                                            "GemNotEnough");
            return false;
        }
        if (iGameMoney > Singleton<PlayerInfo>.instance().PlayerGameMoney)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Equip_Strength_No_Money"));
            return false;
        }
        Json_Info["UseStrengthType"] = 1;

        return true;
    }

    /// <summary>
    /// A nonzero Result shows the server message and raises m_strEvent_Strength_Faild. Type 0
    /// refreshes the backpack before deducting money. Any other type deducts money and gems and
    /// broadcasts both totals.
    /// </summary>
    private void Shop_EquipStrengthServerComplete(int ierrorCode, object Result, object ClientData)
    {
        var Json_Object = Json.Deserialize(Result.ToString()) as Dictionary<string, object>;
        int iResult = Convert.ToInt32(Json_Object["Result"].ToString());
        if (iResult != 0)
        {
            NetworkCompleteFunction.Instance.ShowServerError(iResult, Json_Object["Msg"].ToString(), "發生問題");
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Strength_Faild);
            return;
        }

        int iUseStrengthType = Convert.ToInt32(Json_Object["UseStrengthType"].ToString());

        if (iUseStrengthType == 0)
        { // GameMoney

            Singleton<BackpackMgr>.instance().UpdateBackpack();

            int iGameMoney = Convert.ToInt32(Json_Object["StrengthMoney"].ToString());

            Singleton<PlayerInfo>.instance().PlayerGameMoney -= iGameMoney;
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_GameMoney, Singleton<PlayerInfo>.instance().PlayerGameMoney);
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "GameMoneyStrengthRes", Json_Object);
        }
        else
        {// GameGem

            int iGameMoney = Convert.ToInt32(Json_Object["StrengthMoney"].ToString());
            Singleton<PlayerInfo>.instance().PlayerGameMoney -= iGameMoney;
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_GameMoney, Singleton<PlayerInfo>.instance().PlayerGameMoney);

            int iGameGem = Convert.ToInt32(Json_Object["StrengthGem"].ToString());
            Singleton<PlayerInfo>.instance().PlayerGem -= iGameGem;
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_Coin_Money, Singleton<PlayerInfo>.instance().PlayerGem);

            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "GameGemStrengthRes", Json_Object);
        }
    }

    public void Net_StrengthSaveServer()
    {
    }

    private void Shop_EquipStrengthSaveServerComplete(int iErrorCode, object Result, object ClientData)
    {
        var Json_Object = Json.Deserialize(Result.ToString()) as Dictionary<string, object>;
        // Here StrengthInfo is read as an already decoded dictionary, whereas
        // Net_StrengthSaveServerTwoComplete parses it from a JSON string.
        int iResult = Convert.ToInt32(Json_Object["Result"].ToString());
        if (iResult != 0)
        {
            NetworkCompleteFunction.Instance.ShowServerError(iResult, Json_Object["Msg"].ToString(), "發生問題");
            return;
        }
        var StrengthInfo = Json_Object["StrengthInfo"] as Dictionary<string, object>;
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "StrengthSaveRes", StrengthInfo);
    }
    public void Net_StrengthSaveServerTwo()
    {
        WebServices.Instance.mGameService.Shop_EquipStrengthSaveServerTwoAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void Net_StrengthSaveServerTwoComplete(int iErrorCode, object Result, object ClientData)
    {
        var Json_Object = Json.Deserialize(Result.ToString()) as Dictionary<string, object>;

        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }

        // StrengthInfo arrives as a nested JSON string. After it is broadcast,
        // Event_ClearDescUI_Cache is raised.
        var StrengthInfo = Json.Deserialize(Json_Object["StrengthInfo"].ToString()) as Dictionary<string, object>;
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Receive_NetWork, "StrengthSaveDoubleAttributeRes", StrengthInfo);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_ClearDescUI_Cache);
    }

    public void Net_Equip_Reset_Sub(ulong ItemUID)
    {
        // Resolves the UID into the database ID and item ID that the request needs, then calls the
        // int overload.
        int ItemDBID = Singleton<ItemDataMgr>.instance().GetIDByItemUID(ItemUID);
        int ItemID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID(ItemUID);
        Net_Equip_Reset_Sub(ItemDBID, ItemID);
    }

    /// <summary>  裝備重置附加屬性</summary>
    public void Net_Equip_Reset_Sub(int ItemDBID, int ItemID)
    {
        Debug.Log(string.Format("[Net_Equip_Reset_Sub] ItemDBID={0}, ItemID={1}", ItemDBID, ItemID));
        var Json_Ans = new Dictionary<string, object>();
        Json_Ans["ItemDBID"] = ItemDBID;
        Json_Ans["ItemID"] = ItemID;
        Debug.Log(Json.Serialize(Json_Ans));
        WebServices.Instance.mGameService.Equip_Reset_SubAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(Json_Ans), null);
    }

    private void Equip_Reset_SubComplete(int errorCode, object result, object userState)
    {
        Debug.Log("[Equip_Reset_SubComplete] " + result.ToString());
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }

        // DoActionString runs first. The reply's ItemDBID and ItemID then locate the local item,
        // whose AdditionValue is replaced with NewSub before Event_UpdateItemDesc is raised.
        Singleton<PataponNetwork>.instance().DoActionString(Json_Object);
        // 訊息名稱 : Equip_Reset_SubCompleted;
        // 說明 : 裝備重置副屬性;
        int iDBID = Convert.ToInt32(Json_Object["ItemDBID"].ToString());
        int iID = Convert.ToInt32(Json_Object["ItemID"].ToString());
        string sub = Json_Object["NewSub"].ToString();

        ulong item_uid = Singleton<ItemDataMgr>.instance().GetItemUID(iDBID, iID);
        CItemData cItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(item_uid);
        cItemData.Set("AdditionValue", sub);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_UpdateItemDesc);
        

    }

    public void Net_Shop_ChangeGemToMoney(int iGemNumber)
    {
        Debug.Log("[Shop_ChangeGemToMoneyComplete]");
        // The gem amount is sent as text. The result comes back through the action keys that
        // Shop_ChangeGemToMoneyComplete passes to DoActionString.
        WebServices.Instance.mGameService.Shop_ChangeGemToMoneyAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, iGemNumber.ToString(), null);
    }

    private void Shop_ChangeGemToMoneyComplete(int errorCode, object result, object userState)
    {
        Debug.Log("[Shop_ChangeGemToMoneyComplete] " + result.ToString());
        var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }

        Singleton<PataponNetwork>.instance().DoActionString(Json_Object);
    }

    public void Net_EquipUpgrade(ulong EvoEquipUID, ulong OblationEquipUID)
    {
        var Json_Info = new Dictionary<string, object>();
        // UpgradeItemUID is the equipment rewritten by Shop_EquipUpgradeComplete, and
        // DeleteItemUID is the one that handler removes from the backpack. Both UIDs come back in
        // the reply.
        Json_Info.Add("UpgradeItemUID", EvoEquipUID);
        Json_Info.Add("DeleteItemUID", OblationEquipUID);
        Debug.Log("[Net_EquipUpgrade]" + Json.Serialize(Json_Info));
        WebServices.Instance.mGameService.Shop_EquipUpgradeAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(Json_Info), null);
    }

    //「耀石祭」COMPLETE
    private void Shop_EquipUpgradeComplete(int iErrorCode, object Result, object ClientData)
    {
        Debug.Log("[Shop_EquipUpgradeComplete]" + Result.ToString());
        var Json_Object = Json.Deserialize(Result.ToString()) as Dictionary<string, object>;
        string Msg = string.Empty;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object, StringMap.instance().Get("EquipEvo_Faild")))
        {
            return;
        }

        ulong UpgradeEquipUID = Convert.ToUInt64(Json_Object["UpgradeUID"].ToString());
        ulong DelEquipUID = Convert.ToUInt64(Json_Object["DeleteItemUID"].ToString());
        int iFinalItemID = Convert.ToInt32(Json_Object["FinalItemID"].ToString());
        int iStrengthValue1 = Convert.ToInt32(Json_Object["iNewStrengthValue1"].ToString());
        int iStrengthValue2 = Convert.ToInt32(Json_Object["iNewStrengthValue2"].ToString());
        string NewSub = Json_Object["Sub"].ToString();
        // The upgraded item's entry is rewritten with FinalItemID, a strength level of 0, the new
        // strength values and the Sub text.
        Singleton<ItemDataMgr>.instance().SetUIMap(UpgradeEquipUID, iFinalItemID, 0, iStrengthValue1, iStrengthValue2, NewSub);

        int iMoney = Convert.ToInt32(Json_Object["Money"].ToString());
        Singleton<PlayerInfo>.instance().PlayerGameMoney -= iMoney;
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_GameMoney, Singleton<PlayerInfo>.instance().PlayerGameMoney);

        // NeedItemUID maps database IDs to item IDs. Each pair is resolved to a local UID, all are
        // removed from the backpack together, and then the consumed equipment is removed.
        var Temp_ItemIDList = Json.Deserialize(Json_Object["NeedItemUID"].ToString()) as Dictionary<string, object>;
        var ItemUIDList = new List<ulong>();
        foreach (var item in Temp_ItemIDList)
        {
            ulong ItemUID = Singleton<ItemDataMgr>.instance().GetItemUID(System.Convert.ToInt32(item.Key.ToString()), System.Convert.ToInt32(item.Value.ToString()));
            ItemUIDList.Add(ItemUID);
        }
        Singleton<BackpackMgr>.instance().PopItemList(ItemUIDList);

        Singleton<BackpackMgr>.instance().PopEqList(DelEquipUID);

        // The final UID is rebuilt from the database ID and the new item ID, because GetItemUID
        // takes both and the item ID has just changed.
        int iEquipID = Singleton<ItemDataMgr>.instance().GetIDByItemUID(UpgradeEquipUID);
        ulong FinalUID = Singleton<ItemDataMgr>.instance().GetItemUID(iEquipID, iFinalItemID);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Evo_Complete_Res, "EquipEvoRes", FinalUID);
    }

    public void Shop_BuyAreanStar()
    {
        WebServices.Instance.mGameService.Shop_BuyPKPointAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void Shop_BuyPKPointComplete(int iErrorCode, object Result, object ClientData)
    {
        var Json_Object = Json.Deserialize(Result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }

        // After DoActionString, PKPoint is set locally to the AreanStarNum config value and the
        // recovery time to now, without waiting for Net_SyncPKPoint. CurrentGem is a nested JSON
        // string, and its PlayerGem value is what gets broadcast.
        Singleton<PataponNetwork>.instance().DoActionString(Json_Object);

        //加上本地修改機制
        Singleton<PKDataMgr>.instance().PKPoint = Convert.ToInt32(Config.instance().Get("AreanStarNum"));
        Singleton<PKDataMgr>.instance().RecoverTimePoint = DateTime.Now;

        Dictionary<string, object> dicGem = Json.Deserialize(Json_Object["CurrentGem"].ToString()) as Dictionary<string, object>;
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_Coin_Money, Convert.ToInt32(dicGem["PlayerGem"]));

    }
    
    public void Shop_ExchangeItem(int ExchangeID)
    {
        Dictionary<string, object> _DictTemp = new Dictionary<string, object>();
        _DictTemp.Add("ExchangeID", ExchangeID);

        // ExchangeID is passed as userState and cast back to int in Exchange_ChangeItemComplete.
        // The loading UI opened next is closed there.
        WebServices.Instance.mGameService.Exchange_ChangeItemAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(_DictTemp), ExchangeID);
        Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty, null);
    }

    private void Exchange_ChangeItemComplete(int iErrorCode, object Result, object ClientData)
    {
        // Closes the loading UI before the error check, so it also closes on failure. RestTime is
        // optional and, when present, updates only this exchange's remaining count before
        // Event_Exchange_Finish is raised.
        Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty, null);
        var Json_Object = Json.Deserialize(Result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }

        Singleton<PataponNetwork>.instance().DoActionString(Json_Object);
        if (Json_Object.ContainsKey("RestTime"))
        {
            Singleton<PlayerExchangeData>.instance().UpdateRestExchangeData((int)ClientData, Convert.ToInt32(Json_Object["RestTime"]));
        }
        //加上本地端修改邏輯
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Exchange_Finish, (int)ClientData);
    }

    public void Shop_GetAllRestExchangeTime()
    {
        WebServices.Instance.mGameService.Exchange_GetAllRestTimeAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    private void Exchange_GetAllRestTimeComplete(int iErrorCode, object Result, object ClientData)
    {
        var Json_Object = Json.Deserialize(Result.ToString()) as Dictionary<string, object>;
        if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
        {
            return;
        }
        // The data is stored before the updated event fires, so listeners that read
        // PlayerExchangeData right away see the new values.
        Singleton<PlayerExchangeData>.instance().UpdateRestExchangeData(Json_Object);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Exchange_Info_Updated);
    }

    #endregion
}
