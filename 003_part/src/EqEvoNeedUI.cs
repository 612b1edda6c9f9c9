/*
 * Manages the slots that show what an equipment evolution requires. Slot 0 holds a second copy of
 * the equipment being evolved, called the oblation. The remaining slots list the extra items read
 * from the item's Equip_Evolution_Item entry. Full opacity marks a requirement that is met and
 * half opacity one that is not. SetOblationUID and ClearOblationUID switch slot 0 between those
 * two states.
 */
using System;
using UnityEngine;

public class EqEvoNeedUI : MonoBehaviour
{
    /// <summary>
    /// Slot 0 is the oblation slot and every later slot shows one required item in order.
    /// </summary>
    public GameObject[] NeedItemSlot;

    private void Awake()
    {
        EvoSlot component = NeedItemSlot[0].GetComponent<EvoSlot>();
        if (component != null)
        {
            // Marks slot 0 with index -3 to set it apart from the main equipment slot, which uses
            // -2.
            component.SendMessage("SetSlotIndex", -3);
        }
    }

    private void OnEnable()
    {
        ClearUI();
    }

    public void ClearUI()
    {
        GameObject[] needItemSlot = NeedItemSlot;
        for (int i = 0; i < needItemSlot.Length; i++)
        {
            GameObject needItemSlot2 = needItemSlot[i];
            if (needItemSlot2 == null)
            {
                continue;
            }
            needItemSlot2.SetActive(false);
        }
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
        NeedItemSlot = null;
    }

    public void SetNeedEquipAndItem(ulong ItemUID)
    {
        GameObject[] needItemSlot = NeedItemSlot;
        for (int i = 0; i < needItemSlot.Length; i++)
        {
            GameObject gameObject = needItemSlot[i];
            EvoSlot component = gameObject.GetComponent<EvoSlot>();
            if (component == null)
            {
                continue;
            }
            // Every slot is cleared before refilling, so slots beyond the new requirement count
            // keep no stale items.
            component.ClearEvoSlot();
        }
        int itemIDByItemUID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID(ItemUID);
        EvoSlot component2 = NeedItemSlot[0].GetComponent<EvoSlot>();
        if (component2 == null)
        {
            return;
        }
        NeedItemSlot[0].SetActive(true);
        component2.SendMessage("SetItemIcon", new object[] { itemIDByItemUID, 0, 0 });
        // Slot 0 stays half-transparent until SetOblationUID supplies an actual copy.
        component2.SendMessage("SetHalfAlPha", string.Empty);
        object obj2 = Singleton<ItemMgr>.instance().Get(itemIDByItemUID, "Equip_Evolution_Item");
        if (obj2 == null)
        {
            return;
        }
        if (obj2.ToString() == string.Empty)
        {
            return;
        }
        // The entry is expected as id;num pairs joined by '|'.
        string[] array = ((string)obj2).Split(new char[] { '|' });
        // Slot 0 is reserved, so only Length - 1 slots take items. Example: 4 slots and
        // "1001;2|1002;1" give min(3, 2) = 2 filled slots.
        int num = Math.Min(NeedItemSlot.GetLength(0) - 1, array.GetLength(0));
        for (int j = 0; j < num; j++)
        {
            EvoSlot component3 = NeedItemSlot[j + 1].GetComponent<EvoSlot>();
            if (component3 == null)
            {
                continue;
            }
            string text = array[j];
            int ItemID = Convert.ToInt32(text.Split(new char[] { ';' })[0]);
            int Num = Convert.ToInt32(text.Split(new char[] { ';' })[1]);
            // Counts the entries in the backpack list for this ID, which is the owned amount
            // compared with Num below.
            int count = Singleton<BackpackMgr>.instance().GetItemBackpackListByItemID(ItemID).Count;
            NeedItemSlot[j + 1].SetActive(true);
            component3.SendMessage("SetItemIcon", new object[] { ItemID, count, Num });
            if (count >= Num)
            {
                component3.SendMessage("ResetAlPha");
                continue;
            }
            component3.SendMessage("SetHalfAlPha", string.Empty);
        }
    }

    public void SetOblationUID(ulong OblationUID)
    {
        EvoSlot component = NeedItemSlot[0].GetComponent<EvoSlot>();
        // Showing a chosen copy marks the oblation requirement as met by restoring full opacity.
        component.SendMessage("SetItemIconUID", new object[] { OblationUID });
        component.SendMessage("ResetAlPha");
    }

    public void ClearOblationUID()
    {
        EvoSlot component = NeedItemSlot[0].GetComponent<EvoSlot>();
        // UID 0 clears the shown copy, and half opacity marks the requirement as unmet again.
        component.SendMessage("SetItemIconUID", new object[] { 0 });
        component.SendMessage("SetHalfAlPha", string.Empty);
    }
}
