/*
 * Shows one equipment slot of a partner pet: a sprite for the item, an optional quality frame, and
 * a selection marker that drives the equip list, the compare button and a message box. Setting UID
 * resolves the item's ItemID, and setting ItemID picks the sprites, so callers normally only need
 * to set UID. OnClick works in two modes. With a Selected marker it toggles selection and
 * publishes the slot's UID through ProcessingInfo. Without one it opens the partner's equip page
 * for PetUID.
 */
using UnityEngine;
using System;

public class EquipUnit : MonoBehaviour {
	private UISlicedSprite Icon_UI;
	private UISlicedSprite Quality_UI;
	public int PetUID;
	public UISprite Selected;
	public UISprite Other_Selected;
	public SingleLineList EquipList;
	public GameObject MsgBox;
	public Button_EquipCompare EquipCompare;
	private int itemID;
	private UInt64 uid;
	private PartnerPage PPage;


	void OnDestroy()
	{
		Selected = null;
		Other_Selected = null;
		EquipList = null;
		MsgBox = null;
		EquipCompare = null;
		PPage = null;
	}
	void Awake()
	{
		Icon_UI = GetComponent<UISlicedSprite> ();
		// Only an object named "Icon" has a sibling "Quality" sprite under the same parent; other
		// slots keep Quality_UI null and skip quality drawing.
		if (gameObject.name == "Icon") {
			Quality_UI = transform.parent.FindChild ("Quality").GetComponent<UISlicedSprite> ();
		}
		
		PPage = GameObject.Find ("UI_Partner").GetComponent<PartnerPage> ();
		
	}
	
	public UInt64 UID
	{
		get
		{
			return uid;
		}
		set
		{
			uid = value;
			
			// Zero means an empty slot. When an empty slot was selected, the marker is cleared
			// here, so the selected-slot block below does not run for it.
			if (uid == 0) {
				// 將顯示改為圖示
				ItemID = 0;
				
				// 取消選取並更新列表
				if( Selected != null && Selected.enabled == true){
					Selected.enabled = false;
					EquipList.UpdateList();
				}
			}
			else
			{
				// Looks up the item's data by its instance UID and reads its table ItemID, which
				// then picks the sprites through the ItemID setter.
				ItemID = Convert.ToInt32( ItemDataMgr.instance().GetItemDataByItemUID( uid ).Get("ItemID"));
			}
			
			if( Selected != null && Selected.enabled == true )
			{
				ProcessingInfo.instance.ItemUID = uid;
				EquipList.UpdateList();
			}
		}
	}

	// 取得物品顯示圖包
	public int ItemID
	{
		get
		{
			return itemID;
		}
		set 
		{
			itemID = value;

			// Resolved again here in case the setter runs before Awake has cached the sprites.
			if (Icon_UI == null) {
				Icon_UI = GetComponent<UISlicedSprite> ();
			}
			
			if (gameObject.name == "Icon" && Quality_UI == null) {
				Quality_UI = transform.parent.FindChild ("Quality").GetComponent<UISlicedSprite> ();
			}
			
			if( itemID == 0)
			{
				Icon_UI.spriteName = "Icon_Normal";
				if (Quality_UI != null) {
					Quality_UI.enabled = false;
				}
			}
			else
			{
				string strIcon = EntityManager.Instance.EquipTable.ReadField_AsString("Icon", itemID );
				Icon_UI.spriteName = strIcon;

				if (Quality_UI == null) {
					return;
				}
				else {
					Quality_UI.enabled = true;
				}
					
				int iQualityIcon ;
				iQualityIcon = Convert.ToInt32( ItemMgr.instance().Get(itemID, "Quality_Icon" ) );
				
				// Quality_Icon 1 hides the frame, and 2 to 6 each pick a frame sprite; any other
				// value leaves the frame shown with its previous sprite name.
				switch( iQualityIcon )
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
			}
		}
	}
	
	void OnClick()
	{
		// Slots with no pet assigned ignore clicks.
		if (PetUID == 0) {
			return;
		}
		if( Selected != null )
		{
			Selected.enabled = !Selected.enabled;
			EquipCompare.ClickEnable = true;

			if( Selected.enabled )
			{
				// The message box only opens for a filled slot while the compare button targets
				// "Skill"; otherwise ClickEnable is turned back off.
				BackpackMgr.instance().FocusBackpackItemUID = uid;
				//如果UID不為0且在技能頁 才顯示
				if( uid != 0 && EquipCompare.ToUI == "Skill")
				{
					MsgBox.SetActive(true);
					MsgBox.SendMessage("SetItemUID", new object[]{uid, true});
				}
				else
				{
					EquipCompare.ClickEnable = false;
				}
				Other_Selected.enabled = false;

				if(PetUID > 0 )
				{
					ProcessingInfo.instance.ItemUID = uid;
					EquipList.UpdateDesc();
				}
			}
			else
			{
				MsgBox.SetActive(false);
				EquipCompare.Click("Skill");
			}
			
			// Selecting an empty slot switches to the compare view. If the equip list's first row
			// is inactive, the slot takes that as nothing to offer and shows a system message
			// instead.
			if( uid == 0 && PetUID > 0 && Selected.enabled )
			{
				if(!EquipList.transform.GetChild(0).gameObject.activeSelf)
				{
					EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Msg_No_Equip")});	
					return;
				}
				MsgBox.SetActive(false);
				EquipCompare.Click("EquipCompare");
				EquipList.UpdateDesc();
			}
		}
		else
		{
			//如果在按住時不要打開
			if( GetComponent<ItemPress>() != null && GetComponent<ItemPress>().ShowBox == true)
			{
				return;
			}
			// Without a selection marker, the click opens the equip page for this pet, but not
			// while the attached ItemPress is showing its box from a held press.
			ProcessingInfo.instance.PetUID = PetUID;
			//在PartnerPage.cs 中
			PPage.OpenEquipPage(true);
		}
	}

	public void Enable(bool enable)
	{
		float alpha = 1.0f;

		BoxCollider boxCollider = GetComponent<BoxCollider>();


		if (Icon_UI == null) {
			Icon_UI = GetComponent<UISlicedSprite>();
		}
		
		if (Quality_UI == null) {
			Quality_UI = transform.parent.FindChild ("Quality").GetComponent<UISlicedSprite> ();
		}

		// Disabling hides both sprites with alpha 0 and turns off the collider so the slot no
		// longer receives clicks; here Quality_UI is looked up whatever the object's name.
		if (!enable) {
			alpha = 0.0f;

			boxCollider.enabled = false;
			
		} else {
			boxCollider.enabled = true;
		}

		Icon_UI.alpha = alpha;
		Quality_UI.alpha = alpha;
	}
	
	void OnDisable()
	{
		// A selection does not survive the slot being disabled.
		if( Selected != null && Selected.enabled == true)
		{
			Selected.enabled = false;
		}
	}
	
	
	void OnEnable()
	{
		// Re-enabling resets the compare button to the "Skill" view.
		if( Selected != null )
		{
			EquipCompare.Click("Skill");
		}
	}
}
