/*
 * Drives the end of a battle. Setting IsWin to 1 plays the victory sequence and starts a 9-second
 * fallback timer; any other result opens the continue screen. The end-battle result is sent by
 * that timer, after the fireworks and optional friend prompt, or when the player answers the
 * prompt, and every send goes through SendEndBattle, which counts attempts in the shared
 * BattleEndCache and queues Net_SendEndBattle with LoginProtocolMgr. SendServerInfo issues the
 * request when that protocol event arrives, and EndBattleCallBack stores the drop data and raises
 * a flag that Update turns into leaving for the BattleFinish scene.
 */
#define DEBUG_CONSOLE
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Send state shared through the Singleton; Reset runs on construction and again from
/// BattleInfoMgr.Awake, so each battle starts with iCounter at 0.
/// </summary>
public class BattleEndCache : Singleton<BattleEndCache>
{	
	public bool SendEndBattleING = false;
	public bool IsResendEndBattle = false;
	/// <summary>
	/// Number of SendEndBattle calls in this battle; Network_Error_EndBattle only retries the
	/// connection while it is below 3.
	/// </summary>
	public int iCounter=0;
	
	private BattleEndCache()
	{
		Reset();
	}
	
	public void Reset()
	{
		SendEndBattleING = false;
		IsResendEndBattle = false;
		iCounter=0;
	}

}
public class BattleInfoMgr : MonoBehaviour {
	
	static BattleInfoMgr mInstance;
	/// <summary>
	/// Set by EndBattleCallBack and consumed on the next Update, so the scene change happens in the
	/// frame loop rather than inside the network callback.
	/// </summary>
	bool IsNotifyBattleFinish=false;
	/// <summary>
	/// -99 means no result yet; leaveBattle writes it back directly, bypassing the IsWin setter.
	/// </summary>
	int mIsWin = -99;
	
	public Dictionary<string,object> BattleDropInfo;
	public bool IsOK=false;
	float StartSendBattleTime = 0f; //強迫在結算UI出來的9秒後，會發送結算封包，防止玩家連線異常
	int finishPoint;
	StaticTable PetTable;
	
	static public BattleInfoMgr instance()
	{
		return mInstance;
	}
	
	/// <summary>
	/// Acts only on errors whose function name in args[1] contains EndBattle, asking for a
	/// reconnection while fewer than three sends have been made; at 3 or more it does nothing.
	/// </summary>
	void Network_Error_EndBattle(string EventName,params System.Object[] args)
	{
		int errorcode = Convert.ToInt32(args[0].ToString());
		string funcName = args[1].ToString();
		
		if(funcName.Contains("EndBattle") == false)
			return;		
		
		if(Singleton<BattleEndCache>.instance().iCounter < 3)
		{
			Debug.Log("EndBattle RetryConnect");
			LoginController.Instance.TryReConnection();
		}
	}
	void Awake()
	{
		mInstance = this;		
		Singleton<BattleEndCache>.instance().Reset();
		
		// Removed in OnDestroy with matching delegates, so both places must change together.
		WebServices.Instance.mGameService.EndBattleCompletedEX += new GameService.CompleteCallback(EndBattleCallBack);
		WebServices.Instance.mGameService.LeaveBattleCompletedEX += new GameService.CompleteCallback(LeaveBattleCallBack);		
	
		RegisterEvent();
	}
	
	void OnDestroy()
	{
		WebServices.Instance.mGameService.EndBattleCompletedEX -= new GameService.CompleteCallback(EndBattleCallBack);
		WebServices.Instance.mGameService.LeaveBattleCompletedEX -= new GameService.CompleteCallback(LeaveBattleCallBack);
	}
	
	// Use this for initialization
	void Start () {
		if(BattleUIObj.mInstance != null)
		{
			for(int i=0;i<BattleUIObj.mInstance.FinishSpriteList.Count;i++)
			{
				BattleUIObj.mInstance.FinishSpriteList[i].enabled = false;
			}
		}
		
		DebugConsole.RegisterCommand("EndBattle",EndBattle);
		
		PetTable = new StaticTable("Pet");
	}
	
