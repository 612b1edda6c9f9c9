using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MuseStandIn;
using UnityEngine;
using Xunit;

public class MiscTests
{
	// J23: the Muse wrapper's calls reach the platform stand-in; login, award and session-key callbacks come back to the game.
	[Fact]
	public void MuseCallsReachPlatformAndCallbacksAreDispatched()
	{
		GameWorld.EnsureRole();
		muse.CancelableResult? login = null;
		muse.Muse.doLogin((result, error) => login = result);
		Assert.True(GameWorld.Run(() => login != null, 5f), "login callback not dispatched");
		Assert.Equal(muse.CancelableResult.success, login.Value);
		Assert.Equal(MuseSignIn.LoginCode, muse.Muse.getSessionKey());

		// The platform asks for the next key: the game gets a new LC for its session from the server and hands it back.
		MusePlatform.SessionKey = string.Empty;
		MusePlatform.RequestSessionKey();
		Assert.True(GameWorld.Run(() => GameWorld.Server.LoginCodes.Contains(MusePlatform.SessionKey), 10f), "session key not updated");

		// A paid purchase reports an award: the game's listener re-reads the gems from the server.
		object[] gemRes = null;
		int id = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Receive_NetWork, (name, args) =>
		{
			if ((string)args[0] == "BuyGemRes")
			{
				gemRes = args;
			}
		});
		MusePlatform.PurchasePaid = true;
		try
		{
			muse.Muse.openInAppPurchaseWeb();
			Assert.True(GameWorld.Run(() => gemRes != null, 10f), "award not dispatched");
		}
		finally
		{
			MusePlatform.PurchasePaid = false;
			Singleton<EventSystemMgr>.instance().CancelEvent(id);
		}
		Assert.Equal(GameWorld.Server.Player.Gem - (int)Singleton<PlayerInfo>.instance().PlayerGem, (int)gemRes[1]);

