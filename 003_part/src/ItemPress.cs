/*
 * Handles press, long press, drag and click on a backpack or slot icon. OnPress starts a timer
 * when the icon resolves to an item instance UID or an item ID, and Update opens MsgBox with that
 * item's details once Const.PressTime passes. A click that does not end a long press sends the UID
 * to the open composite page if the icon is marked usable.
 */
using UnityEngine;

public class ItemPress : MonoBehaviour
{
	#region private

	private int ID;
	private float Timer;
	/// <summary>
	/// Takes the UID from EquipUnit first, then ItemIconUnit, then ItemSlot when the earlier value
	/// is 0; 0 means no item instance.
	/// </summary>
	private ulong UID
	{
		get
		{
			EquipUnit EU = GetComponent<EquipUnit>();
			if (EU != null)
			{
				return EU.UID;
			}
			System.Object TheScript = gameObject.GetComponent<ItemIconUnit>();
			ulong ID = 0;
			if (TheScript != null) ID = ((ItemIconUnit)TheScript).UID;
			TheScript = gameObject.GetComponent<ItemSlot>();
			if (ID == 0 && TheScript != null) ID = ((ItemSlot)TheScript).GetSlotUID();
			return ID;
		}
	}
	

	#endregion private

	#region public

	public GameObject MsgBox;
	public bool Press;
	public bool ShowBox;
	public bool Compositing = true;

	#endregion public

	#region UnityEvent

	private void OnDestroy()
	{
		MsgBox = null;
	}

	private void OnClick()
	{
		// After a long press opened the box, ShowBox makes the following click only reset state
		// instead of also selecting the item.
		if (!ShowBox && Compositing)
		{
			if(CompositePage.instance != null && GetComponent<ItemIconUnit>()!=null &&
				GetComponent<ItemIconUnit>().EnableUseable)
			{
				CompositePage.instance.SetUsedItem(UID);	
			}
		}
		else
		{
			Press = ShowBox = false;
		}
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{

			if (UID != 0)
			{
				Timer = 0;
				Press = true;
			}
			else
			{
				// Without an instance UID, falls back to the icon's template ItemID so details can
				// still be shown; 0 means nothing to show.
				if (GetComponent<ItemIconUnit>()!=null)
				{
					ID = GetComponent<ItemIconUnit>().ItemID;
				}
				else
				{
					ID = GetComponent<EquipUnit>() != null ? GetComponent<EquipUnit>().ItemID : 0;
				}
				if (ID !=0)
				{
					Timer = 0;
					Press = true;
				}
			}
		}
		else
		{
			Press = false;
			if (MsgBox!=null)
			{
				MsgBox.SetActive(false);
			}
		}
	}
	private void OnDrag(Vector2 delta)
	{
		// Dragging cancels any pending long press and hides the details box.
		Press = false;
		if (MsgBox!=null)
		{
			MsgBox.SetActive(false);
		}
	}
	private void Update()
	{
		if (Press)
		{
			// The Timer check lets the box open once per press, at the frame Timer first reaches
			// Const.PressTime.
			if (Timer < Const.PressTime)
			{
				Timer += Time.deltaTime;
				if (Timer >= Const.PressTime)
				{
					MsgBox.SetActive(true);
					if (UID != 0)
					{
						// Marks the item as the backpack's focused one before sending its UID to
						// the box.
						Singleton<BackpackMgr>.instance().FocusBackpackItemUID = UID;
						MsgBox.SendMessage("SetItemUID", new object[] { UID, true });
					}
					else
					{
						MsgBox.SendMessage("SetItemID", new object[] { ID });
					}
					ShowBox = true;
				}
			}
		}
	}
	#endregion
}
