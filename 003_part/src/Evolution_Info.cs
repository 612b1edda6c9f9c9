/*
 * Fills one pet stat panel from PetTable: name, level, cost, stats, job icon, stars and quality
 * frame. With NewInfo false it shows the current pet from ProcessingInfo.PetUID at that pet's
 * level. With NewInfo true it shows the pet it evolves into at level 1, or only a "max" label when
 * there is none. Awake caches the widgets and subscribes to Event_UpdateEvolutionInfo, keeping the
 * handle so OnDestroy can cancel it; the panel also refreshes on every enable.
 */
using UnityEngine;
using System.Collections.Generic;

public class Evolution_Info : MonoBehaviour {
	
	private UILabel Name_UI;
	private UILabel Cost_UI;
	private UILabel LV_UI;
	private UILabel HP_UI;
	private UILabel Heal_UI;
	private UILabel Damage_UI;
	private UILabel Defense_UI;

	private UILabel Crit_UI;
	private UILabel ResistCrit_UI;


	private UISlicedSprite Icon_UI;
	
	private UISlicedSprite Job_UI;
	
	private UISprite Quality_UI;
	
	private List<GameObject> StarPic;
	
	// true = 進化後
	// false = 目前狀態
	public bool NewInfo;

	public int ID;

	/// <summary>
	/// Handle returned by RegisterEvent, needed to unsubscribe.
	/// </summary>
	private int EventUpdateEvolutionID = 0;

	#region Memory
	
	void OnDestroy()
	{
		// Cancelling first stops the event system from calling UpdateInfo on a destroyed panel.
		EventSystemMgr.instance().CancelEvent(EventUpdateEvolutionID);
		Name_UI = null;
		Cost_UI = null;
		LV_UI = null;
		HP_UI = null;
		Heal_UI = null;
		Damage_UI = null;
		Defense_UI = null;

		Crit_UI = null;
		ResistCrit_UI = null;

		Job_UI = null;
		Icon_UI = null;
		Quality_UI = null;
		if (StarPic != null) {
			for( int i = 0; i < StarPic.Count; ++i)
			{
				StarPic[i] = null;
			}
		}
	}
	#endregion
	
	void Awake()
	{
		
		Name_UI = transform.Find("Label_Evolution_Name").gameObject.GetComponent<UILabel>();
			
		Cost_UI = transform.Find("Label_Evolution_Cost").gameObject.GetComponent<UILabel>();

		LV_UI = transform.Find("Label_Evolution_LV").gameObject.GetComponent<UILabel>();
			
		HP_UI = transform.Find("Label_Evolution_HP").gameObject.GetComponent<UILabel>();
		
		Heal_UI = transform.Find("Label_Evolution_Heal").gameObject.GetComponent<UILabel>();
			
		Damage_UI = transform.Find("Label_Evolution_Damage").gameObject.GetComponent<UILabel>();
			
		Defense_UI = transform.Find("Label_Evolution_Defense").gameObject.GetComponent<UILabel>();

		Crit_UI = transform.Find("Label_Evolution_Crit").gameObject.GetComponent<UILabel>();
		ResistCrit_UI = transform.Find("Label_Evolution_ResistCrit").gameObject.GetComponent<UILabel>();

		Icon_UI = transform.Find("SlicedSprite_Evolution_Icon").gameObject.GetComponent<UISlicedSprite>();
		
		Quality_UI = transform.Find("Sprite_Quality").gameObject.GetComponent<UISprite>();

		Job_UI = transform.Find("SlicedSprite_Evolution_Job").gameObject.GetComponent<UISlicedSprite>();
		
		// Stars start hidden; SetInfo turns the right number back on.
		StarPic = new List<GameObject>(Const.Max_Star_Num);
		for(int i =0; i < Const.Max_Star_Num; i++)
		{
			
			// Star sprites are found by name under this panel, so each instance keeps its own star
			// objects.
			StarPic.Add(FindChildByName("Sprite_Evolution_Star" + i.ToString()));
			
			StarPic[i].SetActive(false);
		}
		
		EventUpdateEvolutionID = EventSystemMgr.instance().RegisterEvent( Const.Event_UpdateEvolutionInfo, EvolutionNetWorkProcess );
	}
	
	private void EvolutionNetWorkProcess(string eventName, params object[] args)
	{
		
			UpdateInfo();
	}
	
	void OnEnable()
	{
		UpdateInfo();
		
	}
	