		// Off the main thread an action waits for the dispatcher's next frame.
		bool ran = false;
		Thread other = new Thread(() => muse.Muse.runOnMainThread(() => ran = true));
		other.Start();
		other.Join();
		Assert.False(ran);
		Assert.True(GameWorld.Run(() => ran, 2f), "queued action not run");
	}

	// J25: a critical log line and a slow server call are queued by BugReport and sent to the server; the errors are also in
	// the AppLog.log the game opened at its start.
	[Fact]
	public void ErrorsAreQueuedAndSentAndLogFileIsWritten()
	{
		GameWorld.EnsureRole();
		Assert.True(GameWorld.Run(() => Singleton<PlayerInfo>.instance().AccountID != 0, 10f), "no account id");
		string mark = "J25-" + Guid.NewGuid().ToString("N");
		Singleton<DebugLogger>.instance().WriteLog("J25", LogPriority.CRITICAL, mark);
		Singleton<DebugLogger>.instance().WriteLog("J25", LogPriority.DEBUG, mark + "-debug");
		Assert.True(GameWorld.Run(() => Sent("AOS " + MusePlatform.AppVersion + " [LogType.Error] [J25][Default][CRITICAL]:" + mark), 10f), "critical log not sent");
		Assert.False(Sent(mark + "-debug"));

		// A call that takes over 700 ms is reported.
		int action = Singleton<ActionModify>.instance().GetID(mark + "-slow");
		Thread.Sleep(750);
		Singleton<ActionModify>.instance().ReportResult(action, "Finish");
		Assert.True(GameWorld.Run(() => Sent("[dandan] [" + Singleton<PlayerInfo>.instance().AccountID + "] [" + action + "] [" + mark + "-slow]"), 10f), "slow call not sent");

		// The log the game opened at its start holds the errors; an exception puts them on disk.
		Debug.LogException(new InvalidOperationException(mark + "-exception"));
		string log;
		using (FileStream f = new FileStream(Path.Combine(Application.persistentDataPath, AppLogReport.LogFilename), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
			log = new StreamReader(f).ReadToEnd();
		}
		Assert.StartsWith("Start Log @", log);
		Assert.Contains("[J25][Default][CRITICAL]:" + mark, log);
		Assert.Contains(mark + "-exception", log);
		Assert.DoesNotContain(mark + "-debug", log);
	}

	// J25: at the title the player's Back key asks to leave and "yes" ends the game, whose log file ends with its end
	// line. The start plays this in a process of its own (--quit), as the game ends its process itself.
	[Fact]
	public void BackKeyAndYesEndGameAndCloseLogFile()
	{
		System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "example.dll") + "\" --quit");
		info.RedirectStandardOutput = true;
		using (System.Diagnostics.Process start = System.Diagnostics.Process.Start(info))
		{
			string output = start.StandardOutput.ReadToEnd();
			Assert.True(start.WaitForExit(60000), "the game did not end");
			Assert.Contains("title ready:    True", output);
			Assert.Contains("Application.Quit", output);
			Assert.DoesNotContain("game still running", output);
			string log = File.ReadAllText(Path.Combine(Path.GetTempPath(), "game-persistent-" + start.Id, AppLogReport.LogFilename));
			Assert.StartsWith("Start Log @", log);
			Assert.StartsWith("End Log @", log.TrimEnd().Split('\n').Last());
		}
	}

	// J25: the debug button registers the console's DeletePlayer command and toggles the console; the command deletes the
	// server's player (the role is made again after).
	[Fact]
	public void DebugButtonTogglesConsoleAndDeletePlayerCommandDeletesServerPlayer()
	{
		GameWorld.EnsureRole();
		GameObject button = new GameObject("Button_Debug");
		button.AddComponent<Button_Debug>();
		bool open = DebugConsole.IsOpen;
		button.SendMessage("OnClick");
		Assert.NotEqual(open, DebugConsole.IsOpen);
		button.SendMessage("OnClick");
		Assert.Equal(open, DebugConsole.IsOpen);

		GameServer.PlayerState before = GameWorld.Server.Player;
		Assert.Equal("ReStart Game, Delete Player", DebugConsole.Execute("DeletePlayer"));
		Assert.True(GameWorld.Run(() => GameWorld.Server.Player != before, 10f), "player not deleted");
		Assert.False(GameWorld.Server.Player.Created);
		UnityEngine.Object.Destroy(button);
		// As after a restart: the title checks the role again, then the role is made again.
		Singleton<SceneMgrEX>.instance().LoadLevel("StartPage");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "StartPage" && NetworkConst.Instance.bHasCheckedCreateRole
			&& !NetworkConst.Instance.bIsCreatedRole, 30f), "role not checked again");
		GameWorld.EnsureRole();
	}

	// J26: a new player's story battle (the story tap, then the battle fought to its win) leaves the tutorial at step 0 on
	// the server; in the hub DontDestroyMgr starts it there, a tap on the step's target moves it on and the step is saved;
	// the composite start button ends it and saves -2.
	[Fact]
	public void StoryBattleStartsTutorialWhichAdvancesOnTapAndEnds()
	{
		GameWorld.EnterHub();
		BattleHost.Install();
		GameServer.PlayerState p = GameWorld.Server.Player;
		lock (GameWorld.Server.Gate)
		{
			// As a new player's account, before the story.
			p.NewPlayerState = -1;
		}
		GameObject story = new GameObject("NewComerStory");
		story.AddComponent<BoxCollider>();
		// The story scene holds what a stage scene holds: the battle's control, the camera and the enemy (placed for this
		// battle only: J4 leaves its story battle before the fighters come).
		GameWorld.ScenePlacers["NewPlayer"] = GameWorld.ScenePlacers["NS01_01"];
		story.AddComponent<NewComerStory>().SendMessage("OnClick");
		bool loaded = GameWorld.Run(() => Application.loadedLevelName == "NewPlayer", 60f);
		GameWorld.ScenePlacers.Remove("NewPlayer");
		Assert.True(loaded, "story battle not started");
		Assert.Equal(1, p.Battle.SceneID);
		// The player fights the story battle to its win, which sends its result.
		EntityCommAttr boss = GameObject.Find("Mob1").GetComponent<EntityCommAttr>();
		BattleHost.Play(true);
		Assert.Equal(1, BattleInfoMgr.instance().IsWin);
		Assert.True(boss.HP <= 0, "story enemy not beaten");
		Assert.True(GameWorld.Run(() => p.Battle == null && Application.loadedLevelName == "BattleFinish", 30f), "story battle not ended");
		Assert.Equal(0, p.NewPlayerState);
		GameWorld.EnterHub();
		Assert.Equal(0, Singleton<PlayerInfo>.instance().NewPlayerState);

		List<GameObject> placed = new List<GameObject>();
		GameObject camera = GameObject.Find("Camera2D");
		if (camera.transform.FindChild("Panel") == null)
		{
			placed.Add(Scenes.Child(camera, "Panel"));
		}
		if (BattleStageMgr.m_instance == null)
		{
			placed.Add(new GameObject("stageMgr1"));
			placed.Add(new GameObject("stageMgr2"));
			GameObject levels = new GameObject("ImageButton_Main_Rightmenu01");
			levels.AddComponent<LevelBtn>();
			placed.Add(levels);
			GameObject bar = new GameObject("Scroll Bar");
			bar.AddComponent<UIScrollBar>();
			placed.Add(bar);
			GameObject stages = new GameObject("BattleStageMgr");
			stages.AddComponent<BattleStageMgr>();
			placed.Add(stages);
		}
		// Step 0 points at the partner button; a tap on it leads to step 1.
		GameObject target = new GameObject("ImageButton_Main_Rightmenu03");
		target.AddComponent<BoxCollider>();
		target.AddComponent<TipStep>().Step = 1;
		placed.Add(target);
		GameObject prefab = new GameObject("TeachProcess");
		prefab.SetActive(false);
		Scenes.Child(prefab, "Pointer");
		Scenes.Child(prefab, "Black").AddComponent<UISprite>();
		Scenes.Child(prefab, "BgFrame");
		Scenes.Label(prefab, "TipText");
		prefab.AddComponent<TeachProcess>();
		placed.Add(prefab);

		GameObject holder = new GameObject("DontDestroyMgr");
		holder.SetActive(false);
		holder.AddComponent<DontDestroyMgr>().TeachProcessOBJ = prefab;
		holder.SetActive(true);
		placed.Add(holder);

		Button_SelfDestroy copy = null;
		Assert.True(GameWorld.Run(() => (copy = (Button_SelfDestroy)UnityEngine.Object.FindObjectOfType(typeof(Button_SelfDestroy))) != null, 10f), "tutorial did not point at step 0");
		TeachProcess teach = GameObject.Find("TeachProcess(Clone)").GetComponent<TeachProcess>();
		Assert.Equal(0, teach.Step);
		Assert.Equal("NewPlayer:Step:0", GA.API.Design.LastEvent);
		copy.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => teach.Step == 1 && p.NewPlayerState == 1, 10f), "step 1 not reached and saved");

		// The partner page opened on the first pet, then its composite start tapped.
		ProcessingInfo.instance.PetUID = p.Pets.Keys.First();
		placed.Add(PetTests.PlaceCompositePage());
		GameObject.Find("Button_Start_Composite").SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => p.NewPlayerState == -2 && GameObject.Find("TeachProcess(Clone)") == null, 10f), "tutorial not ended");
		GameWorld.DestroyDropsListeners(holder, Const.Event_NewPlayer);
		foreach (GameObject go in placed)
		{
			UnityEngine.Object.Destroy(go);
		}
		UnityEngine.Object.Destroy(story);
		GameWorld.Wait(0.2f);
	}

	// J27: the settings page's background-music switch stops and restarts the hub music and is saved only on "save";
	// a button's sound plays only while music is on.
	[Fact]
	public void MusicSwitchStopsAndStartsHubMusicAndIsSaved()
	{
		GameWorld.EnterHub();
		AudioSource music = ((Main_Control)UnityEngine.Object.FindObjectOfType(typeof(Main_Control))).GetComponent<AudioSource>();
		Assert.NotNull(music);
		GameObject page = new GameObject("GameSetting");
		page.SetActive(false);
		foreach (string key in new[] { Const.m_strAudioSetting, Const.m_strMusicSetting, Const.m_strHintSetting, Const.m_strBkMusicSetting })
		{
			Scenes.Child(Scenes.Child(page, key), "Switch").AddComponent<UISlicedSprite>();
		}
		page.AddComponent<GameSetting>();
		page.SetActive(true);
		GameWorld.Wait(0.2f);
		bool on = ClientSaveFile.instance().GetInt(Const.m_strBkMusicSetting) == 1;
		Assert.Equal(on, music.isPlaying);
		UISlicedSprite icon = page.transform.FindChild(Const.m_strBkMusicSetting).GetComponentInChildren<UISlicedSprite>();

		// Switched, then "back": nothing saved, the music as it was.
		page.SendMessage("PressBKMusicSetting");
		Assert.True(GameWorld.Run(() => music.isPlaying == !on, 2f), "music not switched");
		page.SendMessage("CancelSetting");
		Assert.True(GameWorld.Run(() => music.isPlaying == on, 2f), "music not restored");
		Assert.Equal(on ? 1 : 0, ClientSaveFile.instance().GetInt(Const.m_strBkMusicSetting));
		// The page closes and opens again.
		page.SetActive(false);
		page.SetActive(true);

		// Switched and saved, twice: off, then on.
		for (int i = 0; i < 2; i++)
		{
			page.SendMessage("PressBKMusicSetting");
			page.SendMessage("SaveSetting");
			on = !on;
			Assert.True(GameWorld.Run(() => music.isPlaying == on, 2f), "music not switched");
			Assert.Equal(on ? Const.m_strSwitch_On_Spite : Const.m_strSwitch_Off_Spite, icon.spriteName);
			Assert.Contains("\"" + Const.m_strBkMusicSetting + "\":[\"int\",\"" + (on ? 1 : 0) + "\"]",
				File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
			if (!on)
			{
				Assert.False(ButtonSoundPlays());
			}
		}
		Assert.True(ButtonSoundPlays());
		UnityEngine.Object.Destroy(page);
		GameWorld.Wait(0.1f);
	}

	// A tap on a button with its own sound (PlayMusic); true when the UI sound source plays that clip.
	static bool ButtonSoundPlays()
	{
		GameObject button = new GameObject("Button_Sound");
		AudioClip clip = new AudioClip();
		button.AddComponent<PlayMusic>().audioClip = clip;
		button.SendMessage("OnClick");
		GameObject ui = GameObject.Find("NGUI Sound");
		bool plays = ui != null && ui.GetComponent<AudioSource>().clip == clip && ui.GetComponent<AudioSource>().isPlaying;
		UnityEngine.Object.Destroy(button);
		return plays;
	}

	// J28: the start starts Partytrack, a critical report goes to GameAnalytics too, a button's click log reaches the
	// server, and a tap on the ad banner opens the config's ad page.
	[Fact]
	public void TrackingCallsReachStandInsAndAdBannerOpensAdPage()
	{
		GameWorld.EnsureRole();
		Assert.Equal("YOUR_PARTYTRACK_APP_KEY", Partytrack.StartedAppKey);
		Assert.True(GameWorld.Run(() => Singleton<PlayerInfo>.instance().AccountID != 0, 10f), "no account id");
		string mark = "J28-" + Guid.NewGuid().ToString("N");
		Debug.LogError(mark);
		Assert.True(GameWorld.Run(() => GA.API.Error.LastMessage != null && GA.API.Error.LastMessage.StartsWith("AOS " + MusePlatform.AppVersion + " [LogType.Error] " + mark), 10f),
			"report not sent to GameAnalytics");

		GameObject click = new GameObject("Button_Logged");
		click.AddComponent<ClickLog>().Log = mark + "-click";
		click.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => GameWorld.Server.Player.AnalyzeLogs.Contains("AOS " + MusePlatform.AppVersion + " " + mark + "-click"), 10f), "click log not sent");
		UnityEngine.Object.Destroy(click);

		GameObject ad = new GameObject("Button_AD");
		ad.AddComponent<UISprite>();
		ad.AddComponent<Button_AD>();
		ad.SendMessage("OnClick");
		Assert.Equal(StringMap.instance().Get("AD_URL"), EngineHost.OpenedUrl);
		UnityEngine.Object.Destroy(ad);
	}

	// The reports the server got (its handler adds them on another thread).
	static bool Sent(string text)
	{
		return Array.Exists(GameWorld.Server.Player.CriticalLogs.ToArray(), l => l != null && l.Contains(text));
	}
}
