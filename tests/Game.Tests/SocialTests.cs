using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class SocialTests
{
	// Players the server stand-in seeds with a new role; the last one has asked to be a friend.
	const int Stranger = 10002;
	const int Friend = 10003;
	const int Asker = 10004;
	const string AskerName = "Chen";

	static PlayerState Server
	{
		get { return GameWorld.Server.Player; }
	}

	static bool Run(Func<bool> done)
	{
		return GameWorld.Run(done, 30f);
	}

	// In the hub with no queued request in flight, so no earlier refresh overwrites what a test loads.
	static void EnterHub()
	{
		GameWorld.EnterHub();
		Assert.True(Run(GameWorld.LoginQueueEmpty), "requests still queued");
	}

	// Builds the object inactive, gives the component its scene fields, then switches it on (Awake/OnEnable run then).
	static T Place<T>(GameObject go, Action<T> fields) where T : Component
	{
		go.SetActive(false);
		T c = go.AddComponent<T>();
		fields(c);
		go.SetActive(true);
		return c;
	}

	// A tap on a button whose ClickEvent names the UI event.
	static void Tap(string eventName)
	{
		GameObject button = new GameObject(eventName);
		button.AddComponent<ClickEvent>().EventName = eventName;
		button.SendMessage("OnClick");
		UnityEngine.Object.Destroy(button);
	}

	static GameObject[] Rows(GameObject list)
	{
		GameObject[] rows = new GameObject[Const.m_iFriendNumberPerPage];
		for (int i = 0; i < rows.Length; i++)
		{
			rows[i] = Scenes.Child(list, "Friend" + (i + 1));
			Scenes.Label(rows[i], "Label_Name");
		}
		return rows;
	}

	static List<string> RowNames(GameObject[] rows)
	{
		return rows.Select(r => r.transform.FindChild("Label_Name").GetComponent<UILabel>().text).ToList();
	}

	static SocialUIMgr social;

	// The hub's social screen, placed once per hub load (a second one would answer the same UI events).
	static SocialUIMgr SocialUI()
	{
		if (social == null)
		{
			social = PlaceSocialUI();
		}
		return social;
	}

	static SocialUIMgr PlaceSocialUI()
	{
		GameObject root = new GameObject("UI_Social");
		return Place<SocialUIMgr>(root, ui =>
		{
			Scenes.Child(root, "DefaultFBIcon").AddComponent<UITexture>();
			ui.FriendUI = Scenes.Child(root, "UI_Friend");
			ui.FriendList = Rows(ui.FriendUI);
			ui.FriendCountLabel = Scenes.Label(ui.FriendUI, "Label_FriendCount");
			Scenes.Label(ui.FriendUI, "FriendPageNumber");
			ui.VerfyUI = Scenes.Child(root, "UI_FriendVerify");
			ui.FriendVerifyList = Rows(ui.VerfyUI);
			Scenes.Label(ui.VerfyUI, "FriendVerifyPageNumber");
			ui.VerfyUI.AddComponent<FriendVerifyList>();
			ui.FriendUI.AddComponent<FriendDataList>();
			ui.FriendFunctionUI = Scenes.Child(root, "UI_FriendFunction");
			ui.FriendFunctionUI.AddComponent<UITexture>();
			ui.FriendVerfyUI = Scenes.Child(root, "UI_FriendVerifyFunction");
			ui.FriendVerfyUI.AddComponent<UITexture>();
			ui.FBRecommandUI = Scenes.Child(root, "UI_FBRecommand");
			ui.NewFriend = Scenes.Child(root, "NewFriend");
			ui.NewVerify = Scenes.Child(root, "NewVerify");
			ui.NewMail = Scenes.Child(root, "NewMail");
		});
	}

	// Captures the texts of the system messages the game opens until the returned id is cancelled.
	static int CaptureMessages(List<string> shown)
	{
		return Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Open_SystemMsg, (name, args) => shown.Add(args[0] as string));
	}

	// J18: the social screen lists player 10004's request; accepting it makes them friends, and an energy gift from the ranking row reaches the server.
	[Fact]
	public void FriendRequestAcceptedAndEnergyGiftSent()
	{
		EnterHub();
		FriendDataMgr friends = Singleton<FriendDataMgr>.instance();
		Assert.Contains(Asker, Server.FriendReqs);
		friends.GetAddFriendReqFromServer();
		Assert.True(Run(() => friends.GetAddFriendReqByIndex(0).Exists(f => f.ID == Asker)), "requests not loaded");
		SocialUIMgr ui = SocialUI();

		Tap("VerifyFriendListEnable");
		Assert.True(Run(() => RowNames(ui.FriendVerifyList).Contains(AskerName)), "request not listed");
		ui.FriendVerfyUI.SetActive(false);
		ui.VerfyUI.SendMessage("VerifyFriend", new object[] { (RowNames(ui.FriendVerifyList).IndexOf(AskerName) + 1).ToString() });
		Assert.True(Run(() => ui.FriendVerfyUI.activeSelf));
		Tap("AddVerifyFriend");
		Assert.True(Run(() => Server.Friends.Contains(Asker) && friends.GetFriendDataByFriendID(Asker) != null), "request not accepted");
		Assert.DoesNotContain(Asker, Server.FriendReqs);
		Tap("FriendListEnable");
		Assert.True(Run(() => RowNames(ui.FriendList).Contains(AskerName)), "friend not listed");

		int value = Server.FriendValue;
		GameObject row = new GameObject("FriendRank1");
		Scenes.Label(row, "Label_Name");
		Scenes.Label(row, "Label_PlayerScore");
		Scenes.Label(row, "Label_PlayerRank");
		Scenes.Child(row, "Player_Icon").AddComponent<UITexture>();
		GameObject button = Scenes.Child(row, "Friend_ButtonHandsel");
		button.AddComponent<UISlicedSprite>();
		button.AddComponent<Button_SendEnergy>();
		FriendRankUnit unit = row.AddComponent<FriendRankUnit>();
		unit.ID = Asker;
		unit.SetAddEnergy(true);
		button.SendMessage("OnClick");
		Assert.True(Run(() => friends.GetFriendDataByFriendID(Asker).IsSendEnergy), "energy gift not answered");
		Assert.Contains(Asker, Server.EnergyGiven);
		Assert.Equal(value + 10, Server.FriendValue);
		GameWorld.SyncAfterAMinute();
		Assert.True(Run(() => Singleton<PlayerInfo>.instance().FriendValue == Server.FriendValue), "friend value not read back");
		UnityEngine.Object.Destroy(row);
		GameWorld.DestroyDropsListeners(ui.gameObject, Const.Event_UI_Click_Event, Const.m_strEvent_CallBack_UpdateUI, Const.Event_Open_SystemMsg_Choice_Res, Const.Event_Device_Input);
	}

	// J18: a friend request to oneself (or with an ID that is no number) is refused before anything is sent; one to another player is sent.
	[Fact]
	public void FriendRequestToOneselfIsRefused()
	{
		EnterHub();
		FriendDataMgr friends = Singleton<FriendDataMgr>.instance();
		int self = Singleton<PlayerInfo>.instance().AccountID;
		Assert.Equal(Server.AccountID, self);
		GameObject root = new GameObject("UI_AddFriend");
		AddFriendController add = Place<AddFriendController>(root, a =>
		{
			a.RecommandBtn = Scenes.Child(root, "Button_Recommand");
			a.AddFriendLabel = Scenes.Label(root, "Label_EnterID");
		});
		List<string> shown = new List<string>();
		int capture = CaptureMessages(shown);
		try
		{
			add.AddFriendLabel.text = self.ToString();
			root.SendMessage("AddFriend");
			add.AddFriendLabel.text = "abc";
			root.SendMessage("AddFriend");
			GameWorld.Wait(1f);
			Assert.Equal(2, shown.Count);
			Assert.False(friends.NeedApplyFriendMap.ContainsKey(self));

			add.AddFriendLabel.text = Stranger.ToString();
			root.SendMessage("AddFriend");
			Assert.True(Run(() => Server.SentReqs.Contains(Stranger) && shown.Count == 3), "request not sent");
		}
		finally
		{
			Singleton<EventSystemMgr>.instance().CancelEvent(capture);
			UnityEngine.Object.Destroy(root);
		}
	}

	// J19: with no Facebook session the friend query asks the plugin to log in and waits; a pet post goes to the plugin and its
	// POFriendEnergy energy reward is paid by the server and read back; invitations are kept and paid.
	[Fact]
	public void FacebookCallsReachPluginAndRewardIsRequested()
	{
		EnterHub();
		FaceBookMgr fb = FaceBookMgr.instance();
		Assert.False(fb.FBLoginValid());
		SocialUIMgr ui = SocialUI();
		fb.WaitLoginFlag = false;
		ui.FBRecommandUI.SetActive(false);
		Tap("RecommandFriendEnable");
		Assert.True(Run(() => ui.FBRecommandUI.activeSelf), "recommend page not opened");
		Assert.True(fb.WaitLoginFlag);
		GameWorld.Wait(0.5f);
		Assert.True(fb.WaitLoginFlag);

		PlayerInfo info = Singleton<PlayerInfo>.instance();
		int reward = int.Parse(Config.instance().Get("POFriendEnergy"));
		int energy;
		lock (GameWorld.Server.Gate)
		{
			// Energy spent down to 10, so the reward fits under MaxEnergy.
			Server.Energy = 10;
			Server.EnergyTime = DateTime.Now;
			energy = Server.Energy;
		}
		info.PlayerEnerge = -1;
		try
		{
			fb.FBPostMessageAndLink("New pet!", string.Empty);
			Singleton<FriendDataMgr>.instance().FB_POEnergyToServer();
			Assert.True(Run(() => info.PlayerEnerge >= 0), "reward reply not followed by an energy sync");
			Assert.Equal(energy + reward, Server.Energy);
			Assert.Equal(Server.Energy, info.PlayerEnerge);
		}
		finally
		{
			info.PlayerEnerge = Server.Energy;
		}

		// Inviting two Facebook friends (the recommend page's push): kept by the server, each paying PushFriendsEnergy while
		// fewer than two invitations were made, as the page shows; the invitation count is read back.
		int pushes = Server.InstallPushes.Count;
		energy = Server.Energy;
		int sent = info.IsInstallPush;
		Singleton<FriendDataMgr>.instance().Net_QueryIntallPush(new List<string> { "fb-1", "fb-2" });
		Assert.True(Run(() => info.IsInstallPush == sent + 1 && info.PlayerEnerge == Server.Energy), "invitation not answered");
		Assert.Equal(new List<string> { "fb-1", "fb-2" }, Server.InstallPushes[pushes]);
		Assert.Equal(energy + (pushes < 2 ? 2 * int.Parse(Config.instance().Get("PushFriendsEnergy")) : 0), Server.Energy);
		info.IsInstallPush = -1;
		Singleton<FriendDataMgr>.instance().Net_QueryIntallPush();
		Assert.True(Run(() => info.IsInstallPush == Server.InstallPushes.Count), "invitation count not read back");
	}

	// J19: a won stage whose score passes a friend's: EndBattle ranks the player above them, BattleFinish offers the rank post,
	// and the player's "yes" hands it to the plugin (no session: it asks to log in) and the server pays POFriendEnergy friend
	// value, read back by the game.
	[Fact]
	public void StageWinPassingFriendOffersRankPostThatPays()
	{
		const int stage = 101;
		GameWorld.UseTeam(GameWorld.GivePet(GameWorld.FirstPetID, 10));
		lock (GameWorld.Server.Gate)
		{
			// A friend who scored 1 there, and a player who has not played it yet.
			Server.Friends.Add(Friend);
			Server.FindOther(Friend).StageScore[stage] = 1;
			Server.StageScore.Remove(stage);
		}
		BattleHost.Install();
		BattleTests.ChooseStage101().SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "NS01_01", 60f), "stage scene not loaded");
		MessageUIMgr messages = Singleton<MessageUIMgr>.instance();
		messages.ChoiceSystemKeyWord = string.Empty;
		BattleHost.Play(true);
		Assert.True(GameWorld.Run(() => messages.ChoiceSystemKeyWord == "BattleFB_RankPo", 60f), "rank post not offered");
		Dictionary<string, object> end = BattleInfoMgr.instance().BattleDropInfo;
		Assert.True(Server.StageScore[stage] > 1);
		Assert.True(Convert.ToInt32(end["DiffRank"]) > 0);
		Assert.Equal("關卡排行上升", GameObject.Find("MessageUIText").GetComponent<UILabel>().text);
		// The results page shows the friend in the place just below the player's: a cup for places 1 to 3, else the number.
		int place = Convert.ToInt32(end["Rank"]) + 1;
		int slot = Enumerable.Range(0, 3).First(i => GameObject.Find("FriendNameList" + i).GetComponent<UILabel>().text == Server.FindOther(Friend).Name);
		Assert.Equal(place <= 3 ? "Common_Friend_Lv00" + place : place.ToString("000"), place <= 3
			? GameObject.Find("CupImgList" + slot).GetComponent<UISprite>().spriteName : GameObject.Find("FriendRankList" + slot).GetComponent<UILabel>().text);

		int value = Server.FriendValue;
		int reward = int.Parse(Config.instance().Get("POFriendEnergy"));
		GameObject.Find("__LoadingMgr__").SendMessage("ChoiceYes");
		Assert.True(Run(() => Server.FriendValue == Math.Min(value + reward, int.Parse(Config.instance().Get("MaxFriendValue")))), "friend value reward not paid");
		GameWorld.EnterHub();
		Assert.True(Run(() => Singleton<PlayerInfo>.instance().FriendValue == Server.FriendValue), "friend value not read back");
	}

	// The mail of this type and value, the server's seeded one or (if a test took it) a new one.
	static MailRec EnsureMail(int type, string value, string title)
	{
		MailRec m = Server.Mails.Find(x => x.Type == type && x.Value == value);
		if (m == null)
		{
			m = new MailRec { MailID = Server.NextMailID++, Title = title, Type = type, Value = value };
			Server.Mails.Add(m);
		}
		GiftMgr gifts = Singleton<GiftMgr>.instance();
		gifts.ClearGift();
		gifts.GetAllGiftFromServer();
		Assert.True(Run(() => gifts.GetGiftList().Exists(g => g.GiftID == m.MailID)), "mail not loaded");
		return m;
	}

	static MailCell Cell(string title)
	{
		for (int i = 0; i < Singleton<GiftMgr>.instance().GetGiftList().Count; i++)
		{
			GameObject cell = GameObject.Find("Mail" + i);
			if (cell != null && cell.GetComponent<MailCell>().MailTittle.text == title)
			{
				return cell.GetComponent<MailCell>();
			}
		}
		return null;
	}

	// J20: the mailbox lists the server's two mails; taking them adds 1000 money and 10 gems on the server and in the game.
	// A pet draw ticket taken asks whether to go to the pet draw, and the player's yes walks the hub's path there.
	[Fact]
	public void MailGiftsTakenAndApplied()
	{
		EnterHub();
		MailRec moneyMail = EnsureMail(3, "1000", "Welcome");
		MailRec gemMail = EnsureMail(6, "199993;10", "Gift");
		MailRec ticketMail = EnsureMail(2, "100101", "Ticket");
		PlayerInfo info = Singleton<PlayerInfo>.instance();
		GiftMgr gifts = Singleton<GiftMgr>.instance();
		GameObject box = new GameObject("UI_Mail");
		GameObject holder = Scenes.Child(box, "MailList");
		Place<MailMgr>(holder, m =>
		{
			m.MailGrid = Scenes.Child(holder, "Grid");
			m.MailGrid.AddComponent<UIGrid>();
			m.TempleteMail = Scenes.Child(holder, "MailTemplete");
			m.TempleteMail.SetActive(false);
			m.TempleteMail.AddComponent<MailCell>().MailTittle = Scenes.Label(m.TempleteMail, "Label_Title");
		});
		Assert.NotNull(Cell(moneyMail.Title));
		Assert.NotNull(Cell(gemMail.Title));

		int money = Server.Money;
		int gem = Server.Gem;
		int clientMoney = info.PlayerGameMoney;
		int clientGem = info.PlayerGem;
		Cell(moneyMail.Title).SendMessage("TakeContent");
		Assert.True(Run(() => !gifts.GetGiftList().Exists(g => g.GiftID == moneyMail.MailID) && Cell(moneyMail.Title) == null), "money mail not taken");
		Assert.Equal(money + 1000, Server.Money);
		Assert.Equal(clientMoney + 1000, info.PlayerGameMoney);

		Cell(gemMail.Title).SendMessage("TakeContent");
		Assert.True(Run(() => !gifts.GetGiftList().Exists(g => g.GiftID == gemMail.MailID)), "gem mail not taken");
		Assert.Equal(gem + 10, Server.Gem);
		Assert.Equal(clientGem + 10, info.PlayerGem);
		Assert.DoesNotContain(Server.Mails, m => m.MailID == moneyMail.MailID || m.MailID == gemMail.MailID);

		// The hub's shop button opens the shop panel, whose pet draw button opens the pet draw.
		SystemMsgChoice choice = GameWorld.PlaceChoice();
		GameObject draw = new GameObject("PetRotateUI");
		draw.SetActive(false);
		GameObject shop = new GameObject("UI_Shop");
		shop.SetActive(false);
		shop.AddComponent<OnEnableAck>();
		Scenes.Child(shop, "Shop_Main_Petegg").AddComponent<ButtonActive>().ControlObject = draw;
		GameObject menu = new GameObject("ImageButton_Main_Rightmenu07");
		menu.AddComponent<ButtonActive>().ControlObject = shop;
		Cell(ticketMail.Title).SendMessage("TakeContent");
		string ask = string.Format(StringMap.instance().Get("Gift_Get_Pet_Ticket"), Singleton<ItemMgr>.instance().GetItemName(100101));
		Assert.True(Run(() => choice.UITextData.text == ask), "ticket choice not offered");
		choice.SendMessage("OnPressOK");
		Assert.True(Run(() => draw.activeSelf), "pet draw not opened");
		// The ticket leaves the backpack again (server and game), so a later draw is paid with gems.
		GameWorld.TakeItems(100101);
		Singleton<BackpackMgr>.instance().UpdateItemBackpack();
		Assert.True(Run(() => GameWorld.LoginQueueEmpty() && Singleton<BackpackMgr>.instance().GetItemBackpackListByItemID(100101).Count == 0),
			"ticket not taken out");
		foreach (GameObject go in new[] { box, choice.gameObject, draw, shop, menu })
		{
			UnityEngine.Object.Destroy(go);
		}
	}

	// J20: a mail taken twice (a second tap before the reply) pays once; the server refuses the second claim.
	[Fact]
	public void MailTakenTwiceIsRefused()
	{
		EnterHub();
		MailRec mail = EnsureMail(3, "1000", "Welcome");
		PlayerInfo info = Singleton<PlayerInfo>.instance();
		int money = Server.Money;
		int clientMoney = info.PlayerGameMoney;
		Singleton<GiftMgr>.instance().ReceiveGift(mail.MailID);
		Singleton<GiftMgr>.instance().ReceiveGift(mail.MailID);
		Assert.True(Run(() => !Singleton<GiftMgr>.instance().GetGiftList().Exists(g => g.GiftID == mail.MailID)), "mail not taken");
		GameWorld.Wait(1f);
		Assert.Equal(money + 1000, Server.Money);
		Assert.Equal(clientMoney + 1000, info.PlayerGameMoney);
	}

	// J20: a gift the GameTower platform holds for the player reaches the mailbox: the hub asks for it on the session's first
	// visit (FriendDataMgr), and its mail reload or the background sync brings it in.
	[Fact]
	public void GameTowerGiftReachesMailbox()
	{
		EnterHub();
		string title = "Tower " + Guid.NewGuid().ToString("N").Substring(0, 8);
		lock (GameWorld.Server.Gate)
		{
			Server.GameTowerGifts.Add(new MailRec { Title = title, Type = 6, Value = "100101;1" });
		}
		// A new session's first hub visit.
		Singleton<BackpackMgr>.instance().Main_Control_Time = 0;
		Singleton<SceneMgrEX>.instance().LoadLevel("sc001");
		Assert.True(Run(() => Application.loadedLevelName == "sc001" && Singleton<BackpackMgr>.instance().Main_Control_Time == 1
			&& GameWorld.LoginQueueEmpty() && Server.GameTowerGifts.Count == 0), "gift not asked for");
		GameWorld.SyncAfterAMinute();
		Assert.True(Run(() => Singleton<GiftMgr>.instance().GetGiftList().Exists(g => g.GiftTitle == title)), "gift not in the mailbox");
	}

	// J20: the GM bulletin shows the GM message the server holds for the arena, and the marquee plays the server's broadcast
	// and then its GM broadcast.
	[Fact]
	public void GMBulletinAndBroadcastShown()
	{
		EnterHub();
		string mark = Guid.NewGuid().ToString("N").Substring(0, 8);
		NewsState news = GameWorld.Server.News;
		lock (GameWorld.Server.Gate)
		{
			news.GMMessages.Add(new GMMessageRec { Type = (int)eBulletinType.Arena, Text = "Arena " + mark });
		}
		PlayerInfo info = Singleton<PlayerInfo>.instance();
		info.GetAllGMFromServer();
		Assert.True(Run(() => info.GetGMMsg((int)eBulletinType.Arena).Contains("Arena " + mark)), "GM messages not loaded");

		GameObject root = new GameObject("GMBulletin");
		GMBulletinAnyTime bulletin = Place<GMBulletinAnyTime>(root, g =>
		{
			g.GM_MessageObj = Scenes.Child(root, "UI_GMBulletin");
			Scenes.Label(g.GM_MessageObj, "Label_Title");
			g.GM_Message_Parent = Scenes.Child(g.GM_MessageObj, "MessagePanel");
			g.GM_Message_Parent.AddComponent<BoxCollider>();
			g.GM_Message = Scenes.Label(g.GM_Message_Parent, "Label_Message").gameObject;
			g.ScrollBar = Scenes.Child(g.GM_MessageObj, "ScrollBar");
			g.ScrollBar.AddComponent<UIScrollBar>();
			g.GM_MessageObj.SetActive(false);
		});
		Queue<eBulletinType> queue = new Queue<eBulletinType>();
		queue.Enqueue(eBulletinType.Arena);
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Show_GMMsg, queue);
		Assert.True(Run(() => bulletin.GM_MessageObj.activeSelf), "bulletin not opened");
		Assert.Contains("Arena " + mark, bulletin.GM_Message.GetComponent<UILabel>().text);
		Assert.Equal(StringMap.instance().Get("Default_Bulletin_Tittle"), bulletin.GM_MessageObj.transform.FindChild("Label_Title").GetComponent<UILabel>().text);
		UnityEngine.Object.Destroy(root);

		GameObject marquee = new GameObject("BroadCast");
		BroadCastUIMgr ui = Place<BroadCastUIMgr>(marquee, b =>
		{
			b.Marquee = Scenes.Child(marquee, "Marquee");
			b.Marquee.AddComponent<UILabel>().font = Scenes.Child(marquee, "Font").AddComponent<UIFont>();
			b.Marquee.AddComponent<TweenPosition>();
			b.Marquee2 = Scenes.Child(marquee, "Marquee2");
			b.Marquee2.AddComponent<UILabel>();
			b.Marquee2.AddComponent<TweenPosition>();
		});
		// The news arrives once the marquee is there (the game's background sync may fetch it before the calls below).
		lock (GameWorld.Server.Gate)
		{
			news.Broadcasts[news.Broadcasts.Count + 1] = "News " + mark;
			news.GMBroadcasts[news.GMBroadcasts.Count + 1] = new GMBroadcastRec { Msg = "GM " + mark, StartTime = DateTime.Now.AddMinutes(-1) };
		}
		Singleton<BoardCastMgr>.instance().BoardCast_GetMsgID();
		Assert.True(Run(() => ui.Marquee.GetComponent<UILabel>().text == "News " + mark), "broadcast not shown");
		Singleton<BoardCastMgr>.instance().BoardCast_GetGMMsgID();
		Assert.True(Run(() => ui.Marquee.GetComponent<UILabel>().text == "GM " + mark), "GM broadcast not shown");
		UnityEngine.Object.Destroy(marquee);
	}

	// Plays one arena challenge and leaves it (a lost PK), as J9's player does, and returns to the hub.
	static void PlayLostPK()
	{
		int played = Server.PKResults.Count;
		// The battle scene as the engine gives it; it is left once the team is in it.
		BattleHost.Install();
		PetTests.Challenge("Challenger", 0);
		new GameObject("Button_LeaveOK").AddComponent<BattleSettingLeaveOKBtn>().SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Server.PKResults.Count == played + 1 && Application.loadedLevelName == "sc001", 60f), "PK end not recorded");
		GameWorld.EnterHub();
	}

	static AwareUnit PlaceAward(int id)
	{
		GameObject row = new GameObject("Award" + id);
		row.AddComponent<BoxCollider>();
		GameObject button = Scenes.Child(row, "Button");
		AwareUnit unit = Place<AwareUnit>(button, u =>
		{
			u.Button = button.AddComponent<UISlicedSprite>();
			u.Msg = Scenes.Label(row, "Label_Msg");
			u.Received = Scenes.Label(row, "Label_Received");
		});
		unit.ID = id;
		return unit;
	}

	// J21: a played arena challenge reaches the "fights" award (Attainment 3, Total_Figth >= 1) while the level award (1) stays
	// out of reach; the hub offers it, claiming it marks it received and the server pays the table's award; a second claim
	// of the paid award is refused and pays nothing.
	[Fact]
	public void AchievementReachedByPlayingIsClaimedOnce()
	{
		EnterHub();
		PlayLostPK();
		PlayerAchieveData reached = Singleton<PlayerAchieveData>.instance();
		const int fights = 3;
		Assert.True(Run(() => reached.IsReached(fights)), "award not reached");
		Assert.True(Server.Level < 5);
		Assert.False(reached.IsReached(1));
		Dictionary<string, object> row = Singleton<AchievementMgr>.instance().GetGroupAchievementByID(fights);
		Assert.Equal("Total_Figth", row["Action"]);
		int award = (int)row["Award"];
		int count = Server.Items.Values.Count(i => i.ItemID == award);
		AwareUnit unit = PlaceAward(fights);
		BoxCollider button = unit.transform.parent.GetComponent<BoxCollider>();
		Assert.True(button.enabled);
		Assert.False(unit.Received.enabled);

		unit.SendMessage("ButtonClick");
		Assert.True(Run(() => Server.AchievementPaid.ContainsKey(fights) && reached.IsReceived(fights)), "award not claimed");
		Assert.Equal(count + (int)row["Number"], Server.Items.Values.Count(i => i.ItemID == award));
		Assert.True(unit.Received.enabled);
		Assert.False(button.enabled);

		bool refused = false;
		int listen = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.AchievementGift_Fail, (n, a) => refused = (int)a[0] == fights);
		Singleton<PataponNetwork>.instance().Net_GetAchievementGiftByAchieveID(fights);
		Assert.True(Run(() => refused), "second claim not refused");
		Singleton<EventSystemMgr>.instance().CancelEvent(listen);
		Assert.Equal(count + (int)row["Number"], Server.Items.Values.Count(i => i.ItemID == award));
		UnityEngine.Object.Destroy(unit.transform.parent.gameObject);
	}
}
