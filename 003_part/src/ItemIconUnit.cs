/*
 * Displays one item or equipment slot: the UID setter finds the item ID through ItemDataMgr, and
 * the ItemID setter then fills in the icon, quality frame, star and level labels and the
 * profession-match label. Enable dims the icon and quality frame to half alpha. When
 * EnableUsedIcon is set, equip icons follow equip-change events and mark equipped items as used.
 * Sibling widgets are found by name under the parent transform.
 */
using UnityEngine;

public class ItemIconUnit : MonoBehaviour 
{
	/// <summary>
	/// Item and All both read the item table, but only Item also sets the profession label, star
	/// and level; Equip reads the equip table.
	/// </summary>
	public ItemType Type = ItemType.All;
	public UILabel ItemNum_UI;
	public bool EnableUsedIcon;
	public GameObject UsedIcon;
	public bool EnableExtra = true;
	public bool EnablePetProfession = true;
	public UISlicedSprite Icon_UI;
	GameObject Addition_UI;
	public bool AlwayEnable;
	bool enableUseable = true;
	
	int itemID;
	
	bool enable;
	
	public UISprite Quality_UI;
	public UISprite Star_UI;
	public UILabel LV_UI;
	/// <summary>
	/// Handle returned by RegisterEvent; OnDestroy cancels it.
	/// </summary>
	private int EventEquipItemChangeID = 0;
	
	ulong uid = 0;
	
	void OnDestroy()
	{
		EventSystemMgr.instance().CancelEvent(EventEquipItemChangeID);
		Icon_UI = null;
		ItemNum_UI = null;
		
		Addition_UI = null;
		UsedIcon = null;
		
		Star_UI = null;
		LV_UI = null;
	}
	
	void Awake()
	{
		Icon_UI = GetComponent<UISlicedSprite>();

		if(Quality_UI == null)
			Quality_UI = transform.parent.FindChild("ItemQuality").GetComponent<UISprite>();
		if(Star_UI == null)
		{
			Transform starTF = transform.parent.FindChild("ItemStar");
			if(starTF != null)
				Star_UI = starTF.GetComponent<UISprite>();
		}
		
		// At Awake, equips do not look up a level label, but the ItemID setter still looks for one
		// later.
		if(LV_UI == null && Type != ItemType.Equip)
		{
			Transform levelTF = transform.parent.FindChild("Lable_LV");
			if(levelTF != null)
				LV_UI = levelTF.GetComponent<UILabel>();
		}
		
		if(EnableUsedIcon)
		{
			EventEquipItemChangeID = EventSystemMgr.instance().RegisterEvent(Const.Event_EquipItem_Change, CheckUsed);
		}
	}
	
	void OnEnable()
	{
		if(UsedIcon != null)
			UsedIcon.SetActive(false);
			
		// Equip slots refresh their used mark and job check each time they are enabled, except
		// while ProcessingInfo.Introducing is set.
		if(Type == ItemType.Equip && !ProcessingInfo.instance.Introducing)
		{
			if(UsedIcon != null)
				UsedIcon.SetActive(PetTeamManager.instance.EquipMap.ContainsKey(uid));
			checkEquipJob();
		}
	}
	
	void checkEquipJob()
	{
		if(itemID != 0)
		{
			// AlwayEnable, or a negative PetUID as set by friend rows, makes every equip usable
			// without a job check.
			if(AlwayEnable || ProcessingInfo.instance.PetUID < 0)
			{
				Enable = true;
				return;
			}
			int ItemJob = EntityManager.Instance.EquipTable.ReadField_AsInt("Equip_App_Profession", itemID);
			int PetJob = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID].ID);
			
