/*
 * Keeps the top status bar in step with the player: level, name, gold, gems, experience and
 * energy. Awake registers the event handlers, and Start finds the widgets by scene name and writes
 * the starting gold and gem amounts. Gold and gem events only set a target and a step; Update
 * moves the shown value one step per frame until it reaches the target. Update also runs the
 * energy recovery countdown. Sounds requested through the play-music event are played here too.
 */
using UnityEngine;
using System;

public class TitleInfo : MonoBehaviour {
	//Level數字
	UILabel LevelNumberLabel;
	//玩家名稱
	UILabel PlayerNameLabel;
	//遊戲幣數量
	UILabel GameMoneyLabel;
	//勝果數量
	UILabel CoinMoneyLabel;
	//經驗值條
	UIFilledSprite ExpProgressBar;
	//能源數字
	UILabel EnergyLabel;
	//能源條
	UIFilledSprite EnergyProgressBar;
	GameObject EnergyBall;

	/// <summary>
	/// Last shown number of seconds until energy recovers; 0 means no countdown is shown.
	/// </summary>
	int LastCountDown = 0;

	bool bInitGameMoney = false;
	/// <summary>
	/// Starts at 0, so the first gold event counts up from 0 even though Start showed the real
	/// amount.
	/// </summary>
	int NowMoney = 0;
	int MaxMoney = 0;
	int MoneyInterval = 0;

