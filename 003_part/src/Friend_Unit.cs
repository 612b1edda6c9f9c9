/*
 * Drives one friend row in a list: it fills NGUI child widgets with a pet's name, icon, job,
 * quality frame, level, star count, element and equipment, plus the friend's name, avatar picture
 * and friendship value. Awake caches the children by name, and every setter looks its widget up
 * again if the field is still null, so setters still work if called before Awake. SetIndex must
 * come before SetPetInfo, because setIcon_UI and OnClick both store the negated ListIndex as a pet
 * UID. A click writes that negative UID to ProcessingInfo and asks the Page1 three parents up to
 * show its box.
 */
using System.Collections.Generic;
using UnityEngine;

public class Friend_Unit : MonoBehaviour {
	
	/// <summary>
	/// Label prefix for the friendship value; IsFriend appends " 10" or "  5" to it.
	/// </summary>
	private string FriendValue_str = "友情值";
	
	UISprite PetQuality_UI;
	UISprite JobIcon_UI;
	UISprite PetIcon_UI;
	UILabel FriendValue_UI;
	UILabel PetName_UI;
	UILabel LV_UI;
	UILabel PlayerName_UI;
	UILabel Job_UI;
	UILabel Star_UI;
	
	/*---SetElementIcon---*/
	UISprite Element_UI;
	/*---SetElementIcon---*/
	
	/*---Equip Info---*/
	List<EquipUnit> Equip_UI_List;
	/*---Equip Info---*/
	
	//朋友圖片
	UITexture PlayerIcon_UI;
	
	// 預設圖示
	Texture BradeTecIcon = null;
	
	/// <summary>
	/// Position of this row in its list; it is only ever used negated, as a UID, so friend rows
	/// never share UIDs with positive ones.
	/// </summary>
	int ListIndex;
	
	void OnDestroy()
	{
		PetQuality_UI = null;
		JobIcon_UI = null;
		PetIcon_UI = null;
		FriendValue_UI = null;
		PetName_UI = null;
		LV_UI = null;
		PlayerName_UI = null;
		Job_UI = null;
		Star_UI = null;
		PlayerIcon_UI = null;
		BradeTecIcon = null;
		
		// Clears each of the Item_In_Team_Number slots that Awake or setEquip filled.
		for(int i = 0; i<Const.Item_In_Team_Number; i++)
		{
			Equip_UI_List[i] = null;
		}
	}
	
	// Use this for initialization
	void Awake () 
	{
		PetQuality_UI = transform.FindChild("Sprite_PetQuality").GetComponent<UISprite>();
		JobIcon_UI = transform.FindChild("Sprite_JobIcon").GetComponent<UISprite>();
		PetIcon_UI = transform.FindChild("Sprite_PetIcon").GetComponent<UISprite>();
		// The element icon lives on the child named "Star", while the star count label is on
		// "StarNum".
		Element_UI = transform.FindChild("Star").GetComponent<UISprite>();
		PetName_UI = transform.FindChild("Label_PetName").GetComponent<UILabel>();
		PlayerName_UI = transform.FindChild("Label_FriendName").GetComponent<UILabel>();
		FriendValue_UI = transform.FindChild("Label_FriendValue").GetComponent<UILabel>();
		Job_UI = transform.FindChild("Label_Job").GetComponent<UILabel>();
		Star_UI = transform.FindChild("StarNum").GetComponent<UILabel>();
		LV_UI = transform.FindChild("Label_LV").GetComponent<UILabel>();
		
		PlayerIcon_UI = transform.FindChild("Texture_PlayerIcon").GetComponent<UITexture>();
		// Keeps the prefab's own avatar texture so SetFriendPic can put it back when given an
		// empty URL.
		BradeTecIcon = PlayerIcon_UI.mainTexture;
		
		Equip_UI_List = new List<EquipUnit>(Const.Item_In_Team_Number);
		
		for(int i = 0; i<Const.Item_In_Team_Number; i++)
		{
			// Children are named EquipUnit0 up to EquipUnit(N-1), so slot i here lines up with
			// ItemIDList[i] in setEquip.
			Equip_UI_List.Add(transform.FindChild("EquipUnit"+i.ToString()).GetComponentInChildren<EquipUnit>());
		}
	}
	
