using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleTests
{
	// J7: the stage buttons build the normal and activity lists from the tables and the server's cleared stages, and a
	// stage tap fills ProcessingInfo; without enough energy (the server's, as the game reads it) the tap offers to buy energy
	// and goes no further.
	[Fact]
	public void StageButtonsBuildListsAndFillProcessingInfo()
	{
		GameWorld.EnterHub();
		GameObject.Find("NormalBtn").SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => OverlayDown() && Entry("1") != null && Entry("2") != null, 10f), "normal stage list not built");
		// Open: the first stage, and any whose previous stage the server lists as cleared.
		SortedSet<int> cleared = GameWorld.Server.Player.ClearedNormal;
		Assert.True(Entry("1").GetComponent<StageBtn>().enableTxt);
		Assert.Equal(cleared.Contains(102) || cleared.Contains(201), Entry("2").GetComponent<StageBtn>().enableTxt);
		// A second tap builds the list again from the pooled entries, each listening for friend data once.
		int friendListeners = GameWorld.Listeners(Const.Event_Get_Friend_Stage_Data);
		GameObject.Find("NormalBtn").SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => OverlayDown() && Entry("1") != null, 10f), "normal stage list not built again");
		Assert.Equal(friendListeners, GameWorld.Listeners(Const.Event_Get_Friend_Stage_Data));

		Entry("1").SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Entry("101") != null, 10f), "sub-stage list not built");
		Assert.True(Entry("101").GetComponent<SonStageBtn>().enableTxt);
		Assert.Equal(cleared.Contains(101) || cleared.Contains(102), Entry("102").GetComponent<SonStageBtn>().enableTxt);

		List<string> offers = new List<string>();
		int listen = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Open_SystemMsg_Choice, (n, a) => offers.Add((string)a[1]));
		SetEnergy(4);
		Entry("101").SendMessage("OnClick");
		GameWorld.Run(() => offers.Count > 0, 2f);
		Assert.Equal(new[] { "BuyEnerge" }, offers);
		Assert.True(GameObject.Find("UI_SelectStage") != null, "stage page left without energy");

		SetEnergy(5);
		Entry("101").SendMessage("OnClick");
		GameWorld.Wait(0.2f);
		Singleton<EventSystemMgr>.instance().CancelEvent(listen);
		Assert.Single(offers);
		Assert.Equal("NS01_01", ProcessingInfo.instance.SceneName);
		Assert.Equal(101, ProcessingInfo.instance.SceneID);
		Assert.Equal(0, ProcessingInfo.instance.Type);
		Assert.Equal(5, ProcessingInfo.instance.EnergyCost);
		Assert.True(GameObject.Find("UI_SelectStage") == null && GameObject.Find("UI_TeamAttack") != null, "team page not opened");

		// The level button brings the stage page back.
		GameObject.Find("ImageButton_Main_Rightmenu01").SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => GameObject.Find("ActivityBtn") != null, 5f), "stage page not back");
		GameObject.Find("ActivityBtn").SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => OverlayDown() && Entry("1") != null && Entry("1").GetComponent<StageBtn>().GetStageType() == 1, 10f),
			"activity list not built");
		Entry("1").SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Entry("1001") != null, 10f), "activity sub-stage list not built");
		SetEnergy(10);
		Entry("1001").SendMessage("OnClick");
		Assert.Equal("AS01_01", ProcessingInfo.instance.SceneName);
		Assert.Equal(1, ProcessingInfo.instance.Type);
		Assert.Equal(10, ProcessingInfo.instance.EnergyCost);
		Assert.True(GameWorld.Run(() => GameObject.Find("UI_TeamAttack") != null, 2f), "team page not opened for the activity stage");

		// A sub-stage entry leaves with its scene and stops answering the energy offer.
		GameObject son = (GameObject)UnityEngine.Object.Instantiate(BattleStageMgr.m_instance.normalSonStageObj);
		son.SetActive(true);
		GameWorld.DestroyDropsListeners(son, Const.Event_Open_SystemMsg_Choice_Res);
	}

	// J8: "start" on the team page sends StartBattle: refused while the server has no energy or no team (the loading overlay
	// closes); else stage 101 loads, its pets spawn from their bundles and the player fights (touches on forward and the
	// drum; the engine's moves, contacts and hit frames) until the boss falls to the game's own damage: the win sends
	// EndBattle, the server pays out drops, money and exp and the game goes on to BattleFinish with the drop list.
	[Fact]
	public void GameStartPlaysStageAndWinPaysOut()
	{
		GameWorld.EnterHub();
		// A team that beats the stage's boss in its time whatever the rolls: one pet of level 10.
		GameWorld.UseTeam(GameWorld.GivePet(GameWorld.FirstPetID, 10));
		BattleHost.Install();
		GameObject start = ChooseStage101();
		GameServer.PlayerState p = GameWorld.Server.Player;
		// The energy spent meanwhile on another device.
		lock (GameWorld.Server.Gate)
		{
			p.Energy = 0;
			p.EnergyTime = System.DateTime.Now;
		}
		bool reset = false;
		int listen = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Game_Start_Reset, (n, a) => reset = true);
		start.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => reset, 10f), "StartBattle refusal not handled");
		Assert.True(GameWorld.Run(OverlayDown, 5f), "loading overlay left up after the refusal");
		// The team's pets gone on another device: the server answers "Get Team Error", and the overlay closes too.
		GameServer.TeamRec team = p.Teams[Singleton<PlayerInfo>.instance().TeamID];
		int[] pets = team.Pets;
		lock (GameWorld.Server.Gate)
		{
			p.Energy = 50;
			team.Pets = new int[pets.Length];
		}
		reset = false;
		start.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => reset, 10f), "team error not handled");
		lock (GameWorld.Server.Gate)
		{
			team.Pets = pets;
		}
		Assert.True(GameWorld.Run(OverlayDown, 5f), "loading overlay left up after the team error");
		Singleton<EventSystemMgr>.instance().CancelEvent(listen);
		Assert.Null(p.Battle);
		GameWorld.Wait(0.2f);
		Assert.Equal("sc001", Application.loadedLevelName);

		int money = p.Money;
		int items = p.Items.Count + p.Pets.Count;
		start.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "NS01_01", 60f), "stage scene not loaded");
		Assert.Equal(45, p.Energy);
		Assert.NotNull(p.Battle);
		int level = p.Level;
		int exp = p.Exp + p.Battle.Exp;
		EntityCommAttr boss = GameObject.Find("Mob1").GetComponent<EntityCommAttr>();
		TapjoyPlugin.SizeX = 0;

		BattleHost.Play(true);
		Assert.Equal(1, BattleInfoMgr.instance().IsWin);
		Assert.True(boss.HP <= 0, "boss not beaten");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "BattleFinish", 30f), "BattleFinish not reached");
		// J28: the results page asks Tapjoy for its banner.
		Assert.True(GameWorld.Run(() => TapjoyPlugin.SizeX == 768, 5f), "banner not asked for");
		Assert.Null(p.Battle);
		Assert.Contains(101, p.ClearedNormal);
		Assert.Equal(money + 100, p.Money);
		Assert.Equal(items + 1, p.Items.Count + p.Pets.Count);
		Assert.True(p.Level > level || p.Exp == exp, "exp not paid");
		Assert.True(BattleInfoMgr.instance().IsOK);
		Assert.Equal(101, System.Convert.ToInt32(BattleInfoMgr.instance().BattleDropInfo["BattleSceneIdx"]));
		Assert.NotEqual(string.Empty, BattleInfoMgr.instance().BattleDropInfo["Drop_info"]);
	}

	// The live entry of the stage lists by name (both list panels take turns).
	static GameObject Entry(string name)
	{
		GameObject a = GameObject.Find("stageMgr1/Grid/" + name);
		return a != null ? a : GameObject.Find("stageMgr2/Grid/" + name);
	}

	// The game's loading overlay is down (no open or close pending, Loading_UI off screen), so a player can tap under it.
	static bool OverlayDown()
	{
		LoadingMgr loading = Singleton<LoadingMgr>.instance();
		GameObject ui = GameObject.Find("Loading_UI");
		return !loading.bIsOpen && !loading.IsCloseLoadingUI && (ui == null || ui.transform.localPosition.x == 3000);
	}

	// The hub's stage buttons choose stage 101 (the first stage of the first chapter), with the server's energy enough and
	// read in; returns the team page's start button.
	internal static GameObject ChooseStage101()
	{
		GameWorld.EnterHub();
		SetEnergy(50);
		GameObject.Find("ImageButton_Main_Rightmenu01").SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => GameObject.Find("NormalBtn") != null, 5f), "stage page not opened");
		GameObject.Find("NormalBtn").SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => OverlayDown() && Entry("1") != null, 10f), "normal stage list not built");
		Entry("1").SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Entry("101") != null, 10f), "sub-stage list not built");
		Entry("101").SendMessage("OnClick");
		GameObject start = GameObject.Find("UI_TeamAttack/Button_GameStart");
		Assert.True(start != null && ProcessingInfo.instance.SceneID == 101, "stage 101 not chosen");
		return start;
	}

	// The server's energy, read in by the game as on a resume (OnApplicationPause false).
	static void SetEnergy(int energy)
	{
		lock (GameWorld.Server.Gate)
		{
			GameWorld.Server.Player.Energy = energy;
			GameWorld.Server.Player.EnergyTime = System.DateTime.Now;
		}
		EngineHost.SendApplicationPause(false);
		Assert.True(GameWorld.Run(() => Singleton<PlayerInfo>.instance().PlayerEnerge == energy && GameWorld.LoginQueueEmpty(), 10f), "energy not read in");
	}

	// J22: in a stage battle both behaviour trees run their actions: the enemy's (BTNPC_BehaveC0T0 ticked by NPC_AI) fights,
	// its attacks taking the pet's HP down, and when the pet falls the pet's (BTAvatar_BehaveC0T0 ticked by Avatar_AI)
	// runs Dead; the battle is lost and the game offers to continue.
	[Fact]
	public void BattleTreesFightAndRunDead()
	{
		Assert.True(BLNPC_Behave.IsAction((int)BLNPC_Behave.ActionType.Defence) && !BLNPC_Behave.IsAction(6) && BLNPC_Behave.IsDecorator(6));
		Assert.True(BLAvatar_Behave.IsAction((int)BLAvatar_Behave.ActionType.Dead) && BLAvatar_Behave.IsDecorator(5) && !BLAvatar_Behave.IsAction(5));
		GameWorld.EnterHub();
		// A team the stage's enemy beats well inside the stage's time: one pet of level 1.
		GameWorld.UseTeam(GameWorld.GivePet(GameWorld.FirstPetID, 1));
		BattleHost.Install();
		ChooseStage101().SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "NS01_01", 60f), "stage scene not loaded");
		NPC_AI enemy = GameObject.Find("Mob1").GetComponent<NPC_AI>();

		BattleHost.Play(false);
		Assert.Equal(0, BattleInfoMgr.instance().IsWin);
		Assert.True(PlayerAvatarObj.instance.IsDead && PlayerAvatarObj.instance.mBloodValue == 0, "team not beaten");
		Assert.True(GameWorld.Run(() => BattleContinueUI.instance.MainUI.activeSelf, 5f), "continue not offered");
		GameObject pet = GameObject.Find("Pet0");
		Assert.True(pet.GetComponent<ActionMatcher>().isDead, "Dead did not run");
		Assert.Equal(RigidbodyConstraints.FreezeAll, pet.rigidbody.constraints);
		Assert.NotEqual(NPC_AI.NPCState.IsDead, enemy.mState);
		Assert.NotEqual(1, BattleInfoMgr.instance().IsWin);
		new GameObject("Button_LeaveOK").AddComponent<BattleSettingLeaveOKBtn>().SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "sc001", 60f), "battle not left");
		GameWorld.EnterHub();
	}
}

