/*
 * Builds a scrolling grid of backpack icons, either equipment or consumable items depending on
 * Type, and reuses the icon objects between refreshes. UpdateList hides every pooled icon, then
 * walks the backpack data and calls AddItemToList once per shown entry with a running index.
 * AddItemToList grows the pool through CreateIcon only when the index passes its end, fills the
 * icon's ItemIconUnit, attaches tutorial TipStep markers while NewPlayerState is not -2, and
 * re-lays out the UIGrid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemList : MonoBehaviour
{
	private GameObject ItemUnit_Prefab;
	public ItemType Type;
	public GameObject ItemIcon;

	private int Job = -1;

	private int ItemRow;
	private int EquipRow;

	public GameObject MsgBox;

	/// <summary>
	/// Pool of icon objects owned by this grid; slot i is reused for the i-th shown entry, and
	/// entries past the current count stay hidden.
	/// </summary>
	private List<GameObject> listItemData;

	private void OnDestroy()
	{
		ItemUnit_Prefab = null;
		ItemIcon = null;
		MsgBox = null;
		listItemData.Clear();
	}

	private void Awake()
	{
		EquipRow = EntityManager.Instance.EquipTable.GetRowKeys().GetLength(0);
		ItemRow = EntityManager.Instance.ItemTable.GetRowKeys().GetLength(0);
		listItemData = new List<GameObject>();
	}

	private void OnEnable()
	{
		// Rebuilds the list every time the grid is shown, so it reflects backpack changes made
		// while it was hidden.
		Job = -1;
		UpdateList();
	}

	public void UpdateList()
	{
		// Skips the refresh while the grid is hidden; OnEnable rebuilds it when it becomes visible
		// again.
		if (!gameObject.activeInHierarchy) return;

		foreach (GameObject obj in listItemData) obj.SetActive(false);

		int index = 0;
		switch (Type)
		{
		case ItemType.Equip:
			foreach (CItemData ID in Singleton<BackpackMgr>.instance().GetEqBackpackData())
			{
				AddItemToList(ID.GetItemUID(), index);
				index++;
			}
			break;
		case ItemType.Item:
			foreach (CItemData ID in Singleton<BackpackMgr>.instance().GetItemBackpackData())
			{
                    int Pro = EntityManager.Instance.ItemTable.ReadField_AsInt("Item_Profession", (int)ID.Get("ItemID"));
				// Items appear only on a grid named "CompositeGrid" and only when their profession
				// is 1 to 5; on any other grid the item list stays empty.
				if(gameObject.name=="CompositeGrid" && (Pro <= 5 && Pro > 0))
				{
				    ItemIconUnit item = AddItemToList(ID.GetItemUID(), index);
                      item.EnableUseable = true;
				    index++;
				}
			}
			break;
		}
	}

	public ItemIconUnit AddItemToList(ulong UID, int iIndex_)
	{
		if (iIndex_ >= listItemData.Count)
		{
			//Prefab 不足
			listItemData.Add(CreateIcon());
		}
		GameObject icon = listItemData.ToArray()[iIndex_];
		icon.SetActive(true);
		ItemIconUnit ICU = icon.GetComponentInChildren<ItemIconUnit>();
		// Without an ItemIconUnit the icon stays active but unfilled, and the grid is not
		// repositioned.
		if (ICU == null)
		{
			return ICU;
		}
		ICU.Type = Type;
		ICU.UID = UID;
		if(Singleton<PlayerInfo>.instance().NewPlayerState!=-2 &&
		   Type ==ItemType.Equip)
		{
			// The child count is 1 only while this icon is the grid's first and only child, so
			// just that icon becomes tutorial step 25.
			if(this.transform.childCount == 1)
			{
				icon.name = "TipSetp11";	
				GameObject IconClicker = icon.transform.FindChild("ItemIcon").gameObject;
				IconClicker.AddComponent<TipStep>();
				IconClicker.GetComponent<TipStep>().Step = 25;
			}
		}
		if(Type ==ItemType.Item  &&
		   Singleton<PlayerInfo>.instance().NewPlayerState!=-2 )
		{
			int itemid = Convert.ToInt32(Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(UID).Get("ItemID"));
		       int ThisJob = EntityManager.Instance.ItemTable.ReadField_AsInt("Item_Profession", itemid);
			
			int PetID = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", 
				PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID].ID);
				// Each item icon gets a tutorial name ending in the grid's current child count and
				// a step 38 marker.
				icon.name = "TipSetp23_" + transform.GetChildCount().ToString();	
				GameObject IconClicker = icon.transform.FindChild("ItemIcon").gameObject;
				IconClicker.AddComponent<TipStep>();
				IconClicker.GetComponent<TipStep>().Step = 38;
		}
		// Repositions after every add so the grid layout includes the newly activated icon.
		GetComponent<UIGrid>().Reposition();
		return ICU;
	}

	private GameObject CreateIcon()
	{
		// Clones the ItemIcon template; the click handler added next depends on Type, and
		// ItemPress receives the shared MsgBox for long-press details.
		GameObject icon = (GameObject)Instantiate(ItemIcon);
		icon.SetActive(true);
		switch (Type)
		{
		case ItemType.Equip:
			GameObject C0 = icon.transform.FindChild("ItemIcon").gameObject;
			C0.AddComponent<EquipClick>();
			break;
		case ItemType.Item:
			GameObject C1 = icon.transform.FindChild("ItemIcon").gameObject;
			C1.AddComponent<ItemPress>();
			C1.GetComponent<ItemPress>().MsgBox = MsgBox;	
			break;
		}
		// Removed immediately instead of at end of frame, so the component is gone before the icon
		// is parented into the grid.
		DestroyImmediate(icon.GetComponent<UIPanel>());
		icon.transform.parent = transform;
		icon.transform.localScale = new Vector3(1, 1, 1);
		icon.transform.localPosition = new Vector3(0, 0, -60);
		
		return icon;
	}
}