	bool bInitGameGem = false;
	int NowGem = 0;
	int MaxGem = 0;
	int GemInterval = 0;
	/// <summary>
	/// Divisor for large changes, so a big difference is covered in about 20 frames.
	/// </summary>
	int UpdateFrequce = 20;
	// Use this for initialization
	public void Awake () {
		Config.instance();
		//註冊監聽者
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Set_Level, SetPlayerLevel);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Set_PlayerName, SetPlayerName);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Set_GameMoney, SetGameMoney);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Set_Coin_Money, SetGameGem);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Set_Exp, SetExpProgressBar);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Set_Energy, SetEnergyProgressBar);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_PlayMusic_AnyWhere,PlayerMusicEvent);
	}

	public void Start()
	{
		LevelNumberLabel = GameObject.Find("Label_LvXXX").GetComponent<UILabel>() as UILabel;

		PlayerNameLabel = GameObject.Find("Label_PlayerName").GetComponent<UILabel>() as UILabel;

		GameMoneyLabel = GameObject.Find("Label_Gold").GetComponent<UILabel>() as UILabel;

		CoinMoneyLabel = GameObject.Find("Label_Ston").GetComponent<UILabel>() as UILabel;

		ExpProgressBar = GameObject.Find("FilledSprite_Common_Main_Expfull").GetComponent<UIFilledSprite>() as UIFilledSprite;

		EnergyLabel = GameObject.Find("Label_Mana").GetComponent<UILabel>() as UILabel;

		EnergyProgressBar = GameObject.Find("FilledSprite_Common_Main_Energyfull").GetComponent<UIFilledSprite>() as UIFilledSprite;

		EnergyBall = GameObject.Find("FilledSprite_Common_Main_EnergyBall");

		SetGameGemText(Singleton<PlayerInfo>.instance().PlayerGem);
		SetGameMoneyText(Singleton<PlayerInfo>.instance().PlayerGameMoney);
	}
	// Update is called once per frame
	public void Update () {
		if(!Singleton<PlayerInfo>.instance().EnergyFull)
		{
			SetRecoverTime(System.Convert.ToInt32((Singleton<PlayerInfo>.instance().RecoverTimePoint - System.DateTime.Now).TotalSeconds));
		}
		else if(LastCountDown != 0)
		{
			// When energy is full the countdown is cleared once and the ball is reset to 0.
			Singleton<PlayerInfo>.instance().SetRecoverTimePoint(0);
			LastCountDown = 0;
			EnergyBall.SendMessage("SetProgressBar", LastCountDown);
		}

		UpdateGameMoney();
		UpdateGameGem();
	}

	void OnDestroy()
	{
		LevelNumberLabel = null;
		PlayerNameLabel = null;
		GameMoneyLabel = null;
		CoinMoneyLabel = null;
		ExpProgressBar = null;
		EnergyLabel = null;
		EnergyProgressBar = null;
		EnergyBall = null;
	}
	/**
	 * 要求設定玩家等級
	 * ::(int) Level
	 */
	public void SetPlayerLevel(string eventName, object[] args)
	{
		if(LevelNumberLabel == null)
		{
			return;
		}
		int iinNewLevel = System.Convert.ToInt32(args[0]);
		int iinOldLevel = System.Convert.ToInt32(args[1]);
		LevelNumberLabel.text = iinNewLevel.ToString();
		//ChkAppScore
		string iAppStoreScoreLv = Config.instance().Get("AppStoreLevel");
		string levelup_msg = string.Empty;
		int AppStoreScoreLv = Convert.ToInt32(iAppStoreScoreLv);
		// The rating prompt appears only when the level passes AppStoreLevel from one below it;
		// with 5, going from 4 to 5 or 6 prompts. Because of the else, that level-up shows no
		// level-up message.
		if(iinOldLevel == (AppStoreScoreLv - 1) && iinNewLevel >= AppStoreScoreLv)
		{
			Singleton<MessageUIMgr>.instance().OpenMessageChoice (StringMap.instance().Get ("ScoreApp_Msg_Title_str")
			                                                      , StringMap.instance().Get ("ScoreApp_Msg_Cotent_str"), "AppScore");
		}
		//ChkLevelup
		else if(iinOldLevel > 0 && iinNewLevel > iinOldLevel && iinNewLevel > 3)
		{
			//檢查體力上限
			//ChkEnergy
			int AddEnergy = Singleton<PlayerInfo>.instance().PlayerEnerge - Singleton<PlayerInfo>.instance().OldEnergy;
			// Energy gained by the level-up, capped at LevelUpEnergy: OldEnergy 10, current 40 and
			// LevelUpEnergy 25 give 30, then 25, and ChkEnergy 15, the value before the bonus.
			int NetEnergy = Math.Min(Singleton<PlayerInfo>.instance().LevelUpEnergy, AddEnergy);
			int ChkEnergy = Singleton<PlayerInfo>.instance().PlayerEnerge - NetEnergy;


			int[] ExpArray = new int[2];
			// Play_control for the old level and the current PlayerLevel; the line is added only
			// when the value grew.
			ExpArray[0] = EntityManager.Instance.ExpCostTable.ReadField_AsInt ("Play_control", iinOldLevel);
			ExpArray[1] = EntityManager.Instance.ExpCostTable.ReadField_AsInt ("Play_control", Singleton<PlayerInfo>.instance().PlayerLevel);
			if(ExpArray[1] - ExpArray[0] > 0)
			{
				levelup_msg += string.Format(StringMap.instance().Get("LevelUp_Msg"), ExpArray[0], ExpArray[1]);
			}
			//体力上限!
			if(NetEnergy > 0)
			{
				levelup_msg = levelup_msg + "\n" + string.Format(StringMap.instance().Get("LevelUp_Energy"), Singleton<PlayerInfo>.instance().LevelUpEnergy, ChkEnergy, Singleton<PlayerInfo>.instance().PlayerEnerge);
			}

			/*
			 *其它活動消息
			 */
			if(Singleton<PlayerInfo>.instance().OtherLevelUpMsg != string.Empty)
			{
				levelup_msg += Singleton<PlayerInfo>.instance().OtherLevelUpMsg;
			}

			if(levelup_msg != string.Empty)
			{
				Singleton<MessageUIMgr>.instance().OpenMessage(StringMap.instance().Get("LevelUp_Tittle"),
				                                               TxtColorMgr.TxTColorMap(levelup_msg),
				                                               string.Empty);
			}
		}
	}
	/**
	 * 要求設定玩家名稱
	 * ::(string) Name
	 */
	public void SetPlayerName(string eventName , object[] args)
	{
		if(PlayerNameLabel == null)
		{
			return;
		}
		string inname = args[0].ToString();
		PlayerNameLabel.text = inname;
	}

	/**
	 * 設定能源補充倒數時間
	 */
	public void SetRecoverTime(int recovertime)
	{
		// Skips repeats, so the ball is messaged only when the second count changes.
		if(LastCountDown == recovertime)
		{
			return;
		}
		// At zero or below, recovery is applied: the point is reset, RecoverEnergy from Config is
		// added and the bar refreshed.
		if(recovertime <= 0)
		{
			Singleton<PlayerInfo>.instance().SetRecoverTimePoint(0);
			Singleton<PlayerInfo>.instance().PlayerEnerge  += int.Parse(Config.instance().Get("RecoverEnergy"));
			UpdateEnergyProgressBar(Singleton<PlayerInfo>.instance().PlayerEnerge);
			LastCountDown = 0;
		}
		else
		{
			LastCountDown = recovertime;
		}

		EnergyBall.SendMessage("SetProgressBar", LastCountDown);
	}

	/**
	 * 要求設定玩家金錢
	 * ::(uint) money
	 */
	public void SetGameMoney(string eventName , object[] args)
	{
		int money = int.Parse(args[0].ToString());
		MaxMoney = money;

		// Small differences move one unit per frame, larger ones a twentieth per frame: 0 to 1000
		// steps by 50 over 20 frames, and 0 to 30 steps by 1.
		int space = MaxMoney - NowMoney;
		if(space > 0 && space < 50)
		{
			MoneyInterval = 1;
		}
		else if(space < 0 && space > -50)
		{
			MoneyInterval = -1;
		}
		else
		{
			MoneyInterval = (MaxMoney - NowMoney)/UpdateFrequce;
		}

		if(!bInitGameMoney)
		{
			bInitGameMoney = true;
		}
	}

	public void SetGameMoneyText(int gamemoney)
	{
		string setgamemoney = gamemoney.ToString();
		GameMoneyLabel.text = setgamemoney;
	}

	void UpdateGameMoney()
	{
		if(MaxMoney == NowMoney)
		{
			return;
		}

		NowMoney += MoneyInterval;
		// Clamps to the target so an uneven step never overshoots; 0 to 1030 steps by 51 and the
		// 21st step lands on 1030.
		if(MoneyInterval > 0 && MaxMoney <= NowMoney)
		{
			NowMoney = MaxMoney;
		}
		if(MoneyInterval < 0 && MaxMoney >= NowMoney)
		{
			NowMoney = MaxMoney;
		}
		SetGameMoneyText(NowMoney);
	}

	public void SetGameGem(string eventName , object[] args)
	{
		int gem = int.Parse(args[0].ToString());
		MaxGem = gem;

		// Same stepping rule as SetGameMoney, applied to gems.
		int space = MaxGem - NowGem;
		if(space > 0 && space < 50)
		{
			GemInterval = 1;
		}
		else if(space < 0 && space > -50)
		{
			GemInterval = -1;
		}
		else
		{
			GemInterval = (MaxGem - NowGem)/UpdateFrequce;
		}

		if(!bInitGameGem)
		{
			bInitGameGem = true;
		}
	}
	
	public void SetGameGemText(int gamemoney)
	{
		string setgem = gamemoney.ToString();
		CoinMoneyLabel.text = setgem;
	}

	void UpdateGameGem()
	{
		if(MaxGem == NowGem)
		{
			return;
		}
		
		NowGem += GemInterval;
		if(GemInterval > 0 && MaxGem <= NowGem)
		{
			NowGem = MaxGem;
		}
		if(GemInterval < 0 && MaxGem >= NowGem)
		{
			NowGem = MaxGem;
		}
		SetGameGemText(NowGem);
	}

	public void SetExpProgressBar(string eventName , object[] args)
	{
		if(ExpProgressBar == null)
		{
			return;
		}

		float fTest = (float)args[0];
		ExpProgressBar.fillAmount = fTest;
	}

	public void SetEnergyProgressBar(string eventName , object[] args)
	{
		int test = (int)args[0];
		UpdateEnergyProgressBar(test);
	}

	public void UpdateEnergyProgressBar(int CurEnergy)
	{
		if(EnergyProgressBar == null)
		{
			return;
		}

		int CurMaxEnergy = int.Parse(Config.instance().Get("MaxEnergy"));
		// Fill is the share of the configured MaxEnergy; 30 of 60 gives 0.5.
		float fTest = (float)CurEnergy / (float)CurMaxEnergy;
		EnergyProgressBar.fillAmount = fTest;
		 
		EnergyLabel.text = string.Format(Const.UI_Energy_Status, CurEnergy, CurMaxEnergy);
	}
	
	void PlayerMusicEvent(string strEventName_, params object[] Args_)
	{
		if(!MusicMgr.instance.MusicIsOn())
		{
			return;
		}
		string Path = (string)Args_[0];
		
		MusicMgr.instance.DownLoadMusic(Path, PlayMusic);
	}
	
	void PlayMusic(object MusicObj_, object UserData_)
	{
		if(PlayerNameLabel == null)
		{
			return;
		}
		
		// The AudioSource lives on the name label's object; the first call adds it and plays
		// through NGUITools.PlaySound, and later calls play the clip on it.
		AudioSource auSource = PlayerNameLabel.gameObject.GetComponent<AudioSource>();
		AudioClip clip = MusicObj_ as AudioClip;
		if(auSource == null)
		{
			auSource = PlayerNameLabel.gameObject.AddComponent<AudioSource>();
			auSource.loop = false;
			auSource.playOnAwake = false;
			NGUITools.PlaySound(clip);
		}
		else
		{
			auSource.clip = clip;
			auSource.Play();
		}
	}
}
