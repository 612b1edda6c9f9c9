// The tests' host: one server stand-in and one engine run for the whole test process, started as example/ starts the game.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameWorld
{
	static GameServerHost server;

	// Extra scene scripts a test places, by scene name, after the start's own (example/Scenes.cs).
	public static readonly Dictionary<string, Action> ScenePlacers = new Dictionary<string, Action>();

	// The scenes in the order the game switched to them.
	public static readonly List<string> ScenesLoaded = new List<string>();

	// What EnsureRole chooses on the CreateRole scene, as a player would.
	public const int FirstPetID = 502;
	public const int RoleSex = 2;

	public static GameServerHost Server
	{
		get
		{
			Start();
			return server;
		}
	}

	public static string Root
	{
		get
		{
			string dir = AppContext.BaseDirectory;
			while (dir != null && !File.Exists(Path.Combine(dir, "Game.csproj")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			return dir;
		}
	}

	// Starts the server stand-in, points the game at it, and places the first scene, as the start does.
	public static void Start()
	{
		if (server != null)
		{
			return;
		}
		string data = Path.Combine(Root, "data");
		server = GameServerHost.Start(data);
		Environment.SetEnvironmentVariable("GAME_LOGIN_URL", server.LoginUrl);
		EngineHost.Init(data, Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
		MuseStandIn.MusePlatform.Install();
		EngineHost.OnAssetLoad = BattleHost.Asset;
		EngineHost.OnSceneLoad = name =>
		{
			ScenesLoaded.Add(name);
			Scenes.Place(name);
			PlaceCore(name);
			Action extra;
			if (ScenePlacers.TryGetValue(name, out extra))
			{
				extra();
			}
		};
		Application.LoadLevel("PlatformLogin");
	}

	// Runs frames until done() holds or the game-time limit passes.
	public static bool Run(Func<bool> done, float seconds = 60f)
	{
		Start();
		Func<bool> check = done;
		// The server answers on its own threads: read its state under its lock.
		done = () =>
		{
			lock (server.Gate)
			{
				return check();
			}
		};
		float end = Time.time + seconds;
		while (EngineHost.RunUntil(done, end - Time.time))
		{
			// The game handles server replies on worker threads (GameService): let one in flight finish
			// and its queued events run, then check again.
			System.Threading.Thread.Sleep(5);
			EngineHost.Step();
			if ((done() && !EngineHost.Busy) || Time.time >= end)
			{
				return done();
			}
		}
		return false;
	}

	// A scene object with one component, under parent when given (what a test places).
	public static T Ui<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		return go.AddComponent<T>();
	}

	// Runs frames for a stretch of game time.
	public static void Wait(float seconds)
	{
		float end = Time.time + seconds;
		Run(() => Time.time >= end, seconds + 1f);
	}

	// From the first scene to the ready title screen (login, content, tables, role check); from a later scene, back
	// to it through SceneMgrEX.
	public static void ToTitle()
	{
		Start();
		if (ScenesLoaded.Contains("StartPage") && Application.loadedLevelName != "StartPage")
		{
			Singleton<SceneMgrEX>.instance().LoadLevel("StartPage");
			Assert.True(Run(() => Application.loadedLevelName == "StartPage", 30f), "StartPage not loaded");
		}
		Assert.True(Run(Program.TitleScreenReady, 120f), "title screen not reached");
	}

	// The host's part of the scenes after the title (the scripts the code expects there, no layout).
	static void PlaceCore(string name)
	{
		if (name == "CreateRole")
		{
			PlaceCreateRole();
		}
		else if (name == "NewPlayer_Story")
		{
			// The story screen's collider turns on after Waiting seconds.
			new GameObject("Camera2D");
			GameObject story = new GameObject("NewComerStory");
			story.SetActive(false);
			story.AddComponent<BoxCollider>().enabled = false;
			story.AddComponent<NewComerStory>().Waiting = 1;
			story.SetActive(true);
		}
		else if (name == "sc001")
		{
			new GameObject("Camera2D");
			PlaceStageUI();
			new GameObject("Main_Control").AddComponent<Main_Control>();
		}
	}

	// The hub's stage selection (its level panel open): the stage page with the normal and activity buttons and both list
	// panels, the team page with the start button, the level button, and BattleStageMgr with the entry prefabs; the
	// references they look up by name or field.
	static void PlaceStageUI()
	{
		GameObject level = new GameObject("UI_Level");
		level.SetActive(false);
		GameObject page = Scenes.Child(level, "UI_SelectStage");
		foreach (string name in new[] { "stageMgr1", "stageMgr2" })
		{
			GameObject panel = Scenes.Child(page, name);
			panel.AddComponent<UIPanel>();
			panel.AddComponent<UIDraggablePanel>();
			Scenes.Child(panel, "Grid").AddComponent<UIGrid>();
		}
		Scenes.Child(page, "Scroll Bar").AddComponent<UIScrollBar>();
		GameObject team = Scenes.Child(level, "UI_TeamAttack");
		team.SetActive(false);
		Scenes.Child(team, "Button_GameStart").AddComponent<Button_GameStart>();
		page.AddComponent<StageSelectPage>().StartPage = team;
		GameObject normal = Scenes.Child(page, "NormalBtn");
		GameObject activity = Scenes.Child(page, "ActivityBtn");
		normal.AddComponent<UIImageButton>();
		activity.AddComponent<UIImageButton>();
		normal.AddComponent<NormalBtn>().ActiveBtn = activity;
		activity.AddComponent<ActivityBtn>().NormalBtn = normal;
		GameObject menu = new GameObject("ImageButton_Main_Rightmenu01");
		LevelBtn open = menu.AddComponent<LevelBtn>();
		open.LevelPanel = level;
		open.Stage = page;
		open.TeamAttack = team;
		open.NormalBtn = normal;
		open.ActiveBtn = activity;
		BattleStageMgr stages = new GameObject("BattleStageMgr").AddComponent<BattleStageMgr>();
		stages.normalStageObj = StageTemplate();
		stages.activityStageObj = StageTemplate();
		stages.normalSonStageObj = SonStageTemplate();
		stages.activitySonStageObj = SonStageTemplate();
		// The arena's menu button (the arena page is the arena tests' to place).
		stages.PKRebackBtn = Ui<ButtonActive>("PKRebackBtn").gameObject;
		foreach (GameObject go in new[] { page, normal, activity, menu, stages.gameObject })
		{
			BattleHost.Fill(go);
		}
		level.SetActive(true);
	}

	// A chapter entry as the stage prefab holds it (inactive, as a prefab is not in play).
	static GameObject StageTemplate()
	{
		GameObject t = new GameObject("StageEntry");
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
	static GameObject SonStageTemplate()
	{
		GameObject t = new GameObject("SonStageEntry");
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

	static void PlaceCreateRole()
	{
		new GameObject("NewPlayerInfo").AddComponent<NewPlayerInfo>();
		GameObject label = new GameObject("Label_EditingName");
		label.AddComponent<UILabel>();
		label.AddComponent<FilterText>();
		new GameObject("Button_EnterName").AddComponent<Button_EnterName>();
		GameObject random = new GameObject("CreateRoleRandomName");
		random.SetActive(false);
		random.AddComponent<CreateRoleRandomName>().TextInput = label;
		random.SetActive(true);
		for (int sex = 1; sex <= 2; sex++)
		{
			GameObject select = new GameObject("Button_PlayerSelect" + sex);
			select.SetActive(false);
			foreach (string part in new[] { "Sprite_Player", "BackGround", "BackGround02" })
			{
				Scenes.Child(select, part).AddComponent<UISprite>();
			}
			select.AddComponent<Button_PlayerSelect>().sex = sex;
			select.SetActive(true);
		}
		GameObject pets = new GameObject("UI_CreateRole");
		Scenes.Child(pets, "UI_MessagePartnerMain");
		foreach (int id in new[] { 501, 502, 503 })
		{
			GameObject unit = Scenes.Child(pets, "BasicPetUnit" + id);
			unit.SetActive(false);
			Scenes.Label(unit, "Label_Name");
			Scenes.Child(unit, "Sprite_Job").AddComponent<UISprite>();
			GameObject model = Scenes.Child(unit, "PetObj");
			model.AddComponent<Animator>();
			model.AddComponent<Rigidbody>();
			model.AddComponent<ActionMatcher>();
			unit.AddComponent<BasicPetUnit>().PetID = id;
			unit.SetActive(true);
		}
		new GameObject("Button_CreateDone").AddComponent<Button_CreateDone>();
	}

	// J4 path: a role on the server. Without one, from the title: tap, then on CreateRole choose sex, a random name and
	// the first pet, and tap "done"; returns once the server holds the role and the game has gone on to NewPlayer_Story.
	public static void EnsureRole()
	{
		Start();
		if (!ScenesLoaded.Contains("StartPage"))
		{
			ToTitle();
		}
		if (Server.Player.Created)
		{
			return;
		}
		ToCreateRole();
		GameObject.Find("Button_PlayerSelect" + RoleSex).SendMessage("OnClick");
		GameObject.Find("BasicPetUnit" + FirstPetID).SendMessage("OnClick");
		EnterName(null);
		Assert.True(Run(() => NewPlayerInfo.instance.FirstPetID == FirstPetID && NewPlayerInfo.instance.PlayerSex == RoleSex
			&& NewPlayerInfo.instance.PlayerName != string.Empty, 5f), "role choices not taken");
		GameObject.Find("Button_CreateDone").SendMessage("OnClick");
		Assert.True(Run(() => Server.Player.Created && Application.loadedLevelName == "NewPlayer_Story", 60f), "role not created");
	}

	// From the title of a player without a role: the tap that loads CreateRole.
	public static void ToCreateRole()
	{
		ToTitle();
		// The title goes by the last role check it has seen; after the role was deleted it loads anew once the check is answered.
		Assert.True(Run(() => !NetworkConst.Instance.bIsCreatedRole, 30f), "role check not answered");
		if ((string)Field(GameObject.Find("FristPage").GetComponent<FristPage>(), "ScName") != "CreateRole")
		{
			int loads = ScenesLoaded.Count;
			Singleton<SceneMgrEX>.instance().LoadLevel("StartPage");
			Assert.True(Run(() => ScenesLoaded.Count > loads && Application.loadedLevelName == "StartPage", 30f), "StartPage not loaded");
			ToTitle();
		}
		GameObject.Find("FristPage").SendMessage("OnClick");
		Assert.True(Run(() => Application.loadedLevelName == "CreateRole" && GameObject.Find("Button_CreateDone") != null, 60f), "CreateRole not loaded");
	}

	// On CreateRole: the typed name (null: a random one), as FilterText leaves it, taken by the name button.
	public static void EnterName(string typed)
	{
		if (typed == null)
		{
			GameObject.Find("CreateRoleRandomName").SendMessage("OnClick");
		}
		else
		{
			GameObject.Find("Label_EditingName").GetComponent<UILabel>().text = typed;
		}
		Wait(0.2f);
		GameObject.Find("Button_EnterName").SendMessage("OnClick");
	}

	static Main_Control hub;

	// J5 path: the hub sc001 as the game loads it, with the profile (attributes, backpacks, pets, teams) loaded by
	// Main_Control's queued requests. Returns at once when already there.
	public static void EnterHub()
	{
		EnsureRole();
		// A player still at the start of the story (-1) would be sent back to it by the pet list reply
		// (PetTeamManager); the hub's player has finished the story and the tutorial, as TeachProcess records it.
		bool story = Server.Player.NewPlayerState == -1;
		if (hub != null && Application.loadedLevelName == "sc001" && !story)
		{
			return;
		}
		if (Application.loadedLevelName != "sc001" || story)
		{
			if (story)
			{
				Singleton<PlayerInfo>.instance().Set_NewPlayerState(-2);
				Assert.True(Run(() => Server.Player.NewPlayerState == -2, 30f), "tutorial state not saved");
			}
			Singleton<SceneMgrEX>.instance().LoadLevel("sc001");
		}
		Main_Control main = null;
		Assert.True(Run(() => Application.loadedLevelName == "sc001" && (main = (Main_Control)UnityEngine.Object.FindObjectOfType(typeof(Main_Control))) != null, 60f), "sc001 not loaded");
		// Main_Control asks for the profile half a second after its Start.
		Wait(1f);
		Assert.True(Run(() => LoginQueueEmpty() && (bool)Field(PetTeam, "TeamSetDone") && Singleton<PlayerInfo>.instance().PlayerName == Server.Player.Name, 60f),
			"hub profile not loaded");
		hub = main;
	}

	// Setup: the server's gems, read into the client by the game's own gem sync.
	public static void SetGems(int gems)
	{
		Server.Player.Gem = gems;
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.Net_SynGemNumber);
		Assert.True(Run(() => Singleton<PlayerInfo>.instance().PlayerGem == gems && LoginQueueEmpty(), 10f), "gems not synced");
	}

	// Setup: a pet the server grants the account (the jobs under test do not create pets), loaded by the game's own
	// pet list request together with the team in use.
	public static int GivePet(int petId, int lv = 1)
	{
		EnterHub();
		PlayerState p = Server.Player;
		PetRec pet = new PetRec();
		pet.DBID = p.NextDBID++;
		pet.PetID = petId;
		pet.LV = lv;
		pet.Skill = new[] { 1, 2, 3, 4 };
		p.Pets[pet.DBID] = pet;
		LoadPets(pet.DBID);
		return pet.DBID;
	}

	// Setup: the team in use on the server holds just this pet (a battle's outcome rests on the team), loaded by the
	// game's own pet list request.
	public static void UseTeam(int dbid)
	{
		PlayerState p = Server.Player;
		lock (Server.Gate)
		{
			p.Teams[p.UsedTeam].Pets = new[] { dbid, 0, 0 };
			p.Teams[p.UsedTeam].Leader = 1;
		}
		LoadPets(dbid);
	}

	// The game's pet list request, waited for until the pet and the team in use are read in.
	static void LoadPets(int dbid)
	{
		PlayerState p = Server.Player;
		Singleton<PataponNetwork>.instance().Net_GetAllPetInfo();
		int used = p.UsedTeam;
		Assert.True(Run(() => PetDict().ContainsKey(dbid) && LoginQueueEmpty() && TeamPets(used).SequenceEqual(p.Teams[used].Pets), 10f),
			"pet not loaded");
	}

	// The team the server holds in use has all its pets in the battle (a battle left before then leaves late pets behind).
	public static bool TeamSpawned()
	{
		PlayerState p = Server.Player;
		int count = p.Teams[p.UsedTeam].Pets.Count(id => id != 0);
		return EntityManager.Instance.avatarEntityContainer.Count >= count && count > 0;
	}

	// PetTeamManager is internal to the game's assembly: its pet dictionary and teams read by name.
	public static Dictionary<int, PetData> PetDict()
	{
		return (Dictionary<int, PetData>)Field(PetTeam, "PetDict");
	}

	public static object TeamOf(int team)
	{
		return ((System.Collections.IList)Field(PetTeam, "TeamList"))[team];
	}

	public static List<int> TeamPets(int team)
	{
		return (List<int>)Field(TeamOf(team), "PetIndexList");
	}

	// The choice window (SystemMsgChoice) as the scene holds it: it registers for its message on Awake and opens itself.
	public static SystemMsgChoice PlaceChoice()
	{
		GameObject go = new GameObject("SystemMsgChoice");
		go.SetActive(false);
		SystemMsgChoice choice = go.AddComponent<SystemMsgChoice>();
		choice.UITextData = Ui<UILabel>("Label_Msg", go);
		choice.UIBackground = Ui<UISprite>("Background", null);
		go.SetActive(true);
		go.SetActive(false);
		return choice;
	}

	// Setup: the account's items of this ID taken away on the server (the game sees it when it reads its backpack again).
	public static void TakeItems(int itemId)
	{
		lock (Server.Gate)
		{
			foreach (ItemRec item in Server.Player.Items.Values.Where(i => i.ItemID == itemId).ToList())
			{
				Server.Player.RemoveItem(item.UID);
			}
		}
	}

	// A minute on, the hub's background sync (DirtyDataMgr) applies the action words the server has for the game.
	public static void SyncAfterAMinute()
	{
		typeof(DirtyDataMgr).GetField("PreActionTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Singleton<DirtyDataMgr>.instance(), DateTime.Now.AddSeconds(-61));
	}

	// The LoginProtocolMgr queue holds no protocol (private list, read for waiting only).
	public static bool LoginQueueEmpty()
	{
		return ((System.Collections.ICollection)Field(Singleton<LoginProtocolMgr>.instance(), "listModifyProcotol")).Count == 0;
	}

	// PetTeamManager.instance (the class is internal to the game's assembly).
	public static object PetTeam
	{
		get { return typeof(LoginProtocolMgr).Assembly.GetType("PetTeamManager").GetField("instance").GetValue(null); }
	}

	// How many live listeners the event system holds for an event (its maps are private).
	public static int Listeners(string eventName)
	{
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
		Dictionary<string, List<int>> ids = (Dictionary<string, List<int>>)typeof(EventSystemMgr).GetField("m_EventIDMap", flags).GetValue(null);
		System.Collections.IDictionary callbacks = (System.Collections.IDictionary)typeof(EventSystemMgr).GetField("m_CallbackIDMap", flags).GetValue(null);
		List<int> list;
		return ids.TryGetValue(eventName, out list) ? list.Count(id => callbacks.Contains(id)) : 0;
	}

	// Destroys an object as leaving its screen does, and checks that each event it listened for lost a listener with it.
	public static void DestroyDropsListeners(GameObject go, params string[] events)
	{
		int[] before = events.Select(Listeners).ToArray();
		string name = go.name;
		UnityEngine.Object.DestroyImmediate(go);
		for (int i = 0; i < events.Length; i++)
		{
			Assert.True(Listeners(events[i]) < before[i], events[i] + " still reaches the destroyed " + name);
		}
	}

	// A field of a game object that the tests cannot name (internal class or private field).
	public static object Field(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
	}
}