	public void UpdateInfo()
	{
		// Level used for the evolved form; the current form replaces it with the pet's own level.
		int i = 1;
		if(NewInfo)
		{
			//取得進化編號
			ID = EntityManager.Instance.PetTable.ReadField_AsInt("Evolution_ID", PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID].ID );
			
			// An Evolution_ID of 0 means this pet has no further evolution.
			if(ID == 0)
			{
				SetInfoVisible(false);
                return;
			}
			
			SetInfoVisible(true);
		}
		else
		{
			ID = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID].ID;
			i = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID].LV;
		}
		
		SetInfo(ID, i);
	}
	
	public void SetInfo(int ID, int LV)
	{
		// name
		int Star = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", ID);
		int Job = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", ID);
			
			
		Name_UI.text  = EntityManager.Instance.PetTable.ReadField_AsString("Name", ID);
		
		// Shown as "level/max", e.g. "1/40" for an evolved form whose Max_Lv is 40.
		LV_UI.text = LV.ToString() + "/" + EntityManager.Instance.PetTable.ReadField_AsString("Max_Lv", ID );
			
		Cost_UI.text = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Cast", ID);
			
		// Each stat comes from getTableKeyValue with a stat key, the level, the pet's own field
		// string and the pet ID, and is shown as plain text.
		HP_UI.text = EntityManager.getTableKeyValue(
			"Pet_HP",
			LV,
			EntityManager.Instance.PetTable.ReadField_AsString("Pet_Hp", ID),
			ID).ToString();
			
		Heal_UI.text = EntityManager.getTableKeyValue(
			"Pet_Heal",
			LV,
			EntityManager.Instance.PetTable.ReadField_AsString("Pet_Heal",ID),
			ID).ToString();
			
		Damage_UI.text = EntityManager.getTableKeyValue(
			"Pet_Damage",
			LV,
			EntityManager.Instance.PetTable.ReadField_AsString("Pet_Damage",ID),
			ID).ToString();
			
		Defense_UI.text = EntityManager.getTableKeyValue(
			"Pet_Defense",
			LV,
			EntityManager.Instance.PetTable.ReadField_AsString("Pet_Defense",ID),
			ID).ToString();

		Crit_UI.text = EntityManager.getTableKeyValue(
			"Pet_Crit",
			LV,
			EntityManager.Instance.PetTable.ReadField_AsString("Pet_Crit",ID),
			ID).ToString();

		ResistCrit_UI.text = EntityManager.getTableKeyValue(
			"Pet_Resist_Crit",
			LV,
			EntityManager.Instance.PetTable.ReadField_AsString("Pet_Resist_Crit",ID),
			ID).ToString();

			//圖示
			Icon_UI.spriteName = EntityManager.Instance.PetTable.ReadField_AsString("Icon", ID);
		
		// Job 1 to 4 each pick an icon; other values leave the previous sprite in place.
		switch(Job)
		{
		case 1:
			Job_UI.spriteName = "Common_Partner_Property13";
			break;
		case 2:
			Job_UI.spriteName = "Common_Partner_Property10";
			break;
		case 3:
			Job_UI.spriteName = "Common_Partner_Property11";
			break;
		case 4:
			Job_UI.spriteName = "Common_Partner_Property12";
			break;
		}
		
		// Shows the first Star stars. With Star 3 and Max_Star_Num 5, indices 0 to 2 are active
		// and 3 and 4 are hidden.
		for(int starIndex = 0 ; starIndex < Const.Max_Star_Num; ++starIndex )
		{
			StarPic[starIndex].SetActive(starIndex < Star);
		}
		
		int iQualityIcon ;
		iQualityIcon = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", ID );
		// Re-enabled on every call because case 1 turns it off. Cases 2 to 6 also prefix the name
		// with an NGUI colour tag; since Name_UI.text was rewritten earlier in this call, the tags
		// never pile up.
		Quality_UI.enabled = true;       
		switch( iQualityIcon )
		{
		case 1:
			Quality_UI.enabled = false;
			break;
			
		case 2:  //綠色
		     
			Quality_UI.spriteName = "Icon_Tensei_B02";
      	    Name_UI.text = "[ADFF2F]" + Name_UI.text;
			break;
		case 3: //藍色
			Quality_UI.spriteName = "Icon_Tensei_B03";
            Name_UI.text = "[87CEFA]" + Name_UI.text;
			break;
		case 4: //金色
			Quality_UI.spriteName = "Icon_Tensei_B04";
			 Name_UI.text = "[FFFF00]" + Name_UI.text;
			break;
		case 5: //紫色
			Quality_UI.spriteName = "Icon_Tensei_B05";
			 Name_UI.text = "[9370DB]" + Name_UI.text;
			break;
		case 6:
			Quality_UI.spriteName = "Icon_Tensei_B06";
		     Name_UI.text = "[EE82EE]" + Name_UI.text;
			break;

		}
		       
		
		
		
	}
	
	
	/// <summary>
	/// Searches this object and every descendant, inactive ones included, and returns the first
	/// name match or null.
	/// </summary>
	private GameObject FindChildByName(string childName)
	{
		foreach (Transform t in GetComponentsInChildren<Transform>(true))
		{
			if (t.name == childName)
				return t.gameObject;
		}
		return null;
	}
	
	private void SetInfoVisible(bool Visible)
	{
		
		// Only direct children are switched. "Label_Evolution_Max" always takes the opposite
		// state, so it alone shows when there is no evolution.
		for(int i=0; i < transform.childCount; i++)
			{
				GameObject g = transform.GetChild(i).gameObject;
				if(g.name == "Label_Evolution_Max")
				{
					g.SetActive(!Visible);
				}
				else
				{
					g.SetActive(Visible);
				}
			}
	}
}