	public void SetIndex(int Index)
	{
		ListIndex = Index;
	}
	
	public void SetPetInfo(int ID, int LV)
	{
		// The order matters: setQuality_UI prefixes a color tag to the name text that setName_UI
		// has just written.
		setName_UI(ID);
		setIcon_UI(ID);
		setJob_UI(ID);
		setQuality_UI(ID);
		setLV_UI(ID, LV);
		setStar_UI(ID);
	}
	
	public void setName_UI(int ID)
	{
		// Lazy lookup, repeated in every setter, in case this runs before Awake.
		if(PetName_UI == null)
			PetName_UI = transform.FindChild("Label_PetName").GetComponent<UILabel>();
		
		PetName_UI.text = EntityManager.Instance.PetTable.ReadField_AsString("Name", ID);
	}
	
	public void setLV_UI(int ID, int LV)
	{
		int MaxLV = EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", ID);
		
		if(LV_UI == null)
			LV_UI = transform.FindChild("Label_LV").GetComponent<UILabel>();
		
		// The level is compared with the pet's table maximum; with Max_Lv 50, LV 49 shows "LV:49"
		// while 50 or higher shows "LV: MAX".
		if(LV < MaxLV)
			LV_UI.text = "LV:"+LV.ToString();
		else
        	LV_UI.text = "LV: MAX";
	}
	
	public void setIcon_UI(int ID)
	{
		if(PetIcon_UI == null)
			PetIcon_UI = transform.FindChild("Sprite_PetIcon").GetComponent<UISprite>();
		
		PetIcon_UI.spriteName = EntityManager.Instance.PetTable.ReadField_AsString("Icon", ID);
		// For example, row index 3 gives UID -3; ItemIconUnit treats a negative PetUID as "enable
		// every equip".
		PetIcon_UI.GetComponent<PetIconPress>().UID = -ListIndex;
	}
	
	public void setJob_UI(int ID)
	{
		int Job_ID = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", ID);
		if(JobIcon_UI == null)
			JobIcon_UI = transform.FindChild("Sprite_JobIcon").GetComponent<UISprite>();
		
		if(Job_UI == null)
			Job_UI = transform.FindChild("Label_Job").GetComponent<UILabel>();
		
		// Job IDs 1 to 4 each pick a sprite and a localized label; any other ID leaves the
		// previous sprite and text unchanged.
		switch(Job_ID)
		{
		case 1:
        	JobIcon_UI.spriteName = "Common_Partner_Property13";
			Job_UI.text = StringMap.instance().Get("Power");
			break;
		case 2:
        	JobIcon_UI.spriteName = "Common_Partner_Property10";
			Job_UI.text = StringMap.instance().Get("Magic");
			break;
		case 3:
        	JobIcon_UI.spriteName = "Common_Partner_Property11";
			Job_UI.text = StringMap.instance().Get("Far");
			break;
		case 4:
        	JobIcon_UI.spriteName = "Common_Partner_Property12";
			Job_UI.text = StringMap.instance().Get("Help");
			break;
		}
	}
	
	void setQuality_UI(int ID)
	{
		// ID 0 skips the table read and falls back to quality 1, which hides the frame.
		int Quality_ID = 1;
		if(ID != 0)
		{
			Quality_ID = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", ID);
		}
		
		if(PetQuality_UI == null)
			PetQuality_UI = transform.FindChild("Sprite_PetQuality").GetComponent<UISprite>();
		
		// Re-enabled first so a reused row shows the frame again after an earlier quality-1 pet
		// hid it.
		PetQuality_UI.enabled = true;
		switch(Quality_ID)
		{
		case 1:
			PetQuality_UI.enabled = false;
			break;
        case 2:
            PetQuality_UI.spriteName = "Icon_Tensei_B02";
            // Each call adds another tag in front of the current name text, so this relies on
            // setName_UI having rewritten the name first.
            PetName_UI.text = "[ADFF2F]"+PetName_UI.text;
			break;
		case 3:
            PetQuality_UI.spriteName = "Icon_Tensei_B03";
            PetName_UI.text = "[87CEFA]"+PetName_UI.text;
			break;
		case 4:
            PetQuality_UI.spriteName = "Icon_Tensei_B04";
            PetName_UI.text = "[FFFF00]"+PetName_UI.text;
			break;
		case 5:
            PetQuality_UI.spriteName = "Icon_Tensei_B05";
            PetName_UI.text = "[9370DB]"+PetName_UI.text;
			break;
		case 6:
            PetQuality_UI.spriteName = "Icon_Tensei_B06";
            PetName_UI.text = "[EE82EE]"+PetName_UI.text;
			break;
		}
	}
	