			// Profession 5 fits every pet job; for example, ItemJob 2 with PetJob 2 stays enabled,
			// while ItemJob 3 with PetJob 2 is dimmed.
			Enable = ((PetJob == ItemJob || ItemJob == 5));
		}
	}
	
	void CheckUsed(string eventName, params object[] args)
	{
		// args[0] is the changed item's UID and args[1] says whether it is now equipped; events
		// for other UIDs are ignored.
		if((ulong)args[0] != uid)
			return;
		
		bool isUsed = (bool)args[1];
		
		Enable = !isUsed;
	
		if(UsedIcon != null)
			UsedIcon.SetActive(isUsed);
	}
	
	public ulong UID
	{
		get{return uid;}
		set
		{
			uid = value;
			// Reset to enabled first, so only the equip check below can dim the slot.
			Enable = true;
			if(uid == 0){
				// UID 0 empties the slot through the ItemID setter.
				ItemID = 0;
				return;
			}
			if(Type == ItemType.Equip)
			{
				if(UsedIcon != null)
				{
					UsedIcon.SetActive(PetTeamManager.instance.EquipMap.ContainsKey(uid));
					// Equipped items are dimmed, but only when the used marker exists.
					Enable = !PetTeamManager.instance.EquipMap.ContainsKey(uid);
				}
			}
			// The item ID is the "ItemID" field of the item record stored under this UID.
			ItemID = System.Convert.ToInt32(Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(uid).Get("ItemID"));
		}
	}
	
	public int ItemID
	{
		get{return itemID;}
		set
		{	
			itemID = value;
			
			if(Icon_UI == null)
				Icon_UI = GetComponent<UISlicedSprite>();
			
			if(Quality_UI == null)
				Quality_UI = transform.parent.FindChild("ItemQuality").GetComponent<UISprite>();
			
			if(Star_UI == null)
			{
				Transform starTF = transform.parent.FindChild("ItemStar");
				if(starTF != null)
					Star_UI = starTF.GetComponent<UISprite>();
			}
			
			if(LV_UI == null)
			{
				Transform levelTF = transform.parent.FindChild("Lable_LV");
				if(levelTF != null)
					LV_UI = levelTF.GetComponent<UILabel>();
			}
			
			// Hidden by default; only the Item branch below turns them on again.
			if(Star_UI != null)
				Star_UI.enabled = false;
			
			if(LV_UI != null)
				LV_UI.enabled = false;
			
			if(itemID == 0)
			{
				// ID 0 shows the placeholder sprite and hides the quality frame.
				Icon_UI.spriteName = "Icon_Normal";
				if(Type == ItemType.Item && Addition_UI != null)
					Addition_UI.SetActive(false);
				
				Quality_UI.enabled = false;
				return;
			}
			
			if(Type == ItemType.Item || Type == ItemType.All)
			{
				// A type mismatch returns early, leaving the icon sprite and quality frame as they
				// were.
				if(Singleton<ItemMgr>.instance().GetItemTypeByItemID(ItemID) != eItemType.Item)
					return;
				
				string Icon_name = EntityManager.Instance.ItemTable.ReadField_AsString("Icon", itemID);
				Icon_UI.spriteName = Icon_name;
				
				if(Type == ItemType.Item)
				{
					if(EnablePetProfession)
					{
						int ItemJob = EntityManager.Instance.ItemTable.ReadField_AsInt("Item_Profession", value);
						int PetJob = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID].ID);
						
						
						if(EnableExtra)
						{
							if(Addition_UI == null)
								Addition_UI = transform.parent.FindChild("Lable_Extra").gameObject;
							
							// The extra label shows when the item's profession is 5 or matches the
							// current pet's job.
							if(ItemJob == 5 || ItemJob == PetJob)
								Addition_UI.SetActive(true);
							else
								Addition_UI.SetActive(false);
						}
					}
					
					Star_UI.enabled = true;
					LV_UI.enabled = true;
					LV_UI.text = EntityManager.Instance.ItemTable.ReadField_AsString("Icon_LV", value);
				}
				
			}
			else
			{
				if(Singleton<ItemMgr>.instance().GetItemTypeByItemID(ItemID) != eItemType.Equit)
					return;
				
				
				string Icon_name2 = EntityManager.Instance.EquipTable.ReadField_AsString("Icon", itemID);
				Icon_UI.spriteName = Icon_name2;
				

				if(UsedIcon != null)
				{
					UsedIcon.GetComponent<UILabel>().text = "裝備中";
				}
			}
			Quality_UI.enabled = true;
			// Quality 1 hides the frame, and 2 to 6 pick a frame sprite; any other value keeps the
			// previous sprite visible.
			switch(System.Convert.ToInt32(Singleton<ItemMgr>.instance().Get(itemID, "Quality_Icon")))
			{
			case 1:
				Quality_UI.enabled = false;
				break;
			case 2:
				Quality_UI.spriteName = "Icon_Tensei_B02";
				break;
			case 3:
				Quality_UI.spriteName = "Icon_Tensei_B03";
				break;
			case 4:
				Quality_UI.spriteName = "Icon_Tensei_B04";
				break;
			case 5:
				Quality_UI.spriteName = "Icon_Tensei_B05";
				break;
			case 6:
				Quality_UI.spriteName = "Icon_Tensei_B06";
				break;
			}

			if(Type == ItemType.Equip)
			{
				checkEquipJob();
			}
		}
	}
	public bool EnableUseable
	{
		get{return enableUseable;}
		set
		{
			// This updates the stored flag and the visible dimming together.
			Enable = enableUseable = value;
		}
	}
	
	public bool Enable
	{
		get{return enable;}
		set
		{
			enable = value;
			if(Icon_UI == null)
				return;
			if(enable)
			{
				// The icon and quality frame share one alpha: 1 when enabled, 0.5 when dimmed.
				Icon_UI.alpha = Quality_UI.alpha = 1.0f;
			}
			else
			{
				Icon_UI.alpha = Quality_UI.alpha = 0.5f;
			}
		}
	}
	
	public int ItemNum
	{
		set
		{
			// Zero blanks the text but does not deactivate the label.
			if(value == 0)
				ItemNum_UI.text = string.Empty;
			else
			{
				ItemNum_UI.gameObject.SetActive(true);
				if(PetTeamManager.instance.ItemNumberCount.ContainsKey(ItemID))
				{
					// Shows owned / required, e.g. own 3, need 5 gives "3 / 5" with a color tag in
					// front because 3 < 5; an item not in the count map shows "0 / 5" tagged the
					// same way.
					ItemNum_UI.text = PetTeamManager.instance.ItemNumberCount[ItemID].ToString() + " / " + value.ToString();
					if(PetTeamManager.instance.ItemNumberCount[ItemID] < value)
						ItemNum_UI.text = "[FF0000]" + ItemNum_UI.text;
				}
				else
				{
					ItemNum_UI.text = "[FF0000]0" + " / " + value.ToString();
				}
			}
		}
	}
}
