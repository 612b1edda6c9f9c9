/*
 * Shows one entry of a pet, item or equipment list: SetID picks the data table by ID range and
 * fills name, icon, quality frame and star count. Setting ExchangeID shows an exchange's target
 * item and the number needed. A click either opens the item description or, in an exchange target
 * list, reports this entry's exchange to the parent ItemChangeTargetList.
 */
using System;
using UnityEngine;
public class ItemListUnit : MonoBehaviour
{
	public UILabel Name_UI;
	public UILabel StarNum_UI;
	public UILabel Num_UI;
	private UISprite Quality_UI;
	private UISprite Star_UI;
	private UISlicedSprite Icon_UI;
	//======================================
	public int ID;
	public int TargetType = -1;
	public GameObject UI_ItemDesc;
	
	#region ItemChange
	//====================================
	private int exchangeID;
	/// <summary>
	/// Write-only; looks up the exchange record and shows its target item and the quantity it
	/// needs.
	/// </summary>
	public int ExchangeID
	{
		set
		{
			exchangeID = value;
				
			SimpleItemInfo targetItemInfo = Singleton<ExchangeMgr>.instance().GetExchangeData(exchangeID).TargetItemInfo;
				
			SetID(targetItemInfo.ItemID);
			SetNumber(targetItemInfo.NeedNumber);
		}
	}
	#endregion
	/// <summary>
	/// Drops cached widget references; the setters look up every one except Num_UI again on next
	/// use.
	/// </summary>
	public void OnDisable()
	{
		 Name_UI = null;
		 Quality_UI = null;
		 Icon_UI = null;
		 StarNum_UI = null;
		 Star_UI = null;
		 Num_UI = null;
	}

	public void SetID(int TargetID)
	{
		ID = TargetID;
		// Resets stars first so item and equipment entries hide the star widgets, since only pets
		// set them again.
		SetStarNum(0);


		// ID ranges pick the table: below 10000 pets, below 200000 items, anything else equipment.
		if (ID < 10000)
		{
				
			SetName(EntityManager.Instance.PetTable.ReadField_AsString("Name", ID));
			SetIcon(EntityManager.Instance.PetTable.ReadField_AsString("Icon", ID));
			SetQuality(EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", ID));
			SetStarNum(EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", ID));
		}
		else if (ID < 200000)
		{
				
			SetName(EntityManager.Instance.ItemTable.ReadField_AsString("Name", ID));
			SetIcon(EntityManager.Instance.ItemTable.ReadField_AsString("Icon", ID));
			SetQuality(Convert.ToInt32(Singleton<ItemMgr>.instance().Get(ID, "Quality_Icon")));
				
			if (TargetType == -1)
			{
				// In the equipment library an item entry gets ID 0, so OnClick will not open a
				// description for it: ID 150000 shows its name and icon, then becomes 0.
				ID = 0;
			}
		}
		else
		{
				
			SetName(EntityManager.Instance.EquipTable.ReadField_AsString("Name", ID));
			SetIcon(EntityManager.Instance.EquipTable.ReadField_AsString("Icon", ID));
			SetQuality(Convert.ToInt32(Singleton<ItemMgr>.instance().Get(ID, "Quality_Icon")));
		}
	}
	public void SetName(string Name)
	{
		if (Name_UI == null)
			Name_UI = GetComponentInChildren<UILabel>();
		Name_UI.text = Name;
	}
	/// <summary>
	/// Prefixes the current name text with an NGUI color code, so SetName must run first; quality 1
	/// hides the frame, and values outside 1 to 6 leave the frame sprite and name unchanged.
	/// </summary>
	public void SetQuality(int Quality)
	{
		if (Quality_UI == null)
			Quality_UI = transform.FindChild("Sprite Quality").GetComponent<UISprite>();
		Quality_UI.enabled = true;
		switch (Quality)
		{
			case 1:
				Quality_UI.enabled = false;
				break;
			case 2:
				Quality_UI.spriteName = "Icon_Tensei_B02";
				Name_UI.text = "[ADFF2F]" + Name_UI.text;
				break;
			case 3:
				Quality_UI.spriteName = "Icon_Tensei_B03";
				Name_UI.text = "[87CEFA]" + Name_UI.text;
				break;
			case 4:
				Quality_UI.spriteName = "Icon_Tensei_B04";
				Name_UI.text = "[FFFF00]" + Name_UI.text;
				break;
			case 5:
				Quality_UI.spriteName = "Icon_Tensei_B05";
				Name_UI.text = "[9370DB]" + Name_UI.text;
				break;
			case 6:
				Quality_UI.spriteName = "Icon_Tensei_B06";
				Name_UI.text = "[EE82EE]" + Name_UI.text;
				break;
		}
	}
	public void SetIcon(string SpriteName)
	{
		if (Icon_UI == null)
			Icon_UI = transform.FindChild("SlicedSprite_Icon").GetComponent<UISlicedSprite>();
		Icon_UI.spriteName = SpriteName;
	}
	public void SetStarNum(int StarNum)
	{
		if (StarNum_UI == null)
			StarNum_UI = transform.FindChild("Label_StarNum").GetComponent<UILabel>();
		if (Star_UI == null)
			Star_UI = transform.FindChild("Sprite Star").GetComponent<UISprite>();

		// Zero hides both the star sprite and its count label; any other value shows both.
		Star_UI.enabled = StarNum_UI.enabled = (StarNum == 0) ? false : true;
		if (StarNum != 0)
		{
			StarNum_UI.text = StarNum.ToString();
		}
	}
	public void SetNumber(int Number)
	{
		// Counts below 1, including negatives, leave the label empty instead of showing a number.
		if (Number < 1)
		{
			Num_UI.text = string.Empty;
		}
		else
		{
			Num_UI.text = Number.ToString();
		}
	}
	private void OnClick()
	{
		if (TargetType == -1)//这是装备库
		{
			if(ID!=0)
			{
				UI_ItemDesc.SetActive(true);
				UI_ItemDesc.SendMessage("SetItemID", new object[] { ID });
			}
		}
		else//這是道具下一個轉換對象列表
		{
			// Assumes the parent carries an ItemChangeTargetList and passes it this entry's
			// exchange and transform.
			transform.parent.GetComponent<ItemChangeTargetList>().UpdateSource(exchangeID, transform);
		}
	}
}
