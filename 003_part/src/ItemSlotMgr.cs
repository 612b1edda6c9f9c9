/*
 * Keeps a singleton registry that maps names to item-slot GameObjects and forwards commands to
 * those slots by name through SendMessage. Callers register and unregister slots by name. Each
 * command looks up the name and returns false when it is missing, logging the failure in the two
 * setters. Otherwise it sends the matching message with its arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemSlotMgr : Singleton<ItemSlotMgr>
{
	private Dictionary<string, GameObject> dictItemSlotMap;

	private ItemSlotMgr()
	{
		dictItemSlotMap = new Dictionary<string, GameObject>();
	}

	public bool RegisterItemSlot(string strItemSlotName_, GameObject ItemSlot_)
	{
        // Registering a name that already exists replaces the old slot without error; the method
        // always returns true.
        dictItemSlotMap[strItemSlotName_] = ItemSlot_;
		return true;
	}

	public bool CancelRegisterItemSlot(string strItemSlotName_)
	{
		if (!dictItemSlotMap.ContainsKey(strItemSlotName_))
		{
			return false; 
    	} 
		
		dictItemSlotMap.Remove(strItemSlotName_); 	
		
		return true; 
    }
	
	public bool SetItemSlot(string strItemSlotName_, UInt64 ItemUID_, bool IsAnimation_ = false, float fDelayTime_ = 0.0f)
    {     
		if (!dictItemSlotMap.ContainsKey(strItemSlotName_))
		{
			Singleton<DebugLogger>.instance().WriteLog("ItemSlot", LogPriority.CRITICAL, "[SetItemSlot] Error!! no such Name " + strItemSlotName_);
			return false; 
		} 
		
		GameObject ItemSlot = (GameObject)dictItemSlotMap[strItemSlotName_]; 
		// The three arguments are packed into one object array, which is passed as the message's
		// single parameter.
		ItemSlot.SendMessage("SetItemSlot", new System.Object[] { ItemUID_, IsAnimation_, fDelayTime_ });
		
		return true; 
    }
	
	public GameObject GetItemSlot(string strItemSlotName_)
    {
        if (dictItemSlotMap.ContainsKey(strItemSlotName_))
        {
            return dictItemSlotMap[strItemSlotName_];
        }
        return null;
    }

    public bool SetItemIcon(string strItemSlotName_, string strSpriteName_)
    {
		if (!dictItemSlotMap.ContainsKey(strItemSlotName_))
		{
            Singleton<DebugLogger>.instance().WriteLog("ItemSlot", LogPriority.CRITICAL, "[SetItemSlot] Error!! no such Name " + strItemSlotName_);
            return false;
		}
		
		GameObject ItemSlot = dictItemSlotMap[strItemSlotName_];
        ItemSlot.SendMessage("SetItemIcon", new object[] { strSpriteName_ });
		return true; 
    }

    public bool Disable(string strItemSlotName_)
    {
		if (!dictItemSlotMap.ContainsKey(strItemSlotName_))
		{
            return false;
		}
		
		GameObject ItemSlot = dictItemSlotMap[strItemSlotName_];
        // Unlike the setters, a missing name here returns false without logging anything.
        ItemSlot.SendMessage("Disable");
		return true; 
    }

} // class ItemSlotMgr
