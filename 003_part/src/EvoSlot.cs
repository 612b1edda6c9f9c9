/*
 * Displays one item slot: an icon, a quality outline, an optional count text and an optional tip,
 * all filled from message arguments. SetItemIcon clears the UID, so SetItemIconUID has to be
 * called after it. IconPress and IconClick receive the messages a child such as EvoPress sends. A
 * long press shows ItemDescUI for the item, preferring its UID over its item ID, and the release
 * hides it. A click that ends a long press is swallowed through DescFlag. Any other click raises
 * an event carrying the UID, and SlotIndex picks which event.
 */
using UnityEngine;
using System;

public class EvoSlot : MonoBehaviour 
{

    public UISprite ItemIcon = null;
    public UISprite ItemOutLine = null;
    public UILabel NeedNumber = null;
    public GameObject ItemDescUI = null;

    public UILabel OtherTip = null;          //Materail Limit Other Fail MSG.

    private int SlotIndex = -1;
    private int SlotItemID = 0;
    private UInt64 SlotItemUID = 0;

    private bool DescFlag = false;

	// Use this for initialization
	void Start () 
    {
	}

    void OnDestroy()
    {
        ItemIcon = null;
        ItemOutLine = null;
        NeedNumber = null;
        ItemDescUI = null;
        OtherTip = null;
    }
    void OnEnable()
    {
        DescFlag = false;
    }
	// Update is called once per frame
	void Update () 
    {
	    
	}

    public void SetItemIcon( object[] Args_ )
    {
        // Resetting the UID here makes this slot ID-only until SetItemIconUID runs again.
        SlotItemUID = 0;
        int tempItemID = 0;
        // Args_[0] may be any object whose string form parses as an int; otherwise the slot is
        // cleared and nothing else is set.
        if( !int.TryParse( Args_[0].ToString() , out tempItemID ) )
        {
            Singleton<DebugLogger>.instance().WriteLog( "[EquipEvolution]", LogPriority.WARNING, String.Format( "ItemID Convert Error {0}", Args_[0] ) );
            ClearEvoSlot();
            return;
        }

        SlotItemID = tempItemID;

        ItemIcon.spriteName = Singleton<ItemMgr>.instance().GetItemIcon( SlotItemID );
        ItemIcon.enabled = true;

        SetIconOutLine( ItemOutLine , SlotItemID );

        // Count text needs Args_[1] and Args_[2] as boxed Int32 values; with fewer than three
        // arguments the previous text stays.
        if (NeedNumber == null || Args_.GetLength(0) < 3)
            return;
        // A required count of zero hides the text. For example, 3 of 5 shows a red "3/5", and 5 of
        // 5 shows a white "5/5".
        if ((Int32)Args_[2] == 0)
            NeedNumber.text = String.Empty;
        else if ((Int32)Args_[1] >= (Int32)Args_[2])
            NeedNumber.text = String.Format("[FFFFFF]{0}/{1}[-]", Args_[1], Args_[2]);
        else
            NeedNumber.text = String.Format("[FF0000]{0}/{1}[-]", Args_[1], Args_[2]);
    }

    public void SetItemIconUID(object[] Args_)
    {
        UInt64 tempItemID = 0;
        if (UInt64.TryParse(Args_[0].ToString(), out tempItemID))
        {
            SlotItemUID = tempItemID;
        }
        else
        {
            Debug.Log(String.Format("ItemUID Convert Error {0}", Args_[0]));
            SlotItemUID = 0;
        }
    }

    public void ClearEvoSlot()
    {
        SlotItemID = 0;
        SlotItemUID = 0;
        ItemIcon.GetComponent<UISprite>().enabled = false;
        ItemOutLine.GetComponent<UISprite>().enabled = false;
        NeedNumber.text = String.Empty;
    }

    private void SetIconOutLine(UISprite SpriteObj, int ItemID)
    {
        string Name;
        if (Singleton<ItemMgr>.instance().GetQualitySpriteNameByItemID(ItemID, out Name))
        {
            SpriteObj.enabled = true;
            SpriteObj.spriteName = Name;
        }
        else
        {
            SpriteObj.enabled = false;
        }
    }

    //for item descrition enabled pressed;
    public void IconPress(bool IsDown)
    {
        if (ItemDescUI == null)
        {
            Debug.Log("ItemDescUI is null");
            return;
        }
           
        if (IsDown == true)
        {
 
            // A slot with neither a UID nor an item ID shows nothing, but it still sets DescFlag.
            if (SlotItemUID != 0)
            {
                ItemDescUI.SetActive(true);
                ItemDescUI.SendMessage("SetItemUID", new object[]{SlotItemUID} );
            }
            else if(SlotItemID != 0)
            {
                ItemDescUI.SetActive(true);
                ItemDescUI.SendMessage("SetItemID", new object[] { SlotItemID });
            }
            
            DescFlag = true;
        }
        else
        {
            ItemDescUI.SetActive(false);  
        }
    }

    public void IconClick()
    {
        // EvoPress still sends a click after a long press ends, so this click only clears the flag
        // and raises no slot event.
        if ( DescFlag == true )
        {
            DescFlag = false;
            return;
        }

        if (SlotItemUID == 0)
            return;

        // -2 and -3 raise the clear events and zero or more raises the plain click, while -1 (the
        // default) and other negatives raise nothing.
        if ( SlotIndex == -2 ) //clear all equip;
        {
            Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_EvoSlot_Click_ClearEquiping , new object[] { SlotItemUID } );
        }
        else if (SlotIndex == -3) //clear all oblation;
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_EvoSlot_Click_ClearOblation, new object[] { SlotItemUID });
        }
        else if ( SlotIndex >= 0 ) //no remove click.
        {
            Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_EvoSlot_Click, new object[] { SlotItemUID } );
        }
    }

    public void SetHalfAlPha(string OtherMsg)
    {
        ItemIcon.alpha = 0.5f;
        SetOtherTip(OtherMsg);
    }

    public void ResetAlPha()
    {
        ItemIcon.alpha = 1f;
        SetOtherTip( string.Empty );
    }

    private void SetOtherTip(string Msg = "")
    {
        if ( OtherTip == null ) return;

        OtherTip.text = Msg;
    }

    public void SetSlotIndex( int Index )
    {
        SlotIndex = Index;
    }
}