// The engine's part of a battle: what the battle prefabs, the pet models and the stage scenes hold (scripts, the references
// and children they look up), and the player's touches.
public static class BattleHost
{
	// Script references a prefab or scene fills: each one that is unset gets a child of its own, named after the field.
	public static void Fill(GameObject root)
	{
		foreach (MonoBehaviour mb in root.GetComponents<MonoBehaviour>())
		{
			foreach (System.Reflection.FieldInfo f in mb.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
			{
				if (f.DeclaringType.Assembly != typeof(BattleUIObj).Assembly || f.GetValue(mb) != null && !(f.GetValue(mb) is System.Collections.IList list && list.Count == 0))
				{
					continue;
				}
				System.Type t = f.FieldType;
				System.Type item = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
				if (item != null && (item == typeof(GameObject) || typeof(Component).IsAssignableFrom(item) && !item.IsAbstract))
				{
					System.Collections.IList parts = t.IsArray ? (System.Collections.IList)System.Array.CreateInstance(item, 4) : (System.Collections.IList)System.Activator.CreateInstance(t);
					for (int i = 0; i < 4; i++)
					{
						object part = Part(root, f.Name + i, item);
						if (t.IsArray)
						{
							parts[i] = part;
						}
						else
						{
							parts.Add(part);
						}
					}
					f.SetValue(mb, parts);
				}
				else if (item == null)
				{
					object part = Part(root, f.Name, t);
					if (part != null)
					{
						f.SetValue(mb, part);
					}
				}
			}
		}
	}

	// A child holding the asked component (or the child itself for a GameObject); null for other kinds of reference.
	static object Part(GameObject root, string name, System.Type type)
	{
		if (type == typeof(GameObject))
		{
			return Scenes.Child(root, name);
		}
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
		{
			return null;
		}
		return Scenes.Child(root, name).AddComponent(type);
	}

	// What a prefab or model the game loads holds (EngineHost.OnAssetLoad).
	public static void Asset(string name, GameObject prefab)
	{
		Scenes.Asset(name, prefab);
		if (name == "BattleUI")
		{
			BattleUI(prefab);
		}
		else if (name == "SupermanBG")
		{
			prefab.AddComponent<SuperManModule>();
		}
		else if (name == "BattleGetItemUI")
		{
			prefab.AddComponent<UISprite>();
		}
		else if (name == "PetPosition")
		{
			for (int i = 1; i <= 4; i++)
			{
				Scenes.Child(prefab, "Pet" + i).transform.localPosition = new Vector3(-2f * i, 0f, 0f);
			}
		}
		else if (name.StartsWith("Blood") && name.EndsWith("Label") || name.StartsWith("BloodSubLabel") || name == "BuffTxt" || name == "BubbleTalk" || name == "BombLabel")
		{
			Scenes.Label(prefab, "Label");
			if (name == "BubbleTalk")
			{
				Scenes.Child(prefab, "BubbleImg").AddComponent<UISprite>();
			}
		}
		else if (name == "BloodUI")
		{
			Scenes.Child(prefab, "Attr").AddComponent<UISprite>();
			Scenes.Child(prefab, "Blood").AddComponent<UIFilledSprite>();
		}
		else if (name.StartsWith("pet"))
		{
			Model(prefab);
		}
		else if (name.StartsWith("P_"))
		{
			// An effect; the skill ball also flies and hits.
			prefab.AddComponent<ParticleSystem>();
			if (name == "P_Skill_Ball")
			{
				prefab.AddComponent<Rigidbody>();
				prefab.AddComponent<SphereCollider>();
			}
		}
		Fill(prefab);
	}

	// A character model: animator, body and rigidbody; the attack range sphere under Bip01, reaching past the body; the
	// skill points.
	public static void Model(GameObject model)
	{
		model.AddComponent<Animator>();
		model.AddComponent<Rigidbody>();
		model.AddComponent<SphereCollider>();
		SphereCollider range = Scenes.Child(Scenes.Child(model, "Bip01"), "Range").AddComponent<SphereCollider>();
		range.isTrigger = true;
		range.radius = 1f;
		foreach (string point in new[] { "HP_head", "HP_chest", "HP_skill01", "HP_skill02" })
		{
			Scenes.Child(model, point);
		}
	}

	// The battle UI: its scripts, the UI camera, and the control buttons (a collider each, apart on the screen).
	static void BattleUI(GameObject ui)
	{
		foreach (System.Type t in new[] { typeof(BattleUIObj), typeof(TempoControl), typeof(PlayerAvatarObj), typeof(SuperSkillUIModule),
			typeof(StartUIControl), typeof(ControlMgr), typeof(TouchMoveNewUI), typeof(DialogueManager), typeof(BattleSettingAudioOpenUI),
			typeof(BattleSettingMusicOpenUI), typeof(BattleFinishUIControl), typeof(BattleContinueUI) })
		{
			ui.AddComponent(t);
		}
		GameObject cam = Scenes.Child(ui, "Camera2D");
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 1f;
		cam.transform.localPosition = new Vector3(0f, 0f, -10f);
		cam.AddComponent<UICamera>();
		ui.GetComponent<BattleUIObj>().Camera2DObj = camera;
		ControlMgr control = ui.GetComponent<ControlMgr>();
		control.ATKBtn = Button(ui, "ATKBtn", KeyCode.S, 0);
		control.DefBtn = Button(ui, "DefBtn", KeyCode.X, 1);
		control.JumpBtn = Button(ui, "JumpBtn", KeyCode.W, 2);
		Button(ui, "GoBtn", KeyCode.D, 3);
		Button(ui, "BackBtn", KeyCode.A, 4);
		DialogueManager talk = ui.GetComponent<DialogueManager>();
		talk.BG = Scenes.Child(ui, "TalkBG");
		talk.BG.AddComponent<UISprite>();
		talk.Player_Img = Scenes.Child(ui, "Player_Img");
		talk.Player_Img.AddComponent<UISprite>();
		talk.NPC_Img = Scenes.Child(ui, "NPC_Img");
		talk.NPC_Img.AddComponent<UISprite>();
		talk.Player_Label = Scenes.Label(ui, "Player_Label").gameObject;
		talk.NPC_Label = Scenes.Label(ui, "NPC_Label").gameObject;
		BattleUIObj obj = ui.GetComponent<BattleUIObj>();
		obj.SceneCondUI = Scenes.Child(ui, "SceneCondUI");
		obj.SceneCondUI.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
		obj.SceneCondUI.AddComponent<clickSceneCondUI>();
		Fill(ui);
		obj.ClockTimeLabel.gameObject.AddComponent<TweenColor>();
		obj.BloodUIObj.gameObject.AddComponent<TweenColor>();
		ui.GetComponent<PlayerAvatarObj>().ExclamationAniClip = new AnimationClip();
		ui.GetComponent<SuperSkillUIModule>().SuperPetImgList.ForEach(i => i.gameObject.AddComponent<OnClickSuperPet>());
		BattleFinishUIControl finish = ui.GetComponent<BattleFinishUIControl>();
		finish.UpImgBG.AddComponent<TweenAlpha>();
		finish.CenterImgBG.AddComponent<TweenAlpha>();
		SetLayer(ui.transform);
	}

	static void SetLayer(Transform t)
	{
		t.gameObject.layer = UILayer;
		for (int i = 0; i < t.childCount; i++)
		{
			SetLayer(t.GetChild(i));
		}
	}

	// The layer of the battle UI and its camera.
	const int UILayer = 5;

	static GameObject Button(GameObject ui, string name, KeyCode key, int slot)
	{
		GameObject b = Scenes.Child(ui, name);
		b.transform.localPosition = new Vector3(-1f + 0.4f * slot, -0.8f, 0f);
		b.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
		b.AddComponent<BoxCollider>();
		Scenes.Child(b, "Background").AddComponent<UISlicedSprite>().spriteName = "Btn_" + name + "00";
		b.AddComponent<InputBtn>().DebugKeyCode = key;
		return b;
	}

	// What the battle scenes hold (placed on load): the battle's main control, the camera and the art's root, and the
	// enemy (stage) or the opponents' places (arena); the results page's script.
	public static void Install()
	{
		GameWorld.ScenePlacers["NS01_01"] = () => Stage(true);
		GameWorld.ScenePlacers["pkScene"] = () => Stage(false);
		GameWorld.ScenePlacers["BattleFinish"] = () =>
		{
			new GameObject("Camera2D");
			GameObject finish = new GameObject("BattleFinishControl");
			finish.SetActive(false);
			BattleFinishControl control = finish.AddComponent<BattleFinishControl>();
			Fill(finish);
			foreach (GameObject g in new[] { control.ExpTxt.gameObject, control.ScoreTxt.gameObject, control.CoinTxt.gameObject, control.AddMoneyObj })
			{
				g.AddComponent<TweenScale>();
			}
			// The reward icon the page reveals.
			GameObject icon = new GameObject("BattleFinishItem2");
			icon.AddComponent<IconClick>();
			Scenes.Child(icon, "Reveal").AddComponent<UISprite>().gameObject.AddComponent<UISpriteAnimation>();
			Scenes.Child(icon, "Icon").AddComponent<UISprite>();
			Scenes.Child(icon, "Quality").AddComponent<UISprite>();
			finish.SetActive(true);
		};
	}

	static void Stage(bool mob)
	{
		new GameObject("BattleMainControl").AddComponent<BattleMainControl>();
		new GameObject("Scenes");
		GameObject cam = new GameObject("CameraControl");
		cam.SetActive(false);
		CameraControl control = cam.AddComponent<CameraControl>();
		GameObject main = Scenes.Child(cam, "BattleMainCamera");
		main.AddComponent<Camera>();
		main.transform.localPosition = new Vector3(0f, 3f, -15f);
		control.MainCamera = main;
		Fill(cam);
		cam.SetActive(true);
		if (!mob)
		{
			GameObject pk = new GameObject("PKPosition");
			for (int i = 1; i <= 4; i++)
			{
				Scenes.Child(pk, "Pet" + i).transform.localPosition = new Vector3(12f + 2f * i, 0f, 0f);
			}
		}
		else
		{
			GameObject enemy = new GameObject("Mob1");
			enemy.SetActive(false);
			Model(enemy);
			enemy.AddComponent<EntityNPC>().NPCid = 7001;
			enemy.transform.position = new Vector3(12f, 0f, 0f);
			enemy.SetActive(true);
		}
	}

	// The player's part: taps through the stage's talk and conditions, then holds "forward" until the first enemy is in
	// reach and, when fighting, beats the drum ("attack") on each beat, while the engine gives the fighters' moves, hit
	// frames and contacts (Engine), until the stage is decided.
	public static void Play(bool fight)
	{
		Assert.True(GameWorld.Run(() => EntityManager.Instance.avatarEntityContainer.Count > 0 && StartUIControl.instance != null, 60f), "pets not spawned");
		for (int i = 0; i < 10 && DialogueManager.Instance.touchEvent; i++)
		{
			GameWorld.Wait(1.5f);
			Tap(new Vector2(480f, 320f));
		}
		if (BattleUIObj.mInstance.SceneCondUI.activeSelf)
		{
			Tap(new Vector2(480f, 320f));
		}
		Assert.True(GameWorld.Run(() => StartUIControl.instance.IsStartGO, 30f), "battle not started");
		contacts.Clear();
		clips.Clear();
		inReach = false;
		EngineHost.TouchDown(1, OnScreen("GoBtn"));
		float beat = 0f;
		bool reached = false;
		GameWorld.Run(() =>
		{
			Engine();
			if (fight && inReach && !reached)
			{
				reached = true;
				EngineHost.TouchUp(1);
			}
			if (fight && Time.time >= beat)
			{
				beat = Time.time + 0.5f;
				EngineHost.TouchDown(2, OnScreen("ATKBtn"));
			}
			else if (fight && Time.time >= beat - 0.4f)
			{
				EngineHost.TouchUp(2);
			}
			return BattleInfoMgr.instance().IsWin != -99;
		}, 180f);
		EngineHost.TouchUp(1);
		EngineHost.TouchUp(2);
	}

	// Where a battle button is on the screen.
	static Vector2 OnScreen(string button)
	{
		return UICamera.currentCamera.WorldToScreenPoint(GameObject.Find(button).transform.position);
	}

	static readonly Dictionary<string, Collider[]> contacts = new Dictionary<string, Collider[]>();
	// A pet's attack range has reached an enemy.
	static bool inReach;
	// The state each animator's clip plays and when it began.
	static readonly Dictionary<Animator, KeyValuePair<string, float>> clips = new Dictionary<Animator, KeyValuePair<string, float>>();
	// The action parameters (the skills' Skill_Action, the jump) and the states they play, by the names ActionMatcher knows.
	static readonly string[] actions = { "Attack", "Defence", "Super", "God", "IsJump" };
	static readonly string[] states = { "attack", "defense", "cast", "cast", "jump" };

	// One frame of what the engine and the art give the fighters: walking moves the model (root motion) up to a body of
	// the other side, an action's clip reaches its hit frame and ends, skill objects fly with their rigidbody's velocity,
	// and any two colliders of different rigidbodies (the UI's apart) touch while they overlap.
	static void Engine()
	{
		List<GameObject> fighters = new List<GameObject>(EntityManager.GetAllAvatarObjects());
		fighters.AddRange(EntityManager.Instance.npcEntityContainer.Values);
		fighters.RemoveAll(f => f == null);
		foreach (GameObject f in fighters)
		{
			Animator a = f.GetComponent<Animator>();
			float dx = (f.tag == "Player" ? 2f : -2f) * a.GetFloat("Speed") * a.speed * Time.deltaTime;
			foreach (GameObject g in fighters)
			{
				float gap = Mathf.Abs(g.transform.position.x - f.transform.position.x) - Extent(g) - Extent(f);
				if (g.tag != f.tag && (g.transform.position.x - f.transform.position.x) * dx > 0f)
				{
					dx = (dx > 0f ? 1f : -1f) * Mathf.Min(Mathf.Abs(dx), Mathf.Max(gap, 0f));
				}
			}
			if (dx != 0f)
			{
				EngineHost.MoveModel(f, new Vector3(dx, 0f, 0f));
			}
			Clip(a);
		}
		foreach (Battle b in EngineHost.Objects<Battle>())
		{
			b.transform.position = b.transform.position + b.rigidbody.velocity * Time.deltaTime;
		}
		// A collider switched off or gone (a skill object back in its pool) leaves its contacts.
		foreach (KeyValuePair<string, Collider[]> c in new List<KeyValuePair<string, Collider[]>>(contacts))
		{
			if (c.Value[0] == null || c.Value[1] == null || !c.Value[0].gameObject.activeInHierarchy || !c.Value[1].gameObject.activeInHierarchy)
			{
				contacts.Remove(c.Key);
			}
		}
		List<Collider> all = new List<Collider>(EngineHost.Objects<Collider>());
		all.RemoveAll(c => c.gameObject.layer == UILayer);
		for (int i = 0; i < all.Count; i++)
		{
			for (int j = i + 1; j < all.Count; j++)
			{
				if (Body(all[i]) != Body(all[j]) && Touching(all[i], all[j]) && (Reach(all[i], all[j]) || Reach(all[j], all[i])))
				{
					inReach = true;
				}
			}
		}
	}

	static float Extent(GameObject fighter)
	{
		return fighter.GetComponent<SphereCollider>().bounds.extents.x;
	}

	// The rigidbody a collider moves with (its own object's or its nearest parent's); null for a still collider.
	static GameObject Body(Collider c)
	{
		Rigidbody r = c.GetComponent<Rigidbody>();
		for (Transform t = c.transform; r == null && t.parent != null; t = t.parent)
		{
			r = t.parent.GetComponent<Rigidbody>();
		}
		return r != null ? r.gameObject : null;
	}

	// A pet's attack range on an enemy's body.
	static bool Reach(Collider range, Collider body)
	{
		return range.isTrigger && Body(range).tag == "Player" && body.gameObject.tag == "NPC";
	}

	static void Clip(Animator a)
	{
		KeyValuePair<string, float> clip;
		if (!clips.TryGetValue(a, out clip))
		{
			int action = System.Array.FindIndex(actions, a.GetBool);
			if (action >= 0)
			{
				clips[a] = new KeyValuePair<string, float>("Base Layer." + states[action], Time.time);
				EngineHost.SetAnimatorState(a, "Base Layer.idle", "Base Layer." + states[action]);
			}
			return;
		}
		float t = Time.time - clip.Value;
		EngineHost.SetAnimatorState(a, clip.Key, string.Empty);
		// A skill's clip has a hit frame; the jump's has none.
		if (t >= 0.2f && t < 0.3f && clip.Key != "Base Layer.jump")
		{
			EngineHost.SetCurve(a, "HitFrame", 1f);
		}
		else
		{
			EngineHost.ClearCurve(a, "HitFrame");
		}
		if (t >= 0.5f)
		{
			EngineHost.SetAnimatorState(a, "Base Layer.idle", string.Empty);
			clips.Remove(a);
		}
	}

	// Enter when the two first overlap along the line of the fight (within the contact offset), exit when they no longer
	// do; true while they overlap.
	static bool Touching(Collider a, Collider b)
	{
		string key = Mathf.Min(a.GetHashCode(), b.GetHashCode()) + ":" + Mathf.Max(a.GetHashCode(), b.GetHashCode());
		bool now = a.enabled && b.enabled && Mathf.Abs(a.bounds.center.x - b.bounds.center.x) <= a.bounds.extents.x + b.bounds.extents.x + 0.01f;
		if (now && !contacts.ContainsKey(key))
		{
			contacts[key] = new Collider[] { a, b };
			EngineHost.Contact(a, b);
		}
		else if (!now && contacts.Remove(key) && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
		{
			EngineHost.Separate(a, b);
		}
		return now;
	}

	// A finger down and lifted at a screen point.
	public static void Tap(Vector2 at)
	{
		EngineHost.TouchDown(0, at);
		GameWorld.Wait(0.1f);
		EngineHost.TouchUp(0);
		GameWorld.Wait(0.1f);
	}
}
