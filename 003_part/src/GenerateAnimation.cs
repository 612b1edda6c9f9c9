/*
 * Controls one result slot of a rotate panel, chosen by RotateIndex. On a rotate network result it
 * takes the item at that index, stores it in ItemDataMgr, builds the slot name from the rotate
 * type and disables the slot. PlayShowItemAni later sets an egg icon by egg level, and
 * ShowRealItem puts the real item in the slot with a short sparkle and a quality outline.
 * ClearResult resets the outline. The event handle is saved so OnDestroy can cancel it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GenerateAnimation : MonoBehaviour {
    public GameObject ShowItemAnimation;
    public int RotateIndex = -1;
    private CItemData m_RotateData;
    private string m_strItemSlotHeader = string.Empty;
    /// <summary>
    /// Handle returned by RegisterEvent, kept so OnDestroy cancels exactly this registration.
    /// </summary>
    private int EventNetWorkID = 0;

	public void Start () {
        m_RotateData = null;
        RegisterEvent();
        ShowItemAnimation.SetActive(false);
    }
    void OnDestroy() {
        Singleton<EventSystemMgr>.instance().CancelEvent(EventNetWorkID);
        ShowItemAnimation = null;
    }
    #region 所需的event註冊

    public  void RegisterEvent()
    {
        EventNetWorkID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Receive_NetWork, RotateResult);
    }
    #endregion

    private void RotateResult(string streventName_, params object[] args_)
    {        
        string	strEvent	= (string)args_[0];
        // Every network result reaches this handler. Non-rotate results are ignored, as are all
        // results while the object is inactive, which keep the previous data.
        if (strEvent != "UseHappyRotateRes" || this.gameObject.activeInHierarchy == false)	return;
        string sType = (string)args_[1];
        List<CItemData> lstItemData = (List<CItemData>)args_[2];

        m_RotateData = null;
        // An index outside the list leaves m_RotateData null, so the show methods do nothing
        // later. The slot below is still disabled.
        if (RotateIndex >= 0 && RotateIndex < lstItemData.Count)
        {
            m_RotateData = lstItemData[RotateIndex];
            Singleton<ItemDataMgr>.instance().UpdateItemData(lstItemData[RotateIndex]);
        } 

        switch (sType)
	    {
            case "Eq":
                m_strItemSlotHeader = "Eq_HappyRotate_";
                break;
            case "Friend":
                m_strItemSlotHeader = "Friend_HappyRotate_";
                break;
            case "Pet":
                m_strItemSlotHeader = "Pet_HappyRotate_";
                break;
            default:
                m_strItemSlotHeader = string.Empty;
                break;
	    }
        // An unknown type returns before any slot is touched.
        if (m_strItemSlotHeader == string.Empty) return;
        string ItemSlotName = GetItemSlotName(m_strItemSlotHeader, RotateIndex);
        Singleton<ItemSlotMgr>.instance().Disable(ItemSlotName);
    }

    void ShowRealItem()
    {
        if (m_RotateData != null)
        {
            ShowItemAnimation.SetActive(true);
            string ItemSlotName = GetItemSlotName(m_strItemSlotHeader, RotateIndex);
            //顯示道具
            Singleton<ItemSlotMgr>.instance().SetItemSlot(ItemSlotName, m_RotateData.GetItemUID(), true);
            // StopShowItemAni hides the sparkle after 0.7 seconds.
            this.Invoke("StopShowItemAni", 0.7f);
            GameObject Itemslot=Singleton<ItemSlotMgr>.instance().GetItemSlot(ItemSlotName);
            SetSlotOutLine(Itemslot, (int)m_RotateData.Get("ItemID"));
        }
    }

    void PlayShowItemAni(int iIndex_)
    {
        if (m_RotateData == null)   return;
        ParticleSystem theParicleSystem = this.gameObject.GetComponentInChildren<ParticleSystem>();
        // Clearing removes particles still alive from an earlier play before the icon changes.
        theParicleSystem.Clear();
        string ItemSlotName = GetItemSlotName(m_strItemSlotHeader, iIndex_);
        string strIcon = GetEggNameByItemUID(m_RotateData.GetItemUID());

        Singleton<ItemSlotMgr>.instance().SetItemIcon(ItemSlotName, strIcon);
    }

    void StopShowItemAni()
    {
        ShowItemAnimation.SetActive(false);
        ShowItemAnimation.GetComponent<UISpriteAnimation>().Reset();
    }

    private string GetItemSlotName(string strHeader_ , int iindex_)
    {
        // The index is zero-padded to two digits: the header Eq_HappyRotate_ with index 3 gives
        // Eq_HappyRotate_03.
        string strUIName = string.Format(strHeader_ + "{0:d2}", iindex_);
        return strUIName;
    }

    private string GetEggNameByItemUID(ulong ItemUID)
    {
        int iEggLevel = -1;
        // A UID of 0 skips the lookup and leaves the level at -1, which falls to the default icon.
        if (ItemUID > 0)
        {
            int iItemID = (int)Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(ItemUID).Get("ItemID");
            iEggLevel = System.Convert.ToInt32(Singleton<ItemMgr>.instance().Get(iItemID, "Egg_Lv"));
        }

        string strIcon = string.Empty;
        // Egg levels 1, 2 and 3 each pick their own icon. Any other level uses the level-1 icon.
        switch (iEggLevel)
        {
            case 1:
                strIcon = "Icon_Dropped_T19";     //Common
                break;
            case 2:
                strIcon = "Icon_Dropped_T20";   //Select
                break;
            case 3:
                strIcon = "Icon_Dropped_T21";   //Perfect
                break;
            default:
                strIcon = "Icon_Dropped_T19";  //預設
                break;
        }
        return strIcon;
    }


    //消除本次轉蛋結果
    public void ClearResult()
    {
        string ItemSlotName = GetItemSlotName(m_strItemSlotHeader, RotateIndex);
        GameObject Itemslot = Singleton<ItemSlotMgr>.instance().GetItemSlot(ItemSlotName);
        if (Itemslot != null)
        {
            // Passing ItemID 0 sets the outline and depth from whatever the quality lookup gives
            // for ID 0.
            SetSlotOutLine(Itemslot, 0);
        }        
    }


    private void SetSlotOutLine(GameObject Slot_, int ItemID_)
    {
        if (Slot_ == null)  return;
        string strOutlineName;
        // Both branches take the sprite name from the out parameter. Only depth differs: 40 when a
        // quality sprite is found and 20 otherwise, so NGUI draws found outlines above lower-depth
        // widgets.
        if (Singleton<ItemMgr>.instance().GetQualitySpriteNameByItemID(ItemID_, out strOutlineName))
        {
            Slot_.GetComponent<UISlicedSprite>().spriteName = strOutlineName;
            Slot_.GetComponent<UISlicedSprite>().depth = 40;
        }
        else
        {
            Slot_.GetComponent<UISlicedSprite>().spriteName = strOutlineName;
            Slot_.GetComponent<UISlicedSprite>().depth = 20;
        }
    }
}