	public void SetFriendName(string Name)
	{
		if(PlayerName_UI == null)
			PlayerName_UI = transform.FindChild("Label_FriendName").GetComponent<UILabel>();
		
		PlayerName_UI.text = Name;
	}
	
	public void SetFriendPic(string URL)
	{
		List<string> ResourcePath = new List<string>();
		
		// An empty URL restores the default avatar and starts no download.
		if(URL == string.Empty){
			if(PlayerIcon_UI != null)
				PlayerIcon_UI.mainTexture = BradeTecIcon;
			return;
		}
		
		ResourcePath.Add(URL);
		
		// The result arrives later in DownloadPlayerIconCompleted; no user state is passed.
		DownloadMgr.instance().DownloadRes(ResourcePath, DownloadPlayerIconCompleted, null, false, true, false);
	}
	
	public void DownloadPlayerIconCompleted(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		int TeamID = System.Convert.ToInt32(userState);
		// Each successful texture is assigned in turn, so if there were several the last one would
		// be shown; failed paths are ignored.
		foreach(object obj in successPath.Values)
		{
			if(PlayerIcon_UI != null){
				PlayerIcon_UI.mainTexture = obj as Texture2D;
			}
		}
	}
	
	
	public void IsFriend(bool isFriend)
	{
		if(FriendValue_UI == null)
			FriendValue_UI = transform.FindChild("Label_FriendValue").GetComponent<UILabel>();
		
		// Friends show 10 and non-friends show 5 after the prefix.
		if(isFriend == true)
			FriendValue_UI.text = FriendValue_str+" 10";
		else
			FriendValue_UI.text = FriendValue_str+"  5";
	}
	
	void OnClick()
	{
		//被按到的索引值
		ProcessingInfo.instance.PetUID = -ListIndex;
		// This depends on the hierarchy, with Page1 exactly three levels above this row.
		transform.parent.parent.parent.GetComponent<Page1>().ShowBox(true);
	}
	
	/*---SetElementIcon---*/
	public void setElement(List<PetAttr> petElementInfo)
	{
		if(Element_UI == null)
			Element_UI = transform.FindChild("Star").GetComponent<UISprite>();
		
        // Only the first attribute decides the sprite, so the list must hold at least one entry.
        Element_UI.spriteName = PetTeamManager.instance.GetElementSpritName(petElementInfo[0]);
	}
	/*---SetElementIcon---*/
	
	void setStar_UI(int ID)
	{
		int Star = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", ID);
		if(Star_UI == null)
			Star_UI = transform.FindChild("StarNum").GetComponent<UILabel>();
		
		Star_UI.text = Star.ToString();
	}
	
	/*---Equip Info---*/
	public void setEquip(List<ulong> ItemIDList)
	{
		// Rebuilds the slot list here if Awake has not filled it yet.
		if(Equip_UI_List == null)
		{
			Equip_UI_List = new List<EquipUnit>(Const.Item_In_Team_Number);
		
			for(int i = 0; i<Const.Item_In_Team_Number; i++)
			{
				Equip_UI_List.Add(transform.FindChild("EquipUnit"+i.ToString()).GetComponentInChildren<EquipUnit>());
			}
		}
		
		for(int i = 0; i<Const.Item_In_Team_Number; i++)
		{
			if(Equip_UI_List[i] == null)
			{
				// A missing EquipUnit child is logged and skipped, so the other slots still get
				// filled.
				Singleton<DebugLogger>.instance().WriteLog("Friend_Unit", LogPriority.WARNING, string.Format("EquipUnit{0} is null", i));
				continue;
			}
			// ItemIDList needs at least Item_In_Team_Number entries, indexed in the same order as
			// the EquipUnit children.
			Equip_UI_List[i].UID = ItemIDList[i];
		}
	}
	/*---Equip Info---*/
	
}
