/*
 * Runs a battle-result screen. Start reads the shared drop dictionary, appends any stage-clear
 * reward to the drop string and starts friend avatar downloads; _StartStep2 then sorts the drops
 * into per-kind lists and loads pet prefabs, whose callback runs _StartStep3 to fill labels, set
 * up the experience and score values, and start FinalControl. FinalControl and CoinControl animate
 * bonus coins, Update counts the coin label up and calls continueMoney, and continueMoney chains
 * to FinalControl_Step2, which lays out and fills the reward icons. Update then shows each queued
 * new pet or equipment in turn; ContineUIOK pops the head of the queue and re-arms the show until
 * the queue is empty, at which point showOKBtn runs. Share prompts are queued during the pet shows
 * and answered through event callbacks registered in Start.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleFinishControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; _StartPetShow reaches takeAPic through this static reference.
    /// </summary>
    public static BattleFinishControl instance;

	public UnityEngine.GameObject AchorUI;		// 錨點
	public UnityEngine.GameObject IconUI;		// Icon
	public UITexture BGObj;		//底圖
	public UnityEngine.GameObject ContinueUI;		//繼續
	public UnityEngine.GameObject UIGroup;		//群組
	
	public UILabel BattleName;		//關卡名稱
	public UIGrid IconGrid;			//獎勵圖示們
	public UIPanel IconPanel;
	
	public UnityEngine.GameObject ExpBarUI;		//經驗條外框
	public UIFilledSprite ExpUpBar;			//角色經驗條
	public UIFilledSprite ExpAddBar;			//角色經驗條
	/// <summary>
	/// Total experience animated so far; the bar keeps advancing while this is at most ExpValue.
	/// </summary>
	private int AddExpScale;		// 已調整的量
	/// <summary>
	/// Experience added since the last level-up; Update resets it to 0 each time the bar wraps.
	/// </summary>
	int ShowExpScale;			// 最後顯示量
	private GameObject BattleFinishItem2Obj;
	
	public UnityEngine.GameObject ScoreUI;		//積分
	public UILabel ScoreTxt;
	public UILabel DynamicScoreTxt;
	public int mScoreValue;
	private int NowScoreValue;
	/// <summary>
	/// Per-frame score step, ScoreValue / UpdateNum clamped to at least 1; for example, a score of
	/// 30 gives 0, which is raised to 1.
	/// </summary>
	private int TimeScoreValue;
	
	public UnityEngine.GameObject CoinUI;			//金錢
	public UILabel CoinTxt;
	public UILabel DynamicCoinTxt;
	public int mCoinValue;
	/// <summary>
	/// Coin amount currently shown on CoinTxt; Update moves it toward CoinValue by TimeCoinValue
	/// each frame.
	/// </summary>
	private int NowCoinValue;
	private int TimeCoinValue;
	/// <summary>
	/// Remaining bonus shown on AddMoneyLabel, counted down by Update at the same rate as the coin
	/// label.
	/// </summary>
	private int AddMoneyValue;
	
	public UnityEngine.GameObject ExpUI;			//玩家經驗值
	public UILabel ExpTxt;
	public UILabel DynamicExpTxt;
	public int mExpValue;
	private int NowExpValue;
	private int TimeExpValue;
	
	public UnityEngine.GameObject PetUI;			//寵物圖示
	public UnityEngine.GameObject FriendUI;			//玩家圖示
	public UnityEngine.GameObject OKBtnUI;
	public UnityEngine.GameObject StoneUI;
	public UnityEngine.GameObject AddMoneyObj;
	public UISprite AddMoneyImg;
	public UILabel AddMoneyLabel;
	/// <summary>
	/// While true, Update runs the coin count-up; it is cleared once NowCoinValue reaches
	/// CoinValue.
	/// </summary>
	private bool IsAddMoneyUpdate;
	/// <summary>
	/// Bonus kind that last finished: 1 for stage money, 2 for equipment money, 0 when no bonus
	/// ran; continueMoney chooses its next step from it.
	/// </summary>
	private int AddMoneyState;
	
	public UILabel PlayerLevelUI;
	
	
	public int ScoreValue
	{
		get {return mScoreValue;}
		set {mScoreValue = value;}
	}
	
	public int CoinValue
	{
		get {return mCoinValue;}
		set {mCoinValue = value;}
	}
	
	public int ExpValue
	{
		get {return mExpValue;}
		set {mExpValue = value;}
	}
	
	

	private int AddExpValueScale = 2;   //增加經驗值比例
	private int AddCoinValueScale = 2;   //增加金幣值比例
	private int AddScoreValueScale = 2;   //增加關卡積分值比例
	
	/// <summary>
	/// Divisor for the per-frame steps; for example, ExpValue 900 gives a step of 900 / (45 * 2) =
	/// 10, so the bar needs about 90 frames.
	/// </summary>
	private int UpdateNum = 45;			//45FPS
	/// <summary>
	/// Sum of the Money and AdditonalMoney drops; EquipCoin sums only the EquipMoney drops, which
	/// are animated as a separate bonus.
	/// </summary>
	private int DropCoin;
	private int EquipCoin;
	/// <summary>
	/// Both start values are replaced in _StartStep3 from the Player_Exp table and TreasureNPCMgr,
	/// and Update resets PlayerExpOri to 0 after a level-up.
	/// </summary>
	public int PlayerExpMax = 10000;			// 玩家本次升級需要之經驗值
	public int PlayerExpOri = 6000;			// 玩家升級前經驗值
    public int NumValueTime = 4;

    /// <summary>
    /// Numeric kind written before the ':' in each drop entry; Coin and FriendValue have no case in
    /// _StartStep2, so they reach the default branch.
    /// </summary>
    enum DropType
    {
        Equip = 1,
        Item = 2,
        Pet = 3,
        Money = 4,
        Coin = 97,
        FriendValue = 96,
        AdditonalMoney = 99,
        EquipMoney = 98,
    }
	/// <summary>
	/// Selects which table processShowItem reads the icon from.
	/// </summary>
	enum ItemType
	{
		EuipItem = 0,
		NormalItem = 1,
		PetItem = 2,
	}
	
	/// <summary>
	/// ItemID comes from the drop value and ItemUID from the entry at the same index in
	/// ItemUID_info; being a struct, each list holds its own copy.
	/// </summary>
	private struct ItemDataStuc
	{
		public int ItemID;
		public UInt64 ItemUID;
	}
	
	/// <summary>
	/// Drops from the battle itself; entries whose index is OriDropNum or higher came from the
	/// appended stage-clear reward and go to the Clear lists below instead.
	/// </summary>
	private List<ItemDataStuc> EquipIDList = new List<ItemDataStuc>();
	private List<ItemDataStuc> ItemIDList = new List<ItemDataStuc>();
	private List<ItemDataStuc> PetIDList = new List<ItemDataStuc>();
	
	/// <summary>
	/// Stage-clear rewards, revealed only after the stone panel in FinalControl_Step2.
	/// </summary>
	private List<ItemDataStuc> ClearEquipIDList = new List<ItemDataStuc>();
	private List<ItemDataStuc> ClearItemIDList = new List<ItemDataStuc>();
	private List<ItemDataStuc> ClearPetIDList = new List<ItemDataStuc>();
	
	private int SceneMoney;
	
	public List<UILabel> FriendNameList = new List<UILabel>();
	public List<UITexture> FiriendImgList = new List<UITexture>();
	public List<UILabel> FriendScoreList = new List<UILabel>();
	public List<UILabel> FriendRankList = new List<UILabel>();
	public List<UISprite> CupImgList = new List<UISprite>();
		
	//Label定義===============================================
	
	public UILabel StoneLabel;
	
	public UISprite DiffRankImg;
	public UILabel DiffRankNumLabel_Up;
	public UILabel DiffRankNumLabel_Down;
	
	private static Dictionary<string, int> eh;
	private StaticTable SceneTable;
	private StaticTable ActivitySceneTable;
	
	private StaticTable ParentSceneTable;
	private StaticTable ParentActivitySceneTable;
	
	private StaticTable ItemTable;
	private StaticTable PetTable;
	private StaticTable EquipTable;
	private StaticTable ExpCostTable;
	
	private int CoinNum;
	private int SceneClear_ItemCount;
	
	public UISprite ClearItemImg;
	public UILabel ClearItemCountLabel;
	public UISprite ClearItemQuailyImg;
	
	
	/// <summary>
	/// Number of entries in Drop_info before SceneClear is appended; for example, "4:100|1:20"
	/// gives 2, so an appended entry at index 2 counts as a clear reward. An empty Drop_info leaves
	/// it 0, so every entry counts as clear.
	/// </summary>
	private int OriDropNum;
	private int BattleType;

    /// <summary>
    /// Maps friend slot 0 to 2 to its downloaded texture; OnDestroy destroys these textures.
    /// </summary>
    private Dictionary<int, Texture> FriendImdMap = new Dictionary<int, Texture>();
    public List<GameObject> FriendUIList = new List<GameObject>();
    /// <summary>
    /// Panels that FinalControl activates together, added in _StartStep3 in display order.
    /// </summary>
    private List<GameObject> UIList = new List<GameObject>();
    /// <summary>
    /// Placeholder icons from CreateItemIcon, indexed by TreasureIndex; processShowItem needs the
    /// matching entry to be created first.
    /// </summary>
    private List<GameObject> RewardItemList = new List<GameObject>();
    private List<GameObject> PopItemAniList = new List<GameObject>();
    private Dictionary<string, object> BattleDropInfo = new Dictionary<string, object>();
    private string SceneClear_ItemIconName = string.Empty;


    public GameObject ItemDescUI;
    public GameObject ItemDescCancelBtn;
    private Vector3 ItemDescInitPos;
    private int PlayerLV;
    /// <summary>
    /// Queue of new pets and equipment shown one at a time; Type 0 is a pet and Type 1 is
    /// equipment, and the head of the queue is the one on screen.
    /// </summary>
    private List<NewItemData> NewPetAndEquipDataList = new List<NewItemData>();
    private List<int> NewEquipIDList = new List<int>();
    private List<UInt64> NewEquipItemUIDList = new List<UInt64>();
    /// <summary>
    /// One-shot trigger that Update consumes to start showing the head of the queue.
    /// </summary>
    private bool NewItemShowStart;
    private bool NewEquipShowStart;
    /// <summary>
    /// DropItemIdx keeps the drop position so the pet show can read the matching "Super" + index
    /// entry.
    /// </summary>
    private class NewItemData
    {
        public int ID;
        public int Type;
        public UInt64 ItemUID;
        public GameObject Obj;
        public int DropItemIdx;
		public string PrefabName = string.Empty;
    }
	
	//Dynamic Values
	
	private string DynamicSceneIntTxt = string.Empty;
	/// <summary>
	/// Label texts saved in _StartStep3 so _ContineUIOK can restore what _StartPetShow blanks.
	/// </summary>
	private string DynamicScoreIntTxt = string.Empty;
	private string DynamicCoinIntTxt = string.Empty;
	private string DynamicExpIntTxt = string.Empty;
	
	
	//FB PO
	private List<FB_poData> FB_poPetDataList = new List<FB_poData>();
	private FB_poData FB_poRankData = new FB_poData();
	
	/// <summary>
	/// poTxt is the share text and HyerLink the attached link; an empty poTxt on FB_poRankData
	/// means no rank prompt is pending.
	/// </summary>
	private class FB_poData
	{
		public string PetName;
		public string poTxt = string.Empty;
		public string HyerLink = string.Empty;
	}
	
	/// <summary>
	/// Field initializers run when the component is constructed, so StringMap must already be able
	/// to serve this key at that point.
	/// </summary>
	private string FB_po_Word_pet_Txt = StringMap.instance().Get("FB_ShowOff_New_Pet");
	
	
	/// <summary>
	/// Renders the component's camera into a full-screen RenderTexture, copies the requested
	/// rectangle into an RGB24 texture and returns it as PNG bytes. ReadPixels reads from
	/// RenderTexture.active, so that is set before the read and cleared afterwards, along with the
	/// camera target.
	/// </summary>
	private byte[] getScreenShowImg(int InitX, int InitY, int ImgWidth, int ImgHeight)
	{
		int screenWidth = Screen.width;
		int screenHeight = Screen.height;
			
		RenderTexture renderTexture = new RenderTexture(screenWidth, screenHeight, 24);
		
		camera.targetTexture = renderTexture;
		
		Texture2D screenShot = new Texture2D(ImgWidth, ImgHeight, TextureFormat.RGB24, false);
		
		camera.Render();
		
		RenderTexture.active = renderTexture;
		screenShot.ReadPixels(new Rect(InitX, InitY, ImgWidth, ImgHeight), 0, 0);
		
		camera.targetTexture = null;
		RenderTexture.active = null;
		
		Destroy(renderTexture);
		
		byte[] bytes = screenShot.EncodeToPNG();
		return bytes;
	}
	
	
	/// <summary>
	/// A value of -1 means not yet measured; takeAPic calls SetWidthAndHeight when either value is
	/// still negative.
	/// </summary>
	private int CardWidth = -1;
	private int CardHeight = -1;
	
	private string FB_po_Word_Rank_Txt = StringMap.instance().Get("FB_po_Word_Rank_Txt");
	private string FB_po_Word_Rank_Txt2 = StringMap.instance().Get("FB_po_Word_Rank_Txt2");

	/// <summary>
	/// Hides the display ad, destroys the materials of the friend images, the downloaded friend
	/// textures and the background material and component with DestroyImmediate, and drops the
	/// remaining references.
	/// </summary>
	void OnDestroy()
	{
        TapjoyPlugin.HideDisplayAd();
		StoneLabel = null;
		DynamicScoreTxt = null;
		
		DiffRankImg = null;
		DiffRankNumLabel_Up = null;
		DiffRankNumLabel_Down = null;
		
		BattleDropInfo.Clear();
		BattleDropInfo = null;
		
        ItemDescUI = null;
        ItemDescCancelBtn = null;
		
		NewPetAndEquipDataList.Clear();
		NewPetAndEquipDataList = null;
		
		BattleName = null;
		IconGrid = null;
		IconPanel = null;
		
		ExpUpBar = null;
		ExpAddBar = null;
		
		ScoreUI = null;
		ScoreTxt = null;	
		
		CoinUI = null;
		CoinTxt = null;
		DynamicCoinTxt = null;
		
		ExpUI = null;
		ExpTxt = null;
		DynamicExpTxt = null;
		
		PlayerLevelUI = null;
		
		EquipIDList.Clear();
		EquipIDList = null;
		ItemIDList.Clear();
		ItemIDList = null;
		PetIDList.Clear();
		PetIDList = null;
		
		CupImgList.Clear();
		CupImgList = null;
		
		FriendNameList.Clear();
		FriendNameList = null;
		
		FriendRankList.Clear();
		FriendRankList = null;
		
		FriendScoreList.Clear();
		FriendScoreList = null;
		
		SceneTable = null;
		ActivitySceneTable = null;
		ItemTable = null;
		PetTable = null;
		EquipTable = null;
		
		// Materials are destroyed before the list is cleared, because clearing removes the only
		// reference kept here.
		for(int i = 0; i < FiriendImgList.Count; i++)
		{
			UnityEngine.Object.DestroyImmediate(FiriendImgList[i].material);
		}
		FiriendImgList.Clear();
		FiriendImgList = null;
		
		foreach(KeyValuePair<int, Texture> KeyVal in FriendImdMap)
		{
			UnityEngine.Object.DestroyImmediate(KeyVal.Value);
		}
		
		FriendImdMap.Clear();
		FriendImdMap = null;
		
		// The material is destroyed first, while it can still be reached through BGObj, and then
		// the component itself is destroyed.
		if( BGObj != null &&BGObj.material != null)
        {
			UnityEngine.Object.DestroyImmediate(BGObj.material);
			BGObj.material = null;
        }

        if (BGObj != null)
        {
            UnityEngine.Object.DestroyImmediate(BGObj);
            BGObj = null;
        }
		
		AddMoneyObj = null;
		AddMoneyImg = null;
		AddMoneyLabel = null;
	}
	
	public void setItemDescUIVisible(bool IsVisible)
	{
		ItemDescUI.SetActive(IsVisible);
	}
	
	
	/// <summary>
	/// Awake runs before any Start, so instance is set before the result flow begins.
	/// </summary>
	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Reads Rank and the optional DiffRank. A positive DiffRank prepares rank share text:
	/// FB_po_Word_Rank_Txt with the rank number for ranks 1 to 3, and FB_po_Word_Rank_Txt2
	/// otherwise. For example, Rank 1 with DiffRank 2 uses the first text with 1.
	/// </summary>
	void setFriendData(Dictionary<string, object> BattleFinishMap)
	{
		int PlayerRank = Convert.ToInt32(BattleFinishMap["Rank"]);
		int DiffRank = -1;
		
		if(BattleFinishMap.ContainsKey("DiffRank"))
		{
			DiffRank = Convert.ToInt32(BattleFinishMap["DiffRank"]);
		}
		
		if(PlayerRank <= 3 && DiffRank > 0)
		{
			FB_poRankData.poTxt = string.Format(FB_po_Word_Rank_Txt, BattleName.text, PlayerRank, Singleton<PlayerInfo>.instance().AccountID);
		}
		else if(DiffRank > 0)
		{
			FB_poRankData.poTxt = string.Format(FB_po_Word_Rank_Txt2, BattleName.text, Singleton<PlayerInfo>.instance().AccountID);
		}
		
		// A positive DiffRank shows the LvDown sprite and the number on the Up label, a negative
		// one shows the LvUp sprite and the Down label, and zero or a missing key hides all three.
		if(!BattleFinishMap.ContainsKey("DiffRank"))
		{
			DiffRankNumLabel_Down.enabled = false;
			DiffRankImg.enabled = false;
			DiffRankNumLabel_Up.enabled = false;
		}
		else
		{
			int Diff = Convert.ToInt32(BattleFinishMap["DiffRank"]);
			if(Diff > 0)
			{
				DiffRankImg.spriteName = "Common_Friend_LvDown";
				DiffRankNumLabel_Up.enabled = true;
				DiffRankNumLabel_Up.text = Diff.ToString();
				DiffRankNumLabel_Down.enabled = false;
			}
			else if(Diff < 0)
			{
				DiffRankImg.spriteName = "Common_Friend_LvUp";
				DiffRankNumLabel_Down.enabled = true;
				DiffRankNumLabel_Down.text = Diff.ToString();
				DiffRankNumLabel_Up.enabled = false;
			}
			else
			{
				DiffRankNumLabel_Down.enabled = false;
				DiffRankImg.enabled = false;
				DiffRankNumLabel_Up.enabled = false;
			}
		}		
		
		//更新好友列表資料
		for(int i = 2; i >= 0; i--)
		{
			if(!BattleFinishMap.ContainsKey("Info" + i))
			{
				FriendUIList[i].SetActive(false);
				continue;
			}
			else
			{
				List<object> FrIendGroup = BattleFinishMap["Info" + i] as List<object>;
				if(FrIendGroup.Count == 0)
				{
					FriendUIList[i].SetActive(false);
				}
				else
				{
					//玩家名稱
					FriendNameList[i].text = (string)FrIendGroup[0];		
					
					// The avatar may not be downloaded yet; DownloadCompleted assigns it later, so
					// either order ends with the texture set.
					if(FriendImdMap.ContainsKey(i))
					{
						//玩家圖示
						FiriendImgList[i].mainTexture = FriendImdMap[i];
					}
					//玩家名次
					FriendScoreList[i].text = (string)FrIendGroup[2];		
					
					//名次用杯或數字呈現
					int Ranking = Convert.ToInt32(FrIendGroup[3]);
					// Ranks 1 to 3 show a cup sprite; any other rank shows a zero-padded number,
					// so 7 becomes "007" and 1234 stays "1234".
					switch(Ranking)
					{
					case 1: 
						CupImgList[i].enabled = true;
						CupImgList[i].spriteName = "Common_Friend_Lv001";
						FriendRankList[i].enabled = false;
						break;
					case 2: 
						CupImgList[i].enabled = true;
						CupImgList[i].spriteName = "Common_Friend_Lv002"; 
						FriendRankList[i].enabled = false;
						break;
					case 3: 
						CupImgList[i].enabled = true;
						CupImgList[i].spriteName = "Common_Friend_Lv003"; 
						FriendRankList[i].enabled = false;
						break;
					default:
						CupImgList[i].enabled = false;
						FriendRankList[i].enabled = true;
						
						int RankNum = Convert.ToInt32(FrIendGroup[3]);
						FriendRankList[i].text = string.Format("{0:000}", RankNum);
						break;
					}
				}
				
			}
		}
	}
	
	// Use this for initialization
	void Start ()
    {
        // The loading UI stays open through the prefab load and is closed at the start of
        // FinalControl.
        Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty, null);
        TapjoyPlugin.SetDisplayAdSize(TapjoyDisplayAdSize.SIZE_768X90);
        // Centres the ad horizontally, flush with the bottom edge of the screen.
        TapjoyPlugin.MoveDisplayAd(Screen.width / 2 - TapjoyPlugin.SizeX / 2, Screen.height - TapjoyPlugin.SizeY);
        TapjoyPlugin.GetDisplayAd();
		
		AddMoneyLabel.enabled = false;
		
        ContinueUI.SetActive(false);
        IconUI.SetActive(false);
        AchorUI.SetActive(false);
		AddMoneyObj.SetActive(false);
		
		// The tables are loaded here, before _StartStep2 and _StartStep3 read them.
		SceneTable = new StaticTable("Normal_Stage_Son");
		ActivitySceneTable = new StaticTable("Activity_Stage_Son");
		
		ParentSceneTable = new StaticTable("Normal_Stage");
		ParentActivitySceneTable = new StaticTable("Activity_Stage");
		
		ItemTable = new StaticTable("Item");
		PetTable = new StaticTable("Pet");
		EquipTable = new StaticTable("Equip");
		ExpCostTable = new StaticTable("Player_Exp");
		
        // The music is fetched only when music is on; DownLoadMusic plays it on a looping
        // AudioSource.
        if (MusicMgr.instance.MusicIsOn())
        {
            MusicMgr.instance.DownLoadMusic("PW_Music_Win.mp3", new MusicCallBack(DownLoadMusic), null, false);
        }
		
		ItemDescCancelBtn.SetActive(false);
		ItemDescInitPos = ItemDescUI.transform.position;
		
		// For 新寵物 分享
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_Message_Choice_Res, FB_poCallBack);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_Message_Choice_Res_No, FB_poCallBackNo);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Open_Editor_SystemMsg_Choice_Res, ChkDoneShowOffNewPet_Ver2);
		
		// This is the same dictionary object BattleInfoMgr holds, so writing Drop_info below
		// changes it for other readers too.
		BattleDropInfo = BattleInfoMgr.instance().BattleDropInfo;
		string DropString = (string)BattleDropInfo["Drop_info"];
		if(DropString != string.Empty)
		{
			string[] TempItemGroup = DropString.Split('|');
			OriDropNum = TempItemGroup.Length;
		}
		
		// Appends the clear reward with '|'; for example, Drop_info "4:100" and SceneClear "1:5"
		// become "4:100|1:5" with OriDropNum 1.
		if(BattleDropInfo.ContainsKey("SceneClear"))
		{
			string SceneClear = (string)BattleDropInfo["SceneClear"];
			if(SceneClear != string.Empty)
			{
				if(DropString == string.Empty)
				{
					DropString = SceneClear;
				}
				else
				{
			        DropString = DropString + "|" + SceneClear;
				}
		        BattleDropInfo["Drop_info"] = DropString;
			}
			
			// LevelUpEnergy and OtherLevelUpMsg are reset and reloaded only when the SceneClear
			// key exists; otherwise they keep their earlier values.
			Singleton<PlayerInfo>.instance().LevelUpEnergy = 0;
			if(BattleDropInfo.ContainsKey("AddEnerge"))
			{
				Singleton<PlayerInfo>.instance().LevelUpEnergy = Convert.ToInt32(BattleDropInfo["AddEnerge"]);
			}
			
			Singleton<PlayerInfo>.instance().OtherLevelUpMsg = string.Empty;
			if(BattleDropInfo.ContainsKey("AddtionMsg"))
			{
				Singleton<PlayerInfo>.instance().OtherLevelUpMsg = BattleDropInfo["AddtionMsg"].ToString();
			}
		}
		

		List<string> FriendURLList = new List<string>();
		Dictionary<int, string> FriendImgControl = new Dictionary<int, string>();
		// Collects up to three avatar URLs. FriendImgControl maps each slot to its URL and is
		// passed as the user state, so DownloadCompleted can match the results back to slots.
		for (int PlayerIndx = 0; PlayerIndx < 3; PlayerIndx++)
		{
			string FB_URLKey = "Info" + PlayerIndx.ToString();
			if (!BattleDropInfo.ContainsKey(FB_URLKey))
			{
				continue;
			}
			
			List<object> FBInfoList = BattleDropInfo[FB_URLKey] as List<object>;
			
			if (FBInfoList.Count > 0)
			{
				string FB_URL = FBInfoList[1] as string;
				string FinalFB_URL = TransURL(FB_URL);
				
				if(FinalFB_URL == string.Empty) 
					continue;
				
				FriendURLList.Add(FinalFB_URL);
				
				FriendImgControl[PlayerIndx] = FinalFB_URL;
			}
		}
		
		DownloadMgr.instance().DownloadRes(FriendURLList, this.DownloadCompleted, FriendImgControl, true, true, false);
		
		// The flow continues right away without waiting for the avatar downloads.
		_StartStep2();
	}
	
	/// <summary>
	/// Text that contains "http" is returned as it is; a number that parses as UInt64 is formatted
	/// into Const.m_strFacebookFacePicURL; anything else, including an empty string, is returned
	/// unchanged, and Start skips empty results.
	/// </summary>
	private string TransURL(string SrcData)
	{
		if(SrcData.IndexOf("http") >= 0)
		{
			return SrcData;
		}
		
		UInt64 Arg;
		if( UInt64.TryParse(SrcData, out Arg) )
		{
			return string.Format(Const.m_strFacebookFacePicURL, Arg);
		}
		
		return SrcData;
	}
	
	/// <summary>
	/// Each call adds a new AudioSource to this object and loops the downloaded clip on it.
	/// </summary>
	private void DownLoadMusic(object MusicObj, object UserData)
	{
		AudioSource SceneMusic = gameObject.AddComponent<AudioSource>();
		
		AudioClip _Clip = MusicObj as AudioClip;
		SceneMusic.clip = _Clip;
		SceneMusic.loop = true;
		SceneMusic.Play();
	}
	
	/// <summary>
	/// Stores the textures for URLs that succeeded and applies them to their slots; failed URLs
	/// leave their slots unchanged.
	/// </summary>
	private void DownloadCompleted(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		Dictionary<int, string> UrlPair = userState as Dictionary<int, string>;
		foreach( KeyValuePair<int, string> KeyVal in UrlPair )
		{
			if( successPath.ContainsKey(KeyVal.Value) )
			{
				FriendImdMap[KeyVal.Key] = successPath[KeyVal.Value] as Texture;
			}
		}
		
		for(int i = 2; i >= 0; i--)
		{
			if(FriendImdMap.ContainsKey(i))
			{
				//玩家圖示
				FiriendImgList[i].mainTexture = FriendImdMap[i];
			}
		}
	}
	
	/// <summary>
	/// Drop_info and ItemUID_info are parallel '|' lists, with each drop written as kind:value. For
	/// example, "1:3001|4:50" with "123|0" gives equipment 3001 with UID 123 and 50 money with UID
	/// 0. ItemUID_info needs at least as many entries as Drop_info.
	/// </summary>
	private void _StartStep2()
	{
		//Load 打死有的東西
		string DropString = string.Empty;
		string DropUIDString = string.Empty;
		DropString = Convert.ToString(BattleDropInfo["Drop_info"]);
		DropUIDString = Convert.ToString(BattleDropInfo["ItemUID_info"]);
		
		Dictionary<string, object> EquipData = null;
		if(BattleDropInfo.ContainsKey("EquipInfo"))
			EquipData = BattleDropInfo["EquipInfo"] as Dictionary<string, object>;
		
		List<string> CP_PrefabPath = new List<string>();
		DropString = DropString.Trim();
        if (DropString != string.Empty)
        {
			int DropItemIdx = 0;
            string[] DropItemList = DropUIDString.Split('|');
            
			
			string[] DropGroup = DropString.Split('|');
            for (int ItemIndx = 0; ItemIndx < DropGroup.Length; ItemIndx++)
            {
                string[] KeyValPair = DropGroup[ItemIndx].Split(':');
                string DropKind = KeyValPair[0];
                string DropVal = KeyValPair[1];
				
				ItemDataStuc NewItem = new ItemDataStuc();
				NewItem.ItemID = Convert.ToInt32(DropVal);
				NewItem.ItemUID = Convert.ToUInt64(DropItemList[DropItemIdx]);
				
				
				// A nonzero UID refreshes ItemDataMgr, passing the EquipInfo string keyed by the
				// UID's decimal text, or an empty string when there is none.
				if(NewItem.ItemUID != 0)
				{
					string EquipData_Str = string.Empty;
					if(EquipData != null)
					{
						if(EquipData.ContainsKey(NewItem.ItemUID.ToString()))
						{
							EquipData_Str = (string)EquipData[NewItem.ItemUID.ToString()];
						}
					}
					Singleton<ItemDataMgr>.instance().UpdateItemData(NewItem.ItemUID, EquipData_Str);
				}
				
		        switch (int.Parse(DropKind))
		        {
		            case (int)DropType.Equip:      // 裝備
						// Equipment whose ID was not in the player's list before the battle is
						// recorded as new; an ID dropped twice is recorded twice.
						List<int> PlayerEquip = TreasureNPCMgr.instance.PlayerEquipIDList;
						
						if(DropItemIdx >= OriDropNum)
						{
                			ClearEquipIDList.Add(NewItem);
						}
						else
						{
							EquipIDList.Add(NewItem);
						}
						
						if(!PlayerEquip.Contains(NewItem.ItemID))
						{
							NewEquipIDList.Add(NewItem.ItemID);
							NewEquipItemUIDList.Add(NewItem.ItemUID);
						}
						break;
		            case (int)DropType.Item:      // 道具
						if(DropItemIdx >= OriDropNum)
						{
                			ClearItemIDList.Add(NewItem);
						}
						else
						{
							ItemIDList.Add(NewItem);
						}
                		break;
		            case (int)DropType.Pet:      // 寵物
						int PetNo = System.Convert.ToInt32(DropVal);
						// A false flag in PrePetBookData for the pet's book ID, or empty book
						// data, marks the pet as new and queues its model for loading.
						int PetBookNo = EntityManager.Instance.PetTable.ReadField_AsInt("Book_ID", PetNo);
						bool IsNewPet = false;
						if(TreasureNPCMgr.instance.PrePetBookData.Count == 0)
						{
							IsNewPet = false;
						}
						else
						{
							IsNewPet = TreasureNPCMgr.instance.PrePetBookData[PetBookNo];
						}
						if(!IsNewPet)
						{
							NewItemData TempItem = new NewItemData();
							TempItem.Type = 0;
							TempItem.ID = PetNo;
							string TempPetModel = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Model", PetNo);
							CP_PrefabPath.Add(TempPetModel);
							TempItem.PrefabName = TempPetModel;
							TempItem.DropItemIdx = DropItemIdx;
							NewPetAndEquipDataList.Add(TempItem);
						}
                        
						// A non-empty "Super" + index entry is split on ';' into at least four
						// integers, which are raised with an AddPet network event.
						string Superdata = BattleInfoMgr.instance().BattleDropInfo["Super" + DropItemIdx] as string;
						if (Superdata != string.Empty)
						{
							string[] TempSuperdata = Superdata.Split(';');
							Singleton<EventSystemMgr>.instance().OnEvent(
								Const.Event_Receive_NetWork, 
								"AddPet",
								Singleton<ItemDataMgr>.instance().GetIDByItemUID(NewItem.ItemUID),
								NewItem.ItemID,
								1,
								0,
								Convert.ToInt32(TempSuperdata[0]),
								Convert.ToInt32(TempSuperdata[1]),
								Convert.ToInt32(TempSuperdata[2]),
								Convert.ToInt32(TempSuperdata[3])
								);
						}
						
						if(DropItemIdx >= OriDropNum)
						{
                			ClearPetIDList.Add(NewItem);
						}
						else
						{
							PetIDList.Add(NewItem);
						}
						break;
		            case (int)DropType.Money:      // 遊戲幣
						DropCoin += Convert.ToInt32(DropVal);
                        break;
					case (int)DropType.EquipMoney:      // 裝備顛倒金
						EquipCoin += Convert.ToInt32(DropVal);
                        break;
					
					case (int)DropType.AdditonalMoney:      // 多打死提示金幣
						DropCoin += Convert.ToInt32(DropVal);
                        break;
		            default:
                		break;
				}
				
				// The index advances for every entry, including money and unknown kinds, so it
				// stays aligned with the UID list, OriDropNum and the Super keys.
				DropItemIdx++;
            }
        }
		
		// New equipment is queued after all new pets, so pets are shown first; equipment has no
		// PrefabName and skips prefab loading.
		for(int i = 0; i < NewEquipIDList.Count; i++)
		{
			NewItemData TempItem = new NewItemData();
			TempItem.ID = NewEquipIDList[i];
			TempItem.Type = 1;
			TempItem.ItemUID = NewEquipItemUIDList[i];
			NewPetAndEquipDataList.Add(TempItem);
		}
		
		//載入Prefab
		Singleton<PetModelMgr>.instance().getPetPrefab(CP_PrefabPath, null, PrefabLoadCompleted);
	}
	
	/// <summary>
	/// Instantiates one hidden object for each queued pet whose prefab loaded; a missing prefab
	/// leaves Obj null.
	/// </summary>
	void PrefabLoadCompleted(Dictionary<string, UnityEngine.Object> PetDataMap, object userState)
	{
		foreach(NewItemData _NewItem in NewPetAndEquipDataList)
		{
			if(_NewItem.PrefabName == string.Empty || !PetDataMap.ContainsKey(_NewItem.PrefabName))
				continue;
			_NewItem.Obj = UnityEngine.GameObject.Instantiate(PetDataMap[_NewItem.PrefabName]) as UnityEngine.GameObject;
			_NewItem.Obj.SetActive(false);
		}
		_StartStep3();
	}
	
	private void _StartStep3()
	{
		
		IconUI.SetActive(true);
		AchorUI.SetActive(true);
		
		int BattleSceneIndex = 0;
		BattleSceneIndex = Convert.ToInt32(BattleDropInfo["BattleSceneIdx"]);
		
		// This string comparison is true only when BattleSceneIndex equals 1.
		if("" + BattleSceneIndex == "1")
		{
			Singleton<BugReport>.instance().GM_ReportAnalyzeLog("NewPlayer:Step:Battlefinish scene load finish", new Vector3(0, 0, 0));
		}
		Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("Fight:{0}:Battlefinish", ProcessingInfo.instance.SceneName), new Vector3(0, 0, 0));
			
        //关卡名称為國際化問題 關卡結算有兩種表要抓
		
		BattleType = Convert.ToInt32(BattleDropInfo["BattleType"]);
		// BattleType 0 reads the normal stage table and any other value reads the activity table;
		// SceneMoney becomes the stage bonus that FinalControl animates.
		if(BattleType == 0)
		{
			BattleName.text = SceneTable.ReadField_AsString("Normal_Stage_Name", BattleSceneIndex);
			SceneMoney = SceneTable.ReadField_AsInt("Stage_Money", BattleSceneIndex);
		}
		else
		{	
			BattleName.text = ActivitySceneTable.ReadField_AsString("Activity_Stage_Name", BattleSceneIndex);
			SceneMoney = ActivitySceneTable.ReadField_AsInt("Stage_Money", BattleSceneIndex);
		}
        
		PlayerLV = TreasureNPCMgr.instance.BattleLevel;
		
        // Must run after BattleType is set, since getClearFinishScene picks its tables from it.
        getClearFinishScene();

        setFriendData(BattleDropInfo);
		
        PlayerLevelUI.text = "LV " + PlayerLV.ToString();

        #region 副本獎勵說明
        // 獲得經驗值
		
		DynamicSceneIntTxt = BattleName.text;
		// Saved after BattleName is filled in, so restoring the labels brings back the stage name.
		DynamicScoreIntTxt = DynamicScoreTxt.text;
		DynamicCoinIntTxt = DynamicCoinTxt.text;
		DynamicExpIntTxt = DynamicExpTxt.text;
		
		
        if (BattleSceneIndex == 1)
        {
            StoneLabel.text = string.Format("X {0}", 150);

        }
        else
        {
            StoneLabel.text = string.Format("X {0}", 30);
        }
		
		if(BattleType == 0)
			ExpValue = SceneTable.ReadField_AsInt("Normal_Stage_Exp", BattleSceneIndex);
		else
			ExpValue = ActivitySceneTable.ReadField_AsInt("Activity_Stage_Exp", BattleSceneIndex);
        
		ShowExpScale = 0;
		ExpUI.SetActive(false);
		ExpTxt.text = ExpValue.ToString();
		
		// The experience step is clamped to at least 1 so the bar always advances, even for very
		// small ExpValue.
		TimeExpValue = ExpValue / (UpdateNum*2);
		
		if (TimeExpValue < 1)
		    TimeExpValue = 1;
        #endregion

        UIList.Add(ExpUI);		// 讓 Label慢慢加名稱上去
		ExpBarUI.SetActive(false);
		UIList.Add(ExpBarUI);
        
		//玩家經驗進度設定
		PlayerExpMax = ExpCostTable.ReadField_AsInt("Play_exp", PlayerLV);
		
        #region 關卡積分
        ScoreValue = TreasureNPCMgr.instance.PointNumb;
		PlayerExpOri = TreasureNPCMgr.instance.BattlePlayerExp;
        
		ScoreUI.SetActive(false);
        ScoreTxt.text = ScoreValue.ToString();
        TimeScoreValue = ScoreValue / UpdateNum;

        if (TimeScoreValue < 1)
            TimeScoreValue = 1;
        #endregion

        UIList.Add(ScoreUI);		// 讓 Label慢慢加名稱上去

        #region 獲得金幣
		// Both values start at DropCoin, so the count-up covers only the bonuses that CoinControl
		// adds.
		CoinValue = DropCoin;
        NowCoinValue = CoinValue;
        CoinUI.SetActive(false);
        CoinTxt.text = CoinValue.ToString();

        UIList.Add(CoinUI);		// 讓 Label慢慢加名稱上去
        #endregion
		
		// Both bars start at the current progress; for example, 6000 / 10000 fills them to 0.6.
		ExpUpBar.fillAmount = (float)PlayerExpOri/PlayerExpMax;
		ExpAddBar.fillAmount = (float)PlayerExpOri/PlayerExpMax;
		
		PetUI.SetActive(false);
		UIList.Add(PetUI);
		FriendUI.SetActive(false);
		UIList.Add(FriendUI);
		
		OKBtnUI.SetActive(false);
		StoneUI.SetActive(false);
		// StartCoroutine runs FinalControl up to its first yield at once, so the panels are
		// activated before the backpack refresh below.
		StartCoroutine(FinalControl());
        // The backpack is refreshed only when equipment or items dropped; pets and money are not
        // counted.
        int DropNum = EquipIDList.Count + ItemIDList.Count + ClearEquipIDList.Count + ClearItemIDList.Count;
        if (DropNum > 0)
        {
			Singleton<BackpackMgr>.instance().UpdateBackpack();
        }
	}
	
	/// <summary>
	/// Ignores the content of the SceneClear string and reads the award again as "ID|Number" from
	/// the parent stage table, reached through the Frist_No field. The three special IDs get fixed
	/// icons with no quality frame; any other ID looks up its icon and quality.
	/// </summary>
	private void getClearFinishScene()
	{
		if(!BattleDropInfo.ContainsKey("SceneClear"))
		{
			return;
		}
		
		string SceneClear = (string)BattleDropInfo["SceneClear"];
		
		if(SceneClear == string.Empty)
			return;
		
		
		int BattleSceneIndex = 0;
		BattleSceneIndex = Convert.ToInt32(BattleDropInfo["BattleSceneIdx"]);
		int ParentDropTableNo = 0;
		
		if(BattleType == 0)
		{
			ParentDropTableNo = SceneTable.ReadField_AsInt("Normal_Stage_Frist_No", BattleSceneIndex);
			SceneClear = ParentSceneTable.ReadField_AsString("Stage_Award", ParentDropTableNo);
		}
		else
		{
			ParentDropTableNo = ActivitySceneTable.ReadField_AsInt("Activity_Stage_Frist_No", BattleSceneIndex);
			SceneClear = ParentActivitySceneTable.ReadField_AsString("Stage_Award", ParentDropTableNo);
		}
		int ID = int.Parse(SceneClear.Split('|')[0]);
        int Number = int.Parse(SceneClear.Split('|')[1]);
		
		SceneClear_ItemCount = Number;
		
        if (ID == 199992)
        {
            //Money
			SceneClear_ItemIconName = "Icon_Dropped_T26";
			ClearItemQuailyImg.enabled = false;
        }
        else if (ID == 199993)
        {
            //Coin
			SceneClear_ItemIconName = "Icon_Dropped_T25";
			ClearItemQuailyImg.enabled = false;
        }
		else if (ID == 199994)
        {
            //FriendEnergy
			SceneClear_ItemIconName = "Icon_Dropped_T27";
			ClearItemQuailyImg.enabled = false;
        }
		else
		{
			SceneClear_ItemIconName = Singleton<ItemMgr>.instance().GetItemIcon(ID);
			
        	int QualityValue = 1;
			eItemType TypeKind = Singleton<ItemMgr>.instance().GetItemTypeByItemID(ID);
            switch (TypeKind)
            {
                case eItemType.Equit:
                    QualityValue = System.Convert.ToInt32(Singleton<ItemMgr>.instance().Get(ID, "Quality_Icon"));
					break;
                case eItemType.Item:
                    QualityValue = System.Convert.ToInt32(Singleton<ItemMgr>.instance().Get(ID, "Quality_Icon"));
					break;
                case eItemType.Pet:
                    if (ID != 0)
                    {
						QualityValue = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", ID);
                    }
                    break;
            }

            // Quality 1 hides the frame and 2 to 6 pick a frame sprite; any other value leaves the
            // frame as it was.
            switch (QualityValue)
            {
                case 1:
                    ClearItemQuailyImg.enabled = false;
                    break;
                case 2:
                    ClearItemQuailyImg.spriteName = "Icon_Tensei_B02";
                    break;
                case 3:
                    ClearItemQuailyImg.spriteName = "Icon_Tensei_B03";
                    break;
                case 4:
                    ClearItemQuailyImg.spriteName = "Icon_Tensei_B04";
                    break;
                case 5:
                    ClearItemQuailyImg.spriteName = "Icon_Tensei_B05";
                    break;
                case 6:
                    ClearItemQuailyImg.spriteName = "Icon_Tensei_B06";
                    break;
            }
		}

	}
	
    /// <summary>
    /// After the stage bonus (state 1), the equipment bonus runs if there is one; after the
    /// equipment bonus (state 2), or when no bonus ran (state 0), the reward icons start.
    /// </summary>
    private void continueMoney()
    {
        AddMoneyLabel.enabled = false;
        if (AddMoneyState == 1)
        {
			if (EquipCoin != 0)
				StartCoroutine(CoinControl(EquipCoin, 2));
			else
            	StartCoroutine(FinalControl_Step2());
        }
        else if (AddMoneyState == 2 || AddMoneyState == 0)
        {
            StartCoroutine(FinalControl_Step2());
        }
    }

    /// <summary>
    /// Plays the scale tweens 0.3 seconds apart and then picks the first bonus. For example,
    /// SceneMoney 200 and EquipCoin 50 run the stage bonus, then continueMoney with state 1 runs
    /// the equipment bonus, then state 2 starts FinalControl_Step2.
    /// </summary>
    IEnumerator FinalControl()
    {
        Singleton<LoadingMgr>.instance().CloseLoadingUI(string.Empty, null);
		
        for (int i = 0; i < UIList.Count; i++)
        {
            UIList[i].SetActive(true);
        }

        ExpTxt.GetComponent<TweenScale>().enabled = true;
        yield return new WaitForSeconds(0.3f);

        ScoreTxt.GetComponent<TweenScale>().enabled = true;
        yield return new WaitForSeconds(0.3f);

        CoinTxt.GetComponent<TweenScale>().enabled = true;

        if (SceneMoney != 0)
        {
            StartCoroutine(CoinControl(SceneMoney, 1));
        }
        else if (EquipCoin != 0)
        {
            StartCoroutine(CoinControl(EquipCoin, 2));
        }
        else
        {
            continueMoney();
        }
    }

    /// <summary>
    /// Shows a "+value" badge whose sprite depends on State, reveals the label 0.21 seconds later,
    /// and after another 0.7 seconds adds the bonus to CoinValue and arms Update's count-up.
    /// </summary>
    IEnumerator CoinControl(int AddCoinValue, int State)
    {
        yield return new WaitForSeconds(0.6f);
        AddMoneyLabel.text = string.Format("+{0}", AddCoinValue.ToString());

        AddMoneyObj.SetActive(true);
        if (State == 2)
        {
            AddMoneyImg.spriteName = "Common_Main_BonusEquipment";
        }
        else
        {
            AddMoneyImg.spriteName = "Common_Main_BonusStage";
        }

        AddMoneyObj.GetComponent<TweenScale>().Reset();
        AddMoneyObj.GetComponent<TweenScale>().Play(true);

        yield return new WaitForSeconds(0.21f);
        AddMoneyLabel.enabled = true;

        yield return new WaitForSeconds(0.7f);

		
        CoinValue = CoinValue + AddCoinValue;

        AddMoneyValue = AddCoinValue;
        AddMoneyState = State;

        // The step is based on the whole new total, not just the bonus; for example, 100 + 200 =
        // 300 gives 300 / 45 = 6 per frame, so counting up from 100 takes about 34 frames.
        TimeCoinValue = CoinValue / UpdateNum;

        if (TimeCoinValue < 1)
            TimeCoinValue = 1;

        IsAddMoneyUpdate = true;
    }

    /// <summary>
    /// Creates one placeholder per regular drop 0.2 seconds apart, then fills them in pet,
    /// equipment, item order. TreasureIndex keeps the Nth filled icon matched to the Nth
    /// placeholder created.
    /// </summary>
    IEnumerator FinalControl_Step2()
    {
        RewardItemList.Clear();
        PopItemAniList.Clear();

        // The icon template is looked up by object name in the scene, and CreateItemIcon clones
        // it.
        BattleFinishItem2Obj = GameObject.Find("BattleFinishItem2");
		for(int i = 0; i < ( PetIDList.Count + EquipIDList.Count + ItemIDList.Count ) ; i++)
		{
			CreateItemIcon();
			yield return new WaitForSeconds(0.2f);
		}
		
		int TreasureIndex = 0;
		float IDTime = 0.2f;

		for (int i = 0; i < PetIDList.Count; i++)
		{
			yield return new WaitForSeconds(IDTime);
			processShowItem(TreasureIndex, PetIDList[i].ItemID, PetIDList[i].ItemUID, ItemType.PetItem);
			TreasureIndex++;
		}
		
		for (int i = 0; i < EquipIDList.Count; i++)
		{
			yield return new WaitForSeconds(IDTime);
			processShowItem(TreasureIndex, EquipIDList[i].ItemID, EquipIDList[i].ItemUID, ItemType.EuipItem);
			TreasureIndex++;
		}
		
		for (int i = 0; i < ItemIDList.Count; i++)
		{
			yield return new WaitForSeconds(IDTime);
			processShowItem(TreasureIndex, ItemIDList[i].ItemID, ItemIDList[i].ItemUID, ItemType.NormalItem);
			TreasureIndex++;
		}
		
		// The clear rewards are shown only when getClearFinishScene set an icon name. Their
		// placeholders are appended after the stone panel's 5-second display, and TreasureIndex
		// continues from the regular drops.
		if(SceneClear_ItemIconName != string.Empty)
		{
			yield return new WaitForSeconds(0.5f);
			ClearItemImg.spriteName = SceneClear_ItemIconName;
			
			// The count label is hidden for a count of 1 or less.
			if(SceneClear_ItemCount <= 1)
			{
				ClearItemCountLabel.enabled = false;
			}
			else
			{
				ClearItemCountLabel.text = string.Format("{0}", SceneClear_ItemCount);
			}
			
			StoneUI.SetActive(true);
			yield return new WaitForSeconds(5f);
			
			StoneUI.SetActive(false);
			
			for(int i = 0; i < ( ClearPetIDList.Count + ClearEquipIDList.Count + ClearItemIDList.Count ) ; i++)
			{
				CreateItemIcon();
				yield return new WaitForSeconds(0.2f);
			}
			for (int i = 0; i < ClearPetIDList.Count; i++)
			{
				processShowItem(TreasureIndex, ClearPetIDList[i].ItemID, ClearPetIDList[i].ItemUID, ItemType.PetItem);
				TreasureIndex++;
				yield return new WaitForSeconds(IDTime);
			}
			
			for (int i = 0; i < ClearEquipIDList.Count; i++)
			{
				yield return new WaitForSeconds(IDTime);
				processShowItem(TreasureIndex, ClearEquipIDList[i].ItemID, ClearEquipIDList[i].ItemUID, ItemType.EuipItem);
				TreasureIndex++;
			}
			
			for (int i = 0; i < ClearItemIDList.Count; i++)
			{
				yield return new WaitForSeconds(IDTime);
				processShowItem(TreasureIndex, ClearItemIDList[i].ItemID, ClearItemIDList[i].ItemUID, ItemType.NormalItem);
				TreasureIndex++;
			}
			
			yield return new WaitForSeconds(0.5f);
		}
		
		// Update starts the first new-item show on its next frame; with nothing queued, the OK
		// button appears at once.
		NewItemShowStart = true;
		if(NewPetAndEquipDataList.Count == 0)
			showOKBtn();
    }
	
	/// <summary>
	/// Raises any pending share prompts first, then shows the OK button and the cancel button for
	/// the item description. IconClick checks that the OK button is active.
	/// </summary>
	private void showOKBtn()
	{
		processFBPoChechMsg();
		//開放OK Button
		OKBtnUI.SetActive(true);
		ItemDescCancelBtn.SetActive(true);
	}
	
	/// <summary>
	/// Child sprites are used by order: [1] gets the placeholder icon and [2], the quality frame,
	/// is hidden. The original local scale is restored after reparenting under the grid.
	/// </summary>
	private void CreateItemIcon()
	{
		GameObject newIconUI = UnityEngine.Object.Instantiate(BattleFinishItem2Obj) as GameObject;
		Vector3 OriScale = newIconUI.transform.localScale;
		
		RewardItemList.Add(newIconUI);
		
        UISprite[] sprArray = newIconUI.GetComponentsInChildren<UISprite>();
        sprArray[1].spriteName = "Icon_Dropped_T17";
		sprArray[2].enabled = false;
		newIconUI.transform.parent = IconGrid.transform;
		newIconUI.transform.localScale = new Vector3(OriScale.x, OriScale.y, OriScale.z);
		
		IconGrid.Reposition();
	}
	
	/// <summary>
	/// Sends the UID to the icon, restarts the [0] child animation, and sets the icon and quality
	/// frame from the table for WhichType. A pet with ID 0 keeps the placeholder icon, and quality
	/// 1 hides the frame.
	/// </summary>
	private void processShowItem(int TreasureIndex, int ItemID, UInt64 ItmeUID, ItemType WhichType)
	{
		RewardItemList[TreasureIndex].SendMessage("SetIconItemUID", ItmeUID);

        UISprite[] sprArray = RewardItemList[TreasureIndex].GetComponentsInChildren<UISprite>();
        sprArray[0].gameObject.GetComponent<UISpriteAnimation>().Reset();
		sprArray[0].gameObject.SetActive(true);
		
		int QualityValue = 1;
		
		switch (WhichType)
		{
            case ItemType.EuipItem:
				sprArray[1].spriteName = EquipTable.ReadField_AsString("Icon", ItemID);
				QualityValue = System.Convert.ToInt32(Singleton<ItemMgr>.instance().Get(ItemID, "Quality_Icon"));
				break;
            case ItemType.NormalItem:
				sprArray[1].spriteName = ItemTable.ReadField_AsString("Icon", ItemID);
				QualityValue = System.Convert.ToInt32(Singleton<ItemMgr>.instance().Get(ItemID, "Quality_Icon"));
				break;
            case ItemType.PetItem:
				if(ItemID != 0)
				{
					sprArray[1].spriteName = PetTable.ReadField_AsString("Icon", ItemID);
                    QualityValue = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", ItemID);
				}
                break;
		}
		
		sprArray[2].enabled = true;
		
        switch (QualityValue)
        {
            case 1:
				sprArray[2].enabled = false;
                break;
            case 2:
				sprArray[2].spriteName = "Icon_Tensei_B02";
                break;
            case 3:
				sprArray[2].spriteName = "Icon_Tensei_B03";
                break;
            case 4:
				sprArray[2].spriteName = "Icon_Tensei_B04";
                break;
            case 5:
				sprArray[2].spriteName = "Icon_Tensei_B05";
                break;
            case 6:
				sprArray[2].spriteName = "Icon_Tensei_B06";
                break;
        }
		
		IconGrid.Reposition();
		
	}
	
	//For FB要傳好友分數,玩家提撥好友值時要通知Server段
	private void FB_poCallBack(string eventName, params object[]args) 
	{
        FB_poCallBackProcrss(true, eventName, args);
	}
	
	private void FB_poCallBackNo(string eventName, params object[]args) 
	{
        FB_poCallBackProcrss(false, eventName, args);
	}
	
	/// <summary>
	/// args[0] names the prompt. A yes answer posts the text and reports to the server; either
	/// answer discards that pending prompt, and processFBPoChechMsg then raises the next one.
	/// </summary>
	private void FB_poCallBackProcrss(bool IsTrue, string eventName, params object[]args) 
	{
		string KeyWord = (string)args[0];
		switch(KeyWord)
		{
		case "BattleFB_PetPo":
			if(IsTrue)
			{
				FaceBookMgr.instance().FBPostMessageAndLink(FB_poPetDataList[0].poTxt, FB_poPetDataList[0].HyerLink);
				Singleton<FriendDataMgr>.instance().FB_POEnergyToServer(); //FB在寵物的友情值向Server回報
			}
			FB_poPetDataList.RemoveAt(0);
			break;
		case "BattleFB_RankPo":
			if(IsTrue)
			{
				FaceBookMgr.instance().FBPostMessageAndLink(FB_poRankData.poTxt, string.Empty);
				Singleton<FriendDataMgr>.instance().FB_POFriendValueToServer();
			}
			FB_poRankData.poTxt = string.Empty;
			FB_poRankData.HyerLink = string.Empty;
			break;
		}
		
		processFBPoChechMsg();
	}
	
	
	/// <summary>
	/// Pet prompts come first, one at a time, and are answered through ChkDoneShowOffNewPet_Ver2.
	/// The rank prompt appears only once the pet queue is empty, and each answer calls back here,
	/// so prompts chain until nothing is pending.
	/// </summary>
	private void processFBPoChechMsg()
	{
		if(FB_poPetDataList.Count != 0)
		{
			string UImsg = StringMap.instance().Get("FB_ShowOff_New_Pet_Ver2");
			string Msg = string.Format(UImsg, FB_poPetDataList[0].PetName, Singleton<PlayerInfo>.instance().AccountID);
			string Title = StringMap.instance().Get("FB_ShowOff_Tip"); 
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_Editor_SystemMsg_Choice, Msg, Title, "BattleFB_PetPo_Ver2");
		}
		else if(FB_poRankData.poTxt != string.Empty)
		{
			Singleton<MessageUIMgr>.instance().OpenMessageChoice("關卡排行上升", string.Format("恭喜排行榜名次上升\n是否將此訊息進行分享？\n（分享將可獲得{0}點友情值)", Config.instance().Get("POFriendEnergy")), "BattleFB_RankPo");
		}
	}
	
	/// <summary>
	/// Ignores the event while this object is inactive or when the keyword differs. Args_ holds [0]
	/// the keyword, [1] whether to post and [2] the player's text, which gets the Official_Website
	/// string appended.
	/// </summary>
	private void ChkDoneShowOffNewPet_Ver2(string strEventName_, params object[] Args_)
	{
		if(!gameObject.activeInHierarchy)
			return;
		
		string KeyWord = (string)Args_[0];
		bool IsPost = (bool)Args_[1];
		if(KeyWord != "BattleFB_PetPo_Ver2")
			return;
		
		string HyperLink = string.Empty;
		if(IsPost)
		{
			HyperLink = FB_poPetDataList[0].HyerLink;
		}
		FB_poPetDataList.RemoveAt(0);
		
		string PlayerMsg = Args_[2].ToString();
		PlayerMsg += StringMap.instance().Get("Official_Website");
		PostNewPet(IsPost, PlayerMsg, HyperLink);
		processFBPoChechMsg();
	}
	
	private void PostNewPet(bool IsPost, string PlayerMsg, string HyperLink)
	{
		if(IsPost)
		{
			FaceBookMgr.instance().FBPostMessageAndLink(PlayerMsg, HyperLink);
			Singleton<FriendDataMgr>.instance().FB_POEnergyToServer();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		#region Add money
        // Coin count-up; for example, going from 100 to 300 in steps of 6 clamps on the last frame
        // to 300 while the bonus label falls to 0, then continueMoney picks the next step.
        if (IsAddMoneyUpdate)
        {
            NowCoinValue += TimeCoinValue;

            if (NowCoinValue > CoinValue)
            {
                NowCoinValue = CoinValue;
            }

            CoinTxt.text = NowCoinValue.ToString();

            AddMoneyValue = AddMoneyValue - TimeCoinValue;
            if (AddMoneyValue < 0)
            {
                AddMoneyValue = 0;
            }
            AddMoneyLabel.text = AddMoneyValue.ToString();

            if (NowCoinValue >= CoinValue)
            {
                IsAddMoneyUpdate = false;
                continueMoney();
            }
        }
        #endregion
		
        // Runs only while the bar panel is active, so hiding it during a pet show pauses the bar.
        // Fill is (PlayerExpOri + ShowExpScale) / PlayerExpMax. For example, 6000 of 10000 reaches
        // 1 after 4000 more, which raises the level, reloads the maximum for the new level and
        // restarts the bar from 0.
        if (ExpBarUI.activeSelf)
        {
            // 經驗條
            if (AddExpScale <= ExpValue)
            {
				ExpAddBar.fillAmount = (float)(PlayerExpOri + ShowExpScale) / (float)PlayerExpMax;
				if(ExpAddBar.fillAmount >= 1f)
				{
					PlayerLV++;
					PlayerLevelUI.text = "LV " + PlayerLV.ToString();
					PlayerExpOri = 0;
					PlayerExpMax = ExpCostTable.ReadField_AsInt("Play_exp", PlayerLV);
					
					ExpAddBar.fillAmount = 0f;
					ExpUpBar.fillAmount = 0f;
					ShowExpScale = 0;
				}

                AddExpScale += TimeExpValue;
				ShowExpScale += TimeExpValue;
            }
        }

		// One-shot trigger: the flag is cleared whether or not a show starts.
		if(NewItemShowStart)
		{
			if(NewPetAndEquipDataList.Count > 0)
			{
				StartPetShow(NewPetAndEquipDataList[0]);
				NewItemShowStart = false;
			}
			else
			{
				NewItemShowStart = false;
			}
		}
		
	}
	private void StartPetShow(NewItemData Data)
	{
		if(Data.Type == 0)
		{
			StartCoroutine(_StartPetShow(Data));
		}
		else
		{
			StartCoroutine(_StartEquipShow(Data));
		}
	}
	
	/// <summary>
	/// Slides the description panel from x -1000 to 0 at z -250, plays a particle effect after 1
	/// second, and shows the continue button after another second.
	/// </summary>
	private IEnumerator _StartEquipShow(NewItemData PetData)
	{
		ItemDescUI.SetActive(true);
		ItemDescUI.SendMessage("SetItemUID", new object[]{PetData.ItemUID});
		
		TweenPosition TweenObj = ItemDescUI.GetComponent<TweenPosition>();
		
		TweenObj.enabled = true;
		TweenObj.from = new Vector3(1000 * -1, 0, -250);
		TweenObj.to = new Vector3(0, 0, -250);
		TweenObj.Reset();
		TweenObj.Play(true);
		
		yield return new WaitForSeconds(1);
		ParticleEffectMgr.ShowAttachedParticle("P_stg_Consolidate_01_01", ItemDescUI, 3, null, null);
		yield return new WaitForSeconds(1);
		
		ContinueUI.SetActive(true);
		
	}
	
	/// <summary>
	/// Opens the pet card with the instantiated model and its Super data, and blanks the labels and
	/// hides the panels that _ContineUIOK restores. After 1 second, takeAPic queues the share
	/// prompt.
	/// </summary>
	private IEnumerator _StartPetShow(NewItemData PetData)
	{
		NewPetUIControl.instance.openUI(PetData.ID, PetData.Obj, BattleInfoMgr.instance().BattleDropInfo["Super" + PetData.DropItemIdx] as string, 0.3f, -300);
		
		BattleName.text = string.Empty;
		DynamicScoreTxt.text = string.Empty;
		DynamicCoinTxt.text = string.Empty;
		DynamicExpTxt.text = string.Empty;
		
		FriendUI.SetActive(false);
		ExpBarUI.SetActive(false);
		ExpUI.SetActive(false);
		
		yield return new WaitForSeconds(1);
		
		instance.takeAPic(PetData.ID);
		NewPetUIControl.instance.controlAction("IsSpecial", true);
		
		yield return new WaitForSeconds(2);
		
		NewPetUIControl.instance.controlAction("IsSpecial", false);
		ContinueUI.SetActive(true);
	}
	
	/// <summary>
	/// Builds a share entry from the pet's name and texture link and adds it to the prompt queue;
	/// the card size is measured on the first call only.
	/// </summary>
	public void takeAPic(int PetID)
	{
		string PetRealName = EntityManager.Instance.PetTable.ReadField_AsString("Name", PetID);
		
		FB_poData TempPoData = new FB_poData();
		TempPoData.poTxt = string.Format(FB_po_Word_pet_Txt, PetRealName, Singleton<PlayerInfo>.instance().AccountID);
		TempPoData.PetName = PetRealName;
		
		Vector3 LeftTopPos = camera.WorldToScreenPoint(NewPetUIControl.instance.getLeftTopPosition());
		
		int InitX = Convert.ToInt32(LeftTopPos.x);
		int InitY = Convert.ToInt32(Screen.height - LeftTopPos.y);
		if(CardWidth < 0 || CardHeight < 0)
		{
			SetWidthAndHeight();
		}
		TempPoData.HyerLink = EntityManager.GetPetTextureLink(PetID);
		FB_poPetDataList.Add(TempPoData);
	}
	
	/// <summary>
	/// The width comes from the projected corners, and the height is top minus bottom because
	/// screen y grows upward.
	/// </summary>
	private void SetWidthAndHeight()
	{
		Vector3 LeftTopPos = camera.WorldToScreenPoint(NewPetUIControl.instance.getLeftTopPosition());
		Vector3 RightBottomPos = camera.WorldToScreenPoint(NewPetUIControl.instance.getRightBottomPosition());
		
		CardWidth = Convert.ToInt32(RightBottomPos.x - LeftTopPos.x);
		CardHeight = Convert.ToInt32(LeftTopPos.y - RightBottomPos.y);
	}
	
	public void ContineUIOK()
	{
		StartCoroutine(_ContineUIOK());
	}
	
	/// <summary>
	/// Does nothing when the queue is empty. Otherwise it removes the head, closes the pet card or
	/// slides the description panel out to x 1000, restores the labels and panels, and after 1
	/// second re-arms the next show or shows the OK button.
	/// </summary>
	private IEnumerator _ContineUIOK()
	{
		if(NewPetAndEquipDataList.Count == 0)
		{
			yield break;
		}
		
		int NewItemType = NewPetAndEquipDataList[0].Type;
		NewPetAndEquipDataList.RemoveAt(0);
		
		if(NewItemType == 0)
		{
			NewPetUIControl.instance.closeUI(0.3f);
		}
		else
		{
			TweenPosition TweenObj = ItemDescUI.GetComponent<TweenPosition>();
			
			TweenObj.from = new Vector3(0, 0, -250);
			TweenObj.to = new Vector3(1000, 0, -250);
			TweenObj.Reset();
			TweenObj.Play(true);
		}
		
		BattleName.text = DynamicSceneIntTxt;
		DynamicScoreTxt.text = DynamicScoreIntTxt;
		DynamicCoinTxt.text = DynamicCoinIntTxt;
		DynamicExpTxt.text = DynamicExpIntTxt;
		
		FriendUI.SetActive(true);
		ExpBarUI.SetActive(true);
		ExpUI.SetActive(true);
		
		ContinueUI.SetActive(false);
		
		yield return new WaitForSeconds(1);
		
		NewItemShowStart = true;
		if(NewPetAndEquipDataList.Count == 0)
			showOKBtn();
		
	}
	
	/// <summary>
	/// Resets the panel to the position saved in Start, since the equipment show moves it through
	/// its tween.
	/// </summary>
	public void IconClick(UInt64 IconItemUID)
	{
		//已經按下okBtn
		if(!OKBtnUI.activeSelf) return;
			
		ItemDescUI.SetActive(true);
		ItemDescUI.transform.position = new Vector3(ItemDescInitPos.x, ItemDescInitPos.y, ItemDescInitPos.z);
		ItemDescUI.SendMessage("SetItemUID", new object[]{IconItemUID});
	}
}
