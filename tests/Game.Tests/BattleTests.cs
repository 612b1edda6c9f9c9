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

	// J8: "start" on the team page sends StartBattle: refused while the server has no energy; else stage 101 loads, its pets
	// spawn from their bundles and the player fights (touches on forward and the drum; the engine's moves, contacts and hit
	// frames) until the boss falls to the game's own damage: the win sends EndBattle, the server pays out drops, money and
	// exp and the game goes on to BattleFinish with the drop list.
	[Fact]
	public void GameStartPlaysStageAndWinPaysOut()
	{
		GameWorld.EnterHub();
		// A team that beats the stage's boss in its time whatever the rolls: one pet of level 10.
		GameWorld.UseTeam(GameWorld.GivePet(GameWorld.FirstPetID, 10));
		BattleHost.Install();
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

	// J22: in a stage battle both behaviour trees run their actions: the enemy's (BTNPC_BehaveC0T0 ticked by NPC_AI) fights,
	// its attacks taking the pet's HP down, and when the pet falls the pet's (BTAvatar_BehaveC0T0 ticked by Avatar_AI)
	// runs Dead; the battle is lost.
	[Fact]
	public void BattleTreesFightAndRunDead()
	{
		Assert.True(BLNPC_Behave.IsAction((int)BLNPC_Behave.ActionType.Defence) && !BLNPC_Behave.IsAction(6) && BLNPC_Behave.IsDecorator(6));
		Assert.True(BLAvatar_Behave.IsAction((int)BLAvatar_Behave.ActionType.Dead) && BLAvatar_Behave.IsDecorator(5) && !BLAvatar_Behave.IsAction(5));
		GameWorld.EnterHub();
		// A team the stage's enemy beats well inside the stage's time: one pet of level 1.
		GameWorld.UseTeam(GameWorld.GivePet(GameWorld.FirstPetID, 1));
		BattleHost.Install();
		ProcessingInfo.instance.Type = 0;
		ProcessingInfo.instance.SceneID = 101;
		ProcessingInfo.instance.SceneName = "NS01_01";
		GameWorld.Server.Player.Energy = 50;
		new GameObject("Button_GameStart").AddComponent<Button_GameStart>().SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "NS01_01", 60f), "stage scene not loaded");
		NPC_AI enemy = GameObject.Find("Mob1").GetComponent<NPC_AI>();

		BattleHost.Play(false);
		Assert.Equal(0, BattleInfoMgr.instance().IsWin);
		Assert.True(PlayerAvatarObj.instance.IsDead && PlayerAvatarObj.instance.mBloodValue == 0, "team not beaten");
		GameWorld.Wait(1f);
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
		if (name == "BattleUI")
		{
			BattleUI(prefab);
		}
		else if (name == "SupermanBG")
		{
			prefab.AddComponent<SuperManModule>();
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

	// A character model: animator, body and rigidbody; the attack range sphere under Bip01; the skill points.
	public static void Model(GameObject model)
	{
		model.AddComponent<Animator>();
		model.AddComponent<Rigidbody>();
		model.AddComponent<SphereCollider>();
		SphereCollider range = Scenes.Child(Scenes.Child(model, "Bip01"), "Range").AddComponent<SphereCollider>();
		range.isTrigger = true;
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
			typeof(BattleSettingMusicOpenUI), typeof(BattleFinishUIControl) })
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
			GameObject finish = new GameObject("BattleFinishControl");
			finish.SetActive(false);
			finish.AddComponent<BattleFinishControl>();
			Fill(finish);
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
	static readonly Dictionary<Animator, float> clips = new Dictionary<Animator, float>();
	static readonly string[] actions = { "Attack", "Defence", "Super", "God" };

	// One frame of what the engine and the art give the fighters: walking moves the model (root motion), an action's
	// clip reaches its hit frame and ends, and an attack range that reaches a body touches it.
	static void Engine()
	{
		List<GameObject> fighters = new List<GameObject>(EntityManager.GetAllAvatarObjects());
		fighters.AddRange(EntityManager.Instance.npcEntityContainer.Values);
		fighters.RemoveAll(f => f == null);
		foreach (GameObject f in fighters)
		{
			Animator a = f.GetComponent<Animator>();
			float speed = a.GetFloat("Speed");
			float dx = (f.tag == "Player" ? 2f : -2f) * speed * a.speed * Time.deltaTime;
			// Bodies do not pass through one another.
			if (dx != 0f && !fighters.Exists(g => g.tag != f.tag && Mathf.Abs(g.transform.position.x - f.transform.position.x - dx)
				< g.GetComponent<SphereCollider>().bounds.extents.x + f.GetComponent<SphereCollider>().bounds.extents.x))
			{
				EngineHost.MoveModel(f, new Vector3(dx, 0f, 0f));
			}
			Clip(a);
		}
		foreach (GameObject f in fighters)
		{
			foreach (GameObject g in fighters)
			{
				if (f != g && f.tag != g.tag && Touching(f.transform.FindChild("Bip01").GetComponentInChildren<SphereCollider>(), g.GetComponent<SphereCollider>())
					&& f.tag == "Player")
				{
					inReach = true;
				}
			}
		}
		// A collider switched off or gone (a skill object back in its pool) leaves its contacts.
		foreach (KeyValuePair<string, Collider[]> c in new List<KeyValuePair<string, Collider[]>>(contacts))
		{
			if (c.Value[0] == null || c.Value[1] == null || !c.Value[0].gameObject.activeInHierarchy || !c.Value[1].gameObject.activeInHierarchy)
			{
				contacts.Remove(c.Key);
			}
		}
		// Skill objects fly with their rigidbody's velocity and touch the fighters they reach.
		foreach (Battle b in EngineHost.Objects<Battle>())
		{
			b.transform.position = b.transform.position + b.rigidbody.velocity * Time.deltaTime;
			foreach (GameObject g in fighters)
			{
				Touching(b.GetComponent<SphereCollider>(), g.GetComponent<SphereCollider>());
			}
		}
	}

	static void Clip(Animator a)
	{
		string action = System.Array.Find(actions, a.GetBool);
		float start;
		if (!clips.TryGetValue(a, out start))
		{
			if (action != null)
			{
				clips[a] = Time.time;
				EngineHost.SetAnimatorState(a, "Base Layer.idle", "Base Layer.attack");
			}
			return;
		}
		float t = Time.time - start;
		EngineHost.SetAnimatorState(a, "Base Layer.attack", string.Empty);
		if (t >= 0.2f && t < 0.3f)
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

	// Enter when the range sphere first reaches the body, exit when it no longer does; true while they touch.
	static bool Touching(SphereCollider range, SphereCollider body)
	{
		string key = range.GetHashCode() + ":" + body.GetHashCode();
		bool now = range.enabled && body.enabled && Mathf.Abs(range.bounds.center.x - body.bounds.center.x) <= range.bounds.extents.x + body.bounds.extents.x;
		if (now && !contacts.ContainsKey(key))
		{
			contacts[key] = new Collider[] { range, body };
			EngineHost.Contact(range, body);
		}
		else if (!now && contacts.Remove(key) && range.gameObject.activeInHierarchy && body.gameObject.activeInHierarchy)
		{
			EngineHost.Separate(range, body);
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
