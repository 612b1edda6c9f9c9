/*
 * Boots the main scene: Awake creates the shared managers, Start resets time, shows the loading UI
 * and half a second later queues the server requests, then loads looping background music.
 * Per-frame work applies dirty data, showing a tip for one second when any action ran. Event
 * handlers switch music and react to message choices.
 */
using UnityEngine;
using System.Collections.Generic;

public class Main_Control : MonoBehaviour 
{
    AudioSource m_BackgroundMusic = null;

    static Dictionary<string, int> fb;
	// Use this for initialization
	void Awake ()
    {
		// The managers are created before AchievementMgr, so they exist before it runs.
		InitSingleton_Awake();
		
		Singleton<AchievementMgr>.instance();
	}

    void Start()
    {
		// Time.timeScale is global and survives scene loads; a 0 left by a pause would also stop
		// the Invoke calls below, which use scaled time.
		Time.timeScale = 1.0f;

        InitSingle_Start();

        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Start_Main, new object[]{});
        Invoke("UnitTest", 5.0f);

        // The loading UI opened here is closed by the CloseLoadingUI entry pushed last in
        // GetDataFromServer.
        Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty, null);
    
        Invoke("GetDataFromServer", 0.5f);

        RegisterEvent();
        
        Singleton<MainPanel>.instance().DoNextAction("Main_Control");
    }

    void RegisterEvent()
    {
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_BKMusic_Switch, BackgroundMusicControl);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_Message_Choice_Res, AppScoreCallBack);
    }

	void AppScoreCallBack(string eventName, params object[] args)
	{
		// The first argument is expected to be the tag string; other tags are ignored.
		string EventTag=(string)args[0];
		
		switch(EventTag)
		{
			case "AppScore":
			{
				Application.OpenURL(StringMap.instance().Get("ScoreApp_Msg_Adroid_Path"));
				break;	
			}
			
			case "NewMailNotify":
			{
				Singleton<MainPanel>.instance().SetPanelOpenPath(StringMap.instance().Get("Path_To_Mail"), 0.1f);
				Singleton<MainPanel>.instance().DoNextAction("Main_Control");
				break;	
			}
			default:
				break;
		}
	}
    //retired
    void OnApplicationFocus(bool pauseStatus)
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            // Runs only on resume (pauseStatus false); Invoke finds the method by its name string,
            // so renaming onTestSyncServerEnergy means changing this string too.
            Invoke("onTestSyncServerEnergy", 1.0f);
        }
    }


    void onTestSyncServerEnergy()
    {
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, new object[]{Const.Net_SyncServerEnergy});
    }
    void UnitTest()
    {
    }

    void GetDataFromServer()
    {
        // The counter lives in the BackpackMgr singleton, so it keeps counting across returns to
        // this scene.
        Singleton<BackpackMgr>.instance().Main_Control_Time++;

		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_Net_GetPlayerAttr);

        Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_GetAllGiftFromServer);

        Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_Net_QueryIntallPush);
        
        // Only the first run (counter 1) fetches GM data, both backpacks, friends and pets and
        // reports the device; later runs only mark the backpacks dirty.
        if (Singleton<BackpackMgr>.instance().Main_Control_Time == 1)
        {
			Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_GetAllGMFromServer);

            Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.UpdateItemBackpack);
            
            Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.UpdateEquipBackpack);

			Singleton<FriendDataMgr>.instance().GetFriendDataFromServer();

            Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_Net_GetAllPetInfo);
            
            Singleton<BugReport>.instance().GM_ReportPlayerDeviceToServer();
        }
        else
        {
            Singleton<BackpackMgr>.instance().SetItemBackpackDirty(true);
            Singleton<BackpackMgr>.instance().SetEqBackpackDirty(true);
        }
		
        //如果当前场景不是base场景 需要刷新空间数据，后再打开场景，效果会更好些
        if (ProcessingInfo.instance.SceneID != 1)
        {
          
            Singleton<FriendDataMgr>.instance().Friend_GetSpaceSelfBySpaceID(ProcessingInfo.instance.SceneID);
        }

        Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Net_GetAchievement);
        
        // Pushed after every data request so the loading UI closes behind them.
        Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.CloseLoadingUI);

        MusicMgr.instance.DownLoadMusic("PW_Music_StartUI.mp3", DownLoadMusic, null, false);
    }
    void DownLoadMusic(object MusicObj, object UserData)
    {
        // Reuses an existing AudioSource on this object or adds one.
        m_BackgroundMusic = this.gameObject.GetComponent<AudioSource>();
        if (m_BackgroundMusic == null)
        {
            m_BackgroundMusic = this.gameObject.AddComponent<AudioSource>();
        }

        AudioClip m_BackgroundMusicResouce = MusicObj as AudioClip;
        m_BackgroundMusic.clip = m_BackgroundMusicResouce;
        m_BackgroundMusic.loop = true;
        // With no saved setting the music plays; with one, it plays only when the value equals
        // Swich_Enable.
        if (ClientSaveFile.instance().HasKey(Const.m_strBkMusicSetting))
            {
                if (ClientSaveFile.instance().GetInt(Const.m_strBkMusicSetting) != (int)EnumData.Music_Switch.Swich_Enable)
                {
                    m_BackgroundMusic.Stop();
                }
                else
                {
                    m_BackgroundMusic.Play();
                }
            }
        else
        {
            m_BackgroundMusic.Play();
        }
    }
    void BackgroundMusicControl(string strEventName_, params object[] Args_)
    {
        // Switch events before the music has downloaded are ignored.
        if (m_BackgroundMusic == null)
        {
            return;
        }
        // The first argument must be a bool: true plays, false stops.
        bool bPlay = (bool)Args_[0];
        if (bPlay)
        {
            m_BackgroundMusic.Play();
        }
        else
        {
            m_BackgroundMusic.Stop();
        }
    }

    void InitSingleton_Awake()
    {
        Singleton<ResourceMgr>.instance();
        Config.instance();
        ErrorMap.instance();
        Singleton<Const>.instance();
        Singleton<PlayerInfo>.instance();
        Singleton<BuyMgr>.instance();
        Singleton<BackpackMgr>.instance();
        Singleton<LoadingMgr>.instance();
        Singleton<SocialSystem>.instance(); 
        ClientSaveFile.instance();
    }

    void InitSingle_Start()
    {
    }

	// Update is called once per frame
	void Update () 
    {
        Singleton<DirtyDataMgr>.instance().DirtyDataUpdate();
        // When dirty actions ran this frame a tip opens, and CloseTip closes it one second later.
        if (Singleton<DirtyDataMgr>.instance().DoDrityAction() > 0)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Open_Tip, new object[] { });
            Invoke("CloseTip", 1.0f);
        }
        if (Input.GetKeyDown(KeyCode.L) == true)
        {
            Singleton<PataponNetwork>.instance().Net_Shop_ChangeGemToMoney(10);
        }
        if (Input.GetKeyDown(KeyCode.O) == true)
        {
            Debug.Log("[Test For Network]" + Singleton<PataponNetwork>.instance().IsHasNetwork());
        }
	}

    void CloseTip()
    {
        Singleton<EventSystemMgr>.instance().OnEvent( Const.Event_Close_Tip, new object[]{} );
    }

    void OnDestroy()
    {
        Singleton<UIExcludeMgr>.instance().onDestroyScene_();
    }

}
