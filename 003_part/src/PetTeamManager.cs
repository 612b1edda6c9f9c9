/*
 * Keeps the client-side state for the player's pets, team formations, friend pet and equipment,
 * and turns it into battle line-ups. Awake sets the static instance, restores saved compose
 * choices, builds compose and icon lookups from the data tables and subscribes to events. Network
 * replies reach PetTeamNetWorkProcess, which fills PetDict, EquipMap and TeamList; the pet-list
 * reply requests team info itself, so pets exist before teams refer to them. Editing works on
 * ListIndex_Member, a copy of the team chosen by TempTeamID, which UpdateTeam sends to the server.
 * SetUsedTeamID, LoadTeamPosition and SetTeamPosition build UsingTeamData.Pet_List and store slot
 * order in ClientSaveFile under "T{team}_{slot}" keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



class PetTeamManager : MonoBehaviour
{
	#region Static Public Members
	/// <summary>
	/// Set in Awake, so the most recently awakened component wins; several methods here read fields
	/// through instance rather than this, so both must refer to the same object.
	/// </summary>
	public static PetTeamManager			instance;

    /// <summary>
    /// Becomes true only after the GetAllTeamInfo reply has been handled, which itself is requested
    /// only after the pet list arrived, so it marks that pets and teams are both loaded.
    /// </summary>
    public bool				TeamSetDone = false;
	/// <summary>
	/// Set at the end of the GetAllPetInfo reply, once PetDict and EquipMap are rebuilt.
	/// </summary>
	public bool 			PetDataLoadComplete = false;
	#endregion




	#region public members
	/// <summary>
	/// Keys are the first argument given to addPetData, which is the pet UID from the server rows;
	/// team slots, cost sums and equip code look pets up here, so a team UID missing from this
	/// dictionary throws KeyNotFoundException.
	/// </summary>
	public Dictionary<int, PetData>		PetDict;					// 寵物Dict 的 key 為 pet_code , 

	/// <summary>
	/// Rebuilt by GetFriendPetData; friend pets are addressed by negative UIDs, where UID -1 maps
	/// to index 0 and -2 to index 1 (see SetFriendPetData and GetEquipValue).
	/// </summary>
	public List<FriendPetData>         FriendPetDataList = null;
	/// <summary>
	/// PlayerID of the friend whose pet was last chosen; returned by GetTeammateID.
	/// </summary>
	int				SelectedFriendID = 0;
	
	/// <summary>
	/// One PetData object made in Awake and overwritten in place by both SetFriendPetData
	/// overloads; slot index 3 in every team layout refers to it, and an ID of 0 makes
	/// GetSpriteName show the empty icon.
	/// </summary>
	public PetData					FriendPet;					// 夥伴寵
	/// <summary>
	/// Reused by InitUsedTeam and SetUsedTeamID as the friend entry of the built list; when
	/// SetUsedTeamID runs with IsPk set, only ID, LV and IsLeader are reset, so its other fields
	/// keep the values of the last non-PK call.
	/// </summary>
	UsedPet							FPData;

	/// <summary>
	/// Holds Const.Team_Number teams; each Team keeps PetIndexList of pet UIDs with 0 for an empty
	/// slot, a LeaderIndex into that list and a ComposeID of -1 when no combination matches.
	/// </summary>
	public List<Team>				TeamList;					// 所有隊伍編組對應到哪些寵物
	/// <summary>
	/// One entry per team, -1 meaning no compose chosen; restored from the save file in Awake and
	/// changed by SetCompose.
	/// </summary>
	public int[]						listCompose;                         //紀錄特殊組合的值
	/// <summary>
	/// The team index most methods act on; event handlers, the SetTeamLeader reply, SetUsedTeamID,
	/// InitUsedTeam, LoadTeamPosition and WriteTeamPosition all change it, the last three resetting
	/// it to PlayerInfo.TeamID.
	/// </summary>
	public int						TempTeamID;					// 標記目前的隊伍編組是編輯哪一隊的 (ListIndex_Member)

	/// <summary>
	/// Pet_In_Team_Number UID slots with 0 for empty; SelectMemberClick copies it from TeamList,
	/// AddPetToTeam toggles entries, and UpdateTeam sends it to the server.
	/// </summary>
	List<int>							ListIndex_Member;			// 紀錄目前 "編輯中" 的隊伍編組中的成員 , 和畫面上的上陣寵物不同,這個只與pet_code有關
	/// <summary>
	/// Its Pet_List is replaced by InitUsedTeam, SetUsedTeamID and SetTeamPosition and refilled by
	/// LoadTeamPosition; entries carry Index, the team slot or 3 for the friend pet.
	/// </summary>
	public UsedTeam				UsingTeamData;              // 紀錄目前隊伍進行戰鬥的數據 會再取戰鬥時 立刻把自己Index和對方Index區分 ( 他會紀錄上陣寵物)
	/// <summary>
	/// Filled by SetPKTeamID with only non-empty pets and then reversed.
	/// </summary>
	public UsedTeam				PkTeamData;					// 紀錄的是pk的時候 本身/對手 的數據 0~9 本身的 10~19時對手的 (也紀錄上陣寵物,0123正編 4是副官)

	List<int>							TempTeamList;				// 編輯中暫存的隊長位置
	/// <summary>
	/// Lists registered through SetAllPetData; addPetData pushes new pets into each and
	/// UpdatePetLevel refreshes them.
	/// </summary>
	List<PetList>						PetList_UI_List;			// Pet List 的 UI 清單,用來更新寵物等
	
	/// <summary>
	/// Caches each team's TeamPage component, found lazily by the GameObject name "Team" plus the
	/// team index when a SetTeamMember reply arrives.
	/// </summary>
	Dictionary<int,TeamPage>			TeamPageComp;				// 寵物上陣時,用來更新Page的指標

	/// <summary>
	/// Looked up by name the first time UpdateCostUI runs and reused afterwards.
	/// </summary>
	UILabel								CostUI;

	/// <summary>
	/// Count of backpack entries per ItemID, rebuilt by UpdateItemCount.
	/// </summary>
	public Dictionary<int, int>		ItemNumberCount;

	/// <summary>
	/// Key is the three Pet_Type1..3 values sorted ascending plus Pet_Type4, joined by "_"; types
	/// 20, 17, 28 with Pet_Type4 203 give "17_20_28_203". Value is the compose table row key.
	/// </summary>
	public Dictionary<string, int> TeamSetData;		// 寵物組合技的ID TableKeyValue 對應 ID
	/// <summary>
	/// Compose row key to a map of pet type to how many pets of that type the combination needs;
	/// rows with a non-zero Pet_Type4 map to null.
	/// </summary>
	public Dictionary<int, Dictionary<int, int>> TeamSetNum;       // 寵物組合型態需要什麼寵物種類
	
	/// <summary>
	/// Types still missing for the chosen compose, one entry per required pet; SetCompose fills it
	/// and member changes move entries to ComposeType_InTeam and back.
	/// </summary>
	public List<int>        ComposeType_Need;
	public List<int>        ComposeType_InTeam;
    /// <summary>
    /// Number of owned pets per Pet_Type; addPetData increments and removePetData decrements,
    /// leaving the key in place at zero.
    /// </summary>
    public Dictionary<int, int> PetTypeNum;
    /// <summary>
    /// Equipped item UID to the UID of the pet wearing it; UpdateEquip refuses an item mapped to
    /// another pet.
    /// </summary>
    public Dictionary<ulong, int> EquipMap;
	/// <summary>
	/// For each Pet_Type, the distinct non-empty icon names of pets of that type.
	/// </summary>
	public Dictionary<int,List<string>>	PetTypeSprit;
	#endregion

	/// <summary>
	/// Filled from the in-battle check reply (its Energy value) and reset before each check;
	/// Event_IsInBattle shows it unless it is "0", and IsInBattleOK parses it as a JSON object.
	/// </summary>
	private string IsInBattleGetData    = string.Empty;
	/// <summary>
	/// GameMoney value from the same reply; already added to the player's money in
	/// CheckIsInBattle_CallBack and only displayed afterwards.
	/// </summary>
	private string IsInBattleGetData_Money = string.Empty;
	

	/// <summary>
	/// Removes the service callback added in Awake so a later reply does not call into this
	/// destroyed component.
	/// </summary>
	void OnDestroy()
    {
        WebServices.Instance.mGameService.checkIsInBattleCompletedEX -= CheckIsInBattle_CallBack;
    }
	// Use this for initialization
	void Awake()
	{
		instance = this;
			
		// 初始化
		this.PetDict				= new Dictionary<int, PetData>();
		// The argument is only a capacity; the list stays empty until the loop below adds one Team
		// per index.
		this.TeamList				= new List<Team>(Const.Team_Number);
		this.listCompose             = new int[Const.Team_Number];
		// Every team starts with no compose chosen before the saved values, if any, are applied.
		for (int i = 0; i < Const.Team_Number; i++)
		{
			listCompose[i] = -1;  //紀錄特殊組合的值.
		}
		if(ClientSaveFile.instance().HasKey(Const.TeamComposeList))     //如果有編號 : 遊戲一開始詢問過localsaveFile獲得編號.
		{            
			// The save holds a JSON array; the as cast yields null for any other shape, and then
			// the -1 defaults stay.
			List<object> newObj = Json.Deserialize(ClientSaveFile.instance().GetString(Const.TeamComposeList)) as List<object>;    //紀錄localsaveFile 列陣編號.
            if (newObj != null)
            {
                for (int i = 0; i < Const.Team_Number; i++)                    //依序把編號寫入暫存.
                {
                    // A shorter saved array pads the remaining teams with -1 and extra entries are
                    // ignored; a saved [5] with Team_Number of 3 gives {5, -1, -1}.
                    if (i >= newObj.Count)
                    {
                        listCompose[i] = -1;
                    }
                    else
                    {
                        // Convert.ToInt32 accepts whichever numeric type the deserializer produced
                        // for each element.
                        listCompose[i] = Convert.ToInt32(newObj[i]);
                    }
                }
            }
        }

        for(int i = 0; i < Const.Team_Number; i++)
        {
            this.TeamList.Add(new Team());
        }

        // Pre-filled with zeros so slot indexing works before any team has been selected for
        // editing.
        this.ListIndex_Member = new List<int>(Const.Pet_In_Team_Number);
        for(int i = 0; i < Const.Pet_In_Team_Number; i++)
        {
            this.ListIndex_Member.Add(0);
        }
        

        PetList_UI_List = new List<PetList>();
		FriendPet = new PetData();


        UsingTeamData = new UsedTeam();
        PkTeamData = new UsedTeam();
		// Allocated here because SetPKTeamID calls Clear on this list before adding to it.
		PkTeamData.Pet_List = new List<UsedPet>();

        TeamPageComp = new Dictionary<int, TeamPage>();

        RegisterEvent();

        ItemNumberCount = new Dictionary<int, int>();
		this.FriendPetDataList = new List<FriendPetData>();

        List<int> newList = new List<int>();
        string newKey = string.Empty;
        
		// The loop below builds both compose lookups in one pass over the compose table rows.
		TeamSetData = new Dictionary<string, int>();

        TeamSetNum = new Dictionary<int, Dictionary<int, int>>();

        foreach (int iKey_ in EntityManager.Instance.ComposeTable.GetRowKeys())
        {
            Dictionary<int, int> newTypeNum = new Dictionary<int, int>();
            newKey = string.Empty;
            // newList is shared across rows, so it is cleared before each row's three types are
            // read.
            newList.Clear();
            // Counts repeated types: a row with types 20, 20, 17 gives {20: 2, 17: 1}, which
            // SetCompose later expands into three needed entries.
            for (int i = 1; i <= 3; i++)
            {
                int type = EntityManager.Instance.ComposeTable.ReadField_AsInt("Pet_Type" + i.ToString(), iKey_);
                newList.Add(type);
                if (newTypeNum.ContainsKey(type))
                {
                    newTypeNum[type] += 1;
                }
                else
                {
                    newTypeNum.Add(type, 1);
                }
            }

            int newspecialcompose = EntityManager.Instance.ComposeTable.ReadField_AsInt("Pet_Type4", iKey_);
			// Sorting makes the key independent of column order, so any team order of the same
			// three types finds the same row.
			newList.Sort();
			newKey = (newList[0].ToString()) + "_" + (newList[1].ToString()) + "_" + (newList[2].ToString())+ "_" + newspecialcompose;                                   //紀錄一筆資料，編號為組合編號、內容為type#key,resultid, (ex:"ComposeID": 10001,"Pet_Type1": 20,"Pet_Type2": 17,"Pet_Type3": 28,"Pet_Type4": 203,
            // Dictionary.Add throws ArgumentException if two rows share the same sorted types and
            // Pet_Type4.
            TeamSetData.Add(newKey, iKey_);

            // Only rows with Pet_Type4 of 0 get type requirements; SetCompose treats the null
            // stored for the others as nothing needed.
            if (newspecialcompose == 0)
            {
                TeamSetNum.Add(iKey_, newTypeNum);
            }
            else
            {
                TeamSetNum.Add(iKey_, null);
            }
            
        }

		PetTypeSprit = new Dictionary<int, List<string> >();
		foreach(int iKey_ in EntityManager.Instance.PetTable.GetRowKeys())
		{
			int newType = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type",iKey_);
			string newSprit = EntityManager.Instance.PetTable.ReadField_AsString("Icon",iKey_);
			// Pets without an icon are skipped, so a type whose pets all lack icons has no entry.
			if (newSprit == string.Empty) continue;
			if (PetTypeSprit.ContainsKey(newType))
            {
				// Keeps each icon name once per type even when several pets share it.
				if (!PetTypeSprit[newType].Contains(newSprit))
                {
					PetTypeSprit[newType].Add(newSprit);
                }
            }
			else
            {
				PetTypeSprit.Add(newType, new List<string> {newSprit});
            }
		}
        PetTypeNum = new Dictionary<int, int>();
        EquipMap = new Dictionary<ulong, int>();

        // Paired with the removal in OnDestroy.
        WebServices.Instance.mGameService.checkIsInBattleCompletedEX += CheckIsInBattle_CallBack; 

        // Capacities only; both lists stay empty until SetCompose fills ComposeType_Need.
        ComposeType_Need = new List<int>(Const.Pet_In_Team_Number);
        ComposeType_InTeam = new List<int>(Const.Pet_In_Team_Number);

    }

	#region Public Function

	/// <summary>
	/// Routes network replies, team and member selection changes, the message-choice result and the
	/// in-battle notice to the handlers below.
	/// </summary>
	public void RegisterEvent()
    {
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Receive_NetWork, PetTeamNetWorkProcess);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Change_Team, UpdateTempTeamIndex);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Change_Member, SelectMemberClick);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_Message_Choice_Res, IsInBattleOK);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Is_InBattle, Event_IsInBattle);
	}

	/// <summary>
	/// Callback for MusicMgr.DownLoadMusic: each call adds a new AudioSource to this GameObject and
	/// plays the clip once.
	/// </summary>
	void DownLoadMusic(object MusicObj, object UserData)
	{
		AudioSource newAudioSource = this.gameObject.AddComponent<AudioSource>();
		AudioClip newAudioClip = MusicObj as AudioClip;
		newAudioSource.clip = newAudioClip;
		newAudioSource.loop = false;
		newAudioSource.Play();
	}

    /// <summary>
    /// Existing counts are set to zero rather than removed, so an ItemID no longer in the backpack
    /// stays as a key with 0; counts {101: 2} with a backpack of two 102 items become {101: 0, 102:
    /// 2}.
    /// </summary>
    public void UpdateItemCount()
    {
        // Keys are copied first because changing values while enumerating the dictionary would
        // invalidate its enumerator.
        List<int> removeKeyList = new List<int>(ItemNumberCount.Keys);
        foreach(int iKey in removeKeyList)
        {
            ItemNumberCount[iKey] = 0;
        }

        int newItemID;
        foreach (CItemData iData_ in BackpackMgr.instance().GetItemBackpackData())
        {
            newItemID = (int)iData_.Get("ItemID");
            if (ItemNumberCount.ContainsKey(newItemID))
            {
                ItemNumberCount[newItemID]++;
            }
            else
            {
                ItemNumberCount.Add(newItemID , 1);
            }
        }
    }

    /// <summary>
    /// Raised by CheckIsInBattle_CallBack after both refund strings are set; requests an energy
    /// sync, then lists only the refunds whose value is not "0".
    /// </summary>
    void Event_IsInBattle(string eventName, params object[] args)
    {
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.Net_SyncServerEnergy);
		string Message = "因在關卡挑戰中\n發生不正常結束情況\n導致關卡無法繼續進行挑戰\n在此回復當時挑戰花費的";
        if(IsInBattleGetData != "0")
        {
            Message += string.Format(" 能量[FFFF00]{0}[-] \n", IsInBattleGetData);//能量
        }
        if(IsInBattleGetData_Money != "0")
        {
            Message += string.Format(" 金錢[FFFF00]{0}[-] \n", IsInBattleGetData_Money);
        }
		Message += "可再選擇關卡重新進行挑戰";
        Singleton<MessageUIMgr>.instance().OpenMessage("補償訊息", Message, string.Empty);
    }

    /// <summary>
    /// Acts only on the "IsInBattleOK" choice result; it expects IsInBattleGetData to hold
    /// Friend_Info (itself a JSON string), SceneType and SceneID.
    /// </summary>
    void IsInBattleOK(string eventName, params object[] args)
    {
        string EventName_ = (string)args[0];

        if(EventName_ == "IsInBattleOK")
        {
            Dictionary<string, object> newData = Json.Deserialize(IsInBattleGetData) as Dictionary<string, object>;
            Dictionary<string, object> newFriendPetData = Json.Deserialize((string)newData["Friend_Info"]) as Dictionary<string, object>;

            List<PetAttr>                ElementList = new List<PetAttr>();  
            ElementList.Add((PetAttr)Convert.ToInt32(newFriendPetData["Skill1"]));
            ElementList.Add((PetAttr)Convert.ToInt32(newFriendPetData["Skill2"]));
            ElementList.Add((PetAttr)Convert.ToInt32(newFriendPetData["Skill3"]));
            ElementList.Add((PetAttr)Convert.ToInt32(newFriendPetData["Skill4"]));

            // The friend pet is restored with two zero equipment UIDs, and SetUsedTeamID then
            // rebuilds the line-up with it.
            instance.SetFriendPetData(
                Convert.ToInt32(newFriendPetData["OwerID"]),
                    Convert.ToInt32(newFriendPetData["PetID"]),
                    Convert.ToInt32(newFriendPetData["Level"]),
                    ElementList,
                    new List<ulong>(2) { 0UL, 0UL }
                    );
            instance.SetUsedTeamID();
            int SceneType = Convert.ToInt32(newData["SceneType"]);
            int SceneID = Convert.ToInt32(newData["SceneID"]);

            ProcessingInfo.instance.SceneID = SceneID;
            ProcessingInfo.instance.Type = SceneType;
            // SceneType 0 reads the scene name from the stage table and any other value from the
            // activity table, both keyed by SceneID.
            if (SceneType == 0)
            {
                ProcessingInfo.instance.SceneName = BattleStageMgr.m_instance.StageTableSon.ReadField_AsString("Normal_Stage_Sence", SceneID);
            }
            else
            {
                ProcessingInfo.instance.SceneName = BattleStageMgr.m_instance.ActivityTableSon.ReadField_AsString("Normal_Stage_Sence", SceneID);
            }

            // Starting the game happens only after the friend pet, team and scene info above are
            // set, since those are read from ProcessingInfo and this component.
            TreasureNPCMgr.instance.CallSetGameStartInfo(false);

        }
    }
    /// <summary>
    /// Handles the reply to the in-battle check sent at the end of GetAllTeamInfo; any non-OK code
    /// is only logged.
    /// </summary>
    private void CheckIsInBattle_CallBack(int errCode, object result, object userObject)
    {    

        if (errCode != (int)NetErrorCode.APBE_Exception_OK)
        {
            DebugLogger.instance().WriteLog("Battle", LogPriority.CRITICAL, string.Format("CheckIsInBattle_CallBack Server has Error! errorcode = {0}", errCode));
            return;
        }
        string jsnoResult = (string)result;
        if(jsnoResult != string.Empty)
        {
			Dictionary<string, object> newData = Json.Deserialize(jsnoResult) as Dictionary<string, object>;
            IsInBattleGetData = newData["Energy"].ToString();
            // Both values are read as text; Convert.ToInt32 below throws FormatException if
            // GameMoney is not integer text.
            IsInBattleGetData_Money = newData["GameMoney"].ToString();

            int GM = Convert.ToInt32(IsInBattleGetData_Money);
            // The money refund is applied at once and broadcast; energy is only shown in the
            // message raised next.
            if(GM != 0)
            {
                PlayerInfo.instance().PlayerGameMoney += GM;
                Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_GameMoney, PlayerInfo.instance().PlayerGameMoney);
            }
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Is_InBattle);
        }
    }
	/// <summary>
	/// args[0] names the reply and the remaining args carry its payload; each case casts them to
	/// the shapes the request code sends.
	/// </summary>
	private void PetTeamNetWorkProcess(string EventName, params object[] args)
    {
        string EventName_ = (string)args[0];

        switch (EventName_)
        {
            case "GetAllPetInfo":
				// One row per pet: [0] UID, [1] pet ID, [2] level, [3] exp, [6] to [9] elements,
				// and [10]/[12] and [11]/[13] as the pairs passed to GetItemUID for the two equip
				// slots.
				List<List<ulong>> newObj = args[1] as List<List<ulong>>;
				// Every team is recreated with the first row's UID in slot 0 until GetAllTeamInfo
				// overwrites the slots; an empty reply list throws here.
				TeamList.Clear();
				int Uid_ = (int)newObj[0][0];
                for (int i = 0; i < Const.Team_Number; i++)
                {
                    this.TeamList.Add(new Team());
					TeamList[i].PetIndexList[0] = Uid_;
                }
                // Until a line-up is built, UsingTeamData holds only the first row's pet.
                UsedPet newFirstPet = new UsedPet();
				newFirstPet.ID = (int)newObj[0][1];
				newFirstPet.LV = (int)newObj[0][2];
				
				List<PetAttr> newPetAttrList_ = new List<PetAttr>();
				newPetAttrList_.Add((PetAttr)(int)newObj[0][6]);
				newPetAttrList_.Add((PetAttr)(int)newObj[0][7]);
				newPetAttrList_.Add((PetAttr)(int)newObj[0][8]);
				newPetAttrList_.Add((PetAttr)(int)newObj[0][9]);
				newFirstPet.Element_List = newPetAttrList_;

				List<ulong> newEquip_List = new List<ulong>();
				newEquip_List.Add(ItemDataMgr.instance().GetItemUID((int)newObj[0][10] , (int)newObj[0][12]));
				newEquip_List.Add(ItemDataMgr.instance().GetItemUID((int)newObj[0][11] , (int)newObj[0][13]));
				newFirstPet.Equip_List = newEquip_List;
				
				List<UsedPet> newList = new List<UsedPet>(Const.Pet_In_UsedTeam_Number);
				newList.Add(newFirstPet);
				UsingTeamData.Pet_List = newList;
				
				PetDict.Clear();
				this.PetDict = new Dictionary<int, PetData>();
				EquipMap.Clear();
				
				ulong ItemUID0;
				ulong ItemUID1;
				int Tmp_UID;
				foreach(List<ulong> Data in newObj)
                {
					Tmp_UID = (int)Data[0];
					ItemUID0 = ItemDataMgr.instance().GetItemUID((int)Data[10] , (int)Data[12]);
					ItemUID1 = ItemDataMgr.instance().GetItemUID((int)Data[11] , (int)Data[13]);
					// The first row naming an item UID claims it in EquipMap; a later row naming
					// the same UID gets 0 in that slot instead.
					if(EquipMap.ContainsKey(ItemUID0))
                    {
						ItemUID0 = 0;
                    }
                    else
                    {
						EquipMap.Add(ItemUID0 , Tmp_UID);
                        
                    }

					if(EquipMap.ContainsKey(ItemUID1))
                    {
						ItemUID1 = 0;
                    }else{
						EquipMap.Add(ItemUID1 , Tmp_UID);
                    }
					addPetData (Tmp_UID/* UID */, (int)Data[1]/* PetID */, (int)Data[2]/* Pet_LV */,
					            (int)Data[3]/* Exp */, 
					            (PetAttr)(int)Data[6], (PetAttr)(int)Data[7], (PetAttr)(int)Data[8], (PetAttr)(int)Data[9],
					            ItemUID0,ItemUID1);
                }

				// Team info is requested only now because its handler looks pets up in PetDict
				// through SetTeamMember.
				PataponNetwork.instance().Net_GetAllTeamInfo();

                GameObject NewPlayer_UI = GameObject.Find("NewPlayerInfo");


                // && binds tighter than ||, so the story scene loads when the player state is -1
                // and the pet book is loaded, or whenever the NewPlayerInfo object exists.
                if (PlayerInfo.instance().NewPlayerState == -1 && PetBookMgr.instance().LoadComplete || NewPlayer_UI != null)
                {
                    if (NewPlayer_UI != null)
                    {
                        GameObject.DestroyImmediate(NewPlayer_UI);
                    }

                    Singleton<SceneMgrEX>.instance().LoadLevel("NewPlayer_Story");

					PataponNetwork.instance().Net_GetPlayerAttr();
                }

				this.PetDataLoadComplete = true;
                break;

			// Each row holds [0] team index, [1] leader slot and [4] to [6] the member UIDs;
			// SetTeamMember also recomputes each team's ComposeID.
			case "GetAllTeamInfo":
				List<List<object>> newTeamInfo = args[1] as List<List<object>>;
				foreach (List<object> TeamInfo_ in newTeamInfo)
                {
					int TempTeamIndex_ = Convert.ToInt32(TeamInfo_[0]);
					TeamList[TempTeamIndex_].LeaderIndex = Convert.ToInt32(TeamInfo_[1]);
					
					SetTeamMember( TempTeamIndex_ , 0 , Convert.ToInt32(TeamInfo_[4]));
					SetTeamMember( TempTeamIndex_ , 1 , Convert.ToInt32(TeamInfo_[5]));
					SetTeamMember( TempTeamIndex_ , 2 , Convert.ToInt32(TeamInfo_[6]));

					Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Change_Leader, TempTeamIndex_ , TeamList[TempTeamIndex_].LeaderIndex );
                }

                // States 0 through 31 raise the new-player event.
                if (PlayerInfo.instance().NewPlayerState > -1 && PlayerInfo.instance().NewPlayerState < 32 )
                {
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_NewPlayer);
                }


                // Cleared before the check request so the reply handler and event fill them
                // afresh.
                IsInBattleGetData = string.Empty;
                IsInBattleGetData_Money = string.Empty;
                WebServices.Instance.mGameService.checkIsInBattleAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
					
				this.TeamSetDone = true;

                GameObject Tmp_TempLoadingUI = GameObject.Find("LoadingUI");
                if (Tmp_TempLoadingUI != null)
                {
                    // Tells the loading screen, if present, that pets and teams are both loaded.
                    Tmp_TempLoadingUI.GetComponent<TempLoadingUI>().Download_Done();
                }
                break;
			// args[1] to args[4] are UID, ID, level and exp; args[5] to args[8] are unboxed
			// straight to int, so they must be boxed ints.
			case "AddPet":

                Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.PetList, true);


				int newUID = Convert.ToInt32(args[1]);
				int newID = Convert.ToInt32(args[2]);
				int newLV = Convert.ToInt32(args[3]);
				int newExp = Convert.ToInt32(args[4]);
				PetAttr newElement0 = (PetAttr)(int)args[5];
				PetAttr newElement1 = (PetAttr)(int)args[6];
				PetAttr newElement2 = (PetAttr)(int)args[7];
				PetAttr newElement3 = (PetAttr)(int)args[8];
				
				addPetData(newUID 
				                  , newID 
				                  , newLV 
				                  , newExp
				                  , newElement0
				                  , newElement1
				                  , newElement2
				                  , newElement3);
                
                // Marks the species as collected the first time any pet of this ID arrives.
                if (!PetBookMgr.instance().GetPetInCollectionInfo(newID))
                {                    
                    PetBookMgr.instance().SetPetCollectionInfo(newID , true);
                }
				break;

			case "RemovePet":
				// Each UID must exist in PetDict, or removePetData throws.
				List<int> RemoveList = (List<int>) args[1];
				foreach(int RemoveUID in RemoveList)
				{
					removePetData (RemoveUID);
				}
				SellPage.instance.ClearSellPetIDlist();
				Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Update_Pet_Num);
				break;

			case "ReplaceElement":
				// args[1] must be a boxed int UID present in PetDict and args[2] a List<PetAttr>.
				PetDict[(int)args[1]].setElement( (List<PetAttr>) args[2] );

				if(MusicMgr.instance.MusicIsOn())
                {
	                MusicMgr.instance.DownLoadMusic("PW_UI_Godsillchange.mp3",DownLoadMusic, null, false);
                }
				break;

			// After applying the member, WriteTeamPosition(true) writes -1 into the saved slot
			// order of the team in TempTeamID, so the next LoadTeamPosition for that team rebuilds
			// the order.
			case "SetTeamMember":
                int newTeamIndex = Convert.ToInt32(args[1]);
                short newMemberIndex = Convert.ToInt16(args[2]);
				int newPetUID = Convert.ToInt32(args[3]);
				SetTeamMember( newTeamIndex , newMemberIndex , newPetUID );
				WriteTeamPosition(true);
				Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Change_Team , newTeamIndex);

				// The cached TeamPage is reused when present; a destroyed Unity object compares
				// equal to null, so a page recreated after a scene change is found again by name.
				if(!TeamPageComp.ContainsKey(newTeamIndex))
				{
					GameObject TeamPageObj = GameObject.Find("Team" + newTeamIndex.ToString());
					if(TeamPageObj != null)
					{
						TeamPageComp.Add(newTeamIndex , TeamPageObj.GetComponent<TeamPage>());
						TeamPageObj.GetComponent<TeamPage>().UpdatePage();
					}
				}else
				{
					if(TeamPageComp[newTeamIndex] == null)
					{
						GameObject TeamPageObj = GameObject.Find("Team" + newTeamIndex.ToString());
						if(TeamPageObj != null)
						{
							TeamPageComp[newTeamIndex] = TeamPageObj.GetComponent<TeamPage>();
							TeamPageObj.GetComponent<TeamPage>().UpdatePage();
						}
					}else
					{
						TeamPageComp[newTeamIndex].UpdatePage();
					}
				}

				break;

			case "SetPetID":
				int Pet_Index = Convert.ToInt32(args[1]);
				int New_ID = Convert.ToInt32(args[2]);
				PetDict[Pet_Index].setID( New_ID );
				break;

			case "SetPetLV":
				int Pet_Index2 = Convert.ToInt32(args[1]);
				int New_LV = Convert.ToInt32(args[2]);
				PetDict[Pet_Index2].setLV( New_LV );
				break;

			case "SetPetExp":
				int Pet_Index3 = Convert.ToInt32(args[1]);
				int New_Exp = Convert.ToInt32(args[2]);
				PetDict[Pet_Index3].setExp( New_Exp );
				break;

			// The server's leader change also makes that team the current one and reports it as
			// the used team.
			case "SetTeamLeader":
				int TeamIndex = Convert.ToInt32(args[1]);
				int LeaderIndex = Convert.ToInt32(args[2]);
				TeamList[TeamIndex].LeaderIndex = LeaderIndex;
                Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Change_Leader, TeamIndex, LeaderIndex);
				TempTeamID = TeamIndex;
                PataponNetwork.instance().Net_SetUsedTeamIndex(TeamIndex);
                break;

			// args[1] is a boxed int pet UID, args[2] the slot and args[3] a database item id
			// converted to an item UID, where 0 means the slot was emptied.
			case "SetPetEquip":
				int PetUID_ = (int)args[1];
				short SlotIndex_ = Convert.ToInt16(args[2]);
				ulong ItemUID_ = ItemDataMgr.instance().ChangeItemDBIDToUID((int)args[3]);
				// On unequip, the item that was in the slot leaves EquipMap and an unequip event
				// is raised before the slot is overwritten.
				if(ItemUID_ == 0){
					EquipMap.Remove(PetDict[PetUID_].petEquip[(int)SlotIndex_]);

					Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_EquipItem_Change , PetDict[PetUID_].petEquip[(int)SlotIndex_] , false);

				}else{
					// EquipMap.Add throws ArgumentException if this item UID is already mapped.
					EquipMap.Add(ItemUID_ , PetUID_);
				}
				PetDict[PetUID_].petEquip[(int)SlotIndex_] = ItemUID_;
				Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Update_Equip , PetUID_);
				// Closes the loading UI that UpdateEquip opened before sending the request.
				Singleton<LoadingMgr>.instance().CloseLoadingUI();
				break;
        }
    }

	// ====================================  Event =====================================//
	#region Event
	/// <summary>
	/// SendToChange_MemberClick 確認按下成員變更的時候	更新至 TempTeamID
	/// </summary>
	public void UpdateTempTeamIndex(string EventName , params object[] args)
	{
		// args[0] is the team index chosen for editing.
		TempTeamID =  Convert.ToInt32(args[0]);
	}

	/// <summary>
	/// Copies the current team into ListIndex_Member and moves one entry per present type from
	/// ComposeType_Need to ComposeType_InTeam; with Need [17, 20, 20] and member types 20, 17, 5,
	/// Need becomes [20] and InTeam [20, 17]. SetCompose must run first, as it alone fills Need.
	/// </summary>
	public void SelectMemberClick()
	{
		for(int i = 0; i < Const.Pet_In_Team_Number; i++)
		{
            ListIndex_Member[i] = TeamList[TempTeamID].PetIndexList[i];

            if (ListIndex_Member[i] != 0)
            {
                int type = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type", PetDict[ListIndex_Member[i]].ID);
                if (ComposeType_Need.Contains(type))
                {
                    ComposeType_Need.Remove(type);
                    ComposeType_InTeam.Add(type);
                }
            }

		}
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_UpdateComposeInfo);
		
	}

	public void SelectMemberClick(string EventName , params object[] args)
	{
		SelectMemberClick();
	}
	#endregion

	// ====================================  Local =====================================//
	#region Local

	#region Pet
	public void addPetData( int iIdx_,
	                       	int ID, 
	                       	int LV, 
	                       	int Exp,
	                       	PetAttr Element0,
	                       	PetAttr Element1,
	                       	PetAttr Element2,
	                       	PetAttr Element3,
                            ulong Equip0 = 0,
                            ulong Equip1 = 0)
	{

		// new 寵物
		PetData newPet = new PetData();
        // The type is read before the pet is stored so PetTypeNum can be updated afterwards.
        int newPetType = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type", ID);

		// 設定寵物屬性
		newPet.iPetIdx = iIdx_;
		newPet.ID = ID;
		newPet.LV = LV;
		newPet.Exp = Exp;
		// The four elements are appended in order, so element slots 0 to 3 match Element0 to
		// Element3.
		newPet.petElementInfo.Add(Element0);
		newPet.petElementInfo.Add(Element1);
		newPet.petElementInfo.Add(Element2);
		newPet.petElementInfo.Add(Element3);
		newPet.petEquip[0] = Equip0;
		newPet.petEquip[1] = Equip1;
        
		// 更新寵物清單
		PetDict.Add(iIdx_ , newPet);
		
		
		// PetDict.Add above throws if the UID is already present, so in that case neither the UI
		// lists nor PetTypeNum change; null list entries are skipped.
		foreach (PetList LPetList_ in PetList_UI_List)
		{
			if (LPetList_ != null) LPetList_.addPetToList(newPet);
		}

        if (PetTypeNum.ContainsKey(newPetType))
        {
            PetTypeNum[newPetType]++;
        }
        else
        {
            PetTypeNum.Add(newPetType, 1);
        }

        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Update_Pet_Num);
	}

	/// <summary>
	/// SetPetData 填滿寵物清單Grid
	/// </summary>
	/// <param name="GridList">要填滿的Grid</param>
	public void SetAllPetData(PetList GridList)
	{
		// Fills the grid with every pet and registers it once, so later addPetData calls also
		// reach this grid.
		PetData newData;
		foreach(int KeyIndex in PetDict.Keys)
		{
			newData = PetDict[KeyIndex];
			GridList.addPetToList(newData);
		}
		if(!PetList_UI_List.Contains(GridList)) PetList_UI_List.Add(GridList);
	}

	public void SetAllPetData_TeamInfo(PetList GridList)
	{
		// Refreshes ListIndex_Member from the current team before marking which pets are in it.
		SelectMemberClick();
		foreach(int KeyIndex in PetDict.Keys)
		{
			UpdateTeamInfo(KeyIndex , GridList);
		}
		UpdateCostUI();
	}

	/// <summary>
	/// cleanPetList 清除
	/// </summary>
	public void cleanPetList()
	{
		// Only drops the references; the PetList objects themselves are left untouched.
		for (int i = 0; i < PetList_UI_List.Count; i++)
		{
			PetList_UI_List[i] = null;
		}
		PetList_UI_List.Clear();
	}

	/// <summary>
	/// removePetData 移除UID所指的寵物
	/// </summary>
	/// <param name="UID">所要移除的寵物 UID</param>
	public void removePetData( int UID )
	{
        // The type is read while the pet still exists; the count stays in PetTypeNum even at zero,
        // and a UID missing from PetDict throws.
        int newPetType = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type", PetDict[UID].ID);

        PetTypeNum[newPetType]--;
        PetData newData = PetDict[UID];
        // The removal event fires before the pet leaves PetDict, so listeners can still look it
        // up.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_RemovePetUnit , UID );
		PetDict.Remove(UID);

	}

	/// <summary>
	/// UpdatePetLevel 根據UID 更新Level
	/// </summary>
	public void UpdatePetLevel(int UID , int LV)
	{
		// Updates the stored pet first so each registered list reads the new level.
		PetDict[UID].setLV( LV );

        foreach (PetList LPetList_ in PetList_UI_List)
        {
            LPetList_.UpdatePetLevel(UID, PetDict[UID]);
        }
	}

	public void AddPetExp(int UID , int Exp)
	{
		PetDict[UID].addExp(Exp);
	}
	
	/// <summary>
	/// UpdateTeamInfo 告知 Page , 所指的 UID 編號 是否有加入編隊
	/// </summary>
	/// <param name="UID">寵物編號.</param>
	private void UpdateTeamInfo(int UID , PetList SelectedPetList)
	{
		// State 0 marks the pet as in the edited team and 1 as out, the same codes AddPetToTeam
		// uses.
		int newState = 1;
		if(ListIndex_Member.Contains(UID)) newState = 0;
		SelectedPetList.SetTeamInfo( UID , newState , true );
	}

	/// <summary>
	/// Toggles a pet in the edited team: a pet already in a slot is removed unless it is the last
	/// member, otherwise it goes into the first empty slot if the total cost stays within the level
	/// limit. Cost and compose lists are updated along with the grid.
	/// </summary>
	public void AddPetToTeam(int UID , PetList SelectedPetList)
	{
		bool Accent = true;
		int Empty_Index = -1;
		for(int i = 0; i < Const.Pet_In_Team_Number; i++)
		{//check is out or not
            // The first zero slot is remembered during the same pass that looks for the UID.
            if (Empty_Index == -1)
            {
                if (ListIndex_Member[i] == 0)
                {
                    Empty_Index = i;
                }
            }
            

			if(ListIndex_Member[i] == UID)
			{//沒有上陣
                int InCheckTeam = 0;

                foreach (int PetUID_ in ListIndex_Member)
                {
                    if (PetUID_ != 0)
                    {
                        InCheckTeam++;
                    }
                }

                // Removing the only member is refused, so the edited team never becomes empty.
                if (InCheckTeam == 1)
                {
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Pet_AtLeast_One"));
                    return;
                }

				SelectedPetList.SetTeamInfo( UID , 1 , true );
				Accent = false;
                int type = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type", PetDict[ListIndex_Member[i]].ID);

                ListIndex_Member[i] = 0;

                // Moves the removed pet's type back to the needed list only when it had counted
                // toward the chosen compose.
                if (ComposeType_InTeam.Contains(type))
                {
                    ComposeType_InTeam.Remove(type);
                    ComposeType_Need.Add(type);
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_UpdateComposeInfo);
                }

				UpdateCostUI();
				break;
			}
		}

		if(Accent)
		{//在陣上 , 求數量是否超出
			if(Empty_Index != -1)
			{//可以加入
                // The pet is placed first so the cost loop includes it, and the slot is reset to 0
                // if the limit is exceeded; with a limit of 30 and members costing 12 and 10,
                // adding a pet costing 9 gives 31 and is refused.
                ListIndex_Member[Empty_Index] = UID;

                int Total_Cost = 0;
                foreach (int PetUID in ListIndex_Member)
                {
                    if (PetUID != 0)
                    {
                        Total_Cost += EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Cast", PetDict[PetUID].ID);
                    }
                }

				// Strictly greater, so a total equal to the Play_control value for the player's
				// level is accepted.
				if (Total_Cost > EntityManager.Instance.ExpCostTable.ReadField_AsInt("Play_control", PlayerInfo.instance().PlayerLevel))
				{
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Pet_Control_Not_Enough"));
                    ListIndex_Member[Empty_Index] = 0;
					return;
				}

                int type = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type", PetDict[UID].ID);

                if (ComposeType_Need.Contains(type))
                {
                    ComposeType_Need.Remove(type);
                    ComposeType_InTeam.Add(type);
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_UpdateComposeInfo);
                }


				SelectedPetList.SetTeamInfo( UID , 0 , true );
				UpdateCostUI();
			}else
			{//在陣上已滿 , 不可加入
				Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Pet_TeamFull"));//"寵物已經超過數量了"
			}
		}
	}

	/// <summary>
	/// Sums costs of the saved team in TeamList, not the edited copy; Limit 0 uses the level table
	/// and any other value is the limit itself, and a total equal to the limit is not over.
	/// </summary>
	public bool OverCost(int Limit = 0)
	{
		int Total_Cost = 0;
		for(int i = 0; i < Const.Pet_In_Team_Number; i++)
		{
			int PetUID = TeamList[TempTeamID].PetIndexList[i] ;
			if(PetUID != 0)
			{
				Total_Cost += EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Cast", PetDict[PetUID].ID);
			}
		}
		if(Limit == 0)
		{
			return (Total_Cost > EntityManager.Instance.ExpCostTable.ReadField_AsInt("Play_control", PlayerInfo.instance().PlayerLevel) );
		}
		else
		{
			return (Total_Cost > Limit );
		}
	}

	/// <summary>
	/// Shows the edited team's total cost against the level limit, for example "22/30";
	/// GameObject.Find returning null for the label name makes the GetComponent call throw.
	/// </summary>
	void UpdateCostUI()
	{
        int Total_Cost = 0;

		if(CostUI == null)
		{
			CostUI = GameObject.Find("Label_Cost_ChangeMember").GetComponent<UILabel>();
		}

        foreach(int UID in ListIndex_Member)
        {//計算Cost
            if (UID != 0)
		    {
			    Total_Cost += EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Cast", PetDict[UID].ID);
		    }
        }

        CostUI.text = Total_Cost.ToString() + "/" + EntityManager.Instance.ExpCostTable.ReadField_AsInt("Play_control", PlayerInfo.instance().PlayerLevel).ToString();
	}
	#endregion

	/// <summary>
	/// 確認隊伍是否有變更
	/// 若有變更 , 送至 Server 做更改的動作
	/// 若隊長更改也是到這裡更改
	/// </summary>
	public void UpdateTeam()
	{
		List<int> IndexList = new List<int>();
		// This makes IndexList the same list as ListIndex_Member, not a copy.
		IndexList = ListIndex_Member;
		// Sized for three members; the loop below indexes it up to Pet_In_Team_Number.
		int[] needUpdateorNot = new int[3];

		for(int i = 0; i < Const.Pet_In_Team_Number ; i++)
		{
			needUpdateorNot[i] = TeamList[TempTeamID].PetIndexList[i];
			// Each entry ends equal to ListIndex_Member at that slot, so the request always
			// carries the whole edited team.
			if( TeamList[TempTeamID].PetIndexList[i] != IndexList[i] ){//編線上陣寵物與Create 的陣型列表不同acc
				needUpdateorNot[i] = IndexList[i];
			}
        }


        PataponNetwork.instance().Net_SetTeamMember(	TempTeamID, 
                                                        GetLeaderIndex(), 
                                                        needUpdateorNot[0],
															needUpdateorNot[1], 
															needUpdateorNot[2]);

		
        // The edited team also becomes the used team on the server.
        PataponNetwork.instance().Net_SetUsedTeamIndex( TempTeamID );
	}

	public void SetFriendPetData()
	{

        // ProcessingInfo.PetUID must be negative here: -1 selects index 0 and -3 index 2; element
        // info is shared with the list entry, not copied.
        FriendPetData friend = FriendPetDataList[-ProcessingInfo.instance.PetUID-1];
        FriendPet.ID			= friend.ID;
        FriendPet.iPetIdx       = ProcessingInfo.instance.PetUID;
        FriendPet.LV			= friend.LV;
        FriendPet.petElementInfo = friend.petElementInfo;
        FriendPet.petEquip[0] = friend.petEquip[0];
        FriendPet.petEquip[1] = friend.petEquip[1];
        SelectedFriendID		= friend.PlayerID;

		// Marks the friend as used after the pet data is taken over.
		FriendDataMgr.instance().SetFriendUsed(friend.PlayerID);
	}

    public FriendPetData GetFriendPetBattleData()
    {
        // Same negative-UID mapping as SetFriendPetData, with a bounds check so a non-negative or
        // too large index returns null.
        int  idx = -ProcessingInfo.instance.PetUID-1;
        if(FriendPetDataList.Count > idx && idx >= 0)
        {
            return FriendPetDataList[idx];
        }
        return null;
    }

	/// <summary>
	/// The element and equip lists are kept by reference, so later changes to the caller's lists
	/// show through FriendPet; iPetIdx is left as it was.
	/// </summary>
	public void SetFriendPetData(int PlayerID , int PetID , int PetLV , List<PetAttr> PetElementInfo , List<ulong> Equip_List)
	{
		FriendPet.ID			= PetID;
		FriendPet.LV			= PetLV;
		FriendPet.petElementInfo	= PetElementInfo;
		FriendPet.petEquip 		= Equip_List;
		
		SelectedFriendID		= PlayerID;
		
	}
	public int GetTeammateID()
	{
		return SelectedFriendID;
	}

	/// <summary>
	/// Builds the used line-up in plain slot order with the friend pet appended as Index 3 and
	/// leader; unlike SetUsedTeamID it neither sorts by job, finds a compose nor saves the order.
	/// </summary>
	public void InitUsedTeam()
	{
		TempTeamID = PlayerInfo.instance().TeamID;
		
		int PetUID_;
		List<UsedPet> newUsedPet_List = new List<UsedPet>(Const.Pet_In_UsedTeam_Number);
        for (int Index = 0; Index < Const.Pet_In_Team_Number ;++Index)
        {
			UsedPet newUsedPet = new UsedPet();
			
			PetUID_ = TeamList[TempTeamID].PetIndexList[Index];
			if(PetUID_ == 0)
            {
				newUsedPet.ID = 0;
                newUsedPet.LV = 0;
				newUsedPet.IsLeader = false;
            }
            else
            {
				newUsedPet.ID = PetDict[PetUID_].ID;

				newUsedPet.LV = PetDict[PetUID_].LV;
				newUsedPet.Element_List = PetDict[PetUID_].petElementInfo;
				newUsedPet.Equip_List = PetDict[PetUID_].petEquip;
				newUsedPet.IsLeader = ( TeamList[TempTeamID].LeaderIndex == Index);
            }
			newUsedPet.Index = Index;
			newUsedPet_List.Add( newUsedPet );

		}
		FPData.ID = FriendPet.ID;
		FPData.LV = FriendPet.LV;
		FPData.Element_List = FriendPet.petElementInfo;
		FPData.Equip_List = FriendPet.petEquip;
		FPData.Index = 3;
		FPData.IsLeader = true;
		newUsedPet_List.Add( FPData );
		
		UsingTeamData.Pet_List = newUsedPet_List;
		
	}

	/// <summary>
	/// SetUsedTeamID 設置我方隊伍
	/// </summary>
	/// <param name="ID">隊伍位置 0 / 1 / 2</param>
	/// <param name="IsPk">判斷此位置是否為PK.</param>
	public void SetUsedTeamID( int ID = -1 , bool IsPk = false )
	{
		// A given ID is also stored as the player's team, while -1 means use the player's current
		// team.
		if(ID != -1)
            TempTeamID = PlayerInfo.instance().TeamID = ID;
        else                                                //如果為-1
			TempTeamID = ID = PlayerInfo.instance().TeamID;

        
        PataponNetwork.instance().Net_SetUsedTeamIndex(TempTeamID);

        
		int WinsTeamType = 0;
		bool IsInsert;
        int PetUID_ = 0;
		List<UsedPet> newUsedPet_List = new List<UsedPet>(Const.Pet_In_UsedTeam_Number);
		List<int> newComposeList = new List<int>();
        // Empty slots are appended in place; each occupied slot is inserted before the first entry
        // with a higher Pet_Job, or with the same job and a lower ID. The scan stops at an empty
        // entry, so pets after an empty slot are appended.
        for (int Index = 0; Index < Const.Pet_In_Team_Number; ++Index)
        {
			UsedPet newUsedPet = new UsedPet();
			
			// For slots X (job 2, ID 10), Y (job 1, ID 5) and Z (job 2, ID 12) the list grows [X],
			// then [Y, X], then [Y, Z, X].
			PetUID_ = TeamList[ID].PetIndexList[Index];
			newUsedPet.Index = Index;
			if (PetUID_ == 0)
            {
				newUsedPet.ID = 0;
                newUsedPet.LV = 0;
				newUsedPet.IsLeader = false;
				
				newUsedPet_List.Add(newUsedPet);
				newComposeList.Add(0);
            }
            else
            {
				newUsedPet.ID = PetDict[PetUID_].ID;

				newUsedPet.LV = PetDict[PetUID_].LV;
				newUsedPet.Element_List = PetDict[PetUID_].petElementInfo;
				newUsedPet.Equip_List = PetDict[PetUID_].petEquip;
				newUsedPet.IsLeader = ( TeamList[ID].LeaderIndex == Index);
				
				// Compose types are collected in slot order with 0 for empty slots, so any empty
				// slot later makes the compose -1.
				newComposeList.Add(EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type" , newUsedPet.ID));
				WinsTeamType = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job" , newUsedPet.ID);
				IsInsert = false;
				for (int i = 0; i < newUsedPet_List.Count; ++i)
				{
					if (newUsedPet_List[i].ID == 0) break;
					int temp = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", newUsedPet_List[i].ID);
					if (WinsTeamType < temp || WinsTeamType == temp && newUsedPet.ID > newUsedPet_List[i].ID )
					{
						newUsedPet_List.Insert(i , newUsedPet);
						IsInsert = true;
						break;
					}
				}
				if(!IsInsert) newUsedPet_List.Add(newUsedPet);
            }
		}
		IsInsert = false;
		// In PK mode the friend entry is cleared and appended at the end instead of taking part in
		// the job sort.
		if(IsPk)	//不插入副官在內
        {
			FPData.ID = 0;
			FPData.LV = 0;
			FPData.IsLeader = false;
        }
		else
        {
			FPData.ID = FriendPet.ID;
			FPData.LV = FriendPet.LV;
			FPData.Element_List = FriendPet.petElementInfo;
			FPData.Equip_List = FriendPet.petEquip;
			FPData.Index = 3;
			FPData.IsLeader = true;

			// The friend pet is placed with the same job and ID ordering as the team pets.
			WinsTeamType = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job" , FPData.ID);
			for (int i = 0; i < newUsedPet_List.Count; ++i)
			{
				if (newUsedPet_List[i].ID == 0) break;
				int temp = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", newUsedPet_List[i].ID);
				if (WinsTeamType < temp || WinsTeamType == temp && FPData.ID > newUsedPet_List[i].ID )
				{
					newUsedPet_List.Insert(i , FPData);
					IsInsert = true;
					break;
				}
			}
        }
		if(IsInsert == false) newUsedPet_List.Add(FPData);

		UsingTeamData.Pet_List = newUsedPet_List;
		
		// FindCompositeID sorts newComposeList in place; the saved order written next comes from
		// each entry's Index.
		FindCompositeID( newComposeList );
		WriteTeamPosition();
	}

	public void SetPKTeamID(int AccountID = 0)
	{
		PkTeamData.Pet_List.Clear();
		// An AccountID of 0 or the player's own id builds the line-up from the player's current
		// team and copies the current compose id.
		if(AccountID == 0 || AccountID == PlayerInfo.instance().AccountID)
        {
            InitUsedTeam();
            foreach (UsedPet SelfPet_ in UsingTeamData.Pet_List)
            {
                if (SelfPet_.ID != 0)
                {
                    PkTeamData.Pet_List.Add(SelfPet_);
                }
            }
			ProcessingInfo.instance.PK_CompositeID = ProcessingInfo.instance.CompositeID;
        }
        else
        {
			List<int> newComposeList = new List<int>(Const.Pet_In_Team_Number);
            foreach (PetData PkPet_ in PKTeamInfo.instance().GetPetTeamInfoByAccountID(AccountID).Values)
            {
				UsedPet newUsedPetData = new UsedPet();
                newUsedPetData.ID = PkPet_.ID;
                newUsedPetData.LV = PkPet_.LV;
				newUsedPetData.Equip_List = PkPet_.petEquip;
				newUsedPetData.IsLeader = false;
				PkTeamData.Pet_List.Add(newUsedPetData);
				newComposeList.Add(EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type" , PkPet_.ID));
            }
			// A compose id is looked up only when the opponent has exactly three pets, using the
			// "_0" key; with any other count PK_CompositeID keeps its previous value.
			if(newComposeList.Count == 3)
            {//組合技
				newComposeList.Sort();
				string newKey = newComposeList[0].ToString() + "_" + newComposeList[1].ToString() + "_" + newComposeList[2].ToString() + "_0";
				if(PetTeamManager.instance.TeamSetData.ContainsKey(newKey))
                {
					ProcessingInfo.instance.PK_CompositeID = PetTeamManager.instance.TeamSetData[newKey];
                }
                else
                {
					ProcessingInfo.instance.PK_CompositeID = 0;
                }
            }
        }
        // Reversed after either branch, so both own and opponent data end in the same orientation.
        PkTeamData.Pet_List.Reverse();  //把寵物陣型初始化為我方方陣.
    }

	/// <summary>
	/// Any 0 in the list, meaning an empty slot, gives -1; otherwise the sorted key is tried with
	/// the friend pet's Pet_Type as fourth part, then with "0", then -1. Types 28, 17, 20 with
	/// friend type 203 try "17_20_28_203" and then "17_20_28_0"; the list is sorted in place.
	/// </summary>
	void FindCompositeID(List<int> ComposeList)
    {
		ProcessingInfo.instance.CompositeID = TeamList[TempTeamID].ComposeID;
		if(!ComposeList.Contains(0))
        {
            ComposeList.Sort();
            string newKey = ComposeList[0].ToString() + "_" + ComposeList[1].ToString() + "_" + ComposeList[2].ToString()+"_";
            if (FriendPet.ID != 0)
            {
                string newKey1 = newKey + EntityManager.Instance.PetTable.ReadField_AsString("Pet_Type", FriendPet.ID);
                if (TeamSetData.ContainsKey(newKey1))
                {
                    ProcessingInfo.instance.CompositeID = TeamSetData[newKey1];
                }
                else if (TeamSetData.ContainsKey(newKey + "0"))
                {
                    ProcessingInfo.instance.CompositeID = TeamSetData[newKey + "0"];
                }
                else
                {
                    ProcessingInfo.instance.CompositeID = -1;
                }
            }
            else if (TeamSetData.ContainsKey(newKey + "0"))
            {
                ProcessingInfo.instance.CompositeID = TeamSetData[newKey + "0"];
            }
            else
            {
                ProcessingInfo.instance.CompositeID  = -1;
            }
        }
        else
        {
			ProcessingInfo.instance.CompositeID = -1;
        }

    }

    /// <summary>
    /// Rebuilds the used line-up from the saved "T{team}_{i}" keys; a saved 3 is the friend pet,
    /// any other value is a team slot, and a missing key or -1 falls back to SetUsedTeamID, which
    /// rebuilds and saves a sorted order.
    /// </summary>
    public void LoadTeamPosition()
    {
		UsingTeamData.Pet_List.Clear();
		int newValue;
		int newPetUID;
		
		string newKewString;
		
		List<int> newComposeList = new List<int>();

		TempTeamID = PlayerInfo.instance().TeamID;
		
        for (int i = 0; i < Const.Pet_In_UsedTeam_Number; i++)
        {
			newKewString = "T" + TempTeamID.ToString() + "_" + i.ToString();
			if(ClientSaveFile.instance().HasKey(newKewString))
            { 
				newValue = ClientSaveFile.instance().GetInt(newKewString);
				if(newValue != -1)
				{
					UsedPet newUsedPet = new UsedPet();
					if(newValue != 3)
					{
						// Saved values other than 3 must be valid PetIndexList indexes of the
						// current team.
						newPetUID = TeamList[TempTeamID].PetIndexList[ newValue ];
						if(newPetUID == 0){
							newUsedPet.ID = 0;
							newUsedPet.LV = 0;
							newUsedPet.IsLeader = false;
							newComposeList.Add(0);
						}
						else
						{
							newUsedPet.ID = PetDict[newPetUID].ID;

							newUsedPet.LV = PetDict[newPetUID].LV;
							newUsedPet.Element_List = PetDict[newPetUID].petElementInfo;
							newUsedPet.Equip_List = PetDict[newPetUID].petEquip;
							newUsedPet.IsLeader = ( TeamList[TempTeamID].LeaderIndex == newValue);
							newComposeList.Add(EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type" , newUsedPet.ID));
						}
					}else
					{
						newUsedPet.ID = FriendPet.ID;
						newUsedPet.LV = FriendPet.LV;
						newUsedPet.Element_List = FriendPet.petElementInfo;
						newUsedPet.Equip_List = FriendPet.petEquip;
						newUsedPet.IsLeader = true;
					}
					newUsedPet.Index = newValue;
					UsingTeamData.Pet_List.Add(newUsedPet);
				}else
				{
					this.SetUsedTeamID();
					return;
				}
            }else
            {
				this.SetUsedTeamID();
				return;
            }
        }

		// Only reached when every saved slot key was present and not -1.
		FindCompositeID( newComposeList );
		WriteTeamPosition();
	}
	/// <summary>
	/// PositionList gives team slot indexes in display order with 3 for the friend pet; the result
	/// is saved, but the compose id is not recomputed.
	/// </summary>
	public void SetTeamPosition(List<int> PositionList)
    {
		List<UsedPet> newUsedPet_List = new List<UsedPet>(Const.Pet_In_UsedTeam_Number);
		
		int PetUID_;
		foreach(int newPosition in PositionList)
		{
			UsedPet newUsedPet = new UsedPet();
			if(newPosition != 3)
			{
				PetUID_ = TeamList[TempTeamID].PetIndexList[newPosition];
				if(PetUID_ == 0)
				{
					newUsedPet.ID = 0;
					newUsedPet.LV = 0;
					newUsedPet.IsLeader = false;
				}
				else
				{
					newUsedPet.ID = PetDict[PetUID_].ID;
					
					newUsedPet.LV = PetDict[PetUID_].LV;
					newUsedPet.Element_List = PetDict[PetUID_].petElementInfo;
					newUsedPet.Equip_List = PetDict[PetUID_].petEquip;
					newUsedPet.IsLeader = ( TeamList[TempTeamID].LeaderIndex == newPosition);
				}
			}
			else
			{
				newUsedPet.ID = FriendPet.ID;
				newUsedPet.LV = FriendPet.LV;
				newUsedPet.Element_List = FriendPet.petElementInfo;
				newUsedPet.Equip_List = FriendPet.petEquip;
				newUsedPet.IsLeader = true;
			}
			newUsedPet.Index = newPosition;
			newUsedPet_List.Add( newUsedPet );
		}

		UsingTeamData.Pet_List	= newUsedPet_List;
		WriteTeamPosition();
	}

	/// <summary>
	/// With clear set, every slot key of the team in TempTeamID becomes -1, which makes
	/// LoadTeamPosition rebuild; otherwise TempTeamID is reset to the player's team and each
	/// entry's Index is written, so entries with Index 2, 0, 3, 1 on team 1 give T1_0=2, T1_1=0,
	/// T1_2=3, T1_3=1.
	/// </summary>
	void WriteTeamPosition(bool clear = false)
	{
		if(clear == true)
		{
			for(int i = 0; i < Const.Pet_In_UsedTeam_Number; i++)
			{
				ClientSaveFile.instance().SetInt("T" + TempTeamID.ToString() + "_" + i.ToString() , -1);
			}
		}else
		{
            TempTeamID = PlayerInfo.instance().TeamID;
            for (int i = 0; i < UsingTeamData.Pet_List.Count; i++)
			{
				ClientSaveFile.instance().SetInt("T" + TempTeamID.ToString() + "_" + i.ToString() , UsingTeamData.Pet_List[i].Index);
			}
		}
		// Flushes the values set above to the save file.
		ClientSaveFile.instance().Save();
	}
	
	/// <summary>
	/// 更新寵物身上的裝備
	/// </summary>
	/// <param name="ItemUID">裝備UID</param>
	/// <param name="PUID">寵物ＵＩＤ</param>
	public void UpdateEquip(ulong ItemUID , int PUID = 0)
	{
		// A non-zero PUID also becomes the ProcessingInfo pet UID that the rest of the method
		// works on.
		if( PUID != 0)
		{
			ProcessingInfo.instance.PetUID = PUID;
	    }
        // Item UID 0 and items mapped in EquipMap to a different pet are refused before any
        // request.
        if (ItemUID == 0 || (EquipMap.ContainsKey(ItemUID) && EquipMap[ItemUID] != ProcessingInfo.instance.PetUID))
        {
            Debug.Log("return " + (EquipMap.ContainsKey(ItemUID) ? EquipMap[ItemUID].ToString() : "-") + " " + ProcessingInfo.instance.PetUID.ToString());
            return;
        }
		// The loading UI opens here; every refusal below closes it, and on a sent request the
		// SetPetEquip reply closes it.
		Singleton<LoadingMgr>.instance().OpenLoadingUI();
		int Index = -1;
		int EmptyIndex= -1;

		int PetUID_ = ProcessingInfo.instance.PetUID;

        int PetJob = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", PetDict[PetUID_].ID);
        int EquipJob = EntityManager.Instance.EquipTable.ReadField_AsInt("Equip_App_Profession", ItemDataMgr.instance().GetItemIDByItemUID(ItemUID));

        // The item's Equip_App_Profession must equal the pet's Pet_Job unless it is 5.
        if (PetJob != EquipJob && EquipJob != 5)
        {
            Singleton<LoadingMgr>.instance().CloseLoadingUI();
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Pet_EquipNotCompare"));
            return;
        }


		// An item already in a slot is found first, which turns the call into an unequip of that
		// slot; otherwise the first empty slot is used.
		for(int i = 0; i < Const.Item_In_Team_Number; i++)
		{
			if(ItemUID == PetDict[PetUID_].petEquip[i])
			{
				Index = i;
				break;
			}else if(PetDict[PetUID_].petEquip[i] == 0 &&  EmptyIndex == -1)
			{
				EmptyIndex = i;
			}
		}
		if(Index != -1)
		{
			// Item ids of 0 request removal; the reply then takes the item out of EquipMap.
			PataponNetwork.instance().Pet_SetEquipment(PetUID_ , Index , 0 , 0);
		}else if(EmptyIndex != -1)
		{
			PataponNetwork.instance().Pet_SetEquipment(PetUID_ , EmptyIndex ,  ItemDataMgr.instance().GetIDByItemUID(ItemUID) , ItemDataMgr.instance().GetItemIDByItemUID(ItemUID));
		}else
		{
			Singleton<LoadingMgr>.instance().CloseLoadingUI();
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Pet_EquipFull"));
		}
	}

	public int GetPetInListIndex(int Index)
	{
		return TeamList[TempTeamID].PetIndexList[Index];
	}

	public int GetLeaderIndex()
	{
		return TeamList[TempTeamID].LeaderIndex;
	}

	/// <summary>
	/// A team slot with UID 0, or slot 3 without a friend pet, falls through to the empty icon.
	/// </summary>
	public string GetSpriteName(int TeamIndex , int Index)
    {
		// Slot 3 is the friend pet. If no friend pet is set, it gets the empty-slot icon.
		if(Index == 3 && FriendPet.ID != 0)
		{
			return EntityManager.Instance.PetTable.ReadField_AsString("Icon" , FriendPet.ID);
		}else if(Index != 3)
		{
            int PetUID_ = TeamList[TeamIndex].PetIndexList[Index];
            if(PetUID_ != 0)
            {
                return EntityManager.Instance.PetTable.ReadField_AsString("Icon" , PetDict[PetUID_].ID);
            
            }
		}
		return "Icon_Normal";
    }
	public int GetUsingTeamPetLV(int TeamIndex , int Index)
    {
		// Slot 3 reads the friend pet regardless of TeamIndex; an empty team slot gives level 0.
		if (Index == 3)
		{
			return FriendPet.LV;
		}
		else
		{
            int PetUID_ = TeamList[TeamIndex].PetIndexList[Index];
            if(PetUID_ != 0)
            {
                return PetDict[PetUID_].LV;
            }
            return 0;

		}
    }
	public int GetUsingTeamPetID(int TeamIndex , int Index)
    {
		// Slot 3 reads the friend pet regardless of TeamIndex; an empty team slot gives ID 0.
		if (Index == 3)
		{
			return FriendPet.ID;
		}
		else
		{
            int PetUID_ = TeamList[TeamIndex].PetIndexList[Index];
            if(PetUID_ != 0)
            {
                return PetDict[PetUID_].ID;
            }
            return 0;
		}
    }

	/// <summary>
	/// Counts members up to the first empty slot and moves the leader by AddValue within that
	/// count; only a request is sent, and TeamList changes when the SetTeamLeader reply arrives.
	/// </summary>
	public void Update_LeaderIndex( int AddValue = 0)
	{
		int PetCount = 0;	//角色數量
		foreach(int i in TeamList[TempTeamID].PetIndexList)
		{
            if (i == 0)
            {
                break;
            }
			PetCount++;
		}
        if (PetCount == 0)
            return;

		int LeaderIndex = TeamList[TempTeamID].LeaderIndex + AddValue;		//要更動的隊長
		// Adding PetCount keeps a step back non-negative: leader 0 with AddValue -1 and 3 pets
		// gives (-1 + 3) % 3 = 2.
		LeaderIndex = (LeaderIndex + PetCount) % PetCount;	//變換隊長是由前面推後面
		PataponNetwork.instance().Net_SetTeamLeader( TempTeamID , LeaderIndex );
	}

	/// <summary>
	/// Set隊伍中的成員編號
	/// </summary>
	/// <param name="TeamIndex">隊伍編號</param>
	/// <param name="MemberIndex">其中的第幾個成員</param>
	/// <param name="PetUID">成員的UID</param>
	public void SetTeamMember( int TeamIndex , int MemberIndex , int PetUID )
	{
		// Setting the same UID returns early, leaving ComposeID and ProcessingInfo unchanged.
		if(TeamList[TeamIndex].PetIndexList[MemberIndex] == PetUID)
        {
			return;
        }
        TeamList[TeamIndex].PetIndexList[MemberIndex] = PetUID;
		
		// A team with any empty slot has no combination, and ProcessingInfo is not touched in that
		// case.
		if(TeamList[TeamIndex].PetIndexList.Contains(0))
        {
            TeamList[TeamIndex].ComposeID = -1;
            return;
        }

		List<int> newList = new List<int>();
		// All three member UIDs must exist in PetDict for these lookups.
		newList.Add(EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type" , PetDict[TeamList[TeamIndex].PetIndexList[0]].ID));
		newList.Add(EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type" , PetDict[TeamList[TeamIndex].PetIndexList[1]].ID));
		newList.Add(EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type" , PetDict[TeamList[TeamIndex].PetIndexList[2]].ID));

		newList.Sort();
		string[] val = new string[]
						{
							newList[0].ToString(),
							"_",
							newList[1].ToString(),
							"_",
							newList[2].ToString(),
							"_0"
						};
		// Builds the sorted types with "_0", so only combinations without a Pet_Type4 can match.
		string key = val[0] + val[1] + val[2] + val[3] + val[4] + val[5];

		if(TeamSetData.ContainsKey(key))
        {
			// Both the team and the current processing info get the result.
			ProcessingInfo.instance.CompositeID = TeamList[TeamIndex].ComposeID = TeamSetData[key];
        }
        else
        {
			ProcessingInfo.instance.CompositeID = TeamList[TeamIndex].ComposeID = -1;
        }

	}

	/// <summary>
	/// Returns the stat bonus from equipment, not the total: each stat is flat bonus plus (base
	/// plus flat bonus) times percent over 100, rounded up. A base HP of 1000, flat HP 50 and HP%
	/// 10 give 50 + 1050 * 10 / 100 = 155.
	/// </summary>
	public Dictionary<string, int> GetEquipValue(int UID, ulong NewItemUID = 0)
	{
		int ID = 0;
		int LV = 0;

		// Positive UIDs read an owned pet; others map to friend index -UID - 1, so UID -1 is index
		// 0.
		if(UID > 0)
		{
			PetData newData = instance.PetDict[UID];

			ID = newData.ID;
			LV = newData.LV;
		}else
		{
			FriendPetData newData = instance.FriendPetDataList[-UID - 1];

			ID = newData.ID;
			LV = newData.LV;
		}

		// Copies the equip list so the preview swap below never changes the pet's own slots.
		List<ulong> Equip_List = new List<ulong>( ( UID > 0) ? instance.PetDict[UID].petEquip : instance.FriendPetDataList[-UID - 1].petEquip );
		// Previews a swap by dropping the first occurrence of ProcessingInfo.ItemUID and adding
		// the new item.
		if(NewItemUID != 0)
        {
			Equip_List.Remove(ProcessingInfo.instance.ItemUID);
			Equip_List.Add(NewItemUID);
        }
		Dictionary<string , int> returnValue = new Dictionary<string, int> ();
		int newHP = 0;
		int newHeal = 0;
		int newDamage = 0;
		int newDef = 0;
		int newHPPercent = 0;
		int newHealPercent = 0;
		int newDamagePercent = 0;
		int newDefPercent = 0;
		//爆擊
		float newCritPercent = 0;
		//抗暴擊
		float newTCritPercent = 0;
		int newCritPercentPercent = 0;
		int newTCritPercentPercent = 0;


		// Base stats are read from the per-level tables by the pet's level and ID.
		int NewHP = EntityManager.getTableKeyValue("Pet_HP", LV, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Hp", ID), ID);
		int NewHeal = EntityManager.getTableKeyValue("Pet_Heal", LV, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Heal", ID), ID);
		int NewDamage = EntityManager.getTableKeyValue("Pet_Damage", LV, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Damage", ID), ID);
		int NewDefense = EntityManager.getTableKeyValue("Pet_Defense", LV, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Defense", ID), ID);
		//爆擊
		float NewCrit = EntityManager.getTableKeyValue("Pet_Crit", LV, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Crit", ID), ID);
		//抗暴擊
		float NewResist_Crit = EntityManager.getTableKeyValue("Pet_Resist_Crit", LV, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Resist_Crit", ID), ID);
        foreach(ulong UID_ in Equip_List)
        {
            if (UID_ == 0)
                continue;

            // Empty slots and UIDs without item data add nothing.
            CItemData newItem = ItemDataMgr.instance().GetItemDataByItemUID(UID_);
            if (newItem == null)
                continue;

            int newItemID = (int)newItem.Get("ItemID");
            List<KeyValuePair<string, string>> newDict = ItemMgr.instance().GetStrengthType(newItemID);
            int SkillV1 = Convert.ToInt32(newItem.Get("StrengthValue1").ToString());                     //技能1屬性&值之連結.
            int SkillV2 = Convert.ToInt32(newItem.Get("StrengthValue2").ToString());                     //技能2屬性&值之連結.

            foreach (int Se1_ID in ItemDataMgr.instance().GetItemDataByItemUID(UID_).GetAddition())
            {
                // Addition ids of zero or below are skipped; each remaining one adds its Se1 value
                // to a flat or percent total by its property name.
                if (Se1_ID <= 0)
                    continue;

                string Se1_Property = ItemDataMgr.instance().Sepower.ReadField_AsString("Se1_Property", Se1_ID);
                int Se1_Value = ItemDataMgr.instance().Sepower.ReadField_AsInt("Se1_value", Se1_ID);

                switch (Se1_Property)
                {
                    case "HP":
                        newHP += Se1_Value;
                        break;
                    case "HP%":
                        newHPPercent += Se1_Value;
                        break;

                    case "HEAL":
                        newHeal += Se1_Value;
                        break;
                    case "HEAL%":
                        newHealPercent += Se1_Value;
                        break;

                    case "ATK":
                        newDamage += Se1_Value;
                        break;
                    case "ATK%":
                        newDamagePercent += Se1_Value;
                        break;

                    case "DEF":
                        newDef += Se1_Value;
                        break;
                    case "DEF%":
                        newDefPercent += Se1_Value;
                        break;

                    case "CRI":
                        newCritPercent += Se1_Value;
                        break;
                    case "UNCRI":
                        newTCritPercent += Se1_Value;
                        break;
                }

            }
            int Count = 0;
            int BaseValue;
            int SkillEquipValue;
            string EquipUpgradeType;
            // Only the first two strength entries count: the first adds StrengthValue1 and the
            // second StrengthValue2 to the number after the first ';' in the entry value, so
            // "...;15" with StrengthValue1 of 3 adds 18.
            foreach (KeyValuePair<string, string> newPair in newDict)
            {

                BaseValue = SkillV1;
                if (Count == 1)
                {
                    BaseValue = SkillV2;
                }
                else if (Count > 1)
                {
                    break;
                }
                // A value with no ';' makes the [1] index throw IndexOutOfRangeException.
                SkillEquipValue = Convert.ToInt32(newPair.Value.Split(';')[1]) + BaseValue;
                EquipUpgradeType = newPair.Key;
                Count++;
                switch (EquipUpgradeType)
                {
                    case "Equip_Function_Atk":
                        newDamage += SkillEquipValue;
                        break;

                    case "Equip_Function_Def":
                        newDef += SkillEquipValue;
                        break;

                    case "Equip_Function_MaxHp":
                        newHP += SkillEquipValue;
                        break;

                    case "Equip_Function_Cure":
                        newHeal += SkillEquipValue;
                        break;
                    //爆擊
                    case "Equip_Function_Cri":
                        newCritPercent += SkillEquipValue;
                        break;
                    case "Equip_Function_Uncri":
                        newTCritPercent += SkillEquipValue;
                        break;


                }
            }
        }
		
		returnValue.Add("HP",			Convert.ToInt32(Math.Ceiling( newHP		+ (NewHP		+ newHP		) * newHPPercent	/ 100f)));
		returnValue.Add("Heal",		Convert.ToInt32(Math.Ceiling( newHeal		+ (NewHeal		+ newHeal	) * newHealPercent	/ 100f)));
		returnValue.Add("Damage",	Convert.ToInt32(Math.Ceiling( newDamage	+ (NewDamage	+ newDamage	) * newDamagePercent	/ 100f)));
		returnValue.Add("Defense",	Convert.ToInt32(Math.Ceiling( newDef		+ (NewDefense	+ newDef	) * newDefPercent	/ 100f)));
		//爆擊
		returnValue.Add("Crit",		Convert.ToInt32(Math.Ceiling( newCritPercent + (NewCrit + newCritPercent) * newCritPercentPercent / 100f)));
		returnValue.Add("Resist_Crit",	Convert.ToInt32(Math.Ceiling( newTCritPercent + (NewResist_Crit + newTCritPercent) * newTCritPercentPercent / 100f)));
		return returnValue;
	}

    /// <summary>
    /// Each pet ID appears once, in the order PetDict enumerates its values.
    /// </summary>
    public List<int> getPetIDList()
    {
        List<int> newList = new List<int>();

        foreach (PetData data in PetDict.Values)
        {
            if (!newList.Contains(data.ID))
            {
                newList.Add(data.ID);
            }
        }
        return newList;
    }
    /// <summary>
    /// Rebuilds the list in FriendDataMgr's order, which fixes how negative UIDs map to friends.
    /// </summary>
    public void GetFriendPetData()
    {
        FriendPetDataList.Clear();
		foreach (FriendData FriendData_ in FriendDataMgr.instance().GetFriendList())
		{
			FriendPetData newFriendPet = new FriendPetData();
			newFriendPet.URL = FriendData_.IconURL;
			newFriendPet.PlayerID 	= FriendData_.ID;
            newFriendPet.Name = FriendData_.FriendName;
            newFriendPet.ID			= FriendData_.PetID;
			newFriendPet.LV			= FriendData_.PetLV;
			newFriendPet.petElementInfo = FriendData_.PetElement;
            newFriendPet.petEquip[0] = FriendData_.ItemUID0;
            newFriendPet.petEquip[1] = FriendData_.ItemUID1;
            newFriendPet.State = FriendData_.FriendState;
            FriendPetDataList.Add(newFriendPet);
		}
	}


    /// <summary>
    /// Returns null when the UID is absent instead of throwing like the direct PetDict lookups.
    /// </summary>
    public PetData GetPetDataByPetIdx(int iPetIdx_)
    {
        if (PetDict.ContainsKey(iPetIdx_))
        {
            return PetDict[iPetIdx_];
        }
        return null;
    }


	/// <summary>
	/// Any element outside the five listed gets an empty name.
	/// </summary>
	public string GetElementSpritName(PetAttr Element)
    {
		switch(Element)
        {
			case PetAttr.Gold:
				return "Icon_Orb_01";
			case PetAttr.Wood:
				return "Icon_Orb_02";
			case PetAttr.Water:
				return "Icon_Orb_03";
			case PetAttr.Fire:
				return "Icon_Orb_04";
			case PetAttr.Dust:
				return "Icon_Orb_05";
			default:
				return string.Empty;
        }
    }

	/// <summary>
	/// Same mapping as GetElementSpritName with large icons; other values get an empty name.
	/// </summary>
	public string GetElementSpritName_Big(PetAttr Element)
	{
		switch(Element)
		{
		case PetAttr.Gold:
			return "Common_Partner_Property24";
		case PetAttr.Wood:
			return "Common_Partner_Property25";
		case PetAttr.Water:
			return "Common_Partner_Property26";
		case PetAttr.Fire:
			return "Common_Partner_Property27";
		case PetAttr.Dust:
			return "Common_Partner_Property28";
		default:
			return string.Empty;
		}
	}

    /// <summary>
    /// Index 0 means the current TempTeamID and ComposeIndex 0 means the stored choice; the needed
    /// list is rebuilt by expanding counts, so {20: 2, 17: 1} gives two 20 entries and one 17. A
    /// null or unknown compose leaves it empty, and ComposeType_InTeam is cleared until
    /// SelectMemberClick runs.
    /// </summary>
    public void SetCompose(int Index = 0, int ComposeIndex = 0)
    {
        if (Index == 0)
        {
            Index = TempTeamID;
        }

        if (ComposeIndex != 0)
        {
			listCompose[Index] = ComposeIndex;
        }
        else
        {
			ComposeIndex = listCompose[Index];
        }

        ComposeType_Need.Clear();
        ComposeType_InTeam.Clear();
        if (TeamSetNum.ContainsKey(ComposeIndex) && TeamSetNum[ComposeIndex] != null)
        {
            foreach (KeyValuePair<int, int> Type in TeamSetNum[ComposeIndex])
            {
                for(int i = 0; i<Type.Value; ++i)
				{
                	ComposeType_Need.Add(Type.Key);
				}
            }
        }
    }
	/// <summary>
	/// Checks the edited copy, not the saved team in TeamList.
	/// </summary>
	public bool InProcessingTeam(int UID)
	{
		return ListIndex_Member.Contains(UID);
	}
	#endregion 
	#endregion

}
