/*
 * Runs the shop's gem purchase flow in three stages, each driven by an event. A UI click reaches
 * BuyPageProcess, which reads the gem cost from Config, builds a localized prompt and opens a
 * yes/no dialog tagged with the purchase name. The dialog's answer returns to ReceiveChoice, which
 * sends the matching network request when the player accepts. The server reply reaches
 * BuyPageProcessRes, which updates the PlayerInfo singleton and shows a result message, or turns a
 * Gem_Not_Enough error into an offer to buy stones. Rotate results are handled differently:
 * BuyPageProcessRes builds an animation payload and sends it to the matching rotate panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 處理遊戲中的購買功能流程
/// </summary>
public class BuyMgr : Singleton<BuyMgr>
{
    /// <summary>
    /// Private, so instances come only through the Singleton base. Construction registers all three
    /// handlers, so listening for click, network and choice events begins with the first instance()
    /// call.
    /// </summary>
    private BuyMgr()
    {
        RegisterEvent();
    }

    public  void	RegisterEvent()
    {
        // Click events carry the purchase name in args_[0]. A name that BuyPageProcess's switch
        // does not list is ignored there.
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_UI_Click_Event	, BuyPageProcess);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Receive_NetWork	, BuyPageProcessRes);
        // The dialog answer comes back with the tag that BuyPageProcess or BuyPageProcessRes gave
        // when opening the dialog. ReceiveChoice routes on that tag.
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res, ReceiveChoice);
    }
    private void ReceiveChoice (string streventName_, params object[] args_)
    {
        // All three casts run before the IsOK check. Even a cancelled dialog must therefore supply
        // a string, a bool and an object array in args_[0] to args_[2], or the index or cast
        // throws.
        string ReceiveMsg = (string)args_[0];
        bool IsOK = (bool)args_[1];
        object [] BuyData = (object[])args_[2];
        // On cancel nothing is sent and no state changes.
        if (!IsOK)  return;
        if (ReceiveMsg == "BuyEnerge")
        {
            Singleton<PataponNetwork>.instance().Net_BuyEnergy();
        }
        else if (ReceiveMsg == "BuyItemBackpack")
        {
            Singleton<PataponNetwork>.instance().Net_BuyItemBackpack();
        }
        else if (ReceiveMsg == "BuyPetBackpack")
        {
            Singleton<PataponNetwork>.instance().Net_BuyPetBackpack();
        }
        else if (ReceiveMsg == "BuyFriend")
        {
            Singleton<PataponNetwork>.instance().Net_BuyFriend();
        }
        else if (ReceiveMsg == "BuyEqBackpack")
        {
            Singleton<PataponNetwork>.instance().Net_BuyEqBackpack();
        }
        else if (ReceiveMsg == "BuyArenaStar")
        {
            Singleton<PataponNetwork>.instance().Shop_BuyAreanStar();
        }
        else if (ReceiveMsg == "GemNotEnough")
        {
            // Reached by accepting the dialog that a Gem_Not_Enough result opens. It reuses the
            // BuyStone branch, which opens the in-app purchase page. The empty event name is never
            // read there.
            BuyPageProcess("", new object[] { "BuyStone" });
        }
        else if (ReceiveMsg == "BuyGameMoney")
        {
            // BuyData[2] is unboxed straight to int, so it must be a boxed int. The pet branch
            // below instead converts through ToString.
            Singleton<PataponNetwork>.instance().Net_Shop_ChangeGemToMoney((int)BuyData[2]);
        }
        else if (ReceiveMsg == "GemResetPetElement")
        {
            // Index 2 of BuyData must hold the pet ID and index 3 the pet level, both in string form.
            int PetID = System.Convert.ToInt32(BuyData[2].ToString());
            // Converting through ToString lets either a boxed int or a numeric string work. Other
            // text makes Convert.ToInt32 throw FormatException.
            int PetLevel = System.Convert.ToInt32(BuyData[3].ToString());
            Singleton<PataponNetwork>.instance().Net_Pet_Reset_Skill(PetID, PetLevel);
        }
    }
    /// <summary>
    /// 當前頁面點選某購買物件的事件處理，
    /// </summary>
    /// <param name="streventName_"></param>
    /// <param name="args_"></param>
    public	void	BuyPageProcess			( string streventName_, params object[] args_)
    {
        string	strEvent	= (string)args_[0];
        // The listed branches read a gem cost from Config, fill a StringMap template, and raise
        // the choice-dialog event with the message and a tag. ReceiveChoice later matches that tag
        // to a network request.
        string Msg = string.Empty;
        switch (strEvent)
        {
            case "BuyEnerge":				// 購買能量
                // int.Parse throws if the config value is missing or not an integer. Every cost
                // key read here must hold a whole number before the shop is used.
                int BuyEnerge_GemCost = int.Parse(Config.instance().Get("GemEnergy"));
                Msg = string.Format(StringMap.instance().Get("Shop_ChkBuy_Energy"), BuyEnerge_GemCost);
                Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice , Msg, "BuyEnerge");
                break;

            case "BuyItemBackpack":			// 購買道具背包
                int BuyItemBackpack_GemCost = int.Parse(Config.instance().Get("GemItemBackpack"));
                // Template slot {0} takes the gem cost and {1} takes the slots added per purchase,
                // which is passed as the raw config string.
                Msg = string.Format(StringMap.instance().Get("Shop_ChkBuy_ItemBackPack"), BuyItemBackpack_GemCost, Config.instance().Get("GemItemBackpackAddSize")); // 購買道具背包[FFFF00]  {0}   [-] 靈石可為背包新增[FFFF00]   {1}   [-]空間
                Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice , Msg, "BuyItemBackpack");
                break;

            case "BuyPetBackpack":			// 購買寵物背包
                int BuyPetBackpack_GemCost = int.Parse(Config.instance().Get("GemPetBackpack"));
                Msg = string.Format(StringMap.instance().Get("Shop_ChkBuy_PetBackPack"), BuyPetBackpack_GemCost, Config.instance().Get("GemPetBackpackAddSize"));
                Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, Msg, "BuyPetBackpack");
                break;

            case "BuyFriend":				// 購買好友空間
                int BuyFriend_GemCost = int.Parse(Config.instance().Get("GemFriend"));
                Msg = string.Format(StringMap.instance().Get("Shop_ChkBuy_FriendSpace"), BuyFriend_GemCost, Config.instance().Get("GemFriendAddSize"));
                Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, Msg, "BuyFriend");
                break;

            case "BuyEqBackpack":			// 購買武器背包
                int BuyEqBackpack_GemCost = int.Parse(Config.instance().Get("GemEqBackpack"));
                Msg = string.Format(StringMap.instance().Get("Shop_ChkBuy_EquipBackPack"), BuyEqBackpack_GemCost, Config.instance().Get("GemEqBackpackAddSize"));
                Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, Msg, "BuyEqBackpack");
                break;
            case "BuyArenaStar":
                // The arena star cost is read from the key AreanStarGem and fills a one-argument
                // template. The dialog is raised with an empty tag.
                int BuyArenaStar_GemCost = int.Parse(Config.instance().Get("AreanStarGem"));
                Msg = string.Format(StringMap.instance().Get("Shop_ChkBuy_AreanStar"), BuyArenaStar_GemCost);
                Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, Msg, string.Empty);
                break;
            case "BuyStone":
                // BuyStone skips the confirmation dialog. After a debug log it opens the in-app
                // purchase web page directly.
                Singleton<DebugLogger>.instance().WriteLog("BuyMgr", LogPriority.DEBUG, "BuyStone");
                muse.Muse.openInAppPurchaseWeb();
                break;
        }
    }

    /// <summary>
    /// 當前頁面接受到購買結果後的事件處理
    /// </summary>
    /// <param name="streventName_"></param>
    /// <param name="args_"></param>
    public	void	BuyPageProcessRes		( string streventName_, params object[] args_)
    {
        string	strEvent	= (string)args_[0];
        // In each purchase branch, args_[1] is an error code, and an empty string means the
        // purchase succeeded.
        string	strResult	= string.Empty;

        switch (strEvent)
        {
            case "BuyEnergeRes"		:						// 購買能量
                #region
                strResult = (string)args_[1];
                if (strResult != string.Empty)
                {
                    // Gem_Not_Enough becomes a choice dialog tagged GemNotEnough, so accepting it
                    // leads to the stone purchase page. Other codes get a plain message with the
                    // ErrorMap text.
                    if (strResult == "Gem_Not_Enough")
                    {
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, string.Format("{0}", ErrorMap.instance().Get(strResult)), "GemNotEnough");
                        // This break leaves the whole switch, so the plain error message below is
                        // not shown as well.
                        break;
                    }
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format("{0}", ErrorMap.instance().Get(strResult)));
                }
                else
                {
                    // 目前能量最大值,補滿能量
                    int iMaxEnergy = int.Parse(Config.instance().Get("MaxEnergy"));
                    int oldenergy = Singleton<PlayerInfo>.instance().PlayerEnerge;
                    
                    // Success refills energy to the configured MaxEnergy instead of adding a fixed
                    // amount. For example, 12 of a 60 maximum becomes 60, and the message shows 12
                    // and then 60.
                    Singleton<PlayerInfo>.instance().PlayerEnerge = iMaxEnergy;
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format(StringMap.instance().Get("Shop_Add_Energy"), oldenergy, Singleton<PlayerInfo>.instance().PlayerEnerge));
                    // Raised after PlayerInfo is updated, so the value it carries is the refilled
                    // one.
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_Energy, Singleton<PlayerInfo>.instance().PlayerEnerge);
                }
                #endregion
                break;

            case "BuyItemBackpackRes"	:						// 購買道具背包
                #region
                strResult = (string)args_[1];
                if (strResult != string.Empty)
                {
                    // The item, pet, friend and equip branches all log the mapped error first.
                    // Item and pet log at INFO, friend and equip at CRITICAL.
                    Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.INFO, string.Format("[Network Error] {0}", ErrorMap.instance().Get(strResult)));
                    if (strResult == "Gem_Not_Enough")
                    {
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, string.Format("{0}", ErrorMap.instance().Get(strResult)), "GemNotEnough");
                        break;
                    }
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format("{0}", ErrorMap.instance().Get(strResult)));
                }
                else
                {
                    int iOriItemBackpackSize = int.Parse(Config.instance().Get("StartItemBackpackSize")); //初始給玩家的背包空間
                    int iBuySize = int.Parse(Config.instance().Get("GemItemBackpackAddSize"));
                    int iOldItemBackpack = Singleton<PlayerInfo>.instance().ItemBackpackSize;
                    // The message adds the configured start size to the stored value. With start
                    // 50, stored 10 and step 5, it reads 60 then 65, and ItemBackpackSize ends at
                    // 15.
                    Singleton<PlayerInfo>.instance().ItemBackpackSize += iBuySize;
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format(StringMap.instance().Get("Shop_Expan_ItemBackPack"), iOriItemBackpackSize + iOldItemBackpack, iOriItemBackpackSize + Singleton<PlayerInfo>.instance().ItemBackpackSize));
                    // The same upgrade sound plays after every successful size purchase.
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_PlayMusic_AnyWhere, "PW_UI_UP.mp3");
                }
                #endregion
                break;

            case "BuyPetBackpackRes":						// 購買寵物背包
                #region
                strResult = (string)args_[1];
                if (strResult != string.Empty)
                {
                    Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.INFO, string.Format("[Network Error] {0}", ErrorMap.instance().Get(strResult)));
                    if (strResult == "Gem_Not_Enough")
                    {
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, string.Format("{0}", ErrorMap.instance().Get(strResult)), "GemNotEnough");
                        break;
                    }
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format("{0}", ErrorMap.instance().Get(strResult)));
                }
                else
                {
                    int iBuySize = int.Parse(Config.instance().Get("GemPetBackpackAddSize"));
                    int iOriPetBackpackSize = int.Parse(Config.instance().Get("StartPetBackpackSize"));
                    int iOld = Singleton<PlayerInfo>.instance().PetBackpackSize;
                    Singleton<PlayerInfo>.instance().PetBackpackSize += iBuySize;
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format(StringMap.instance().Get("Shop_Expan_PetBackPack"), iOriPetBackpackSize + iOld, iOriPetBackpackSize + Singleton<PlayerInfo>.instance().PetBackpackSize));
                    // Only the pet branch raises Event_Update_Pet_Num after the size change.
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Update_Pet_Num);
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_PlayMusic_AnyWhere, "PW_UI_UP.mp3");
                }
                #endregion
                break;

            case "BuyFriendRes"		:						// 購買好友
                #region
                strResult = (string)args_[1];
                if (strResult != string.Empty)
                {
                    Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.CRITICAL, string.Format("[Network Error] {0}", ErrorMap.instance().Get(strResult)));
                    if (strResult == "Gem_Not_Enough")
                    {
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, string.Format("{0}", ErrorMap.instance().Get(strResult)), "GemNotEnough");
                        break;
                    }
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format("{0}", ErrorMap.instance().Get(strResult)));
                }
                else
                {
                    int iBuySize = int.Parse(Config.instance().Get("GemFriendAddSize"));
                    int iOriFriendSpace = int.Parse(Config.instance().Get("StartFriendSize"));
                    int iOld = Singleton<PlayerInfo>.instance().FriendSize;
                    // The same arithmetic as the backpacks: the start size plus the old value,
                    // then the start size plus the increased value.
                    Singleton<PlayerInfo>.instance().FriendSize += iBuySize;
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format(StringMap.instance().Get("Shop_Expan_FriendSpace"), iOriFriendSpace + iOld, iOriFriendSpace + Singleton<PlayerInfo>.instance().FriendSize));
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_PlayMusic_AnyWhere, "PW_UI_UP.mp3");
                }
                #endregion
                break;

            case "BuyEqBackpackRes"	:						// 購買武器背包
                #region
                strResult = (string)args_[1];
                if (strResult != string.Empty)
                {
                    Singleton<DebugLogger>.instance().WriteLog("NetWork", LogPriority.CRITICAL, string.Format("[Network Error] {0}", ErrorMap.instance().Get(strResult)));
                    if (strResult == "Gem_Not_Enough")
                    {
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, string.Format("{0}", ErrorMap.instance().Get(strResult)), "GemNotEnough");
                        break;
                    }
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format("{0}", ErrorMap.instance().Get(strResult)));
                }
                else
                {
                    int iOriEqBackpackSize = int.Parse(Config.instance().Get("StartEqBackpackSize"));
                    int iBuySize = int.Parse(Config.instance().Get("GemEqBackpackAddSize"));
                    int iOld = Singleton<PlayerInfo>.instance().EqBackpackSize;
                    // Equip slots follow the same pattern, with StartEqBackpackSize as the base
                    // for display.
                    Singleton<PlayerInfo>.instance().EqBackpackSize += iBuySize;
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format(StringMap.instance().Get("Shop_Expan_EquipBackPack"), iOriEqBackpackSize + iOld, iOriEqBackpackSize + Singleton<PlayerInfo>.instance().EqBackpackSize));
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_PlayMusic_AnyWhere, "PW_UI_UP.mp3");
                }
                #endregion
                break;

            case "UseHappyRotateRes":
                {
                    // args_[1] names the rotate type and args_[2] holds the list of items won.
                    // GenerateAnimation listens for the same network result and fills its own slot
                    // by index.
                    string sType = (string)args_[1];
                    List<CItemData> lstItemData = (List<CItemData>)args_[2];
                    Queue<CItemData> qPetTypeItems = new Queue<CItemData>();
                    List<int> lstAnimationPetTypeID = new List<int>();

                    int cItemID = 0;
                    List<Dictionary<string, object>> IconItemDatas = new List<Dictionary<string, object>>();
                    // Each won item adds an entry with its ID and icon. Only the entry count is
                    // sent on below.
                    foreach (CItemData ItemData in lstItemData)
	                {
                        Dictionary<string, object> dicItemID = new Dictionary<string, object>();

                        cItemID = (int)ItemData.Get("ItemID");

                        dicItemID["ItemID"] = cItemID;
                        dicItemID["Icon"] = Singleton<ItemMgr>.instance().GetItemIcon(cItemID);
                        IconItemDatas.Add(dicItemID);

                        // A pet item is queued for animation only if its Book_ID is non-negative,
                        // below the OldPetCollection count, and not already queued in this batch.
                        // Two pets that share a Book_ID therefore queue only the first.
                        if (Singleton<ItemMgr>.instance().GetItemTypeByItemID(cItemID) == eItemType.Pet
                            && EntityManager.Instance.PetTable.ReadField_AsInt("Book_ID", cItemID) >= 0
                            && lstAnimationPetTypeID.Contains(EntityManager.Instance.PetTable.ReadField_AsInt("Book_ID", cItemID)) == false
                            && EntityManager.Instance.PetTable.ReadField_AsInt("Book_ID", cItemID) < Singleton<PlayerInfo>.instance().OldPetCollection.Count)
                        {
                            qPetTypeItems.Enqueue(ItemData);
                            lstAnimationPetTypeID.Add(EntityManager.Instance.PetTable.ReadField_AsInt("Book_ID", cItemID));
                        }
	                }
                    // The type picks which animation object receives UsingAnimation. An unknown
                    // type sends nothing.
                    switch (sType)
	                {
                        case "Eq":
                            // GameObject.Find returns only active objects, so a hidden or absent
                            // panel is skipped without error.
                            GameObject EqUI = GameObject.Find("EqGameAnimation");
                            if (EqUI != null)
                            {
                                // The payload is the number of items won and the queue of pet
                                // items, in that order.
                                EqUI.SendMessage("UsingAnimation", new object[] { IconItemDatas.Count,qPetTypeItems});
                            }
                            break;
                        case "Friend":
                            GameObject gmFriendGame = GameObject.Find("FriendGemAnimation");
                            if (gmFriendGame != null)
                            {
                                gmFriendGame.SendMessage("UsingAnimation", new object[] { IconItemDatas.Count, qPetTypeItems});
                            }
                            break;
                        case "Pet":
                            GameObject PetUI = GameObject.Find("PetGemAnimation");
                            if (PetUI != null)
                            {
                                PetUI.SendMessage("UsingAnimation", new object[] { IconItemDatas.Count, qPetTypeItems });
                            }
                            break;
                        default:
                            break;
	                }
                    break;
                }
        }
    }
}
