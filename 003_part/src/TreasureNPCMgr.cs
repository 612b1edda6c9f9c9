/*
 * Starts a treasure stage's battle and drives its score display. CallSetGameStartInfo reads the
 * stage table chosen by ProcessingInfo.Type, snapshots the team's pet and equipment IDs, computes
 * team average levels and asks the game service to start the battle. The reply arrives through the
 * static StartGame_CallBack, which forwards to the instance last set in Awake. A successful reply
 * fills the scene drop lists, the money total and the shared NPC list, then flags the scene load
 * that Update performs on its next frame. During play, SetGetMoneyNumb, SetGetChest, SetPoint and
 * LoseComb move target values, and Update steps the labels and the combo badge toward them frame
 * by frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//寶箱地圖控制
public class TreasureNPCMgr : MonoBehaviour{

	/// <summary>
	/// Set in Awake to the latest instance; the static start-battle callback routes replies through
	/// it.
	/// </summary>
	public static TreasureNPCMgr instance;
	public GameObject DropItem;			//找到這個地圖上所有自然產生的武器道具
	public GameObject TreasureUI;	 	//所有找到的物品飛到這個UI上
	public GameObject Chest_Numb_Lable;	//Chest UI上顯示的數字
	public GameObject Money_Numb_Lable; //Money UI上顯示的數字
	public GameObject Point_Numb_Lable; //Point UI上顯示的數字
	public GameObject Comb_Numb_Lable;	//Comb UI上顯示的數字
	public GameObject Comb;
	/// <summary>
	/// CombFlag makes Update grow the combo badge up to 390; CombFlagLose makes it shrink the badge
	/// and then hide it.
	/// </summary>
	private bool CombFlag;	//這回合有連擊
	private bool CombFlagLose;	//這回合連擊中斷 要讓 combUI 要恢復喔
	public bool ServerNPC;		//有叫Server了
	
	/// <summary>
	/// Displayed values; Update moves each one toward its result_ counterpart by one step per
	/// frame, and CallStarGame zeroes both sets.
	/// </summary>
	private int now_Chest_numb;		//目前顯示的數字
	private int now_Money_numb;
	private int now_Point_numb;
	
	private int hitComb;	//目前幾連
	private int result_Chest_numb;	//算出來的結果
	private int result_Money_numb;	
	private int result_Point_numb;


	public List<bool> PrePetBookData;	//場景開始前先記錄遊戲中route寵物圖鑑的收集狀況

	bool IsStartGame = false;

	/// <summary>
	/// Set by CallStarGame and consumed once by the next Update, which loads
	/// ProcessingInfo.SceneName.
	/// </summary>
	private bool startLoadScene = false;
	public int SceneTotalMoney;		//場景中的所有的獎勵點數
	/// <summary>
	/// Score at which SetPoint marks the battle won; a value of 0 disables the win check.
	/// </summary>
	private int NeedScoreValue;//過關需求分數
	private int mSceneBMPValue;//過關需求量
	private int mBattleTeamAverLevel;//等級平均值
	private int mBattleTeamAverLevelnoFriend;
	private int mBattleLevel;//等級值
	private int mBattlePlayerExp;//玩家經驗
	private int mIsSceneTimeOut;//過關時間
	/// <summary>
	/// Only the table that matches ProcessingInfo.Type is created in CallSetGameStartInfo. The
	/// start reply reads Stage_Money from that same table, so the reply must follow that call.
	/// </summary>
	private StaticTable NormalSceneTable;
	private StaticTable ActivitySceneTable;
	private string mSceneAddtionalItem = string.Empty;//場景的額外掉落物
	private List<int> mPlayerPetIDList = new List<int>();
	private List<int> mPlayerEquipIDList = new List<int>();
	
	public List<int> ScenePetIDList = new List<int>();		//場景本關可以出現的寵物
	public List<int> SceneEquipIDList = new List<int>();	//場景可以出現的裝備
	public List<int> SceneItemIDList = new List<int>();		//場景可以出現的玩具
	private bool isFever=false;
	
	/// <summary>
	/// Parsed once from the SceneDropItem text, mapping each scene name to its item IDs.
	/// </summary>
	private Dictionary<string,List<int>> SceneDropMap = new Dictionary<string,List<int>>();
	private GameObject getParticle;
	
	// constant
	const float normalHit = 1.0f;
	/// <summary>
	/// SetPoint picks these in the order super, then fever, then normal.
	/// </summary>
	const float feverHit = 1.2f;
	const float superHit = 1.5f;
	
	/// <summary>
	/// Static, so it outlives scene loads; each successful start reply replaces it with one entry
	/// per reply element.
	/// </summary>
	static List<Dictionary<string, int>> l_NPCDataList = new List<Dictionary<string, int>>(); //存這場景跟伺服器要的NPC資料

	public int PointNumb
	{
		get
		{
			return result_Point_numb;
		}
	}
	public int BattleTeamAverLevel
	{
		get
		{
			return mBattleTeamAverLevel;
		}
	}
	public int BattleTeamAverLevelnoFriend
	{
		get
		{
			return mBattleTeamAverLevelnoFriend;
		}
	}
	public int SceneBMPValue
	{
		get
		{
			return mSceneBMPValue;
		}
	}
	public string SceneAddtionalItem
	{
		get
		{
			return mSceneAddtionalItem;
		}
	}
	public List<int> PlayerPetIDList
	{
		get
		{
			return mPlayerPetIDList;
		}
	}
	public List<int> PlayerEquipIDList
	{
		get
		{
			return mPlayerEquipIDList;
		}
	}
	public int BattleLevel
	{
		get
		{
			return mBattleLevel;
		}
	}
	public int BattlePlayerExp
	{
		get
		{
			return mBattlePlayerExp;
		}
	}
	public int IsSceneTimeOut
	{
		get
		{
			return mIsSceneTimeOut;
		}
	}
	

	/// <summary>
	/// Keeps isFever in step with the player's tempo state for SetPoint.
	/// </summary>
	void Start () 
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Tempo_Change, playerTempoChangeCallBack);
	}
	
	/// <summary>
	/// Removes the same static handler that Awake added. A new delegate over the same static method
	/// compares equal, so the removal matches.
	/// </summary>
	void OnDestroy()
	{
		//* StartBattle回來的保存路徑.
		WebServices.Instance.mGameService.StartBattleCompletedEX -=
		      new GameService.CompleteCallback(StartGame_CallBack);
	}

	public List<int> getSceneDropItemList(string sceneName)
	{
		string json_str = string.Empty;
		List<int> res_list = new List<int>();
		// Parses only while the map is empty. A table with no entries leaves the map empty, so
		// parsing repeats on later calls.
		if(SceneDropMap.Count == 0)
		{
			if(StaticTableMgr.instance.AssetBundleMap.ContainsKey("SceneDropItem"))
			{
				json_str = StaticTableMgr.instance.AssetBundleMap["SceneDropItem"];
			}
			if(json_str == string.Empty)
			{
				Singleton<DebugLogger>.instance().WriteLog("TreasureNPCMgr",LogPriority.CRITICAL,string.Format("SceneDrop Data is None!!!"));
				return res_list;
			}
			Dictionary<string,object> data = Json.Deserialize(json_str) as Dictionary<string,object>;
			foreach(KeyValuePair<string,object> temp in data)
			{
				// Each scene's JSON array becomes a list of ints through Convert.ToInt32.
				List<object> cell_data = data[temp.Key] as List<object>;
				List<int> temp_list = new List<int>();
				for(int i = 0; i < cell_data.Count; i++)
				{
					temp_list.Add(Convert.ToInt32(cell_data[i]));
				}
				SceneDropMap[temp.Key] = temp_list;
			}
		}
		if(!SceneDropMap.ContainsKey(sceneName))
		{
			Singleton<DebugLogger>.instance().WriteLog("TreasureNPCMgr",LogPriority.CRITICAL,string.Format("no this SceneName = {0}",sceneName));
			return res_list;
		}
		// Returns the cached list itself, so any change by the caller persists in SceneDropMap.
		return SceneDropMap[sceneName];
	}
	
	void Update () 
	{
		//開始數字滾動動畫......
		if(now_Chest_numb != result_Chest_numb && Chest_Numb_Lable != null)
		{
			// The chest count steps by one per frame.
			now_Chest_numb += 1;
			Chest_Numb_Lable.GetComponent<UILabel>().text = now_Chest_numb.ToString();
		}
		
		if(now_Money_numb != result_Money_numb && Money_Numb_Lable != null)
		{
			// Money steps by a tenth of the remaining gap while the gap is above 10, and by 1
			// otherwise, so it slows near the target: going from 0 to 250 it shows 25, 47, 67 and
			// so on, ending in unit steps.
			int tag_speed = result_Money_numb - now_Money_numb;
			if(tag_speed > 10)
			{
				tag_speed = tag_speed / 10;
			}
			else
			{
				tag_speed = 1;
			}
			
			now_Money_numb += tag_speed;
			Money_Numb_Lable.GetComponent<UILabel>().text = now_Money_numb.ToString();
		}
		
		if(now_Point_numb != result_Point_numb && Point_Numb_Lable != null)
		{
			// Uses the same easing as money, for the point label.
			int tag_speed = result_Point_numb - now_Point_numb;
			if(tag_speed > 10)
			{
				tag_speed = tag_speed / 10;
			}
			else
			{
				tag_speed = 1;
			}
			now_Point_numb += tag_speed;
			Point_Numb_Lable.GetComponent<UILabel>().text = now_Point_numb.ToString();
		}
		
		//Comb UI 顯示決定「變大/消失」
		if(CombFlagLose && Comb != null)
		{
			// Shrinks the badge by 450 units per second on x and y until x is 50 or less, then
			// hides it and clears the flag.
			if(Comb.transform.localScale.x >50)
			{
				Comb.transform.localScale = new Vector3(Comb.transform.localScale.x-450* Time.deltaTime,
				                                        Comb.transform.localScale.y-450* Time.deltaTime,
				                                        Comb.transform.localScale.z);
			}else
			{
				Comb.SetActive(false);
				CombFlagLose = false;
			}
		}
		
		if(CombFlag && Comb != null)
		{
			// Grows the badge by 1000 units per second until x passes 390, then snaps it to 390
			// and stops.
			if(Comb.transform.localScale.x >390)
			{
				Comb.transform.localScale = new Vector3(390,390,1);
				CombFlag = false;
			}else
			{
				Comb.transform.localScale = new Vector3(Comb.transform.localScale.x+1000* Time.deltaTime,
				                                        Comb.transform.localScale.y+1000* Time.deltaTime,
				                                        Comb.transform.localScale.z);
			}
		}
		
		if(startLoadScene == true)
		{
			// Cleared before loading, so the load is requested only once.
			startLoadScene = false;
			//* 進入遊戲遊戲場景.
			Singleton<SceneMgrEX>.instance().LoadLevel(ProcessingInfo.instance.SceneName, null, null);
		}
	}
	
	

	
	void Awake ()
	{
		// The instance is set before the callback is subscribed, because the static callback
		// dereferences it.
		instance = this;

		//* StartBattle回來的保存路徑.
		WebServices.Instance.mGameService.StartBattleCompletedEX +=
		      new GameService.CompleteCallback(StartGame_CallBack);
		
		// Both the reset event and a network error clear IsStartGame.
		Singleton<EventSystemMgr>.instance().RegisterEvent (Const.Event_Game_Start_Reset, GameStartReset);
		Singleton<EventSystemMgr>.instance().RegisterEvent (Const.Event_Network_Error, GameStartReset);
	}

	private void GameStartReset(string EventName, params object[] args ){
		IsStartGame = false;
	}

	void playerTempoChangeCallBack(string EventName, params object[] args)
	{
		// The argument is unboxed as an int and cast to the enum; any state other than Fever
		// clears isFever.
		PlayerTempoState state = (PlayerTempoState)(int)args[0];
		if(state ==PlayerTempoState.Fever)
			isFever=true;
		else
			isFever=false;
	}

	public GameObject GetDropItem()
	{
		if(DropItem ==null)
		{
			// Looked up by name only while unset, then cached.
			DropItem = GameObject.Find("DropItem");
		}
		return DropItem;
	}

	public GameObject GetTreasureUI()
	{
		//新版漂浮UI
		return BattleUIObj.mInstance.FlyTreasure;
	}

	public Dictionary<string, int> GetNPCInfoData(string NPCName)
	{
		// Reads the characters after the first three as a number, e.g. "abc12" gives 12. It then
		// searches the shared NPC list for that NPCIdx and returns null if none matches.
		int npc_idx = Convert.ToInt16(NPCName.Substring(3));
		foreach (var item in l_NPCDataList) {
			if(item["NPCIdx"] == npc_idx)
				return item;
		}
		return null;
	}
	
	//拿到錢 ChestGameObject----------------顯示第1行字
	public void SetGetMoneyNumb(int getmoney)
	{
		if(Money_Numb_Lable == null)
		{
			// Each label is found by name only on first use when the field was not assigned.
			Money_Numb_Lable = GameObject.Find ("Label_Money_Numb");
		}
		// Only the target changes here; Update animates the label toward it.
		result_Money_numb += getmoney;
	}
	
	//Chest Number+1------顯示第2行字
	public void SetGetChest()
	{
		if(Chest_Numb_Lable == null)
		{
			Chest_Numb_Lable = GameObject.Find("Label_Chest_Numb");
		}
		
		result_Chest_numb += 1;
	}
	
	//「積分」顯示+   SkillObject---------------分数 最後
	public void SetPoint(int point , int isSuper)
	{
		if(Point_Numb_Lable == null){
			Point_Numb_Lable = GameObject.Find ("Label_Point_Number");
		}
		
		// Scale order: a nonzero isSuper wins over fever, and fever wins over normal.
		float scale;
		//判斷能量條是否為「超級激動」狀態
		if(isSuper != 0)
		{
			scale = superHit;
		}else if(isFever)
		{
			scale = feverHit;
		}else
		{
			scale = normalHit;
		}
		
		// Truncating integer cast: point 100 in fever gives 100 × 1.2 / 10 = 12, and point 25 at
		// normal gives 2.5, which becomes 2.
		result_Point_numb += (int)(point * scale / 10);
		// Reaching NeedScoreValue sets the win flag; otherwise the current combo count goes to the
		// avatar's equipment skill check.
		if(NeedScoreValue != 0 && result_Point_numb >= NeedScoreValue)
		{
			BattleInfoMgr.instance().IsWin = 1;
		}else
		{	
			PlayerAvatarObj.instance.IsCastEquipSkill_Comb( hitComb);	
		}
	}
	//SkillObject 時間增加的積分 ---- 大廳顯示第1行字
	public void SetTimePoint(int point)
	{
		// Time points are added unscaled and without the divide by 10, and the new total is pushed
		// to BattleInfoMgr at once.
		result_Point_numb += point;
		BattleInfoMgr.instance().SetFinishPoint(result_Point_numb);
	}
	
	//洛孔的時候判斷一下擺～不過做在PlayeControl裡
	public void LoseComb()
	{
		// Without the combo label assigned, the combo is not reset.
		if(Comb_Numb_Lable == null)
		{
			return;
		}
		
		hitComb = 0;
		// Starts the shrink in Update and cancels any grow still in progress.
		CombFlagLose = true;
		CombFlag = false;
	}
	
	//外部呼叫 進入Server模式
	public void CallSetGameStartInfo(bool IsNeedCheck = true)
	{
		//検查各種遊戲型態的table，設定table資料
		if(ProcessingInfo.instance.Type == 0)
		{
			// Type 0 reads the normal stage table and any other type reads the activity table,
			// both by SceneID.
			NormalSceneTable = new StaticTable("Normal_Stage_Son");
			NeedScoreValue = NormalSceneTable.ReadField_AsInt ("Stage_Score", ProcessingInfo.instance.SceneID);
			mSceneBMPValue = NormalSceneTable.ReadField_AsInt ("Stage_Tempo", ProcessingInfo.instance.SceneID);
			mIsSceneTimeOut = NormalSceneTable.ReadField_AsInt ("Stage_Timeout", ProcessingInfo.instance.SceneID);
			mSceneAddtionalItem = NormalSceneTable.ReadField_AsString("Stage_Item", ProcessingInfo.instance.SceneID);
		}else{
			ActivitySceneTable = new StaticTable("Activity_Stage_Son");
			NeedScoreValue = ActivitySceneTable.ReadField_AsInt ("Stage_Score", ProcessingInfo.instance.SceneID);
			mSceneBMPValue = ActivitySceneTable.ReadField_AsInt ("Stage_Tempo", ProcessingInfo.instance.SceneID);
			mIsSceneTimeOut = ActivitySceneTable.ReadField_AsInt ("Stage_Timeout", ProcessingInfo.instance.SceneID);
			mSceneAddtionalItem = ActivitySceneTable.ReadField_AsString("Stage_Item", ProcessingInfo.instance.SceneID);
		}
		
		mPlayerPetIDList.Clear();
		List<int> tagPetIDList = PetTeamManager.instance.getPetIDList();		
		List<string> list_request = new List<string>();
		for(int i =0; i < tagPetIDList.Count; i++)
		{
			mPlayerPetIDList.Add(tagPetIDList[i]);
		}
		
		PrePetBookData = Singleton<PetBookMgr>.instance().GetPetCollectionInfo();//原本場景所有圖鑑的值都記錄下來
		
		mPlayerEquipIDList.Clear();
		// This local hides the SceneEquipIDList field, which stays unchanged here; the local holds
		// the backpack's equipped item IDs.
		List<int>SceneEquipIDList = Singleton<BackpackMgr>.instance().GetItemEqItemIDList();
		for(int i = 0; i < SceneEquipIDList.Count ; i++)
		{
			mPlayerEquipIDList.Add(SceneEquipIDList[i]);
		}
		
		Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty, null);
		// Called directly with an empty map, so the battle start request goes out within this same
		// call.
		PrefabLoadCompleted(new Dictionary<string, UnityEngine.Object>(), null);
	}
	
	private void PrefabLoadCompleted(Dictionary<string, UnityEngine.Object> PetDataMap, object userState)
	{
		mBattleLevel = Singleton<PlayerInfo>.instance().PlayerLevel;
		// A player level of 0 or less is reported as 1.
		if (mBattleLevel <= 0) 
		{
			mBattleLevel = 1;
		}
		
		mBattlePlayerExp = Singleton<PlayerInfo>.instance().PlayerExp;
		
		Singleton<DebugLogger>.instance().WriteLog("TreasureNPCMgr",LogPriority.DEBUG,
		                                           string.Format("StartBattle Type = {0} , SceneID ={1} , TeamIdx = {2}",ProcessingInfo.instance.Type , ProcessingInfo.instance.SceneID,Singleton<PlayerInfo>.instance().TeamID+1));
		// The averages are computed before the request, so they are ready when the reply arrives.
		processTeamAverLevel();
		// The team index is sent one higher than PlayerInfo.TeamID, matching the log line above.
		WebServices.Instance.mGameService.StartBattleAsyncEX(WebServices.Instance.sessionKey,
		                                                    WebServices.Instance.OTP,
															ProcessingInfo.instance.Type,
															ProcessingInfo.instance.SceneID,
															Singleton<PlayerInfo>.instance().TeamID+1,
															PetTeamManager.instance.GetTeammateID(), null);
		// For a nonzero CompositeID, reports the pet IDs in slots 0 to 3 of the team in use.
		if (ProcessingInfo.instance.CompositeID != 0)
		{
			int teamIndex = Singleton<PlayerInfo>.instance().TeamID;
			Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("[Compose] ComposeID:{0} PetID:{1},{2},{3} FriendID:{4}",
			                                                                  ProcessingInfo.instance.CompositeID,
			                                                                  PetTeamManager.instance.GetUsingTeamPetID(teamIndex, 0),
			                                                                  PetTeamManager.instance.GetUsingTeamPetID(teamIndex, 1),
			                                                                  PetTeamManager.instance.GetUsingTeamPetID(teamIndex, 2),
			                                                                  PetTeamManager.instance.GetUsingTeamPetID(teamIndex, 3)
			                                                           ));    
		}
	}
	
	//計算隊伍寵物平均等級
	private void processTeamAverLevel()
	{
		int tageLevelTotal = 0;
		int tageCount = 0;
		int tempteamFirendLevel = 0;
		// Slots with pet ID 0 are skipped and do not count toward the average.
		for (int i = 0; i <  PetTeamManager.instance.UsingTeamData.Pet_List.Count;i++)
		{
			int tagPetID = PetTeamManager.instance.UsingTeamData.Pet_List[i].ID;
			if(tagPetID == 0)continue;
			int tagPetLevel = PetTeamManager.instance.UsingTeamData.Pet_List[i].LV;
			int tagPetQuality = EntityManager.Instance.PetTable.ReadField_AsInt ("Quality_Icon", tagPetID);//寵物品質
			int QualityLevel = 0;
			// Quality bonus: j=0 adds nothing, j=1 adds 30, j=2 adds 60 and each later step adds
			// 99. So quality 1 gives 0, quality 2 gives 30, quality 3 gives 90 and quality 4 gives
			// 189.
			for (int j = 0; j < tagPetQuality; j++)
			{
				if (j == 1)
					QualityLevel += 30;
				else if (j == 2)
					QualityLevel += 60;
				else if (j > 2)
					QualityLevel += 99;
			}
			tageLevelTotal += tagPetLevel + QualityLevel;
			tageCount += 1;

			// The entry with Index 3 is remembered separately so the second average can leave it
			// out.
			if(PetTeamManager.instance.UsingTeamData.Pet_List[i].Index == 3)
				tempteamFirendLevel = tagPetLevel + QualityLevel;
		}
		
		// Integer division. Values 10, 20 and 30 plus an Index 3 pet of level 40 at quality 2 (70)
		// give 130 / 4 = 32, and without that pet 60 / 3 = 20.
		mBattleTeamAverLevelnoFriend = mBattleTeamAverLevel = tageLevelTotal / tageCount;
		// If there is no Index 3 entry, or its value is 0, both averages stay equal.
		if (tempteamFirendLevel != 0) {
			mBattleTeamAverLevelnoFriend = (tageLevelTotal-tempteamFirendLevel)/(tageCount-1);				
		}
	}
	
	static void StartGame_CallBack(int errCode, object result, object userObject)
	{
		// Forwards to the instance last set in Awake.
		instance._StartGame_CallBack(errCode, result, userObject);
	}
	
	public void _StartGame_CallBack(int errCode, object result, object userObject)
	{
		// Cleared on every reply, success or failure.
		IsStartGame = false;
		
		if(errCode != 0)
		{
			//* ErrCode 有誤.
			Singleton<DebugLogger>.instance().WriteLog("BattleNetWork",LogPriority.CRITICAL,"_StartGame_CallBack errorCode = "+ errCode);
			return;
		}
		if (errCode == 0)
		{
			// The reply is a string and is trimmed before it is compared with the known refusal
			// texts.
			string strText = (string)result;
			strText = strText.Trim() ;
			Singleton<DebugLogger>.instance().WriteLog("BattleNetWork",LogPriority.DEBUG,"_StartGame_CallBack getData = "+ strText);
			print(strText);
			// For these two replies the loading UI is closed and the reset event is raised.
			if(strText == string.Empty || strText == "Get Team Error")
			{
				Singleton<DebugLogger>.instance().WriteLog("BattleNetWork",LogPriority.CRITICAL,
				                                           string.Format("startBattle DB error Type = {0} , SceneID = {1} , TeamIdx = {2} , FriendID = {3} ",
			                                           					  ProcessingInfo.instance.Type , 
				                                                          ProcessingInfo.instance.SceneID , 
				                                                          Singleton<PlayerInfo>.instance().TeamID+1 , 
				                                                          PetTeamManager.instance.GetTeammateID()
			                                                             ));
				Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty, null);
				Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Game_Start_Reset);
				return;
			}
			else if(strText == "No Scene" || strText == "no Time")
			{
				Singleton<MessageUIMgr>.instance().OpenMessage(string.Empty,string.Format("該關卡已經無法進入"),string.Empty);
				Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty, null);
				Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Game_Start_Reset);
				return;
			}
			else if(strText == "No Energy")
			{
				Singleton<MessageUIMgr>.instance().OpenMessage(string.Empty,string.Format("能量不足,無法進入關卡"),string.Empty);
				Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty, null);
				Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Game_Start_Reset);
				return;
			}
			else if(strText == "Not Enough GameMoney")
			{
				Singleton<MessageUIMgr>.instance().OpenMessage(string.Empty,string.Format("金錢不足,無法進入關卡"),string.Empty);
				Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty, null);
				Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Game_Start_Reset);
				return;
			}
			
			// The total starts from the stage table's Stage_Money for the current type, then money
			// from the reply is added.
			SceneTotalMoney = 0;//計算場景總金錢
			if (ProcessingInfo.instance.Type == 0)
			{
				SceneTotalMoney += NormalSceneTable.ReadField_AsInt ("Stage_Money", ProcessingInfo.instance.SceneID);
			}else{
				SceneTotalMoney += ActivitySceneTable.ReadField_AsInt ("Stage_Money", ProcessingInfo.instance.SceneID);
			}
			
			ScenePetIDList.Clear();//清除場景掉落用紀錄
			SceneEquipIDList.Clear();
			SceneItemIDList.Clear();
			
			// The reply is a JSON array of objects. Each one is converted to string-to-int pairs,
			// so every field must be numeric.
			List<object> getMapList = Json.Deserialize(strText) as List<object>;
			List<Dictionary<string,int>> l_NpcData = new List<Dictionary<string, int>>();
			
			foreach (object getMap in getMapList) 
			{
				Dictionary<string, int> ElementMap = new Dictionary<string, int>();
				ElementMap = Obj_To_Dict_StingInt(getMap);
				
				// Key picks the target: 1 is equipment, 2 is items, 3 is pets, and 4 and 98 add
				// Value to the money total. Any other key only adds the entry to the NPC list.
				switch(ElementMap["Key"])
				{
				case 1:		//裝備
					SceneEquipIDList.Add(ElementMap["Value"]);
					break;
				case 2:		//物品
					SceneItemIDList.Add(ElementMap["Value"]);
					break;
				case 3: 	//寵物
					ScenePetIDList.Add(ElementMap["Value"]);
					break;
				case 4: 	//金幣
					SceneTotalMoney += ElementMap["Value"];
					break;
				case 98: 	//金幣
					SceneTotalMoney += ElementMap["Value"];
					break;
				}
				//怪物會掉落金幣  所以要額外加上去獎勵
				if (ElementMap.ContainsKey("AddMoney") && ElementMap["AddMoney"] != 0) {
					// AddMoney is added on top, whatever the key.
					SceneTotalMoney += ElementMap["AddMoney"];					
				}
				
				l_NpcData.Add(ElementMap);
			}
			
			// The shared list is replaced only after the whole reply has been parsed.
			l_NPCDataList = l_NpcData;
			
			CallStarGame();
		}
	}
	
	//轉換Json Data 型態
	static Dictionary<string, int> Obj_To_Dict_StingInt(object data)
	{
		Dictionary<string, object> temp_data = data as Dictionary<string, object>;
		
		Dictionary<string, int> dataDicination = new Dictionary<string, int>();
		foreach(string key in temp_data.Keys)
		{
			// Convert.ToInt32 accepts boxed numbers and numeric strings, turns a null into 0 and
			// throws for anything else.
			dataDicination[key] = Convert.ToInt32(temp_data[key]);
		}
		
		return dataDicination;
	}
	
	//轉場景
	private void CallStarGame()
	{
		// Zeroes the display and target counters and the combo state for the new stage; the scene
		// load itself runs from the next Update.
		startLoadScene = true;
		now_Chest_numb = 0;
		now_Money_numb = 0;
		now_Point_numb = 0;
		ServerNPC = true;
		result_Chest_numb = 0;
		result_Money_numb = 0;
		result_Point_numb = 0;
		hitComb = 0;
		CombFlag = false;
		CombFlagLose = false;
	}
	
	public void ShowGetParticle(Vector3 getPos)
	{
		// One particle object is created on first use, then moved and replayed for each pickup.
		if (getParticle == null)
		{
			getParticle = Instantiate (Resources.Load ("P_stg_treasure_03_01")) as GameObject;
		}
		getParticle.transform.position = getPos;
		getParticle.particleSystem.Play ();
	}
}
