/*
 * Shows each team's pets and their equipment slots on a stage page. Awake finds every LevelTeam
 * object by name and caches, per team and pet slot, a PetIcon with its icon, level and quality
 * widgets, plus that slot's EquipUnits. UpdateTeamInfo and OnDestroy index these lists, so Awake
 * has to have filled them. OnEnable refreshes all slots from PetTeamManager and then raises the
 * using-team event with the player's TeamID. OnDestroy walks the same grid to release icons and
 * equipment units.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StageConfigPage_Arena : MonoBehaviour
{
	#region Fields

	/// <summary>
	/// Indexed [team][pet slot] and filled once in Awake, Team_Number by Pet_In_Team_Number.
	/// </summary>
	private List<List<PetIcon>> PetUI_List;
	/// <summary>
	/// Indexed [team][pet slot][equip slot]. Awake adds two EquipUnits per pet slot, found under
	/// EquipUnit0_ and EquipUnit1_.
	/// </summary>
	private List<List<List<EquipUnit>>> EquipUI_List;

	private PetIcon PetUI_Friend;

	private UILabel Title;
	private UILabel No_Data_UI;
	private UILabel Enemy_num_UI;
	private UILabel EnergyCost_UI;

	private StaticTable StageTableSon;
	private StaticTable ActivityTableSon;

	#endregion

	#region Methods

	private void OnDestroy()
	{
		for (int i = 0; i < Const.Team_Number; i++)
		{
			for (int j = 0; j < Const.Pet_In_Team_Number; j++)
			{
				this.PetUI_List[i][j].OnDestroy();
				for (int n = 0; n < Const.Item_In_Team_Number; n++)
				{
					UnityEngine.Object.DestroyImmediate(this.EquipUI_List[i][j][n]);
				}
			}
		}
		this.StageTableSon = null;
		this.ActivityTableSon = null;
	}

	private void Awake()
	{
		this.StageTableSon = new StaticTable("Normal_Stage_Son");
		this.ActivityTableSon = new StaticTable("Activity_Stage_Son");

		this.PetUI_List = new List<List<PetIcon>>(Const.Team_Number);
		this.EquipUI_List = new List<List<List<EquipUnit>>>(Const.Team_Number);
		for (int i = 0; i < Const.Team_Number; i++)
		{
			// GameObject.Find returns null for a missing or inactive object, so reading transform
			// here would then throw.
			var Team_UI = GameObject.Find("LevelTeam" + i).transform;

			this.PetUI_List.Add(new List<PetIcon>(Const.Pet_In_Team_Number));
			this.EquipUI_List.Add(new List<List<EquipUnit>>(Const.Pet_In_Team_Number));

			for (int j = 0; j < Const.Pet_In_Team_Number; j++)
			{
				var IconUI = new PetIcon();
				IconUI.Icon_UI = Team_UI.FindChild("SlicedSprite_Used_Pet" + j).GetComponent<UISlicedSprite>();
				IconUI.LV_UI = Team_UI.FindChild("Label_Used_Pet_LV" + j).GetComponent<UILabel>();
				IconUI.Quality_UI = Team_UI.FindChild("Sprite_Quality" + j).GetComponent<UISprite>();
                this.PetUI_List[i].Add(IconUI);

				if (this.EquipUI_List[i].Count == 0)
					this.EquipUI_List[i] = new List<List<EquipUnit>>(Const.Pet_In_Team_Number);
				this.EquipUI_List[i].Add(new List<EquipUnit>(Const.Pet_In_Team_Number));
				this.EquipUI_List[i][j] = new List<EquipUnit>(Const.Item_In_Team_Number);
				// GetComponentInChildren also checks the named child itself, so the EquipUnit may
				// sit on it or below it.
				this.EquipUI_List[i][j].Add(Team_UI.FindChild("EquipUnit0_" + j).GetComponentInChildren<EquipUnit>());
				this.EquipUI_List[i][j].Add(Team_UI.FindChild("EquipUnit1_" + j).GetComponentInChildren<EquipUnit>());
			}
		}
	}

	private void OnEnable()
	{
		this.UpdateTeamInfo();

		// Raised after every slot is refreshed, with the player's current TeamID as its only
		// argument.
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Update_UsingTeam, new object[] { Singleton<PlayerInfo>.instance().TeamID });
	}

	/// <summary>
	/// Refreshes every slot from PetTeamManager. A pet ID of 0 marks an empty slot: the level text
	/// is cleared, the quality badge is hidden and both equip UIDs are set to 0. A filled slot
	/// shows "LV:n" below the pet table's Max_Lv and "MAX" at or above it. For example, level 30
	/// with a Max_Lv of 30 shows "MAX".
	/// </summary>
	public void UpdateTeamInfo()
	{
		for (int i = 0; i < Const.Team_Number; i++)
		{
			for (int j = 0; j < Const.Pet_In_Team_Number; j++)
			{
				var PetLv = PetTeamManager.instance.GetUsingTeamPetLV(i, j);
				var PetID = PetTeamManager.instance.GetUsingTeamPetID(i, j);
				if (PetID == 0)
				{
					var ui = this.PetUI_List[i][j];
					ui.LV_UI.text = string.Empty;
					var ui_icon = this.PetUI_List[i][j];
					ui_icon.Quality_UI.enabled = false;
					this.EquipUI_List[i][j][0].UID = 0;
					this.EquipUI_List[i][j][1].UID = 0;
				}
				else
				{
					var IconUI = this.PetUI_List[i][j];
					// The team's PetIndexList entry is the pet's UID. It feeds both the press
					// handler and the PetDict lookup of the pet's two equipment IDs.
					var index = PetTeamManager.instance.TeamList[i].PetIndexList[j];
					IconUI.Icon_UI.GetComponent<PetIconPress>().UID = index;
					var UID = index;
					var MaxPetLV = EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", PetID);
					if (PetLv < MaxPetLV)
						this.PetUI_List[i][j].LV_UI.text = "LV:" + PetLv;
					else
						this.PetUI_List[i][j].LV_UI.text = "MAX";
					// A Quality_Icon of 1 hides the badge and 2 to 6 each choose a sprite. Any
					// other value leaves the badge enabled with whatever sprite it already had.
					var quality = 1;
					if (PetID != 0)
						quality = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", PetID);
					this.PetUI_List[i][j].Quality_UI.enabled = true;
					switch (quality)
					{
						case 1:
							{
								this.PetUI_List[i][j].Quality_UI.enabled = false;
								break;
							}
						case 2:
							{
								this.PetUI_List[i][j].Quality_UI.spriteName = "Icon_Tensei_B02";
								break;
							}
						case 3:
							{
								this.PetUI_List[i][j].Quality_UI.spriteName = "Icon_Tensei_B03";
								break;
							}
						case 4:
							{
								this.PetUI_List[i][j].Quality_UI.spriteName = "Icon_Tensei_B04";
								break;
							}
						case 5:
							{
								this.PetUI_List[i][j].Quality_UI.spriteName = "Icon_Tensei_B05";
								break;
							}
						case 6:
							{
								this.PetUI_List[i][j].Quality_UI.spriteName = "Icon_Tensei_B06";
								break;
							}
					}
					this.EquipUI_List[i][j][0].UID = PetTeamManager.instance.PetDict[UID].petEquip[0];
					this.EquipUI_List[i][j][1].UID = PetTeamManager.instance.PetDict[UID].petEquip[1];
				}
				// Runs for empty and filled slots alike, so an empty slot also gets whatever
				// sprite name GetSpriteName returns.
				this.PetUI_List[i][j].Icon_UI.spriteName = PetTeamManager.instance.GetSpriteName(i, j);
			}
		}
	}

	#endregion
}
