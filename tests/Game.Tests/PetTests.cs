using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class PetTests
{
	// J9: the arena page shows the challengers (with their leaders), score, place, PK points and the revenge mail of the
	// player who beat the player; a challenge spends a point on the server and starts the pkScene battle, where the
	// opponent keeps attacking. A weak team challenging the strongest player is beaten and leaves; a strong team then
	// takes its revenge: it wins. After each fight the arena shows the server's score, lower after the loss and higher
	// after the win, the place no better or no worse, one more loss or win, and the revenge counted as fought and won.
	[Fact]
	public void ArenaShowsChallengersAndChallengeSpendsPKPoint()
	{
		GameWorld.EnterHub();
		PlayerState p = GameWorld.Server.Player;
		PKDataMgr pk = Singleton<PKDataMgr>.instance();
		p.PKPoint = Math.Max(p.PKPoint, 2);
		BattleHost.Install();
		GameObject arena = ShownArena();
		Assert.Equal(p.Others.Select(o => o.Name), pk.GetChallengeList().Select(c => c.PlayerName));
		Assert.Equal(p.Others.Select(o => o.PetID), pk.GetChallengeList().Select(c => c.LeaderPetID));
		OtherPlayer weakest = p.Others.OrderBy(o => o.PetLV).First();
		PKData mail = pk.GetRevengeList().Single();
		Assert.True(mail.AccountID == weakest.ID && !mail.IsWin && !mail.RevengeSuccess, "revenge mail not shown");
		int fought = pk.GetBattleCountData(eCoutCycle.Life, eBattleCountType.RevengeCount);
		int revenged = pk.GetBattleCountData(eCoutCycle.Life, eBattleCountType.RevengeSuccessCount);
		int lostToday = pk.GetBattleCountData(eCoutCycle.Today, eBattleCountType.LoseCount);
		for (int round = 0; round < 2; round++)
		{
			int score = int.Parse(Label(arena, "Label_PlayerScore").text);
			int place = int.Parse(Label(arena, "PlayerRankingText").text.TrimEnd('%'));
			string count = round == 0 ? "Label_LoseNum" : "Label_WinNum";
			int results = int.Parse(Label(arena, count).text);
			UnityEngine.Object.Destroy(arena);
			GameWorld.UseTeam(GameWorld.GivePet(GameWorld.FirstPetID, round == 0 ? 1 : 10));
			if (round == 0)
			{
				Challenge("Challenger", p.Others.IndexOf(p.Others.OrderBy(o => o.PetLV).Last()));
			}
			else
			{
				Challenge("Revenge", 0);
			}
			Hits hits = new GameObject("Hits").AddComponent<Hits>();
			BattleHost.Play(true);
			Assert.True(hits.Count > 1, "the opponent hit " + hits.Count + " times in round " + round);
			if (round == 0)
			{
				// The team is beaten: once the game offers to continue, the player leaves from the defeat page.
				Assert.Equal(0, BattleInfoMgr.instance().IsWin);
				Assert.True(GameWorld.Run(() => BattleContinueUI.instance.MainUI.activeSelf, 5f), "continue not offered");
				new GameObject("Button_Leave").AddComponent<BattleDeadClickBtn>().SendMessage("OnClick");
				Assert.True(GameWorld.Run(() => p.PKResults.Count(r => !r.Win) == results + 1 && Application.loadedLevelName == "sc001", 60f), "PK loss not recorded");
			}
			else
			{
				Assert.Equal(1, BattleInfoMgr.instance().IsWin);
				Assert.True(GameWorld.Run(() => p.PKResults.Count(r => r.Win) == results + 1 && Application.loadedLevelName == "BattleFinish", 60f), "PK win not recorded");
			}
			GameWorld.EnterHub();
			arena = ShownArena();
			int shown = int.Parse(Label(arena, "Label_PlayerScore").text);
			int now = int.Parse(Label(arena, "PlayerRankingText").text.TrimEnd('%'));
			Assert.True(round == 0 ? shown < score && now >= place : shown > score && now <= place, "score or place moved the wrong way");
			Assert.Equal((results + 1).ToString(), Label(arena, count).text);
		}
		// The loss counts today and over two weeks too; no earlier day was played, so no last round rank.
		Assert.Equal(lostToday + 1, pk.GetBattleCountData(eCoutCycle.Today, eBattleCountType.LoseCount));
		Assert.Equal(pk.GetBattleCountData(eCoutCycle.Today, eBattleCountType.LoseCount), pk.GetBattleCountData(eCoutCycle.TwoWeek, eBattleCountType.LoseCount));
		Assert.Equal(ePKRank.NoJoin, pk.LastRoundRank);
		Assert.Equal(fought + 1, pk.GetBattleCountData(eCoutCycle.Life, eBattleCountType.RevengeCount));
		Assert.Equal(revenged + 1, pk.GetBattleCountData(eCoutCycle.Life, eBattleCountType.RevengeSuccessCount));
		Assert.True(pk.GetRevengeList().Single().RevengeSuccess, "revenge not shown as done");
		UnityEngine.Object.Destroy(arena);
	}

	// The arena page once it shows the server's score and PK points, the challengers with their leaders, and the PK points
	// as stars.
	static GameObject ShownArena()
	{
		PlayerState p = GameWorld.Server.Player;
		PKDataMgr pk = Singleton<PKDataMgr>.instance();
		GameObject arena = PlaceArena();
		Assert.True(GameWorld.Run(() => Label(arena, "Label_PlayerScore").text == p.PKScore.ToString() && pk.PKPoint == p.PKPoint
			&& pk.GetChallengeList().Count == p.Others.Count && pk.GetChallengeList().All(c => c.LeaderPetID != 0), 30f), "arena data not shown");
		Assert.Equal(p.PKPoint, Enumerable.Range(0, pk.MAX_PKPOINT).Count(i => arena.transform.FindChild("Star" + i).GetComponent<UISprite>().enabled));
		return arena;
	}

	// The player's challenge from the arena (the row of the list's entry, its revenge button on a revenge mail), then the
	// team page's start: the PK point is spent and the pkScene battle starts, with the player's team in it.
	internal static void Challenge(string list, int index)
	{
		PlayerState p = GameWorld.Server.Player;
		GameObject arena = ShownArena();
		GameObject team = new GameObject("UI_ArenaTeam");
		team.SetActive(false);
		team.AddComponent<Button_PKStart>();
		EnemyUnit enemy = PlaceEnemyRow(team, arena, list, index);
		PKData target = list == "Revenge" ? Singleton<PKDataMgr>.instance().GetRevengeList()[index] : Singleton<PKDataMgr>.instance().GetChallengeList()[index];
		Assert.Equal(target.PlayerName, Label(enemy.transform.parent.gameObject, "Name").text);
		enemy.gameObject.SendMessage(list == "Revenge" ? "ButtonClick" : "OnClick");
		Assert.Equal(target.AccountID, ProcessingInfo.instance.PK_AccountID);
		Assert.True(team.activeSelf && !arena.activeSelf, "team page not opened");
		int points = p.PKPoint;
		team.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Application.loadedLevelName == "pkScene" && GameWorld.TeamSpawned(), 60f), "PK battle not started");
		Assert.Equal(points - 1, p.PKPoint);
		UnityEngine.Object.Destroy(arena);
	}

	// What the battle shows of the opponent's attacks: each one that hits lowers the team's HP bar.
	class Hits : MonoBehaviour
	{
		public int Count;
		float last;

		void Update()
		{
			if (BattleUIObj.mInstance == null)
			{
				return;
			}
			float now = BattleUIObj.mInstance.BloodSprite.fillAmount;
			Count += now < last ? 1 : 0;
			last = now;
		}
	}

	// J9 rule: with no PK point left a challenge is refused: the buy-points prompt opens and the team page does not.
	[Fact]
	public void ChallengeWithoutPKPointsAsksToBuyPoints()
	{
		GameWorld.EnterHub();
		PlayerState p = GameWorld.Server.Player;
		int saved = p.PKPoint;
		p.PKPoint = 0;
		p.PKRecoverTime = DateTime.Now;
		try
		{
			GameObject arena = PlaceArena();
			Assert.True(GameWorld.Run(() => Label(arena, "Label_PlayerScore").text == p.PKScore.ToString() && Singleton<PKDataMgr>.instance().PKPoint == 0, 30f), "arena data not shown");
			SystemMsgChoice choice = GameWorld.PlaceChoice();
			GameObject team = new GameObject("UI_ArenaTeam");
			team.SetActive(false);
			EnemyUnit enemy = PlaceEnemyRow(team, arena);
			ProcessingInfo.instance.PK_AccountID = 0;
			enemy.gameObject.SendMessage("OnClick");
			string ask = string.Format(StringMap.instance().Get("Shop_ChkBuy_AreanStar"), Config.instance().Get("AreanStarGem"));
			Assert.True(GameWorld.Run(() => choice.gameObject.activeSelf && choice.UITextData.text == ask, 5f), "buy prompt not shown");
			Assert.True(arena.activeSelf && !team.activeSelf);
			Assert.Equal(0, ProcessingInfo.instance.PK_AccountID);
			GameWorld.DestroyDropsListeners(arena, Const.Event_PKData_Ready);
			UnityEngine.Object.Destroy(choice.gameObject);
		}
		finally
		{
			p.PKPoint = saved;
		}
	}

	// J10: a member picked on the team page and saved is stored on the server and in PetTeamManager; the leader button
	// makes that member the leader.
	[Fact]
	public void SavedTeamMemberAndLeaderAreStoredOnServer()
	{
		int uid = GameWorld.GivePet(501, 1);
		PlayerState p = GameWorld.Server.Player;
		int team = Singleton<PlayerInfo>.instance().TeamID;
		Assert.True(GameWorld.TeamPets(team).Contains(0), "team already full");
		object mgr = GameWorld.PetTeam;
		mgr.GetType().GetField("TempTeamID").SetValue(mgr, team);
		GameObject cost = new GameObject("Label_Cost_ChangeMember");
		cost.AddComponent<UILabel>();
		PetList list = PlacePetList("TeamGrid", PetUnitType.Team, null);
		Unit(list, uid).SendMessage("OnClick");
		new GameObject("Button_SaveTeam").AddComponent<Button_SaveTeam>().SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => p.Teams[team].Pets.Contains(uid) && GameWorld.TeamPets(team).Contains(uid), 10f), "team not saved");
		int slot = Array.IndexOf(p.Teams[team].Pets, uid);
		Assert.Equal(slot, GameWorld.TeamPets(team).IndexOf(uid));

		GameObject page = new GameObject("LeaderPage");
		GameObject members = GameWorld.Ui<CenterChildIndex>("TeamMembers", page).gameObject;
		members.GetComponent<CenterChildIndex>().Index = team;
		GameObject member = GameWorld.Ui<PetUnit_Team>("Member", members).gameObject;
		member.GetComponent<PetUnit_Team>().MemberIndex = slot;
		GameObject captain = GameWorld.Ui<UISprite>("Sprite_OKCaptain", member).gameObject;
		captain.SetActive(false);
		GameWorld.Ui<Button_Leader>("Button_Leader", member).SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => p.Teams[team].Leader == slot + 1 && (int)GameWorld.Field(GameWorld.TeamOf(team), "LeaderIndex") == slot && captain.activeSelf, 10f), "leader not set");
		UnityEngine.Object.Destroy(list.transform.parent.gameObject);
		UnityEngine.Object.Destroy(cost);
		UnityEngine.Object.Destroy(page);
	}

	// J10: the team page (StageConfigPage on UI_TeamAttack) shows each team's pets; with no friend helper chosen its friend
	// slot (slot 3) shows the empty icon and the page goes on to the stage's enemy count.
	[Fact]
	public void TeamPageShowsTeamsAndEmptyFriendSlot()
	{
		GameWorld.EnterHub();
		object mgr = GameWorld.PetTeam;
		Assert.Equal(0, ((PetData)GameWorld.Field(mgr, "FriendPet")).ID);
		ProcessingInfo.instance.Type = 0;
		ProcessingInfo.instance.SceneID = 101;
		// The partner page, which the equipment slots look up.
		GameObject partner = GameWorld.Ui<PartnerPage>("UI_Partner").gameObject;
		GameObject page = new GameObject("UI_TeamAttack");
		page.SetActive(false);
		GameWorld.Ui<UILabel>("Label_Stage_Title", page);
		foreach (string name in new[] { "Label_Used_Pet_LV_Friend", "Label_NoFriendData", "Label_LevelNumber_Check" })
		{
			GameWorld.Ui<UILabel>(name, page);
		}
		GameWorld.Ui<UISprite>("Sprite_Quality_TeamAttack", page);
		GameWorld.Ui<PetIconPress>("SlicedSprite_Used_Pet_Friend", page).gameObject.AddComponent<UISlicedSprite>();
		Scenes.Child(page, "Sprite_Main_FriendDirectionR");
		Scenes.Child(page, "Sprite_Main_FriendDirectionL");
		PlaceEquipUnit(page, "EquipUnit0");
		PlaceEquipUnit(page, "EquipUnit1");
		for (int i = 0; i < Const.Team_Number; i++)
		{
			GameObject team = Scenes.Child(page, "LevelTeam" + i);
			for (int j = 0; j < Const.Pet_In_Team_Number; j++)
			{
				GameWorld.Ui<PetIconPress>("SlicedSprite_Used_Pet" + j, team).gameObject.AddComponent<UISlicedSprite>();
				GameWorld.Ui<UILabel>("Label_Used_Pet_LV" + j, team);
				GameWorld.Ui<UISprite>("Sprite_Quality" + j, team);
				PlaceEquipUnit(team, "EquipUnit0_" + j);
				PlaceEquipUnit(team, "EquipUnit1_" + j);
			}
		}
		for (int i = 0; i < Const.Friend_Rank_Num; i++)
		{
			GameObject row = Scenes.Child(page, "FriendRank_Unit" + i);
			foreach (string name in new[] { "Label_Name", "Label_PlayerScore", "Label_PlayerRank" })
			{
				GameWorld.Ui<UILabel>(name, row);
			}
			GameWorld.Ui<UISlicedSprite>("Friend_ButtonHandsel", row);
			GameWorld.Ui<UITexture>("Player_Icon", row);
			row.AddComponent<FriendRankUnit>();
		}
		page.AddComponent<StageConfigPage>();
		page.SetActive(true);
		try
		{
			Assert.Equal("Icon_Normal", page.transform.FindChild("SlicedSprite_Used_Pet_Friend").GetComponent<UISlicedSprite>().spriteName);
			int first = GameWorld.TeamPets(0)[0];
			Assert.Equal(EntityManager.Instance.PetTable.ReadField_AsString("Icon", GameWorld.PetDict()[first].ID),
				page.transform.FindChild("LevelTeam0/SlicedSprite_Used_Pet0").GetComponent<UISlicedSprite>().spriteName);
			Assert.EndsWith(new StaticTable("Normal_Stage_Son").ReadField_AsInt("Normal_Stage_Many", 101).ToString(), page.transform.FindChild("Label_LevelNumber_Check").GetComponent<UILabel>().text);
		}
		finally
		{
			UnityEngine.Object.Destroy(page);
			UnityEngine.Object.Destroy(partner);
		}
	}

	static void PlaceEquipUnit(GameObject parent, string name)
	{
		GameObject unit = Scenes.Child(parent, name);
		unit.AddComponent<UISlicedSprite>();
		unit.AddComponent<EquipUnit>();
	}

	// J11: the sell page sells a picked pet: the server drops it and pays its Pet_Value, the game removes it and adds the
	// money; a pet in a team cannot be picked, and a pick left on a closed page is not sold.
	[Fact]
	public void SellPageSellsPickedPetButNotTeamMember()
	{
		int uid = GameWorld.GivePet(503, 1);
		int kept = GameWorld.GivePet(503, 1);
		PlayerState p = GameWorld.Server.Player;
		int member = GameWorld.TeamPets(Singleton<PlayerInfo>.instance().TeamID).First(id => id != 0);
		// A page closed with a pick on it sells nothing when a later page's sale is confirmed.
		GameObject closed = PlaceSellPage(out PetList closedList);
		Unit(closedList, kept).SendMessage("OnClick");
		GameWorld.DestroyDropsListeners(closed, Const.Event_UpdatePetUnit, Const.Event_RemovePetUnit, Const.Event_Update_Equip);
		GameWorld.Wait(0.1f);
		GameObject page = PlaceSellPage(out PetList list);
		SellPage sell = page.GetComponent<SellPage>();
		SystemMsgChoice choice = GameWorld.PlaceChoice();

		Unit(list, member).SendMessage("OnClick");
		Unit(list, uid).SendMessage("OnClick");
		Assert.Equal(new List<int> { uid }, sell.SellPetIDlist);
		int money = Singleton<PlayerInfo>.instance().PlayerGameMoney;
		int serverMoney = p.Money;
		int value = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Value", 503);
		new GameObject("Button_SellPet").AddComponent<Button_SellPet>().SendMessage("OnClick");
		string ask = string.Format(StringMap.instance().Get("Pet_Translate_Money"), 1, value);
		Assert.Contains(value.ToString(), ask);
		Assert.True(GameWorld.Run(() => choice.gameObject.activeSelf && choice.UITextData.text == ask, 5f), "sell prompt not shown");
		choice.SendMessage("OnPressOK");
		Assert.True(GameWorld.Run(() => !p.Pets.ContainsKey(uid) && !GameWorld.PetDict().ContainsKey(uid)
			&& Singleton<PlayerInfo>.instance().PlayerGameMoney == money + value, 10f), "pet not sold");
		Assert.Equal(serverMoney + value, p.Money);
		Assert.True(p.Pets.ContainsKey(member) && GameWorld.PetDict().ContainsKey(member));
		Assert.True(p.Pets.ContainsKey(kept) && GameWorld.PetDict().ContainsKey(kept), "closed page's pick sold");
		UnityEngine.Object.Destroy(page);
		UnityEngine.Object.Destroy(choice.gameObject);
	}

	// J11: the sell page turns a picked pet into a reset pill (the Item of Item_Profession 10 + Pet_star), free as the game
	// shows it; the partner page's reset button then spends that pill on another pet of the same star for new elements.
	[Fact]
	public void ReplacedPetBecomesResetPillThatResetsElements()
	{
		int uid = GameWorld.GivePet(503, 1);
		int other = GameWorld.GivePet(501, 1);
		PlayerState p = GameWorld.Server.Player;
		int pill = EntityManager.Instance.ItemTable.GetRowKeys().First(i => EntityManager.Instance.ItemTable.ReadField_AsInt("Item_Profession", i)
			== 10 + EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", 503));
		int pills = p.Items.Values.Count(i => i.ItemID == pill);
		int money = p.Money;
		GameObject page = PlaceSellPage(out PetList list);
		SystemMsgChoice choice = GameWorld.PlaceChoice();
		// The hub's backpack marker drives the backpack refreshes the game asks for.
		GameObject marker = new GameObject("BackpackNew");
		marker.SetActive(false);
		marker.AddComponent<BackpackNew>().Target = new GameObject("NewMark");
		marker.SetActive(true);

		Unit(list, uid).SendMessage("OnClick");
		GameWorld.Ui<Button_ReplacePet>("Button_ReplacePet", page).SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => choice.gameObject.activeSelf, 5f), "replace prompt not shown");
		choice.SendMessage("OnPressOK");
		Assert.True(GameWorld.Run(() => !p.Pets.ContainsKey(uid) && !GameWorld.PetDict().ContainsKey(uid)
			&& Singleton<BackpackMgr>.instance().GetItemBackpackData().Count(d => (int)d.Get("ItemID") == pill) == pills + 1, 10f), "pet not turned into a pill");
		Assert.Equal(pills + 1, p.Items.Values.Count(i => i.ItemID == pill));
		Assert.Equal(money, p.Money);

		ProcessingInfo.instance.PetUID = other;
		GameObject reset = new GameObject("Button_ReplaceElement");
		reset.AddComponent<Button_ReplaceElement>().SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => p.Items.Values.Count(i => i.ItemID == pill) == pills
			&& Enumerable.Range(0, 4).All(i => (int)GameWorld.PetDict()[other].petElementInfo[i] == p.Pets[other].Skill[i]), 10f), "pill not used for new elements");

		// With no pill left the reset is offered for gems; without gems the server refuses it and the player reads its ErrorMap text.
		GameWorld.SetGems(0);
		reset.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => choice.gameObject.activeSelf, 5f), "gem reset not offered");
		choice.SendMessage("OnPressOK");
		Assert.True(GameWorld.Run(() => GameObject.Find("MessageUITitle") != null
			&& GameObject.Find("MessageUITitle").GetComponent<UILabel>().text == ErrorMap.instance().Get("Gem_Not_Enough"), 10f), "refusal not shown");
		UnityEngine.Object.Destroy(reset);
		UnityEngine.Object.Destroy(page);
		UnityEngine.Object.Destroy(marker);
		UnityEngine.Object.Destroy(choice.gameObject);
	}

	// J11: evolving a pet at Max_Lv is refused without its Evolution_Need materials; with them the server turns 501 into
	// 511 and takes the materials and the price, and the game shows the new id and money.
	[Fact]
	public void EvolutionNeedsMaterialsThenTurnsPetIntoEvolutionId()
	{
		int uid = GameWorld.GivePet(501, 10);
		PlayerState p = GameWorld.Server.Player;
		SetItems(100011, 100012);
		EnsureMoney(3000);
		ProcessingInfo.instance.PetUID = uid;
		GameObject page = PlaceEvolutionPage();
		GameObject start = GameObject.Find("Button_StartCvolution");
		Assert.False(EvolutionPage.instance.ItemEnought);
		start.SendMessage("OnClick");
		GameWorld.Wait(0.5f);
		Assert.Equal(501, p.Pets[uid].PetID);

		SetItems(100011, 100011, 100012);
		page.SetActive(false);
		page.SetActive(true);
		Assert.True(EvolutionPage.instance.ItemEnought && EvolutionPage.instance.MoneyEnought);
		int money = Singleton<PlayerInfo>.instance().PlayerGameMoney;
		int serverMoney = p.Money;
		start.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => p.Pets[uid].PetID == 511 && GameWorld.PetDict()[uid].ID == 511
			&& Singleton<PlayerInfo>.instance().PlayerGameMoney == money - 2700, 10f), "pet not evolved");
		Assert.Equal(serverMoney - 2700, p.Money);
		Assert.DoesNotContain(p.Items.Values, i => i.ItemID == 100011 || i.ItemID == 100012);
		UnityEngine.Object.Destroy(page);
	}

	// J11: feeding materials on the composite page: with none chosen nothing is sent and Pet_No_Item is shown; with two chosen the server takes
	// them, raises the pet's level and exp as the tables give, and charges Lvup_Gold per item, as the game shows.
	[Fact]
	public void CompositeFeedsChosenMaterialsToRaisePetLevel()
	{
		int uid = GameWorld.GivePet(501, 1);
		PlayerState p = GameWorld.Server.Player;
		SetItems(100002, 100002);
		EnsureMoney(1000);
		ProcessingInfo.instance.PetUID = uid;
		GameObject page = PlaceCompositePage();
		GameObject start = GameObject.Find("Button_Start_Composite");
		List<string> shown = new List<string>();
		int listener = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Open_SystemMsg, (name, args) => shown.Add(args[0] as string));
		start.SendMessage("OnClick");
		GameWorld.Wait(0.5f);
		Singleton<EventSystemMgr>.instance().CancelEvent(listener);
		Assert.Equal(2, p.Items.Values.Count(i => i.ItemID == 100002));
		Assert.NotEmpty(StringMap.instance().Get("Pet_No_Item"));
		Assert.Equal(new[] { StringMap.instance().Get("Pet_No_Item") }, shown);

		Transform grid = GameObject.Find("CompositeGrid").transform;
		for (int i = 0; i < grid.childCount; i++)
		{
			GameObject icon = grid.GetChild(i).FindChild("ItemIcon").gameObject;
			if (icon.activeInHierarchy && icon.GetComponent<ItemIconUnit>().ItemID == 100002)
			{
				icon.SendMessage("OnClick");
			}
		}
		int money = Singleton<PlayerInfo>.instance().PlayerGameMoney;
		int serverMoney = p.Money;
		start.SendMessage("OnClick");
		// 2 x 100 exp x 1.5 (any job) = 300 from LV1: 50+75+100 to LV4, 75 into LV4; price 2 x Lvup_Gold(1) = 200.
		Assert.True(GameWorld.Run(() => p.Pets[uid].LV == 4 && GameWorld.PetDict()[uid].LV == 4
			&& Singleton<PlayerInfo>.instance().PlayerGameMoney == money - 200, 10f), "pet not fed");
		Assert.Equal(75, p.Pets[uid].Exp);
		Assert.Equal(75, GameWorld.PetDict()[uid].Exp);
		Assert.Equal(serverMoney - 200, p.Money);
		Assert.DoesNotContain(p.Items.Values, i => i.ItemID == 100002);
		GameWorld.DestroyDropsListeners(page, Const.Event_Receive_NetWork, Const.Event_Server_Updated_ItemBackpack, Const.Event_Open_SystemMsg_Choice_Res);
	}

	#region helpers

	static UILabel Label(GameObject parent, string name)
	{
		return parent.transform.FindChild(name).GetComponent<UILabel>();
	}

	// Setup: exactly these materials of their kinds on the server, loaded by the game's backpack request and counted.
	static void SetItems(params int[] ids)
	{
		PlayerState p = GameWorld.Server.Player;
		foreach (ItemRec old in p.Items.Values.Where(i => ids.Contains(i.ItemID)).ToList())
		{
			p.RemoveItem(old.UID);
		}
		foreach (int id in ids)
		{
			ItemRec item = new ItemRec();
			item.DBID = p.NextDBID++;
			item.ItemID = id;
			p.Items[item.DBID] = item;
		}
		Singleton<BackpackMgr>.instance().UpdateItemBackpack();
		Assert.True(GameWorld.Run(() => GameWorld.LoginQueueEmpty() && Singleton<BackpackMgr>.instance().GetItemBackpackData().Count(d => ids.Contains((int)d.Get("ItemID"))) == ids.Length, 10f), "items not loaded");
		GameWorld.PetTeam.GetType().GetMethod("UpdateItemCount").Invoke(GameWorld.PetTeam, null);
	}

	// Setup: enough money on the server, loaded by the game's attribute request.
	static void EnsureMoney(int money)
	{
		PlayerState p = GameWorld.Server.Player;
		if (p.Money < money)
		{
			p.Money = money;
		}
		Singleton<PataponNetwork>.instance().Net_GetPlayerAttr();
		Assert.True(GameWorld.Run(() => Singleton<PlayerInfo>.instance().PlayerGameMoney == p.Money, 10f), "money not loaded");
	}

	internal static GameObject PlaceArena()
	{
		GameObject arena = new GameObject("UI_Arena");
		arena.SetActive(false);
		arena.AddComponent<Arena_Page>();
		GameWorld.Ui<UISprite>("PlayerRanking", arena);
		foreach (string name in new[] { "PlayerRankingText", "Label_PlayerScore", "Label_WinNum", "Label_LoseNum" })
		{
			GameWorld.Ui<UILabel>(name, arena);
		}
		for (int i = 0; i < Singleton<PKDataMgr>.instance().MAX_PKPOINT; i++)
		{
			GameWorld.Ui<UISprite>("Star" + i, arena);
		}
		arena.SetActive(true);
		return arena;
	}

	// One row of the list ("Challenger" or "Revenge") showing its entry index; tapping it (or its revenge button) opens
	// the team page and closes the arena.
	internal static EnemyUnit PlaceEnemyRow(GameObject teamPage, GameObject arena, string list = "Challenger", int index = 0)
	{
		GameObject row = new GameObject("Row");
		foreach (string name in new[] { "Name", "LVNum", "RankingText", "StarNum", "ScoreNum" })
		{
			GameWorld.Ui<UILabel>(name, row);
		}
		foreach (string name in new[] { "Ranking", "PetIcon", "PetQuality" })
		{
			GameWorld.Ui<UISprite>(name, row);
		}
		new GameObject("Button_Revenge").transform.parent = row.transform;
		EnemyUnit enemy = GameWorld.Ui<EnemyUnit>("Enemy", row);
		enemy.PlayerIcon_UI = GameWorld.Ui<UITexture>("PlayerIcon", row);
		enemy.Revenged = GameWorld.Ui<UILabel>("Revenged", row);
		Button_Return back = enemy.gameObject.AddComponent<Button_Return>();
		back.OpenObj = teamPage;
		back.CloseObj = arena;
		ProcessingInfo.instance.Arena_ListType = list;
		enemy.ID = index;
		return enemy;
	}

	// The sell page (UI_PartnerSell) with its message box and its sell list, shown.
	static GameObject PlaceSellPage(out PetList list)
	{
		GameObject page = new GameObject("UI_PartnerSell");
		page.SetActive(false);
		GameWorld.Ui<UISprite>("UI_List_Box", page);
		page.AddComponent<SellPage>();
		list = PlacePetList("SellGrid", PetUnitType.Sell, page);
		page.SetActive(true);
		return page;
	}

	// A pet list (UIGrid) under a draggable panel with a scroll bar, filled from a pet card prefab.
	static PetList PlacePetList(string name, PetUnitType type, GameObject parent)
	{
		UIDraggablePanel panel = GameWorld.Ui<UIDraggablePanel>(name + "Panel", parent);
		panel.verticalScrollBar = GameWorld.Ui<UIScrollBar>("Scroll Bar", panel.gameObject);
		GameObject unit = new GameObject("PetUnit");
		unit.SetActive(false);
		foreach (string label in new[] { "Label_PartnerName", "Label_LVNum", "Label_Cost", "Label_Star", "Label_State" })
		{
			GameWorld.Ui<UILabel>(label, unit);
		}
		foreach (string sprite in new[] { "Sprite_Job", "Sprite Quality", "Sprite_Star" })
		{
			GameWorld.Ui<UISprite>(sprite, unit);
		}
		GameWorld.Ui<UISlicedSprite>("SlicedSprite_Common_Main_Menubg02", unit).gameObject.AddComponent<PetIconPress>();
		new GameObject("Equip_Unit0").transform.parent = unit.transform;
		new GameObject("Equip_Unit1").transform.parent = unit.transform;
		unit.AddComponent<PetUnit>();
		GameObject grid = new GameObject(name);
		grid.transform.parent = panel.transform;
		grid.SetActive(false);
		grid.AddComponent<UIGrid>();
		PetList list = grid.AddComponent<PetList>();
		list.PetUnit_Prefab = unit;
		list.UnitType = type;
		grid.SetActive(true);
		return list;
	}

	static GameObject Unit(PetList list, int uid)
	{
		for (int i = 0; i < list.transform.childCount; i++)
		{
			GameObject go = list.transform.GetChild(i).gameObject;
			if (go.GetComponent<PetUnit>().UID == uid)
			{
				return go;
			}
		}
		return null;
	}

	static GameObject PlaceEvolutionPage()
	{
		GameObject page = new GameObject("UI_PartnerEvolution1");
		page.SetActive(false);
		EvolutionPage evolution = page.AddComponent<EvolutionPage>();
		evolution.ShowPage = new GameObject("EvolutionShow");
		GameWorld.Ui<UILabel>("Label_MoneyCost", page);
		for (int i = 0; i < Const.MaxEvolutionNum; i++)
		{
			GameObject slot = new GameObject("EvolutionSlot" + i);
			slot.transform.parent = page.transform;
			GameWorld.Ui<UISprite>("ItemQuality", slot);
			GameWorld.Ui<UISlicedSprite>("Icon_Evolution" + i, slot).gameObject.AddComponent<ItemIconUnit>();
			GameWorld.Ui<UILabel>("Label_Evolution_Num" + i, page);
		}
		GameWorld.Ui<Button_StartEvolution>("Button_StartCvolution", page);
		page.SetActive(true);
		return page;
	}

	internal static GameObject PlaceCompositePage()
	{
		GameObject page = new GameObject("UI_PartnerComposite1");
		page.SetActive(false);
		page.AddComponent<CompositePage>().ShowPage = new GameObject("CompositeShow");
		foreach (string name in new[] { "Name", "LV", "ToLV", "ToLVMax", "HP", "ToHP", "ExtendHP", "Heal", "ToHeal", "ExtendHeal",
			"Damage", "ToDamage", "ExtendDamage", "Defense", "ToDefense", "ExtendDefense", "Exp" })
		{
			GameWorld.Ui<UILabel>("Label_Composite_" + name, page);
		}
		GameWorld.Ui<UILabel>("Label_MoneyCost", page);
		GameWorld.Ui<UIFilledSprite>("Sprite_Composite_Exp", page);
		GameWorld.Ui<UIFilledSprite>("Sprite_Composite_AddExp", page);
		GameWorld.Ui<UISlicedSprite>("Label_Composite_Icon", page);
		GameWorld.Ui<UISprite>("Sprite_Composite_Quality", page);
		GameWorld.Ui<UISprite>("Sprite_Composite_Job", page);
		for (int i = 0; i < Const.Max_Star_Num; i++)
		{
			new GameObject("Sprite_Composite_Star" + i).transform.parent = page.transform;
		}
		for (int i = 0; i < Const.MaxCompositeNum; i++)
		{
			ItemIcon(page, "Icon_Composite_" + i);
		}
		GameObject icon = ItemIcon(null, "ItemIconUnit");
		icon.SetActive(false);
		GameWorld.Ui<UISprite>("ItemStar", icon);
		GameWorld.Ui<UILabel>("Lable_LV", icon);
		new GameObject("Lable_Extra").transform.parent = icon.transform;
		ItemList list = GameWorld.Ui<ItemList>("CompositeGrid", page);
		list.gameObject.AddComponent<UIGrid>();
		list.Type = ItemType.Item;
		list.ItemIcon = icon;
		GameWorld.Ui<Button_StartComposite>("Button_Start_Composite", page).MainPage = page;
		page.SetActive(true);
		return page;
	}

	// An item icon: ItemIcon (ItemIconUnit) beside its ItemQuality frame.
	static GameObject ItemIcon(GameObject parent, string name)
	{
		GameObject slot = new GameObject(name);
		if (parent != null)
		{
			slot.transform.parent = parent.transform;
		}
		GameWorld.Ui<UISprite>("ItemQuality", slot);
		GameWorld.Ui<UISlicedSprite>("ItemIcon", slot).gameObject.AddComponent<ItemIconUnit>();
		return slot;
	}

	#endregion
}
