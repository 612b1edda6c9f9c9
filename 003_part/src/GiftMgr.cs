/*
 * Keeps the client's copy of the player's gift mail and handles claiming it. GetAllGiftFromServer
 * sends a request whose completion handler rebuilds the list from the server's mail rows.
 * ReceiveGift sends a claim for one gift ID; its completion handler shows a message chosen by the
 * gift's type and removes that gift. Both handlers end by refreshing the gift-list new-tip flag
 * and raising Const.Event_Recieve_Done, which MailMgr listens for to redraw its cells. The
 * constructor wires both handlers to the web service.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class GiftMgr : Singleton<GiftMgr>
{
    GiftMgr() 
    {
        GiftList_ = new List<GiftData>();
        WebServices.Instance.mGameService.Gift_GetAllGiftCompletedEX += new GameService.CompleteCallback(Gift_GetAllGiftComplete);
        WebServices.Instance.mGameService.Gift_ReceiveGiftCompletedEX += new GameService.CompleteCallback(Gift_ReceiveGiftComplete);
    }
	
    public void ClearGift() 
    {
        if (GiftList_ != null) 
        {
            GiftList_.Clear();
        }
		
    }

    public List<GiftData> GetGiftList() 
    {
        return GiftList_;
    }

    /// <summary>
    /// Only a friend-value gift is checked locally. If adding its value would push
    /// PlayerInfo.FriendValue above the configured MaxFriendValue, a message is shown and no
    /// request is sent; for example, 95 plus a gift of 10 against a cap of 100 is refused. Any
    /// other matching type ends the search and the claim goes out, and an ID not in the list is
    /// sent as well.
    /// </summary>
    public void ReceiveGift(int GiftID) {

        for (int i = 0; i < GiftList_.Count; i++) 
		{
            GiftData Data_ = GiftList_[i];
            if (Data_.GiftID == GiftID) 
			{
                if(Data_.GiftType == eClientGiftType.FriendValue)
				{
					int iValue = Convert.ToInt32(Data_.GiftValue);

                    if(PlayerInfo.instance().FriendValue+iValue > Convert.ToInt32(Config.instance().Get("MaxFriendValue")))
					{
						string strMsg_ = StringMap.instance().Get("Gift_FriendValue_Over");
						EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, strMsg_);
						return;
					}
				}
				else
				{
					break;
				}
			}
		}				
		
        // The gift ID is passed again as the user state, which Gift_ReceiveGiftComplete reads back
        // to find the gift to remove.
        WebServices.Instance.mGameService.Gift_ReceiveGiftAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, GiftID, GiftID);

    }

    void Gift_ReceiveGiftComplete(int errorCode, object result, object userState) 
    {
        // The reply is a JSON object whose "Result" code decides success.
        Dictionary<string, object> ResultList = Json.Deserialize(result.ToString()) as Dictionary<string, object>;

        // -99 is logged with its own message, and any other non-zero code as a general failure. In
        // both cases the gift stays in the list and no done event is raised.
        if (Convert.ToInt32(ResultList["Result"]) == -99) 
        {
            DebugLogger.instance().WriteLog("NetWork", LogPriority.CRITICAL, Convert.ToInt32(ResultList["Result"]).ToString());
            DebugLogger.instance().WriteLog("NetWork", LogPriority.CRITICAL, "己領過該禮物, 不能重覆領取");
            return;
        }
		if (Convert.ToInt32(ResultList["Result"]) != 0) {
        DebugLogger.instance().WriteLog("NetWork", LogPriority.CRITICAL, Convert.ToInt32(ResultList["Result"]).ToString());
        DebugLogger.instance().WriteLog("NetWork", LogPriority.CRITICAL, "禮物失敗");
        return;
		}
		Debug.Log("[Gift_ReceiveGiftComplete] Finish");
		     
        // The full response goes to PataponNetwork.DoActionString. The messages below mostly just
        // announce the reward; only the game-money branch also adds the amount to PlayerInfo
        // locally.
        PataponNetwork.instance().DoActionString(ResultList);

        int iGiftID = Convert.ToInt32(userState.ToString());

		// Items listed in Special_Item get a choice prompt keyed by their Special_Item_OpenUI
		// string instead of a plain notice.
		StaticTable itemTable = new StaticTable("Special_Item");


        // If no gift matches the returned ID, nothing is removed and no event is raised.
        for (int index = 0; index < GiftList_.Count; index++) {
            GiftData Data_ = GiftList_[index];
            if (Data_.GiftID == iGiftID) {
                if (Data_.GiftType == eClientGiftType.Item) {
                    int ItemID_ = Convert.ToInt32(Data_.GiftValue);
                    string ItemName = ItemMgr.instance().GetItemName(ItemID_);

					if(itemTable.HasKey(ItemID_))
					{
						string strOpenUIName = itemTable.ReadField_AsString("Special_Item_OpenUI",ItemID_);
						string strSystemMsg_ = string.Format(StringMap.instance().Get(strOpenUIName),ItemName);
						EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, strSystemMsg_, strOpenUIName);
					}
					else
					{ 	
						string strSystemMsg_ = string.Format(StringMap.instance().Get("Gift_Get_Item"),ItemName);
						EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, strSystemMsg_);
					}
				}
                else if (Data_.GiftType == eClientGiftType.GameMoney) {
                    int GameMoney = Convert.ToInt32(Data_.GiftValue);
                    // The new total is broadcast through Event_Set_GameMoney so displays can
                    // update.
                    PlayerInfo.instance().PlayerGameMoney += GameMoney;
                    EventSystemMgr.instance().OnEvent(Const.Event_Set_GameMoney, PlayerInfo.instance().PlayerGameMoney);

					string strSystemMsg_ = string.Format(StringMap.instance().Get("Gift_Get_GameMoney"),GameMoney);
					EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, strSystemMsg_);
               }
                else if (Data_.GiftType == eClientGiftType.Gem) {
                    int Gem_ = Convert.ToInt32(Data_.GiftValue);
                }
				else if (Data_.GiftType == eClientGiftType.Energy) {
					EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format(StringMap.instance().Get("Gift_Get_Energy"),Data_.GiftValue));
				}	
				else if(Data_.GiftType == eClientGiftType.FriendValue)
				{}
				else if (Data_.GiftType == eClientGiftType.GameTowerGift) {
					
					// GiftValue holds "id;amount" here, so "150001;3" splits into ID 150001 and
					// amount 3.
					string[] giftDetail = StringUtility.instance().Split(Data_.GiftValue,";");
					
					int GiftID = Convert.ToInt32(giftDetail[0]);
					int GiftIDValue = Convert.ToInt32(giftDetail[1]);
					
					// These fixed IDs only pick which message is shown. None of these branches
					// changes local state.
					if(GiftID == 199992)
					{
						string strSystemMsg_ = string.Format(StringMap.instance().Get("Gift_Get_GameMoney"),GiftIDValue);
						EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, strSystemMsg_);
					}
					else if(GiftID == 199993 || GiftID == 199999)
					{
						string strSystemMsg_ = string.Format("領取靈石{0}成功！",GiftIDValue);
						EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, strSystemMsg_);
					}
					else if(GiftID == 199994)
					{
						string strSystemMsg_ = string.Format("領取友情值{0}成功！",GiftIDValue);
						EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, strSystemMsg_);
					}
					else if(GiftID == 199998)
					{
						EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format(StringMap.instance().Get("Gift_Get_Energy"),GiftIDValue));
					}
					else
					{
						string ItemName = ItemMgr.instance().GetItemName(GiftID);
						
						string HintMsg_="裝備";
						
						// Picks the bag label by ID range: below 100000 gets the first label,
						// 100000 to 199999 the second, and higher IDs keep the default. So 150001
						// lands in the second.
						if(GiftID < 100000) //角色
						{
							HintMsg_ = "夥伴";
						}else if(GiftID<200000){//道具
							HintMsg_="道具";
						}
						if(itemTable.HasKey(GiftID))
						{
							string strOpenUIName = itemTable.ReadField_AsString("Special_Item_OpenUI",GiftID);
							string strSystemMsg_ = string.Format(StringMap.instance().Get(strOpenUIName),ItemName);
							EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, strSystemMsg_,strOpenUIName);
						}
						else
						{
							EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format("領取{0}成功, 請到{1}背包查看",ItemName,HintMsg_));
						}
					}
				}
                // Removing shifts later gifts down one index. The loop stops right after, and
                // listeners redraw from the list on Event_Recieve_Done.
                GiftList_.RemoveAt(index);
                NewTipMgr.instance().SetNewTipFlag(NewTipType.GiftList, GiftList_.Count > 0);
                EventSystemMgr.instance().OnEvent(Const.Event_Recieve_Done);
                break;
            }
        }

    }

    /// <summary>
    /// The handler ignores the null user state.
    /// </summary>
    public void GetAllGiftFromServer()
    {
        WebServices.Instance.mGameService.Gift_GetAllGiftAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
    }

    void Gift_GetAllGiftComplete(int errorCode, object result, object userState) 
    {

		// Login progress is reported before the result is checked, so a failed fetch still counts
		// as finished for the login sequence.
		LoginProtocolMgr.instance().ReportProtocolFinish(Const.Login_GetAllGiftFromServer);
		
        Dictionary<string, object> ResultList = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        if (Convert.ToInt32(ResultList["Result"]) != 0) {
            DebugLogger.instance().WriteLog("NetWork", LogPriority.CRITICAL, Convert.ToInt32(ResultList["Result"]).ToString());
            DebugLogger.instance().WriteLog("NetWork", LogPriority.CRITICAL, "禮物失敗");
            return;
        }
		Debug.Log("[Gift_GetAllGiftComplete] Finish");
        // The old count is kept to detect growth. A new list instance replaces the old one, so a
        // caller still holding an earlier GetGiftList result keeps the previous list.
        int GiftNumberBefore = GiftList_.Count;
        GiftList_ = new List<GiftData>();

		// DBResult is itself a JSON string holding an array of mail rows, hence the second
		// deserialize.
		List<object> DBResult = Json.Deserialize(ResultList["DBResult"].ToString()) as List<object>;
        for (int i = 0; i < DBResult.Count; i++) {
            Dictionary<string, object> ResultList1 = DBResult[i] as Dictionary<string, object>;
            GiftData GiftData_ = new GiftData();

            GiftData_.GiftID = Convert.ToInt32(ResultList1["MailID"].ToString());
            GiftData_.GiftTitle = TxtColorMgr.TxTColorMap(ResultList1["MailTitle"].ToString());
            GiftData_.GiftType = (eClientGiftType)Convert.ToInt32(ResultList1["MailType"].ToString());
            GiftData_.GiftValue = ResultList1["Value"].ToString();
            GiftList_.Add(GiftData_);
        }


        // The prompt fires only when the count grows. The first growth just clears
        // FirstRecieveFlag; later growth prompts only players above level 3. For example, going
        // from 2 to 4 gifts on a later fetch at level 5 opens it, but at level 3 it does not.
        if (GiftNumberBefore < GiftList_.Count) 
        {
			if(FirstRecieveFlag)
			{
				FirstRecieveFlag = false;
			}else if(PlayerInfo.instance().PlayerLevel > 3){
	            MessageUIMgr.instance().OpenMessageChoice(StringMap.instance().Get("NewMail_Title"), StringMap.instance().Get("NewMail_COntent"),"NewMailNotify");
			}
        }
        NewTipMgr.instance().SetNewTipFlag(NewTipType.GiftList, GiftList_.Count > 0);
        EventSystemMgr.instance().OnEvent(Const.Event_Recieve_Done);
    }

	private List<GiftData> GiftList_;
	/// <summary>
	/// Stays true until the first fetch that adds gifts; ClearGift does not reset it.
	/// </summary>
	bool FirstRecieveFlag = true; 
}
