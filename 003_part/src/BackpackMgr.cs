/*
 * Keeps the client's copy of two backpacks, consumable items and equipment, as lists of CItemData
 * that are rebuilt whenever the network event delivers a "GetItemBackpackRes" or
 * "GetEqBackpackRes" list. A refresh is requested in two steps: UpdateBackpack only raises
 * IsUpdateDirty, and UpdateBackpackNow, polled every frame by BackpackNew, clears the flag and
 * pushes both update protocols, so several requests in one frame become one pair. A rebuilt list
 * is pushed to an open sell panel by SendMessage, or else marked dirty so the panel can pull it
 * when it opens. Selling and equipment destruction go through a confirmation dialog whose answer
 * sends a web request, and that request's completion asks for a backpack refresh again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BackpackMgr : Singleton<BackpackMgr>
{
    /// <summary>
    /// Static but filled by the private constructor; GetBackpackRes replaces it with a new list
    /// object on each server answer.
    /// </summary>
    private static List<CItemData> ItemBackpackData = null;
    private static List<CItemData> EqBackpackData;

    private bool ItemBackpackDirty;
    private bool EqBackpackDirty;

    public UInt64 FocusBackpackItemUID;         // 背包中被點中的Item的UID
    public BackPackMode OpenBackPackMode;
    /// <summary>
    /// UIDs picked for sale or destruction; both the "SellItems" and "EqTrans" flows read this same
    /// list, and EqBackpackSlot.UpdateData clears it.
    /// </summary>
    public List<UInt64> SellItemList;

    public int Main_Control_Time;
    public int UpdateEqBackpackCounter;
    public int UpdateItemBackpackCounter;
    public bool IsUpdateDirty;//針對Update Packet的Filter
	
    #region FirstStep--Creat
    // singleton不需要void Start() 和 void Update() 
    private BackpackMgr()
    {
        // The lists must exist before RegisterEvent, because a network answer can arrive from then
        // on.
        ItemBackpackData = new List<CItemData>();
        EqBackpackData = new List<CItemData>();
		
		RegisterEvent();

        SellItemList = new List<UInt64>();

        // Destruction completions land in Shop_EquipDestroyComplete, which refreshes the backpack
        // once the server reports no error.
        WebServices.Instance.mGameService.Shop_EquipDestroyCompletedEX += this.Shop_EquipDestroyComplete;
        // A sale is answered the same way: the backpack is refreshed.
        WebServices.Instance.mGameService.Shop_SellMultiItemCompletedEX += this.Shop_EquipDestroyComplete;
    }
    #endregion

    #region FocusBackpackItem

    public void SetFocusItemUID(UInt64 ItemUID)
    {
        FocusBackpackItemUID = ItemUID;
    }

    public void CancelFocusItemUID()
    {
        FocusBackpackItemUID = 0;
    }

    #endregion

    #region BackpackSize

    /// <summary>
    /// Capacity is the configured start size plus the extra size held in PlayerInfo. For example,
    /// start 20 and extra 5 give 25; with 24 items, AddNumber 1 gives 25, which is not over and so
    /// returns false, while AddNumber 2 returns true.
    /// </summary>
    public bool IsEqBackpackFull(int AddNumber = 0)
    {
        int iCurrEqBackPackSize = GetEqBackpackSize();
        int iStartEqBackpackSize = Int32.Parse(Config.instance().Get("StartEqBackpackSize"));
        int iMaxEqBackPackSize = Singleton<PlayerInfo>.instance().EqBackpackSize + iStartEqBackpackSize;

        if ((iCurrEqBackPackSize + AddNumber) > iMaxEqBackPackSize)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same rule as IsEqBackpackFull, using the item backpack count and the item start size.
    /// </summary>
    public bool IsItemBackpackFull(int AddNumber = 0)
    {
        int iCurrItemBackPackSize = GetItemBackpackSize();
        int iStartItemBackpackSize = Int32.Parse(Config.instance().Get("StartItemBackpackSize"));
        int iMaxItemBackPackSize = Singleton<PlayerInfo>.instance().ItemBackpackSize + iStartItemBackpackSize;

         if ((iCurrItemBackPackSize + AddNumber) > iMaxItemBackPackSize)
        {
            return true;
        }

        return false;
    }

    public int GetEqBackpackSize()
    {
        return EqBackpackData.Count;
    }

    public int GetItemBackpackSize()
    {
        return ItemBackpackData.Count;
    }

    #endregion

    #region BackpackItem

    /// <summary>
    /// Returns every UID whose ItemID matches, in list order. The result is empty when nothing
    /// matches.
    /// </summary>
    public List<UInt64> GetEqBackpackListByItemID(int iItemID_)
    {
        List<UInt64> GoodItemUIDList = new List<ulong>();
        for (int i = 0; i < EqBackpackData.Count; i++)
        {
            // The ID is read through ToString and Convert.ToInt32, so any stored value whose text
            // is an integer is accepted.
            int ItemID = Convert.ToInt32(EqBackpackData[i].Get("ItemID").ToString());
            if (ItemID == iItemID_)
                GoodItemUIDList.Add(EqBackpackData[i].GetItemUID());
        }
        return GoodItemUIDList;
    }

    public List<UInt64> GetItemBackpackListByItemID(int iItemID_)
    {
        List<UInt64> GoodItemUIDList = new List<ulong>();
        for (int i = 0; i < ItemBackpackData.Count; i++)
        {
            int ItemID = Convert.ToInt32(ItemBackpackData[i].Get("ItemID").ToString());
            if (ItemID == iItemID_)
                GoodItemUIDList.Add(ItemBackpackData[i].GetItemUID());
        }
        return GoodItemUIDList;
    }

    #endregion

    #region RegisterEvent

    /// <summary>
    /// All three handlers share the global event system; each handler branches on its first
    /// argument, because other senders use the same events.
    /// </summary>
    public void RegisterEvent()
    {
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Receive_NetWork, GetBackpackRes);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_UI_Click_Event, UIClickEvent);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res, ReceiveChoice);
    }
    #endregion

    #region SendServer

    public void UpdateItemBackpack()
    {
        Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.UpdateItemBackpack);
    }

    public void UpdateEqBackpack()
    {
        Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.UpdateEquipBackpack);
    }

    #endregion

    #region UpdateBackpack
    public void UpdateBackpack()
    {
        // Only a request flag is set here; repeated calls before the next UpdateBackpackNow cost
        // nothing extra.
        IsUpdateDirty = true;
    }

    /// <summary>
    /// Called every frame by BackpackNew; the flag is cleared before sending, so one pending
    /// request yields exactly one item request and one equipment request.
    /// </summary>
    public void UpdateBackpackNow()
    {
        if (IsUpdateDirty == false)
            return;
        IsUpdateDirty = false;

        UpdateItemBackpack();//送出Update道具要求
        UpdateEqBackpack();//送出Update裝備要求
    }
    #endregion

	#region Getter&Seter

    /// <summary>
    /// Returns the live list. After the next server answer it becomes a stale object, because
    /// GetBackpackRes assigns a new list instead of refilling this one.
    /// </summary>
    public List<CItemData> GetItemBackpackData()
    {
        return ItemBackpackData;
    }

    /// <summary>
    /// Distinct item IDs of the equipment, in first-seen order, resolved through ItemDataMgr by UID
    /// rather than read from the entries.
    /// </summary>
    public List<int> GetItemEqItemIDList()
    {
        List<int> ItemList = new List<int>();
        for (int i = 0; i < EqBackpackData.Count; i++)
        {
            UInt64 ItemUID = EqBackpackData[i].GetItemUID();
            int ItemID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID(ItemUID);
            if (ItemList.Contains(ItemID) == false)
            {
                ItemList.Add(ItemID);
            }
        }

        return ItemList;
    }
    public List<CItemData> GetEqBackpackData()
    {
        return EqBackpackData;
    }

    public bool IsItemBackpackDirty()
    {
        return ItemBackpackDirty;
    }

    public void SetItemBackpackDirty(bool Res)
    {
        ItemBackpackDirty = Res;
    }

    public bool IsEqBackpackDirty()
    {
        return EqBackpackDirty;
    }

    public void SetEqBackpackDirty(bool Res)
    {
        EqBackpackDirty = Res;
    }

    public void SortBackpackList(ref List<CItemData> DataList)
    {
    }
    #endregion

    #region ClickEvent
    /// <summary>
    /// args[0] is the clicked component's name. Both branches only open a choice dialog tagged with
    /// a name that ReceiveChoice later receives back.
    /// </summary>
    private void UIClickEvent(string EventName, params object[] args)
    {
        string strComponentName = (string)args[0];
        string strMsg = string.Empty;
        switch (strComponentName)
        {
            case "SellItems":
                if (SellItemList.Count == 0)
                {
                    return;
                }

                //計算出出售的價錢
                int iSellPrice = 0;
                // The total is the sum of per-item prices by ItemID; for example, three items
                // priced 100, 50 and 50 give a count of 3 and a total of 200 in the prompt.
                foreach(UInt64 ItemUID in SellItemList)
                {
                    
                    int ItemID = (int)Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(ItemUID).Get("ItemID");
                    iSellPrice += Singleton<ItemMgr>.instance().GetItemPrice(ItemID);
                }

                strMsg = string.Format(StringMap.instance().Get("Equip_Sell"), SellItemList.Count, iSellPrice);
                Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, new object[] { strMsg, "ChkSellItems" });
                break;
            // Destruction reuses SellItemList, and the prompt shows the selection count and the
            // name of the item configured as MillStoneItemID.
            case "EqTrans":
                if (SellItemList.Count == 0)
                {
                    return;
                }

                int iMillItemID = Int32.Parse(Config.instance().Get("MillStoneItemID"));
                strMsg = string.Format(StringMap.instance().Get("Equip_Translate"), SellItemList.Count, Singleton<ItemMgr>.instance().GetItemName(iMillItemID));
                Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, new object[] { strMsg, "ChkTransEq" });
                break;
        }
    }

    /// <summary>
    /// args[0] is the tag given when the dialog was opened, and args[1] is whether the player
    /// confirmed. A declined dialog, or a tag not listed here, does nothing.
    /// </summary>
    private void ReceiveChoice(string eventName, object[] args)
    {
        string strEventName = (string)args[0];
        bool bConfirmChoice = (bool)args[1];

        if (!bConfirmChoice)
        {
            return;
        }
        switch (strEventName)
        {
            case "ChkSellItems":
                ChkSellItemsDone();
                break;
            case "ChkTransEq":
                EquipDestroy(SellItemList);
                break;
        }
    }
    /// <summary>
    /// Sends the current SellItemList, serialized under "ItemList", with the session key and OTP;
    /// the completion goes to Shop_EquipDestroyComplete.
    /// </summary>
    private void ChkSellItemsDone()
    {
        Dictionary<string, object> dicRes = new Dictionary<string, object>();
        dicRes["ItemList"] = SellItemList;
        WebServices.Instance.mGameService.Shop_SellMultiItemAsyncEX(WebServices.Instance.sessionKey,
                    WebServices.Instance.OTP,
                    Json.Serialize(dicRes), null);
    }
    #endregion

    #region Completefunction
    /// <summary>
    /// args[0] names the response, and args[1] carries the entry dictionaries; any other response
    /// name is ignored.
    /// </summary>
    private void GetBackpackRes(string EventName, params object[] args)
    {
        string strEventName = (string)args[0];

        if (strEventName == "GetItemBackpackRes")
        {
            List<Dictionary<string, object>> InputData = (List<Dictionary<string, object>>)args[1];

            // A null list leaves the previous backpack untouched and raises no panel update or
            // tip.
            if (InputData == null)
                return;

            // The old count is captured before the list is replaced, so growth can be detected
            // afterwards.
            Int32 OldListedDataNumber = ItemBackpackData.Count;
            ItemBackpackData = new List<CItemData>();

            foreach (Dictionary<string, object> InputDic in InputData)
            {
                CItemData Data = new CItemData(InputDic);
                ItemBackpackData.Add(Data);

                // Each entry is also stored in ItemDataMgr, so UID lookups such as sale prices and
                // slot outlines see the new data.
                Singleton<ItemDataMgr>.instance().UpdateItemData(Data);
            }
            SortBackpackList(ref ItemBackpackData);

            UpdateItemInfo();

            // UpdateItemInfo increments the counter before this test, so the first answer leaves
            // it at 1 and raises no tip. From the second answer on, a growth such as 10 to 12
            // entries sets the new-item tip.
            if (ItemBackpackData.Count > OldListedDataNumber && UpdateItemBackpackCounter > 1)
            {
                Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.ProbBackPack,true);
            }

        }
        else if (strEventName == "GetEqBackpackRes")
        {
            List<Dictionary<string, object>> InputData = (List<Dictionary<string, object>>)args[1];

            if (InputData == null)
                return;

            Int32 OldListedDataNumber = EqBackpackData.Count;
            EqBackpackData = new List<CItemData>();
            foreach (Dictionary<string, object> InputDic in InputData)
            {
                CItemData Data = new CItemData(InputDic);
                EqBackpackData.Add(Data);

                Singleton<ItemDataMgr>.instance().UpdateItemData(Data);
            }
            SortBackpackList(ref EqBackpackData);

            UpdateEqInfo();
            if (EqBackpackData.Count > OldListedDataNumber && UpdateEqBackpackCounter > 1)
            {
                Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.EqBackPack, true);
            }
        }
    }

    private void UpdateEqInfo()
    {
        UpdateEqBackpackCounter++;
        // GameObject.Find returns only active objects, so a closed panel is not found and falls
        // through to the dirty flag.
        GameObject ItemSell = GameObject.Find("UI_BackpackEquipmentSell");
        if (ItemSell != null)
        {
            ItemSell.SendMessage("UpdateData");
        }
        else
        {
            // EqBackpackSlot checks this flag in OnEnable and rebuilds its slots when it opens.
            EqBackpackDirty = true;
        }
        // The updated-backpack event is raised whether or not the panel was found.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Server_Updated_EqBackpack);
    }

    private void UpdateItemInfo()
    {
        UpdateItemBackpackCounter++;
        GameObject ItemSell = GameObject.Find("UI_BackpackPropsSell");
        if (ItemSell != null)
        {
            ItemSell.SendMessage("UpdateData");
        }
        else
        {
            ItemBackpackDirty = true;
        }
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Server_Updated_ItemBackpack);
    }

    #endregion

    #region Equip
    /// <summary>
    /// The UIDs are serialized under "ItemUIDList"; true is passed as the request's user state, and
    /// the completion is handled in Shop_EquipDestroyComplete.
    /// </summary>
    public void EquipDestroy(List<UInt64> ItemUIDList)
    {
        Dictionary<string, object> dicData = new Dictionary<string, object>();
        dicData["ItemUIDList"] = ItemUIDList;

        string JsonEQObject = Json.Serialize(dicData);
        Debug.Log("[EquipDestroy] " + JsonEQObject);
        WebServices.Instance.mGameService.Shop_EquipDestroyAsyncEX(WebServices.Instance.sessionKey,
                WebServices.Instance.OTP,
                JsonEQObject, true);
    }

    private void Shop_EquipDestroyComplete(int errorCode, object result, object userState)
    {
        Dictionary<string, object> Dic = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
        // A true result from CheckServerError ends handling here, so an error response triggers no
        // refresh.
        if (NetworkCompleteFunction.Instance.CheckServerError(Dic, string.Empty))
            return;

        // This only marks a refresh as pending; the requests go out on the next UpdateBackpackNow.
        Singleton<BackpackMgr>.instance().UpdateBackpack();
    }
    #endregion

    #region ItemOperation
    
    /// <summary>
    /// Returns the UID of the first entry with this ItemID. It returns 0 when nothing matches or
    /// when the type is neither Item nor Equit, which is also the value CancelFocusItemUID uses for
    /// no focus.
    /// </summary>
    public UInt64 FindUIDbyItemID(int ItemID ,eItemType ItemType = eItemType.Item)
    {
        List<CItemData> DataList = null;
        if (ItemType == eItemType.Item)
        {
            DataList = GetItemBackpackData();
        }
        else if (ItemType == eItemType.Equit)
        {
            DataList = GetEqBackpackData();
        }
        else
        {
            return 0;
        }

        foreach (CItemData Data in DataList)
        {
            if (ItemID == (int)Data.Get("ItemID"))
                return Data.GetItemUID();
        }

        return 0;
    }

    public void PopItemList(UInt64 PopupItemUID)
    {
        List<UInt64> PopupItemUIDList = new List<UInt64>();
        PopupItemUIDList.Add(PopupItemUID);
        PopItemList(PopupItemUIDList);
    }

    /// <summary>
    /// Removes entries locally without a server round trip. Each UID removes at most one matching
    /// entry, and UIDs not present are ignored.
    /// </summary>
    public void PopItemList(List<UInt64> listPopupItemUID)
    {
        for (int i = 0; i < listPopupItemUID.Count; i++)
        {
            for (int j = 0; j < ItemBackpackData.Count; j++)
            {
                if (listPopupItemUID[i] == ItemBackpackData[j].GetItemUID())
                {
                    ItemBackpackData.RemoveAt(j);
                    // Leaving the inner loop right after RemoveAt keeps j from skipping the entry
                    // that shifted into the removed index.
                    break;
                }
            }
        }

        // Listeners resize their views from this event; EqBackpackSlot listens to the equipment
        // counterpart raised by PopEqList.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Update_Item_Backpack_Size);
    }

    public void PopEqList(UInt64 PopupItemUID)
    {
        List<UInt64> PopupItemUIDList = new List<UInt64>();
        PopupItemUIDList.Add(PopupItemUID);
        PopEqList(PopupItemUIDList);
    }

    /// <summary>
    /// Same removal rule as PopItemList, applied to the equipment list.
    /// </summary>
    public void PopEqList(List<UInt64> listPopupItemUID)
    {
        Debug.Log("[BackpackMgr] Want to PopEqList");
        for (int i = 0; i < listPopupItemUID.Count; i++)
        {
            for (int j = 0; j < EqBackpackData.Count; j++)
            {
                if (listPopupItemUID[i] == EqBackpackData[j].GetItemUID())
                {
                    EqBackpackData.RemoveAt(j);
                    break;
                }
            }
        }

        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Update_Eq_Backpack_Size);
    }
    #endregion

}
