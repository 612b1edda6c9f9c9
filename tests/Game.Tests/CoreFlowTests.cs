using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameServer;
using UnityEngine;
using Xunit;

public class CoreFlowTests
{
	// J4: a new player on CreateRole; a name FilterText strips to nothing is refused by the server, then "done" with a random
	// name makes the role (sex, name, first pet) on the server and goes on to NewPlayer_Story, whose tap starts the story
	// battle (stage 1, scene NewPlayer).
	[Fact]
	public void CreateRoleAfterRefusalThenStoryTapStartsStoryBattle()
	{
		GameWorld.EnsureRole();
		// A new player: the role is deleted as the debug console's DeletePlayer deletes it.
		PlayerState old = GameWorld.Server.Player;
		WebServices.Instance.mGameService.GM_DeletePlayerAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
		Assert.True(GameWorld.Run(() => GameWorld.Server.Player != old, 10f), "player not deleted");
		Singleton<SceneMgrEX>.instance().LoadLevel("StartPage");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "StartPage" && NetworkConst.Instance.bHasCheckedCreateRole
			&& !NetworkConst.Instance.bIsCreatedRole, 30f), "role not checked again");
		GameWorld.ToCreateRole();
		GameObject.Find("Button_PlayerSelect" + GameWorld.RoleSex).SendMessage("OnClick");
		GameObject.Find("BasicPetUnit" + GameWorld.FirstPetID).SendMessage("OnClick");
		GameWorld.EnterName("!?");
		Assert.Equal(string.Empty, NewPlayerInfo.instance.PlayerName);
		List<string> replies = new List<string>();
		GameService.CompleteCallback reply = (code, result, state) => replies.Add(result.ToString());
		WebServices.Instance.mGameService.Player_CreateRoleSetInfoCompletedEX += reply;
		try
		{
			GameObject.Find("Button_CreateDone").SendMessage("OnClick");
			Assert.True(GameWorld.Run(() => replies.Count == 1, 30f), "no reply");
			GameWorld.Wait(0.2f);
		}
		finally
		{
			WebServices.Instance.mGameService.Player_CreateRoleSetInfoCompletedEX -= reply;
		}
		Assert.Contains("Name is empty", replies[0]);
		Assert.False(GameWorld.Server.Player.Created);

		GameWorld.EnterName(null);
		GameObject.Find("Button_CreateDone").SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => GameWorld.Server.Player.Created && Application.loadedLevelName == "NewPlayer_Story", 60f), "role not created");
		PlayerState p = GameWorld.Server.Player;
		Assert.Equal(GameWorld.RoleSex, p.Sex);
		Assert.Contains(p.Name, Singleton<RandomNameMgr>.instance().m_listRandomName);
		Assert.Contains(p.Pets.Values, x => x.PetID == GameWorld.FirstPetID);

		GameObject story = GameObject.Find("NewComerStory");
		Assert.True(GameWorld.Run(() => story.GetComponent<BoxCollider>().enabled, 10f), "story not ready");
		story.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "NewPlayer", 60f), "story battle not started");
		Assert.Equal(1, p.Battle.SceneID);
		Assert.Equal(0, p.Battle.Type);
		// The player leaves the battle (its fight is not placed here).
		GameWorld.Ui<BattleSettingLeaveOKBtn>("BattleSettingLeaveOKBtn").SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => p.Battle == null && Application.loadedLevelName != "NewPlayer", 60f), "story battle not left");
	}

	// J5: Main_Control.GetDataFromServer (LoginProtocolMgr queue) fills PlayerInfo, backpacks, pets and teams from the server.
	[Fact]
	public void HubLoadsPlayerProfileFromServer()
	{
		GameWorld.EnterHub();
		PlayerState p = GameWorld.Server.Player;
		foreach (int id in new[] { 100001, 200001 })
		{
			ItemRec item = new ItemRec { DBID = p.NextDBID++, ItemID = id };
			p.Items[item.DBID] = item;
		}
		// The first hub visit of a session asks for everything.
		Singleton<BackpackMgr>.instance().Main_Control_Time = 0;
		Singleton<SceneMgrEX>.instance().LoadLevel("sc001");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "sc001" && Singleton<BackpackMgr>.instance().Main_Control_Time == 1
			&& GameWorld.LoginQueueEmpty() && ItemUIDs(Singleton<BackpackMgr>.instance().GetEqBackpackData()).Count == p.Items.Values.Count(i => i.IsEquip), 60f),
			"profile not loaded");
		Assert.True(GameWorld.Run(() => (bool)GameWorld.Field(GameWorld.PetTeam, "TeamSetDone"), 30f), "teams not loaded");

		PlayerInfo info = Singleton<PlayerInfo>.instance();
		Assert.Equal(new object[] { p.Name, p.Level, p.Money, p.Gem, p.Energy }, new object[] { info.PlayerName, info.PlayerLevel, info.PlayerGameMoney, info.PlayerGem, info.PlayerEnerge });
		Assert.Equal(p.Items.Values.Where(i => !i.IsEquip).Select(i => i.UID).OrderBy(u => u), ItemUIDs(Singleton<BackpackMgr>.instance().GetItemBackpackData()));
		Assert.Equal(p.Items.Values.Where(i => i.IsEquip).Select(i => i.UID).OrderBy(u => u), ItemUIDs(Singleton<BackpackMgr>.instance().GetEqBackpackData()));
		IDictionary pets = (IDictionary)GameWorld.Field(GameWorld.PetTeam, "PetDict");
		Assert.Equal(p.Pets.Keys, pets.Keys.Cast<int>().OrderBy(k => k));
		IList teams = (IList)GameWorld.Field(GameWorld.PetTeam, "TeamList");
		for (int i = 0; i < p.Teams.Length; i++)
		{
			Assert.Equal(p.Teams[i].Pets, (List<int>)GameWorld.Field(teams[i], "PetIndexList"));
			Assert.Equal(p.Teams[i].Leader - 1, (int)GameWorld.Field(teams[i], "LeaderIndex"));
		}
	}

	// J6: Main_Control.Update -> DirtyDataMgr -> GM_SynDirtyData: the action words the server lists are applied (energy, gems,
	// mail list); a resume (OnApplicationPause false, not true) re-reads the energy.
	[Fact]
	public void BackgroundSyncAppliesDirtyActionsAndResumeSyncsEnergy()
	{
		GameWorld.EnterHub();
		PlayerState p = GameWorld.Server.Player;
		PlayerInfo info = Singleton<PlayerInfo>.instance();
		// Changes made outside the client's own requests (another device, the GM).
		p.Energy = OtherEnergy(info.PlayerEnerge);
		p.EnergyTime = DateTime.Now;
		p.Gem += 7;
		MailRec mail = new MailRec { MailID = p.NextMailID++, Title = "Sync", Type = 3, Value = "10" };
		p.Mails.Add(mail);
		p.DirtyActions.AddRange(new[] { "Energy", "PlayerAttr", "UpdateGift" });
		// The sync goes out once 60 s have passed since the last one.
		GameWorld.SyncAfterAMinute();
		Assert.True(GameWorld.Run(() => info.PlayerEnerge == p.Energy && info.PlayerGem == p.Gem
			&& Singleton<GiftMgr>.instance().GetGiftList().Any(g => g.GiftID == mail.MailID), 30f), "dirty actions not applied");
		Assert.Empty(p.DirtyActions);
		Assert.Empty(Singleton<DirtyDataMgr>.instance().listAction);

		p.Energy = OtherEnergy(info.PlayerEnerge);
		p.EnergyTime = DateTime.Now;
		EngineHost.SendApplicationPause(true);
		GameWorld.Wait(1.5f);
		Assert.NotEqual(p.Energy, info.PlayerEnerge);
		EngineHost.SendApplicationPause(false);
		Assert.True(GameWorld.Run(() => info.PlayerEnerge == p.Energy, 30f), "energy not synced on resume");
	}

	// J5/J8: a stage left open (the game stopped between StartBattle and the battle's end) is closed when the profile is
	// loaded again: the server gives back the energy it took, and the game re-reads its energy and shows the refund.
	[Fact]
	public void InterruptedBattleRefunded()
	{
		GameObject start = BattleTests.ChooseStage101();
		PlayerState p = GameWorld.Server.Player;
		PlayerInfo info = Singleton<PlayerInfo>.instance();
		int energy = p.Energy;
		// The game stops as the stage loads, before its battle is set up: the stage's objects are not placed here (a
		// restart also ends what a set-up battle keeps beyond its scene, such as EntityManager's pets).
		Action stage;
		GameWorld.ScenePlacers.TryGetValue("NS01_01", out stage);
		GameWorld.ScenePlacers.Remove("NS01_01");
		try
		{
			start.SendMessage("OnClick");
			Assert.True(GameWorld.Run(() => Application.loadedLevelName == "NS01_01", 60f), "stage scene not loaded");
		}
		finally
		{
			if (stage != null)
			{
				GameWorld.ScenePlacers["NS01_01"] = stage;
			}
		}
		Assert.True(energy > p.Energy && p.Battle != null);

		// The game starts again in the hub, which loads the pets and teams.
		Singleton<SceneMgrEX>.instance().LoadLevel("sc001");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "sc001", 60f), "hub not loaded");
		List<string> shown = new List<string>();
		int listen = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Is_InBattle, (n, a) => shown.Add(n));
		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_Net_GetAllPetInfo);
		Assert.True(GameWorld.Run(() => shown.Count == 1 && info.PlayerEnerge == energy, 30f), "refund not made");
		Singleton<EventSystemMgr>.instance().CancelEvent(listen);
		Assert.Null(p.Battle);
		Assert.Equal(energy, p.Energy);
		GameWorld.EnterHub();
	}

	static int OtherEnergy(int energy)
	{
		return energy > 3 ? energy - 3 : energy + 3;
	}

	static List<ulong> ItemUIDs(List<CItemData> items)
	{
		return items.Select(i => i.GetItemUID()).OrderBy(u => u).ToList();
	}

	// J1 refusal: a login code the service refuses keeps the session and shows LoginController's error on the title, once.
	[Fact]
	public void RefusedLoginShowsErrorOnTitleAndKeepsSession()
	{
		GameWorld.ToTitle();
		string session = WebServices.Instance.sessionKey;
		UILabel prompt = GameObject.Find("TapToStart").GetComponent<UILabel>();
		WebServices.Instance.Login("wrong-code", int.Parse(muse.Muse.getAppId()), null);
		Assert.True(GameWorld.Run(() => prompt.text == "登入失敗 Login refused", 30f), "login error not shown");
		Assert.Equal(string.Empty, LoginController.Instance.GetErrorString());
		Assert.Equal(session, WebServices.Instance.sessionKey);
		Assert.True(LoginController.Instance.CheckLoginResult());
	}

	// Refusal by the game service: a request with an unknown session (2001) raises Event_Network_Error and the "log in again"
	// message (CheckErrorCodeType); its "yes" reconnects: a new OTP, then Event_Game_Start_Reset.
	[Fact]
	public void RefusedSessionShowsLogoutMessageAndYesReconnects()
	{
		GameWorld.ToTitle();
		List<object[]> errors = Listen(Const.Event_Network_Error);
		List<object[]> resets = Listen(Const.Event_Game_Start_Reset);
		MessageUIMgr messages = Singleton<MessageUIMgr>.instance();
		messages.ChoiceSystemKeyWord = string.Empty;
		WebServices.Instance.mGameService.Player_CheckCreateRoleAsyncEX("unknown-session", WebServices.Instance.OTP, null);
		Assert.True(GameWorld.Run(() => messages.ChoiceSystemKeyWord == "NetWorkError_Logout", 30f), "logout message not shown");
		Assert.Equal(GameServerHost.ErrorBadSession, errors.Single(e => (string)e[1] == "Player_CheckCreateRole")[0]);

		string otp = WebServices.Instance.OTP;
		GameObject.Find("__LoadingMgr__").SendMessage("ChoiceYes");
		Assert.True(GameWorld.Run(() => resets.Count == 1, 30f), "no reconnection");
		Assert.NotEqual(otp, WebServices.Instance.OTP);
		Assert.True(LoginController.Instance.CheckLoginResult());
	}

	// Transport errors: a request to a server that is down (a closed local port) is resent four times, then reported (-1003,
	// Event_Network_Retry_Three_Time, the "check the network" message); a request that cannot be sent at all (no service
	// URL yet) is reported as no network (-1005) and queued, and checkRetryData sends it once the URL is there, also after
	// a resend that failed the same way.
	[Fact]
	public void TransportErrorsReportNetworkErrorAndQueuedRequestIsResent()
	{
		GameWorld.ToTitle();
		List<object[]> errors = Listen(Const.Event_Network_Error);
		List<object[]> gaveUp = Listen(Const.Event_Network_Retry_Three_Time);
		MessageUIMgr messages = Singleton<MessageUIMgr>.instance();
		messages.ChoiceSystemKeyWord = string.Empty;
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		GameService down = new GameService();
		down.Url = "http://127.0.0.1:" + port + "/GameService.asmx";
		down.Player_CheckCreateRoleAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
		Assert.True(GameWorld.Run(() => messages.ChoiceSystemKeyWord == "NetWorkError", 30f), "network error message not shown");
		Assert.Equal((int)NetErrorCode.APBE_Exception_Error_Unreadable, errors.Single(e => (string)e[1] == "Player_CheckCreateRole")[0]);
		Assert.Contains(gaveUp, e => (string)e[0] == "Player_CheckCreateRole");

		errors.Clear();
		GameService unset = new GameService();
		object reply = null;
		unset.Player_CheckCreateRoleCompletedEX += (code, result, state) => reply = result;
		unset.Player_CheckCreateRoleAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
		Assert.True(GameWorld.Run(() => errors.Count > 0, 30f), "no network error");
		Assert.Equal((int)NetErrorCode.APBE_Exception_No_Network, errors.Single(e => (string)e[1] == "Player_CheckCreateRole")[0]);
		// A resend while the URL is still missing fails again at once and stays queued.
		unset.checkRetryData();
		unset.Url = GameWorld.Server.GameServiceUrl;
		unset.checkRetryData();
		Assert.True(GameWorld.Run(() => reply != null, 30f), "queued request not resent");
	}

	static List<object[]> Listen(string eventName)
	{
		List<object[]> seen = new List<object[]>();
		Singleton<EventSystemMgr>.instance().RegisterEvent(eventName, (name, args) => seen.Add(args));
		return seen;
	}
}
