/*
 * Builds and refreshes the grid of equipment backpack slots. InitEqBackpackSize creates slot
 * objects from a scene template, only for indexes not yet built, and stores them in
 * dictItemSlotMap by index. Slots are hidden when unneeded but never destroyed. UpdateData fills
 * slots from BackpackMgr's equipment list, leaves free slots empty up to the real capacity, and
 * hides the rest. A refresh happens on enable when BackpackMgr's dirty flag is set, or on the size
 * event while active; an inactive object only sets that flag. A lock event dims one chosen slot at
 * a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EqBackpackSlot : MonoBehaviour
{
    int m_iExistEqBackPackSize = 0;

    public GameObject EquipmentGrid = null;
    UILabel m_TemplateLabel;
    public GameObject BackpackLabel = null;
    private int EventBackpackSizeID = 0;
    private int EventLockSlotID = 0;
    private int EventUpdateEquipID = 0;
    GameObject m_NPCTalk = null;

    int m_iLastLockSlot = -1;
    Dictionary<int, GameObject> dictItemSlotMap = new Dictionary<int, GameObject>();

    /// <summary>
    /// The number of slots to build is the larger of the real capacity and the item count, capped
    /// by the configured MaxEqBackpackSize. For example, a capacity of 25 with 27 items builds 27
    /// slots, and with 10 items builds 25.
    /// </summary>
    int iMaxEqBackPackSize
    {
        get
        {
            int iMaxSize = Math.Max(iEqBackPackRealSize, Singleton<BackpackMgr>.instance().GetEqBackpackSize());
            iMaxSize = Math.Min(iMaxSize, Int32.Parse(Config.instance().Get("MaxEqBackpackSize")));
            return iMaxSize;
        }
    }

    int iEqBackPackRealSize
    {
        get
        {
            return Singleton<PlayerInfo>.instance().EqBackpackSize + Int32.Parse(Config.instance().Get("StartEqBackpackSize"));
        }
    }

    /// <summary>
    /// Events are registered here rather than in OnEnable, so the handlers also fire while the
    /// object is inactive; they check activeInHierarchy themselves.
    /// </summary>
    void Awake()
    {
        m_TemplateLabel = GameObject.Find("Template_Label").GetComponent<UILabel>();
        RegisterEvent();
    }

    void OnEnable()
    {
        // Clears the dimmed slot left from the previous opening before any rebuild.
        SetLockSlot(-1);
        InitEqBackpackSize();

        if (Singleton<BackpackMgr>.instance().IsEqBackpackDirty())
            UpdateData();

        // 當介面被打開時才顯示，以增Alpha的控制彈性
        foreach (GameObject ItemSlot in dictItemSlotMap.Values)
        {
            ItemSlot.GetComponent<ItemSlot>().ResetAlpha();
        }

        // Both calls run 0.1 s later instead of inside OnEnable.
        Invoke("SetEquipSlot", 0.1f);
        Invoke("SetNPCTalk", 0.1f);
    }

    void OnDisable()
    {
        // Resetting the mode to NoOpen means that SetNPCTalk shows empty text on the next opening
        // unless a mode is set again.
        Singleton<BackpackMgr>.instance().OpenBackPackMode = BackPackMode.NoOpen;
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_ClearDescUI_Cache);
    }


    void SetNPCTalk()
    {
        if (m_NPCTalk == null)
        {
            m_NPCTalk = GameObject.Find("Label_BackpackNPCTalk");
        }

        if (m_NPCTalk != null)
        {
            if (Singleton<BackpackMgr>.instance().OpenBackPackMode == BackPackMode.EqBackPack)
            {
                m_NPCTalk.GetComponent<UILabel>().text = TxtColorMgr.TxTColorMap(StringMap.instance().Get("NPCTalk_EquipBackPack"));
            }
            else if (Singleton<BackpackMgr>.instance().OpenBackPackMode == BackPackMode.EqStrength)
            {
                m_NPCTalk.GetComponent<UILabel>().text = TxtColorMgr.TxTColorMap(StringMap.instance().Get("NPCTalk_EquipBackPack_Strength"));
            }
            else if (Singleton<BackpackMgr>.instance().OpenBackPackMode == BackPackMode.EqSellBackPack)
            {
                m_NPCTalk.GetComponent<UILabel>().text = TxtColorMgr.TxTColorMap(StringMap.instance().Get("NPCTalk_EquipBackPack_Sell"));
            }
            else
            {
                m_NPCTalk.GetComponent<UILabel>().text = string.Empty;
            }
        }
    }

    public void RegisterEvent()
    {
        EventBackpackSizeID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Update_Eq_Backpack_Size, UpdateEqBackpackSize);
        EventLockSlotID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Slot_LockSelf, SetLockSlotEvent);
        EventUpdateEquipID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Update_Equip, ResetEquiping);
    }

    void SetEquipSlot()
    {
        // Equipped markers are applied only in the three equipment modes listed in
        // IsShowEquipping.
        if (IsShowEquipping() == false)
            return;

        foreach (GameObject ItemSlot in dictItemSlotMap.Values)
        {
            ItemSlot.GetComponent<ItemSlot>().SetEquiping();
        }
    }

    bool IsShowEquipping()
    {
        if (Singleton<BackpackMgr>.instance().OpenBackPackMode == BackPackMode.EqSellBackPack)
            return true;
        if (Singleton<BackpackMgr>.instance().OpenBackPackMode == BackPackMode.EqStrength)
            return true;
        if (Singleton<BackpackMgr>.instance().OpenBackPackMode == BackPackMode.EqBackPack)
            return true;

        return false;
    }

    void UpdateData()
    {
        Singleton<BackpackMgr>.instance().SellItemList.Clear();

        // This local holds the real capacity and hides the property of the same name. Slots below
        // it show as empty, while slots past both it and the item count are hidden.
        int iMaxEqBackPackSize = iEqBackPackRealSize;

        // 以資料量與介面可容納量級中取最大
        int iCount = Math.Max(Singleton<BackpackMgr>.instance().GetEqBackpackData().Count, iMaxEqBackPackSize);
        // Indexing by 0 up to Count - 1 relies on InitEqBackpackSize adding keys contiguously from
        // zero.
        for (int iItemSlotIndex = 0; iItemSlotIndex < dictItemSlotMap.Count; iItemSlotIndex++)
        {
            GameObject ItemSlot = dictItemSlotMap[iItemSlotIndex];

            // 解決每回關閉時顯示上次模式的問題
            ItemSlot.transform.parent.gameObject.SetActive(true);

            // 先清空道具
            ItemSlot.GetComponent<ItemSlot>().ResetItemSlot();

            // For example, with a capacity of 25 and 10 items, slots 10 to 24 become empty
            // outlined slots and slots 25 and up are hidden. With 27 items, slots 0 to 26 are
            // filled.
            if (iItemSlotIndex >= iCount)
            { // 如果不存在的話顯示滿版的
                ItemSlot.transform.parent.gameObject.SetActive(false);
            }
            else if (iItemSlotIndex >= Singleton<BackpackMgr>.instance().GetEqBackpackData().Count && iItemSlotIndex < iMaxEqBackPackSize)
            {
                ItemSlot.GetComponent<ItemSlot>().ResetItemSlot();
                // An empty slot passes UID 0; its outline sprite stays shown only if ItemMgr
                // reports a quality sprite for whatever ID that UID resolves to.
                SetSlotOutLine(ItemSlot, 0);
            }
            else
            {
                CItemData Data = Singleton<BackpackMgr>.instance().GetEqBackpackData()[iItemSlotIndex];
                // 組ItemUI
                Singleton<ItemSlotMgr>.instance().SetItemSlot(ItemSlot.name,
                                                              Data.GetItemUID(),
                                                              false,
                                                              (float)iItemSlotIndex * 0.1f);

                SetSlotOutLine(ItemSlot, Data.GetItemUID());
            }
        }
        Invoke("SetEquipSlot", 0.1f);
        // The equipment new-item tip is cleared because the list has just been shown.
        Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.EqBackPack, false);

        // Broadcasts the item count and the real capacity, not the number of slots that were
        // built.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_BackPack_Update_Number, Singleton<BackpackMgr>.instance().GetEqBackpackData().Count, iMaxEqBackPackSize);
    }

    void UpdateEqBackpackSize(string streventName_, object[] args_)
    {
        // Slots are rebuilt only while visible; otherwise the dirty flag makes OnEnable rebuild
        // later.
        if (gameObject.activeInHierarchy == true)
        {
            InitEqBackpackSize();
            UpdateData();
        }
        else
        {
            Singleton<BackpackMgr>.instance().SetEqBackpackDirty(true);
        }
    }

    void SetLockSlotEvent(string streventName_, object[] args_)
    { // 設置特定的Slot為鎖定
        SetLockSlot((int)args_[0]);
    }

    void ResetEquiping(string streventName_, object[] args_)
    {        
        if (gameObject.activeInHierarchy == false)
            return;

        SetEquipSlot();
    }

    /// <summary>
    /// -1 means no slot is locked. For example, locking 3 and then 5 resets slot 3's alpha, dims
    /// slot 5 and stores 5; repeating 5 returns early.
    /// </summary>
    void SetLockSlot(int iNewIndex_)
    {
        if (m_iLastLockSlot == iNewIndex_)
            return;

        // The bounds check skips indexes whose slots have not been built yet.
        if (m_iLastLockSlot != -1 &&
            m_iLastLockSlot < dictItemSlotMap.Count)
        {
            ItemSlot tmpItemSlot1 = dictItemSlotMap[m_iLastLockSlot].GetComponent<ItemSlot>();
            tmpItemSlot1.ResetAlpha();
        }

        if (iNewIndex_ != -1 &&
            iNewIndex_ < dictItemSlotMap.Count)
        {
            ItemSlot tmpItemSlot2 = dictItemSlotMap[iNewIndex_].GetComponent<ItemSlot>();
            tmpItemSlot2.SetHalfAlpha("已點選");
        }

        m_iLastLockSlot = iNewIndex_;
    }

    void OnDestroy()
    {
        // The IDs saved in RegisterEvent are needed here to cancel the handlers, which would
        // otherwise keep firing on a destroyed object.
        Singleton<EventSystemMgr>.instance().CancelEvent(EventBackpackSizeID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventLockSlotID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventUpdateEquipID);
        dictItemSlotMap.Clear();
        EquipmentGrid = null;
        m_TemplateLabel = null;
        m_NPCTalk = null;
        BackpackLabel = null;
    }

    #region 輔助函數

    Vector3 GetPositionByIndex(int iIndex_)
    {
        // Five columns 90 units apart. For example, index 7 is row 1, column 2, which gives X =
        // 135 and Y = 65 at a z of -10.
        int Row = iIndex_ / 5;
        int Col = iIndex_ % 5;

        float X = -45.0f + (Col * 90);
        float Y = 155.0f - (Row * 90);

        return new Vector3(X, Y, -10.0f);
    }

    string GetItemSlotName(int iIndex_)
    {
        // The index is zero-padded to two digits, so 7 becomes "EqBackpack_Slot_07", while 123
        // keeps all three digits.
        string strItemSlotName = string.Format("EqBackpack_Slot_{0:d2}", iIndex_);
        return strItemSlotName;
    }

    void InitEqBackpackSize()
    {
        GameObject TemplateSlot = GameObject.Find("UI_EqBackpackProps_Slot_Template");

        int iMaxSize = iMaxEqBackPackSize;
        // Starting from the count already built means repeated calls add only the new slots; a
        // smaller capacity removes nothing.
        for (int i = m_iExistEqBackPackSize; i < iMaxSize; i++)
        {
            m_iExistEqBackPackSize++;

            GameObject SlotParent = CreateEmptyGameObject(EquipmentGrid, i);

            GameObject ItemSlot = UnityEngine.Object.Instantiate(TemplateSlot.gameObject) as GameObject;

            NGUITools.SetActive(ItemSlot.gameObject, true);
            ItemSlot.gameObject.transform.parent = SlotParent.transform;
            ItemSlot.gameObject.transform.localScale = TemplateSlot.gameObject.transform.localScale;
            ItemSlot.gameObject.transform.localRotation = TemplateSlot.gameObject.transform.localRotation;
            ItemSlot.gameObject.transform.localPosition = GetPositionByIndex(i);

            ItemSlot.name = GetItemSlotName(i);
            ItemSlot.GetComponent<ItemSlot>().RegisterItemSlotMgr(string.Empty);
            ItemSlot.GetComponent<ItemSlot>().ResetItemSlot();
            SetSlotOutLine(ItemSlot, 0);

            // The clone's sprite is drawn 5 depth steps above the template's.
            ItemSlot.GetComponent<UISlicedSprite>().depth += 5;

            dictItemSlotMap[i] = ItemSlot;
        }

        // Asks the UIGrid to lay out its children again, because slots may have been added.
        EquipmentGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    GameObject CreateEmptyGameObject(GameObject ParentObj_, int iIndex_)
    {
        GameObject ObjTemp = new GameObject(string.Format("EqSlot{0}", iIndex_));
        
        // Without EquipmentGrid, slot parents fall back to this object's transform.
        if (ParentObj_ == null)
        {
            ObjTemp.transform.parent = transform;
        }
        else
        {
            ObjTemp.transform.parent = ParentObj_.transform;
        }
        ObjTemp.gameObject.transform.localPosition = new Vector3(0, 0, -10);
        ObjTemp.gameObject.transform.localScale = new Vector3(1, 1, 1);

        GameObject TextBox = UnityEngine.Object.Instantiate(BackpackLabel) as GameObject;
        TextBox.transform.parent = ObjTemp.transform;
        TextBox.transform.position = ObjTemp.gameObject.transform.position;
        // The label clone takes the slot's grid position, then moves 10 units lower and 10 units
        // closer on z.
        TextBox.transform.localPosition = GetPositionByIndex(iIndex_);
        TextBox.transform.localPosition = new Vector3(TextBox.transform.localPosition.x,
                                                      TextBox.transform.localPosition.y - 10.0f,
                                                      TextBox.transform.localPosition.z - 10.0f);
        TextBox.transform.localScale = new Vector3(25.0f, 32.0f, 1.0f);
        TextBox.name = "BackPackSelectLabel";

        return ObjTemp;
    }

    void SetSlotOutLine(GameObject Slot_, UInt64 ItemUID_)
    {
        int iItemID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID(ItemUID_);

        string strPicture;
        // The outline sprite is shown only when ItemMgr supplies a quality sprite for the resolved
        // item ID; otherwise it is disabled, not cleared.
        if (Singleton<ItemMgr>.instance().GetQualitySpriteNameByItemID(iItemID, out strPicture))
        {
            Slot_.GetComponent<UISlicedSprite>().enabled = true;
            Slot_.GetComponent<UISlicedSprite>().spriteName = strPicture;
        }
        else
        {
            Slot_.GetComponent<UISlicedSprite>().enabled = false;
        }
    }
    #endregion

    #region ClickEvent

    public void GoToPetEquiping()
    {
        // Sets the panel path from the string map with a 0.1 delay, then runs the "Main_Control"
        // action.
        Singleton<MainPanel>.instance().SetPanelOpenPath(StringMap.instance().Get("Path_To_PetEquip"), 0.1f);
        Singleton<MainPanel>.instance().DoNextAction("Main_Control");
    }
    #endregion
}