	public void RegisterEvent()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Send_Server_Info,new EventSystemMgr.OnEventCallback(SendServerInfo));
	}
	
	/// <summary>
	/// The EndBattle request itself is issued here, carrying TreasureNPCMgr's PointNumb;
	/// SendEndBattle only queues the protocol name.
	/// </summary>
	void SendServerInfo(string eventName,params System.Object[] args)
	{
		string protocolName = (string)args[0];
		
		if(protocolName==Const.Net_SendEndBattle)
		{
			WebServices.Instance.mGameService.EndBattleAsyncEX(WebServices.Instance.sessionKey,WebServices.Instance.OTP,TreasureNPCMgr.instance.PointNumb,null);
		}
	}
	
	/// <summary>
	/// Console command: args[1] of 1 sets a win and any other number sets 0, so it can only force a
	/// win or a partner-death loss.
	/// </summary>
	object EndBattle(params string[] args)
	{
		int isWin = int.Parse(args[1]);
		
		if(isWin == 1)
			IsWin = 1;
		else
			IsWin = 0;
		
		return "IsWin = " + IsWin;
	}
	//離開戰鬥，返回選單畫面
	public void leaveBattle(string SceneName,bool IsFinish = false)
	{
		
		EntityManager.Instance.avatarEntityContainer.Clear();
		EntityManager.Instance.npcEntityContainer.Clear();
		EntityManager.Instance.initPetRaceMap();
		EntityManager.Instance.initCareerCountMap();
		Singleton<EventSystemMgr>.instance().OnDestroyScene();
		GameStateController.ControlGameStatePause(false);
		// Abandoning a PK match back to sc001 reports a loss; the server leave call below is made
		// only when IsFinish is false.
		if(ProcessingInfo.instance.SceneName == "pkScene" && IsFinish == false && SceneName == "sc001")
		{
			Singleton<PataponNetwork>.instance().Net_PK_End(false);
		}
		
		mIsWin = -99;
		if(IsFinish == false)
		{
			WebServices.Instance.mGameService.LeaveBattleAsyncEX(WebServices.Instance.sessionKey,WebServices.Instance.OTP,null);
		}
		Singleton<FriendDataMgr>.instance().Friend_GetSpaceSelfBySpaceID(ProcessingInfo.instance.SceneID);
		if( SceneName == "sc001")
        {
            muse.Muse.showMenubar();
        }
        		
		Singleton<SceneMgrEX>.instance().LoadLevel(SceneName);
	}
	
	// Update is called once per frame
	void Update () {
		// Net_PK_End must read IsWin before leaveBattle resets mIsWin to -99. Since the target is
		// not sc001, leaveBattle skips its own PK loss report but still sends LeaveBattleAsyncEX.
		if(IsNotifyBattleFinish)
		{
			IsNotifyBattleFinish = false;
			if(ProcessingInfo.instance.SceneName == "pkScene")
			{
				bool win = false;
				if(BattleInfoMgr.instance().IsWin == 1)
					win = true;
				Singleton<PataponNetwork>.instance().Net_PK_End(win);
			}
			//call leave battle scene
			BattleInfoMgr.instance().leaveBattle("BattleFinish");
		}
		
		// With the win at Time.time 30, the first frame after 39 sends; a zero
		// StartSendBattleTime, set by SendEndBattle or the friend prompt, disables it.
		if(StartSendBattleTime > 0f)
		{
			if(Time.time - StartSendBattleTime > 9f)
			{
				SendEndBattle();
				StartSendBattleTime = 0f;
			}
		}
	}
	/// <summary>
	/// Zeroing the timer here keeps Update from sending a second time.
	/// </summary>
	public void SendEndBattle()
	{
		Singleton<BattleEndCache>.instance().iCounter++;
		StartSendBattleTime = 0f;
		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Net_SendEndBattle);
			
	}
	
	public void LeaveBattleCallBack(int errCode, object result, object userObject)
	{
		if(0 != errCode)
		{
			Singleton<DebugLogger>.instance().WriteLog("Battle",LogPriority.CRITICAL,string.Format("EndBattleCallBack Server has Error! errorcode = {0}",errCode));							
			return;
		}	
	}
		
	public void EndBattleCallBack(int errCode, object result, object userObject)
	{
		// Reported before the error check, so a failed response is still marked finished; on error
		// nothing else changes and the scene stays.
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Net_SendEndBattle);
		
		if(0 != errCode)
		{
			Singleton<DebugLogger>.instance().WriteLog("Battle",LogPriority.CRITICAL,string.Format("EndBattleCallBack Server has Error! errorcode = {0}",errCode));						
			return;
		}	
		
		
		Singleton<BattleEndCache>.instance().SendEndBattleING = false;
		string sEndBattle = (string)result;
		
		
		Debug.Log("EndBattleCallBack!!!!!!!!! result = " + sEndBattle);
		if(BattleDropInfo != null)
			BattleDropInfo.Clear();
		// An empty result only sets IsOK false; IsNotifyBattleFinish is still raised, so the scene
		// is left either way.
		if(sEndBattle != string.Empty)
		{
			BattleDropInfo = Json.Deserialize(sEndBattle) as Dictionary<string,object>;		
			
			//成功在切換到選單
			IsOK = true;
		}
		else
		{
			Singleton<DebugLogger>.instance().WriteLog("Battle",LogPriority.CRITICAL,"無法取得結算資料");		
			IsOK = false;
		}	
			
		IsNotifyBattleFinish = true;
	}
	
	//提供打完戰鬥掛徝用
	public int IsWin
	{
		get
		{
			return mIsWin;
		}
		set
		{
			// These resets run on every set, before any guard; if SuperSkillUIModule has no
			// instance the value is dropped.
			Time.timeScale = 1f;
			if (TempoControl.m_instance.isQuickRobot) 
			{
				TempoControl.m_instance.isQuickRobot = false;
	        }
			
			if(SuperSkillUIModule.instance == null)
			{
				return;
			}
            TouchMoveNewUI.instance.initUI();
            PlayerAvatarObj.instance.IsNew = false;
			SuperSkillUIModule.instance.setSuperUIVisible(false);//設定超人能力按鈕消失
			
			// A win is final: once mIsWin is 1, later sets are ignored until leaveBattle clears
			// it.
			if(mIsWin == 1)
			{
				return;
			}
			
			mIsWin = value;
			
			if( value == -99)
			{
				return;
			}
			
			if(mIsWin == 1)
			{
				StartSendBattleTime = Time.time;
				
				// If any victory step throws, the exception is reported and the result is sent at
				// once instead of waiting for the fireworks and timer.
				try{
					//怕玩家掛機
					PlayerAvatarObj.instance.ReturnFPS2Server();
					
					//在此處理所有些角色的動作，
					TempoControl.m_instance.Close_Music_Tempo();
					
					TempoControl.m_instance.PlayAudio("PW_Music_Win");
					TempoControl.m_instance.PlayAudio("PW_TipVoice_Win2");
					   
					EntityManager.setAllEntityIsAction(false,false,true);
					PlayerAvatarObj.instance.Invincible = 1;
					IsNotifyBattleFinish = false;
			
					//切換鏡頭距離
					EntityManager.focusPlayer(0.5f);            
					//隊伍排列
					PlayerAvatarObj.instance.DoLineUp(false);
					//勝利動作，按寫死
					Quaternion AngleV;
					AngleV = new Quaternion();
					AngleV.eulerAngles = new Vector3(0f,180f,0f);
					
					foreach(GameObject player in EntityManager.GetAllAvatarObjects())
			        {
                        player.transform.localRotation = AngleV;
			        }
					
					EntityManager.playAction("IsCharge",20f);
					StartCoroutine(FinalControl());
					//凍結彼特位置
					PlayerAvatarObj.instance.FreezePet(true);
				}
				catch(Exception ex)
				{
					Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("[BattleFinishFailed] exception = {0}",ex));
					//直接送結算封包
					SendEndBattle();
				}
				
			}
			else
			{
				// Values 0, -1 and -2 each get their own title in openContinueUI; any other non-1
				// value opens the continue screen with the title unchanged.
				TempoControl.m_instance.LifeOrDead(false);
				StartCoroutine(openContinueUI(mIsWin));
			}
		}
	}
	//打完戰鬥，如果輸了，也掛點，提供接關
	IEnumerator openContinueUI(int IsWin)
	{
		// Only the 0 case waits 2 seconds before opening; the -1 and -2 cases pause the game state
		// first.
		if(IsWin == 0)
		{
			BattleContinueUI.instance.changeTitle("夥伴戰死...可選擇是否接關。");
			yield return new WaitForSeconds(2f);
		}
		else if(IsWin == -1)
		{
			//超過時間，算輸
     			GameStateController.ControlGameStatePause(true);
			BattleContinueUI.instance.changeTitle("關卡時間到，挑戰失敗...可選擇是否接關。");
		}
		else if(IsWin == -2)
		{
			//無指令使用，算輸
			
			
			GameStateController.ControlGameStatePause(true);
			BattleContinueUI.instance.changeTitle("無指令使用，挑戰失敗..可選擇是否接關。");
		}
		BattleContinueUI.instance.open();
	}
	
	//戰鬥結束後，設定UI
	IEnumerator FinalControl()
	{
		StartCoroutine(_PlayParticle());
		// One sprite every 0.5 seconds, index 1 showing win or lose; three sprites take 1.5
		// seconds.
		for(int i=0;i<BattleUIObj.mInstance.FinishSpriteList.Count;i++)
		{
			BattleUIObj.mInstance.FinishSpriteList[i].enabled = true;
			if(i == 1)
			{
				if(BattleInfoMgr.instance().IsWin == 1)
				{
					BattleUIObj.mInstance.FinishSpriteList[i].spriteName="win";
				}
				else
				{
					BattleUIObj.mInstance.FinishSpriteList[i].spriteName="lose";
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	void DownloadCompleted(Dictionary<string,object> successPath, List<string> failedPath, object userState)
    {		
		// userState is the requested URL, passed to DownloadRes and used as the key into
		// successPath.
		string sUrl = (string)userState;
		if(successPath.Count > 0)
		{
			BattleUIObj.mInstance.FriendTexture.mainTexture = successPath[sUrl] as Texture;
		}
	}
	
	IEnumerator _PlayParticle()
	{
		BattleFinishUIControl.instance.StartFinishUI();
        // With a first player, two fireworks 2 seconds apart plus the final 2-second wait reach
        // the friend check about 6 seconds after the win, inside the 9-second fallback.
        GameObject Obj = EntityManager.toGetFirstPlayer();
		if(Obj != null)
		{
            for(int i=0; i<2;i++)
			{
				ParticleEffectMgr.ShowParticle("P_stg_Firework_02_01",Obj.transform.position,Quaternion.identity,Vector3.zero,10f);
				yield return new WaitForSeconds(2);
			}
        }
		
		yield return new WaitForSeconds(2f);
		
		FriendPetData FriendData = PetTeamManager.instance.GetFriendPetBattleData();
		
		// Offered only for a friend pet whose State is false and whose PlayerID is not yet in
		// NeedApplyFriendMap; recording it there stops a repeat offer, and zeroing the timer
		// leaves the send to AddFriendChoice.
		if(FriendData != null && FriendData.State == false && Singleton<FriendDataMgr>.instance().NeedApplyFriendMap.ContainsKey(FriendData.PlayerID) == false)
		{
			StartSendBattleTime = 0f;
			BattleUIObj.mInstance.AddFriendObj.SetActive(true);
			Singleton<FriendDataMgr>.instance().NeedApplyFriendMap[FriendData.PlayerID] = 0;
			BattleFinishUIControl.instance.UIvisible(false);
			if(FriendData.URL != string.Empty)
			{
				DownloadMgr.instance().DownloadRes(
					new List<string>(){FriendData.URL},DownloadCompleted,FriendData.URL,true,true);
			}

			BattleUIObj.mInstance.FriendNameLabel.text = FriendData.Name;
			BattleUIObj.mInstance.FriendPetUI.spriteName = PetTable.ReadField_AsString("Icon",FriendData.ID);
			BattleUIObj.mInstance.FriendPetLevel.text = string.Format("LV:{0}",FriendData.LV);
			BattleUIObj.mInstance.FriendAddMsgLevel.text = string.Format(StringMap.instance().Get("Battle_GetNewFriend_str"),Singleton<PlayerInfo>.instance().FriendValue);
			BattleUIObj.mInstance.FriendPetNameLabel.text = PetTable.ReadField_AsString("Name",FriendData.ID);
		}
		else
		{
			SendEndBattle();
		}		
		yield return null;
	}
	
	public void SetFinishPoint(int point)
	{
		finishPoint = point;
	}
	
	/// <summary>
	/// Hides the prompt, adds the friend pet's owner when accepted, and always sends the result the
	/// prompt held back.
	/// </summary>
	public void AddFriendChoice(bool IsAdd)
	{		
		BattleUIObj.mInstance.AddFriendObj.SetActive(false);
		
		if(IsAdd)
		{
			FriendPetData FriendData = PetTeamManager.instance.GetFriendPetBattleData();
			Singleton<FriendDataMgr>.instance().AddFriend(FriendData.PlayerID);
		}
		
		SendEndBattle();
	}

}
