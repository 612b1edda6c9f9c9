/*
 * Fills a stage-preparation screen. Awake finds each team pet icon, equipment slot, friend-rank
 * row and label by child or scene object name, once, and caches them in the fields. OnEnable
 * refreshes them each time the page is shown. It first redraws the team slots through
 * UpdateTeamInfo, then lists friends' records for the current scene, shows the stage's enemy
 * count, and writes the stage's energy cost and cost limit into ProcessingInfo. ProcessingInfo
 * supplies both the scene ID and the Type that chooses the normal or activity table, so it must be
 * set before the page is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageConfigPage : MonoBehaviour 
{
	// Use this for initialization
	void Awake () 	
	{
        // Both tables are created once here and read in OnEnable by SceneID: the normal table
        // serves Type 0 and the activity table serves every other Type.
        StageTableSon = new StaticTable("Normal_Stage_Son");
        ActivityTableSon = new StaticTable("Activity_Stage_Son");

		//設定第一隻寵物的形象圖, 等級

        PetUI_Friend.Icon_UI = this.transform.FindChild("SlicedSprite_Used_Pet_Friend").GetComponent<UISlicedSprite>();
        PetUI_Friend.Quality_UI = this.transform.FindChild("Sprite_Quality_TeamAttack").GetComponent<UISprite>();
        PetUI_Friend.LV_UI = this.transform.FindChild("Label_Used_Pet_LV_Friend").GetComponent<UILabel>();

        // PetUI_List is indexed [team][slot] and EquipUI_List [team][slot][equip]. Each slot has
        // two equipment widgets, found under EquipUnit0_ and EquipUnit1_ followed by the slot
        // number.
        PetUI_List = new List<List<PetIcon>>(Const.Team_Number);
        EquipUI_List = new List<List<List<EquipUnit>>>(Const.Team_Number);
        for (int i = 0; i < Const.Team_Number; i++)
        {
            string TeamID = "LevelTeam" + i.ToString();
            // GameObject.Find searches the whole scene and returns only active objects, so each
            // LevelTeam object must exist and be active when Awake runs.
            Transform TeamTransform = GameObject.Find(TeamID).transform;
            PetUI_List.Add(new List<PetIcon>(Const.Pet_In_Team_Number));
            EquipUI_List.Add(new List<List<EquipUnit>>(Const.Pet_In_Team_Number));
            for (int j = 0; j < Const.Pet_In_Team_Number; j++)
            {
                PetIcon tPet = new PetIcon();
				tPet.Icon_UI = TeamTransform.FindChild("SlicedSprite_Used_Pet" + j.ToString()).GetComponent<UISlicedSprite>();
                tPet.LV_UI = TeamTransform.FindChild("Label_Used_Pet_LV" + j.ToString()).GetComponent<UILabel>();
                tPet.Quality_UI = TeamTransform.FindChild("Sprite_Quality" + j.ToString()).GetComponent<UISprite>();
                PetUI_List[i].Add(tPet);

                if (EquipUI_List[i].Count == 0)
                {
                    EquipUI_List[i] = new List<List<EquipUnit>>(Const.Pet_In_Team_Number);                    
                }

                EquipUI_List[i].Add(new List<EquipUnit>(Const.Pet_In_Team_Number));
                EquipUI_List[i][j] = new List<EquipUnit>(Const.Item_In_Team_Number);
                EquipUI_List[i][j].Add(TeamTransform.FindChild("EquipUnit0_" + j.ToString()).GetComponentInChildren<EquipUnit>());
                EquipUI_List[i][j].Add(TeamTransform.FindChild("EquipUnit1_" + j.ToString()).GetComponentInChildren<EquipUnit>());
            }
        }

        FriendList = new List<FriendRankUnit>(Const.Friend_Rank_Num);
        for (int i = 0; i < Const.Friend_Rank_Num; i++)
        {
            string temp = "FriendRank_Unit" + i.ToString();
            // Friend rows are also looked up by scene-wide name, and SetFriend fills them by
            // position, so row order follows the numeric suffix.
            FriendList.Add(GameObject.Find(temp).GetComponent<FriendRankUnit>());
        }

        Friend_Equip = new List<EquipUnit>(Const.Item_In_Team_Number);
        Friend_Equip.Add(transform.FindChild("EquipUnit0").GetComponentInChildren<EquipUnit>());
        Friend_Equip.Add(transform.FindChild("EquipUnit1").GetComponentInChildren<EquipUnit>());


		Title = GameObject.Find("Label_Stage_Title").GetComponent<UILabel>();
        No_Data_UI = this.transform.FindChild("Label_NoFriendData").GetComponent<UILabel>();
        Enemy_num_UI = this.transform.FindChild("Label_LevelNumber_Check").GetComponent<UILabel>();
        // The label's text as authored in the scene is kept as a fixed prefix, so OnEnable can
        // append the enemy count on every show without numbers piling up.
        Enemy_Num_string = Enemy_num_UI.text;

        FriendDirR = this.transform.FindChild("Sprite_Main_FriendDirectionR").gameObject;
        FriendDirL = this.transform.FindChild("Sprite_Main_FriendDirectionL").gameObject;

	}

    /// <summary>
    /// Releases each slot's pet icon and destroys the equipment components (not their GameObjects)
    /// with DestroyImmediate, then drops the cached references. It walks the lists with the same
    /// Const counts Awake used to build them.
    /// </summary>
    void OnDestroy()
    {
        //Destroy All Equip
        //OnDestroy會被自動呼叫可能要小心
        for (int i = 0; i < Const.Team_Number; i++)
        {
            for (int j = 0; j < Const.Pet_In_Team_Number; j++)
            {
                PetUI_List[i][j].OnDestroy();

                for (int k = 0; k < Const.Item_In_Team_Number; k++)
                {
                    DestroyImmediate(EquipUI_List[i][j][k]);
                }
            }
        }

        for (int i = 0; i < Const.Item_In_Team_Number; i++)
        {
            DestroyImmediate(Friend_Equip[i]);
        }

        PetUI_Friend.OnDestroy();

        Title = null;
        No_Data_UI = null;
        Enemy_num_UI = null;

        for (int i = 0; i < Const.Friend_Rank_Num; i++)
        {
            FriendList[i] = null;
        }
        StageTableSon = null;
        ActivityTableSon = null;
        FriendDirR = null;
        FriendDirL = null;
    }

    void OnEnable()
    {
        UpdateTeamInfo();
        Title.text = ProcessingInfo.instance.Title;
        int index = 0;

        No_Data_UI.enabled = false;

        //Clear All Friend
        foreach (FriendRankUnit unit in FriendList)
        {
            unit.gameObject.SetActive(false);
        }

        //Set Friend
        List<FriendData> TopFriendList = Singleton<FriendDataMgr>.instance().GetFriendDataTop3BySpaceID(ProcessingInfo.instance.SceneID);
        foreach (FriendData Data in TopFriendList)
        {
            SetFriend(Data, index);
            ++index;
        }

        // Once at least one top friend is shown, the player's own records start at row 3. With two
        // top entries, for example, index goes 0, 1, reaches 2, jumps to 3, and row 2 stays
        // hidden. With no top entries, own records start at row 0.
        if (index != 0)
            index = 3;
        
        List<FriendData> SelfFriendList = Singleton<FriendDataMgr>.instance().GetFriendDataSelfBySpaceID(ProcessingInfo.instance.SceneID);
        foreach (FriendData Data in SelfFriendList)
        {
            SetFriend(Data, index);
            ++index;
        }

        // The no-data label appears, and both direction sprites hide, only when neither list
        // produced a row (index still 0).
        No_Data_UI.enabled = index == 0;
        FriendDirR.SetActive(No_Data_UI.enabled == false);
        FriendDirL.SetActive(No_Data_UI.enabled == false);

		//關卡總敵人數量
        if(ProcessingInfo.instance.Type == 0)
        {
            // The enemy count comes from the Many column of the table that matches Type and is
            // appended to the prefix captured in Awake.
            Enemy_num_UI.text = Enemy_Num_string
                + StageTableSon.ReadField_AsInt("Normal_Stage_Many", ProcessingInfo.instance.SceneID);
        }
        else
        {
            Enemy_num_UI.text = Enemy_Num_string 
                + ActivityTableSon.ReadField_AsInt("Activity_Stage_Many", ProcessingInfo.instance.SceneID);
        }

        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Update_UsingTeam, new object[] { Singleton<PlayerInfo>.instance().TeamID });

        if (ProcessingInfo.instance.Type == 0)
        {
            // Stores the selected stage's energy cost and cost limit in ProcessingInfo, again
            // choosing the table by Type.
            ProcessingInfo.instance.EnergyCost = StageTableSon.ReadField_AsInt("Normal_Stage_Energy", ProcessingInfo.instance.SceneID);
            ProcessingInfo.instance.CostLimit = StageTableSon.ReadField_AsInt("Stage_Cost", ProcessingInfo.instance.SceneID);
        }
        else
        {
            ProcessingInfo.instance.EnergyCost = ActivityTableSon.ReadField_AsInt("Activity_Stage_Energy", ProcessingInfo.instance.SceneID);
            ProcessingInfo.instance.CostLimit = ActivityTableSon.ReadField_AsInt("Stage_Cost", ProcessingInfo.instance.SceneID);
        }
    }

    /// <summary>
    /// Fills friend row Index from one record. Indexes past the number of cached rows are ignored,
    /// which caps how many friends can show. The add-energy control is on only when energy has not
    /// yet been sent to that friend and the record is not the player's own account.
    /// </summary>
    private void SetFriend(FriendData Data, int Index)
    {
        if (Index >= FriendList.Count)
            return;

        FriendList[Index].gameObject.SetActive(true);
        FriendList[Index].SetIcon(Data.IconURL);
        FriendList[Index].ID = Data.ID;
        FriendList[Index].SetName(Data.FriendName);
        FriendList[Index].SetRank(Data.Friend_Rank);
        FriendList[Index].SetScore(Data.StageScore);
        FriendList[Index].SetAddEnergy(Data.IsSendEnergy == false && Data.ID != Singleton<PlayerInfo>.instance().AccountID);
    }

	/// <summary>
	/// Redraws each team's pet slots and then the friend pet slot. For each slot, the pet ID (held
	/// in uLV) and the level come from PetTeamManager. ID 0 marks an empty slot, which gets blank
	/// level text, a hidden quality frame and equipment UIDs of 0. The icon sprite is set for every
	/// slot, empty or not.
	/// </summary>
	public void UpdateTeamInfo()
	{
		int UID, uLevel, uLV, iNum;
		for(int i = 0; i < Const.Team_Number; i++)
		{
            for (int j = 0; j < Const.Pet_In_Team_Number; j++)
			{
                uLevel = PetTeamManager.instance.GetUsingTeamPetLV(i, j);
                uLV = PetTeamManager.instance.GetUsingTeamPetID(i, j);

                if (uLV == 0)
                {
                    PetUI_List[i][j].LV_UI.text = "";
                    PetUI_List[i][j].Quality_UI.enabled = false;

                    EquipUI_List[i][j][0].UID = 0;
                    EquipUI_List[i][j][1].UID = 0;
                }
                else
                {
                    // The pet's index in its team becomes both the press handler's UID and the key
                    // into PetDict for the equipment lookup below.
                    int Temp = PetUI_List[i][j].Icon_UI.GetComponent<PetIconPress>().UID =
                        PetTeamManager.instance.TeamList[i].PetIndexList[j];

                    iNum = EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", uLV);

                    // The level is shown against the table's Max_Lv for that pet ID: level 30 with
                    // Max_Lv 50 shows LV:30, while level 50 or above shows MAX.
                    if (uLevel < iNum)
                        PetUI_List[i][j].LV_UI.text = "LV:" + uLevel;
                    else
                        PetUI_List[i][j].LV_UI.text = "MAX";

                    int Buff = 1;
                    if (uLV != 0)
                    {
                        Buff = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", uLV);
                    }

                    PetUI_List[i][j].Quality_UI.enabled = true;
                    // Quality_Icon 1 hides the frame, and 2 to 6 pick the matching Icon_Tensei_B
                    // sprite. Any other value leaves the frame enabled with whatever sprite it
                    // last had.
                    switch (Buff)
                    {
                        case 1:
                            PetUI_List[i][j].Quality_UI.enabled = false;
                            break;
                        case 2:
                            PetUI_List[i][j].Quality_UI.spriteName = "Icon_Tensei_B02";
                            break;
                        case 3:
                            PetUI_List[i][j].Quality_UI.spriteName = "Icon_Tensei_B03";
                            break;
                        case 4:
                            PetUI_List[i][j].Quality_UI.spriteName = "Icon_Tensei_B04";
                            break;
                        case 5:
                            PetUI_List[i][j].Quality_UI.spriteName = "Icon_Tensei_B05";
                            break;
                        case 6:
                            PetUI_List[i][j].Quality_UI.spriteName = "Icon_Tensei_B06";
                            break;
                    }

                    EquipUI_List[i][j][0].UID = PetTeamManager.instance.PetDict[Temp].petEquip[0];
                    EquipUI_List[i][j][1].UID = PetTeamManager.instance.PetDict[Temp].petEquip[1];
                }
                PetUI_List[i][j].Icon_UI.spriteName = PetTeamManager.instance.GetSpriteName(i, j);
			}
		}
        //找到第一隻寵物的樣圖
        PetUI_Friend.Icon_UI.spriteName = PetTeamManager.instance.GetSpriteName(0, 3);
        // The friend slot's sprite, ID and level are read from team 0, slot 3, while its press UID
        // and equipment come from FriendPet.
        PetUI_Friend.Icon_UI.GetComponent<PetIconPress>().UID = PetTeamManager.instance.FriendPet.iPetIdx;

        UID = PetTeamManager.instance.GetUsingTeamPetID(0, 3);

        // With no pet in that slot the method stops here, so the friend level text, quality frame
        // and equipment keep their previous values.
        if (UID == 0)
            return;

        //讀取第一隻寵物的等級
        uLV = PetTeamManager.instance.GetUsingTeamPetLV(0, 3);

        //讀取該寵物的最大等級
        iNum = EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", UID);

        //讀取該等級  並且比較目前是否為最高等級
        if (uLV < iNum)
            PetUI_Friend.LV_UI.text = "LV:" + uLV;
        else
            PetUI_Friend.LV_UI.text = "MAX";

        //設定寵物的星星等級圖案  狀態啟動    
        int Buff_Friend = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", UID);
        PetUI_Friend.Quality_UI.enabled = true;

        Friend_Equip[0].UID = PetTeamManager.instance.FriendPet.petEquip[0];
        Friend_Equip[1].UID = PetTeamManager.instance.FriendPet.petEquip[1];

        // Same quality mapping as the team slots; the equipment UIDs were already set from
        // FriendPet just above.
        switch (Buff_Friend)
        {
            case 1:
                PetUI_Friend.Quality_UI.enabled = false;
                break;
            case 2:
                PetUI_Friend.Quality_UI.spriteName = "Icon_Tensei_B02";
                break;
            case 3:
                PetUI_Friend.Quality_UI.spriteName = "Icon_Tensei_B03";
                break;
            case 4:
                PetUI_Friend.Quality_UI.spriteName = "Icon_Tensei_B04";
                break;
            case 5:
                PetUI_Friend.Quality_UI.spriteName = "Icon_Tensei_B05";
                break;
            case 6:
                PetUI_Friend.Quality_UI.spriteName = "Icon_Tensei_B06";
                break;
        }
	}

    private List<List<PetIcon>> PetUI_List;
    private List<List<List<EquipUnit>>> EquipUI_List;


    //PetIcon
    private PetIcon PetUI_Friend;

    //Text
    private UILabel Title;
    private UILabel No_Data_UI;
	private UILabel Enemy_num_UI;

	private UILabel EnergyCost_UI;
    private string Enemy_Num_string;

    /// <summary>
    /// Friend rows in slot order: rows 0 to 2 take top friends, and later rows take the player's
    /// own records.
    /// </summary>
    private List<FriendRankUnit> FriendList;
    private List<EquipUnit> Friend_Equip;

    private StaticTable StageTableSon;
    private StaticTable ActivityTableSon;
    private GameObject FriendDirR;
    private GameObject FriendDirL;

}
