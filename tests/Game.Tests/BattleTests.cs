using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleTests
{
	// J7: the stage buttons build the normal and activity lists from the tables and the server's cleared stages, and a
	// stage tap fills ProcessingInfo; without enough energy the tap offers to buy energy and goes no further.
	[Fact]
	public void StageButtonsBuildListsAndFillProcessingInfo()
	{
		GameWorld.EnterHub();
		List<GameObject> ui = PlaceStageUI();
		try
		{
			GameObject.Find("NormalBtn").SendMessage("OnClick");
			Assert.True(GameWorld.Run(() => Entry("1") != null && Entry("2") != null, 10f), "normal stage list not built");
			// Open: the first stage, and any whose previous stage the server lists as cleared.
			SortedSet<int> cleared = GameWorld.Server.Player.ClearedNormal;
			Assert.True(Entry("1").GetComponent<StageBtn>().enableTxt);
			Assert.Equal(cleared.Contains(102) || cleared.Contains(201), Entry("2").GetComponent<StageBtn>().enableTxt);

			Entry("1").SendMessage("OnClick");
			Assert.True(GameWorld.Run(() => Entry("101") != null, 10f), "sub-stage list not built");
			Assert.True(Entry("101").GetComponent<SonStageBtn>().enableTxt);
			Assert.Equal(cleared.Contains(101) || cleared.Contains(102), Entry("102").GetComponent<SonStageBtn>().enableTxt);

			List<string> offers = new List<string>();
			int listen = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Open_SystemMsg_Choice, (n, a) => offers.Add((string)a[1]));
			PlayerInfo player = Singleton<PlayerInfo>.instance();
			int energy = player.PlayerEnerge;
			player.PlayerEnerge = 4;
			Entry("101").SendMessage("OnClick");
			player.PlayerEnerge = energy;
			GameWorld.Run(() => offers.Count > 0, 2f);
			Assert.Equal(new[] { "BuyEnerge" }, offers);
			Assert.True(GameObject.Find("UI_SelectStage") != null, "stage page left without energy");

			player.PlayerEnerge = Mathf.Max(energy, 5);
			Entry("101").SendMessage("OnClick");
			player.PlayerEnerge = energy;
			GameWorld.Wait(0.2f);
			Singleton<EventSystemMgr>.instance().CancelEvent(listen);
			Assert.Single(offers);
			Assert.Equal("NS01_01", ProcessingInfo.instance.SceneName);
			Assert.Equal(101, ProcessingInfo.instance.SceneID);
			Assert.Equal(0, ProcessingInfo.instance.Type);
			Assert.Equal(5, ProcessingInfo.instance.EnergyCost);
			Assert.True(GameObject.Find("UI_SelectStage") == null && GameObject.Find("UI_TeamAttack") != null, "team page not opened");

			GameObject.Find("ActivityBtn").SendMessage("OnClick");
			Assert.True(GameWorld.Run(() => Entry("1") != null && Entry("1").GetComponent<StageBtn>().GetStageType() == 1, 10f), "activity list not built");
			Entry("1").SendMessage("OnClick");
			Assert.True(GameWorld.Run(() => Entry("1001") != null, 10f), "activity sub-stage list not built");
			Entry("1001").SendMessage("OnClick");
			Assert.Equal("AS01_01", ProcessingInfo.instance.SceneName);
			Assert.Equal(1, ProcessingInfo.instance.Type);
			Assert.Equal(10, ProcessingInfo.instance.EnergyCost);
		}
		finally
		{
			ui.ForEach(Object.Destroy);
			GameWorld.Wait(0.1f);
		}
	}

	// J8: "start" on the team page sends StartBattle: refused while the server has no energy; else the stage scene loads, and
	// the battle's win (the console's EndBattle command) sends EndBattle: the server pays out drops, money and exp and the
	// game goes on to BattleFinish with the drop list.
	[Fact]
	public void GameStartPlaysStageAndWinPaysOut()
	{
		GameWorld.EnterHub();
		ProcessingInfo.instance.Type = 0;
		ProcessingInfo.instance.SceneID = 101;
		ProcessingInfo.instance.SceneName = "NS01_01";
		GameObject start = new GameObject("Button_GameStart");
		start.AddComponent<Button_GameStart>();
		GameServer.PlayerState p = GameWorld.Server.Player;
		p.Energy = 0;
		p.EnergyTime = System.DateTime.Now;
		bool reset = false;
		int listen = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Game_Start_Reset, (n, a) => reset = true);
		start.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => reset, 10f), "StartBattle refusal not handled");
		Singleton<EventSystemMgr>.instance().CancelEvent(listen);
		Assert.Null(p.Battle);
		GameWorld.Wait(0.2f);
		Assert.Equal("sc001", Application.loadedLevelName);

		p.Energy = 50;
		int money = p.Money;
		int items = p.Items.Count + p.Pets.Count;
		start.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "NS01_01", 60f), "stage scene not loaded");
		Assert.Equal(45, p.Energy);
		Assert.NotNull(p.Battle);
		int level = p.Level;
		int exp = p.Exp + p.Battle.Exp;

		PlaceBattleResultUI();
		DebugConsole.Execute("EndBattle", "1");
		Assert.Equal(1, BattleInfoMgr.instance().IsWin);
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "BattleFinish", 30f), "BattleFinish not reached");
		Assert.Null(p.Battle);
		Assert.Contains(101, p.ClearedNormal);
		Assert.Equal(money + 150, p.Money);
		Assert.Equal(items + 1, p.Items.Count + p.Pets.Count);
		Assert.True(p.Level > level || p.Exp == exp, "exp not paid");
		Assert.True(BattleInfoMgr.instance().IsOK);
		Assert.Equal(101, System.Convert.ToInt32(BattleInfoMgr.instance().BattleDropInfo["BattleSceneIdx"]));
		Assert.NotEqual(string.Empty, BattleInfoMgr.instance().BattleDropInfo["Drop_info"]);
	}

	// The battle UI scripts the result (BattleInfoMgr.IsWin) looks up, switched off: their Start/Update drive the fight, which
	// is not placed.
	static void PlaceBattleResultUI()
	{
		GameObject ui = new GameObject("BattleUI");
		ui.SetActive(false);
		ui.AddComponent<TempoControl>().enabled = false;
		ui.AddComponent<SuperSkillUIModule>().enabled = false;
		ui.AddComponent<PlayerAvatarObj>().enabled = false;
		TouchMoveNewUI touch = ui.AddComponent<TouchMoveNewUI>();
		touch.enabled = false;
		touch.MainSprite = touch.MakePoweSprite = touch.MoveRightSprite = touch.MoveLeftSprite = touch.MoveUpSprite
			= touch.MoveDownSprite = touch.MoveMakePowerSprite = touch.InitTempoSprite = Scenes.Child(ui, "Sprite").AddComponent<UISprite>();
		touch.TempoNotifyUI = Scenes.Child(ui, "TempoNotify");
		ui.SetActive(true);
	}

	// The live entry of the stage lists by name (both list panels take turns).
	static GameObject Entry(string name)
	{
		GameObject a = GameObject.Find("stageMgr1/Grid/" + name);
		return a != null ? a : GameObject.Find("stageMgr2/Grid/" + name);
	}

	// The hub's stage selection: what BattleStageMgr, the stage buttons and the page switch look up (names, fields).
	static List<GameObject> PlaceStageUI()
	{
		List<GameObject> roots = new List<GameObject>();
		if (GameObject.Find("Camera2D") == null)
		{
			Root(roots, "Camera2D");
		}
		foreach (string name in new[] { "stageMgr1", "stageMgr2" })
		{
			GameObject panel = Root(roots, name);
			panel.AddComponent<UIPanel>();
			panel.AddComponent<UIDraggablePanel>();
			Scenes.Child(panel, "Grid").AddComponent<UIGrid>();
		}
		Root(roots, "ImageButton_Main_Rightmenu01").AddComponent<LevelBtn>();
		Root(roots, "Scroll Bar").AddComponent<UIScrollBar>();
		GameObject team = Root(roots, "UI_TeamAttack");
		team.SetActive(false);
		GameObject page = Root(roots, "UI_SelectStage");
		page.SetActive(false);
		StageSelectPage select = page.AddComponent<StageSelectPage>();
		select.StartPage = team;
		select.EnableObj0 = Scenes.Child(page, "Stage_Detail0");
		select.EnableObj1 = Scenes.Child(page, "Stage_Detail1");
		page.SetActive(true);

		GameObject mgr = Root(roots, "BattleStageMgr");
		mgr.SetActive(false);
		BattleStageMgr stages = mgr.AddComponent<BattleStageMgr>();
		stages.normalStageObj = StageTemplate(roots);
		stages.activityStageObj = StageTemplate(roots);
		stages.normalSonStageObj = SonStageTemplate(roots);
		stages.activitySonStageObj = SonStageTemplate(roots);
		mgr.SetActive(true);

		GameObject normal = Root(roots, "NormalBtn");
		GameObject activity = Root(roots, "ActivityBtn");
		normal.SetActive(false);
		activity.SetActive(false);
		normal.AddComponent<UIImageButton>();
		activity.AddComponent<UIImageButton>();
		NormalBtn n = normal.AddComponent<NormalBtn>();
		n.reBlackNormal = n.reBlackActivity = Scenes.Child(normal, "reBlack");
		n.ActiveLabel = Scenes.Child(normal, "ActiveLabel");
		n.disActiveLabel = Scenes.Child(normal, "disActiveLabel");
		n.ActiveBtn = activity;
		ActivityBtn a = activity.AddComponent<ActivityBtn>();
		a.reBlackNormal = a.reBlackActivity = Scenes.Child(activity, "reBlack");
		a.ActiveLabel = Scenes.Child(activity, "ActiveLabel");
		a.disActiveLabel = Scenes.Child(activity, "disActiveLabel");
		a.NormalBtn = normal;
		normal.SetActive(true);
		activity.SetActive(true);
		GameWorld.Wait(0.1f);
		return roots;
	}

	static GameObject Root(List<GameObject> roots, string name)
	{
		GameObject go = new GameObject(name);
		roots.Add(go);
		return go;
	}

	// A chapter entry as the stage prefab holds it (inactive, as a prefab is not in play).
	static GameObject StageTemplate(List<GameObject> roots)
	{
		GameObject t = Root(roots, "StageEntry");
		t.SetActive(false);
		StageBtn b = t.AddComponent<StageBtn>();
		GameObject[] parts = EntryParts(t);
		b.stateLab = parts[0];
		b.MainImg = parts[1];
		b.nameLab = parts[2];
		b.nameLab1 = parts[3];
		b.bonusLab = Scenes.Label(t, "Bonus").gameObject;
		b.remainingLab = Scenes.Label(t, "Remaining").gameObject;
		b.GiftNum = Scenes.Label(t, "GiftNum").gameObject;
		b.reBlackNormal = b.reBlackActivity = Scenes.Child(t, "reBlack");
		b.ActiveLabel = Scenes.Child(t, "ActiveLabel");
		b.disActiveLabel = Scenes.Child(t, "disActiveLabel");
		GameObject gift = Scenes.Child(Scenes.Child(t, "Gift"), "GiftIcon");
		gift.AddComponent<UISprite>();
		b.GiftIcon = gift.AddComponent<Stage_Award_Icon>();
		b.GiftIcon.Quality_UI = Scenes.Child(gift, "Quality").AddComponent<UISprite>();
		b.GiftIcon.Star = Scenes.Child(gift, "Star").AddComponent<UISprite>();
		b.GiftIcon.Star_Num = Scenes.Label(gift, "StarNum");
		return t;
	}

	// A stage entry as the sub-stage prefab holds it.
	static GameObject SonStageTemplate(List<GameObject> roots)
	{
		GameObject t = Root(roots, "SonStageEntry");
		t.SetActive(false);
		for (int i = 0; i < Const.Stage_Friend_Number; i++)
		{
			GameObject friend = Scenes.Child(t, "Friend" + i);
			friend.AddComponent<UITexture>();
			friend.AddComponent<FrindBtn>();
		}
		Scenes.Child(t, "Sprite_Money");
		SonStageBtn b = t.AddComponent<SonStageBtn>();
		GameObject[] parts = EntryParts(t);
		b.stateLab = parts[0];
		b.MainImg = parts[1];
		b.nameLab = parts[2];
		b.nameLab1 = parts[3];
		b.EnergyLab = Scenes.Label(t, "Energy").gameObject;
		b.money = Scenes.Label(t, "Money").gameObject;
		b.EnemyNumbLab = Scenes.Label(t, "EnemyNumb").gameObject;
		b.disActiveLabel = Scenes.Child(t, "disActiveLabel");
		b.Stage_Award = Scenes.Child(t, "Stage_Award");
		b.Stage_Award.AddComponent<UISprite>();
		b.Stage_Award.AddComponent<Stage_TreasureBox>();
		return t;
	}

	// The parts both entry kinds hold; returns the state and main image sprites, the name and note labels.
	static GameObject[] EntryParts(GameObject t)
	{
		t.AddComponent<UIPanel>();
		t.AddComponent<UIDragPanelContents>();
		Scenes.Child(t, "SlicedSprite_Common_Main_Menubg01");
		GameObject state = Scenes.Child(t, "State");
		state.AddComponent<UISprite>();
		GameObject main = Scenes.Child(t, "MainImg");
		main.AddComponent<UISprite>();
		return new[] { state, main, Scenes.Label(t, "Name").gameObject, Scenes.Label(t, "Note").gameObject };
	}

	// J22: the NPC's tree (BLNPC_Behave) ticked by NPC_AI: an NPC with no target idles, one with no HP left runs Dead.
	[Fact]
	public void NpcTreeIdlesWithoutTargetAndRunsDeadAtZeroHp()
	{
		GameWorld.ToTitle();
		Assert.Null(BLNPC_Behave.InstantiateTree(BLNPC_Behave.TreeType.Unknown, null));
		Assert.True(BLNPC_Behave.IsAction((int)BLNPC_Behave.ActionType.Defence) && !BLNPC_Behave.IsAction(6) && BLNPC_Behave.IsDecorator(6));
		Assert.True(BLAvatar_Behave.IsAction((int)BLAvatar_Behave.ActionType.Dead) && BLAvatar_Behave.IsDecorator(5) && !BLAvatar_Behave.IsAction(5));

		// The health bar prefab NPCBloodUI instantiates: the parts it looks up.
		GameObject bar = (GameObject)Resources.Load("BloodUI");
		if (bar.transform.FindChild("Attr") == null)
		{
			Scenes.Child(bar, "Attr").AddComponent<UISprite>();
			Scenes.Child(bar, "Blood").AddComponent<UIFilledSprite>();
		}
		GameObject go = new GameObject("Enemy_J22");
		go.SetActive(false);
		go.AddComponent<Rigidbody>();
		go.AddComponent<SphereCollider>();
		EntityNPC npc = go.AddComponent<EntityNPC>();
		npc.NPCid = 7002;
		NPC_AI ai = go.GetComponent<NPC_AI>();
		ai.IsSkillCast = true;
		go.SetActive(true);
		Assert.True(GameWorld.Run(() => !ai.IsSkillCast, 5f), "Idle did not run");
		Assert.Equal(NPC_AI.NPCState.Idle, ai.mState);

		go.GetComponent<EntityCommAttr>().HP = 0;
		Assert.True(GameWorld.Run(() => ai.mState == NPC_AI.NPCState.IsDead, 5f), "Dead did not run");
		Object.Destroy(go);
		GameWorld.Wait(0.1f);
	}
}
