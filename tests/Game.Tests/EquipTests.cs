/*
 * Drives the equipment upgrade and sub-attribute reset flows against the in-process game server.
 * Helpers grant items straight into the server's PlayerState, Refresh makes the client re-request
 * its backpacks until they match the server, and EvolutionScreen builds the upgrade UI by hand so
 * the tests can tap its slots and buttons. Each test enters the hub, seeds items, money or gems on
 * the server, then checks that server state and client state (PlayerInfo, ItemDataMgr,
 * BackpackMgr) change together. Listeners and screens a test creates are removed in its finally
 * block so later tests do not see them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class EquipTests
{
	/// <summary>
	/// Read from the server on each access rather than cached, so a test always sees the player the
	/// server currently holds.
	/// </summary>
	static PlayerState P
	{
		get { return GameWorld.Server.Player; }
	}

	static PlayerInfo Info
	{
		get { return Singleton<PlayerInfo>.instance(); }
	}

	// An item the server grants the account (equipment at a strength level).
	static ulong Grant(int itemId, int strengthLV)
	{
		ItemRec item = new ItemRec();
		// NextDBID is post-incremented, so each grant gets a new dictionary key.
		item.DBID = P.NextDBID++;
		item.ItemID = itemId;
		item.StrengthLV = strengthLV;
		// Only the server knows the item now; the client learns of it through Refresh or a login
		// protocol request.
		P.Items[item.DBID] = item;
		return item.UID;
	}

	// The game's own backpack requests, until the client holds the server's items and levels.
	static void Refresh()
	{
		Singleton<BackpackMgr>.instance().UpdateItemBackpack();
		Singleton<BackpackMgr>.instance().UpdateEqBackpack();
		// The wait ends only when the login queue is empty and ItemDataMgr knows every server
		// item. A strength level changed on the server is also awaited, with a 10 s limit.
		Assert.True(GameWorld.Run(() => GameWorld.LoginQueueEmpty() && P.Items.Values.All(i =>
		{
			CItemData d = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(i.UID);
			// Non-equipment only has to exist on the client; strength levels are compared for
			// equipment alone.
			return d != null && (!i.IsEquip || Convert.ToInt32(d.Get("StrengthLV")) == i.StrengthLV);
		}), 10f), "backpack not refreshed");
	}

	// An EvoSlot with the sprites and label it fills.
	static EvoSlot Slot(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		EvoSlot slot = go.AddComponent<EvoSlot>();
		slot.ItemIcon = GameWorld.Ui<UISprite>("Icon", go);
		slot.ItemOutLine = GameWorld.Ui<UISprite>("OutLine", go);
		slot.NeedNumber = GameWorld.Ui<UILabel>("Number", go);
		return slot;
	}

	// The upgrade screen (EqEvolution) with its slot template, grid, scroll bar, button, the attribute panel
	// (EqEvoInfoUI: the objects it finds by name and its animations) and the material panel (EqEvoNeedUI).
	static EqEvolution EvolutionScreen()
	{
		GameObject go = new GameObject("UI_EqEvolution");
		// Built inactive so the components' Awake does not run until every field is wired and the
		// object is activated at the end.
		go.SetActive(false);
		GameObject info = Scenes.Child(go, "DynamicInfo");
		Slot("MainEvoEquip", info);
		GameWorld.Ui<UILabel>("Label_Choose_EvoEquip", info);
		GameWorld.Ui<UILabel>("Label_EvoMoneyCost", info);
		Scenes.Child(info, "GameMoneyIcon");
		EqEvoInfoUI infoUI = info.AddComponent<EqEvoInfoUI>();
		// Five animation children, Ani0 to Ani4.
		infoUI.AnimationList = Enumerable.Range(0, 5).Select(i => Scenes.Child(info, "Ani" + i)).ToArray();
		GameObject need = Scenes.Child(go, "NeedInfo");
		need.AddComponent<EqEvoNeedUI>().NeedItemSlot = new[] { Slot("Need0", need).gameObject, Slot("Need1", need).gameObject };
		EqEvolution evo = go.AddComponent<EqEvolution>();
		evo.Btn_Evolution = Scenes.Child(go, "Button_Evolution");
		evo.EquipGrid = GameWorld.Ui<UIGrid>("Grid", go).gameObject;
		evo.ItemIcon = Slot("EvoSlotTemplate", go).gameObject;
		evo.ScrollBarObj = GameWorld.Ui<UIScrollBar>("ScrollBar", go).gameObject;
		evo.DynamicInfoUI = info;
		evo.NeedItemInfoUI = need;
		go.SetActive(true);
		return evo;
	}

	// A tap on the grid slot that shows the item.
	static void Pick(EqEvolution evo, ulong uid)
	{
		// Finds the slot through its private SlotItemUID field. It waits 0.1 s so the tap takes
		// effect, and fails the test if no grid slot shows the item.
		foreach (EvoSlot slot in evo.EquipGrid.GetComponentsInChildren<EvoSlot>())
		{
			if ((ulong)GameWorld.Field(slot, "SlotItemUID") == uid)
			{
				slot.SendMessage("IconClick");
				GameWorld.Wait(0.1f);
				return;
			}
		}
		Assert.Fail("no slot shows " + uid);
	}

	// J12: EqEvolution feeds a piece strengthened to its Max_Lv to another such piece and turns it into its
	// Equip_Evolution_To for Equip_Evolution_Gold and the Equip_Evolution_Item material; a sacrifice below Max_Lv is refused.
	[Fact]
	public void StrengthenedEquipmentUpgradesIntoItsEvolution()
	{
		GameWorld.EnterHub();
		// Max level and gold cost come from the client's item tables, so the test follows data
		// changes.
		int max = Singleton<ItemMgr>.instance().GetStrengthMaxLevel(200001);
		int gold = Convert.ToInt32(Singleton<ItemMgr>.instance().Get(200001, "Equip_Evolution_Gold"));
		ulong main = Grant(200001, max);
		// One level short of max, so the first upgrade press must be refused.
		ulong fed = Grant(200001, max - 1);
		Grant(100201, 0);
		// Money is topped up only when short, and GetPlayerAttr is queued so the client's
		// PlayerGameMoney catches up before the wait below.
		if (P.Money < gold)
		{
			P.Money += gold;
			Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_Net_GetPlayerAttr);
		}
		Refresh();
		Assert.True(GameWorld.Run(() => Info.PlayerGameMoney == P.Money, 10f), "money not synced");
		List<string> shown = new List<string>();
		int listener = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Open_SystemMsg, (name, args) => shown.Add(args[0] as string));
		EqEvolution evo = EvolutionScreen();
		try
		{
			Pick(evo, main);
			Assert.Equal(gold.ToString(), GameObject.Find("Label_EvoMoneyCost").GetComponent<UILabel>().text);
			Pick(evo, fed);
			// An active button only means the screen took the sacrifice; the server has not been
			// asked yet.
			Assert.True(evo.Btn_Evolution.activeSelf, "sacrifice not taken");
			evo.SendMessage("PressEquipEvo");
			Assert.True(GameWorld.Run(() => shown.Contains(string.Format(StringMap.instance().Get("EquipEvo_LV_Error2"),
				Singleton<ItemMgr>.instance().GetColorItemName(200001), max)), 5f), "low sacrifice not refused");
			GameWorld.Wait(0.5f);
			// After the refusal the sacrifice must still be on the server, so nothing was
			// consumed.
			Assert.NotNull(P.FindItem(fed));

			// The level is raised on the server, and Refresh lets the client see it before the
			// second press.
			P.FindItem(fed).StrengthLV = max;
			Refresh();
			// Snapshot of the material count and money on both sides, to check the exact deltas
			// afterwards.
			int stones = P.Items.Values.Count(i => i.ItemID == 100201);
			int money = P.Money;
			int clientMoney = Info.PlayerGameMoney;
			// The evolved piece's UID is the old one shifted by the item-ID difference, e.g. main
			// + 1 for 200001 becoming 200002.
			ulong evolved = main - 200001 + 200002;
			evo.SendMessage("PressEquipEvo");
			Assert.True(GameWorld.Run(() => P.FindItem(evolved) != null && Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(evolved) != null, 10f), "not upgraded");
			Assert.Null(P.FindItem(fed));
			Assert.Equal(stones - 1, P.Items.Values.Count(i => i.ItemID == 100201));
			Assert.Equal(money - gold, P.Money);
			Assert.Equal(clientMoney - gold, Info.PlayerGameMoney);
			Assert.Equal(200002, Convert.ToInt32(Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(evolved).Get("ItemID")));
			Assert.DoesNotContain(Singleton<BackpackMgr>.instance().GetEqBackpackData(), d => d.GetItemUID() == fed);
		}
		finally
		{
			Singleton<EventSystemMgr>.instance().CancelEvent(listener);
			// Deactivating hides the screen from GameObject.Find, so a later test finds its own
			// Label_EvoMoneyCost.
			evo.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reads the client's AdditionValue as a string so it can be compared with the server's
	/// Addition.
	/// </summary>
	static string Addition(ulong uid)
	{
		return Convert.ToString(Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(uid).Get("AdditionValue"));
	}

	// J12: ItemDescUI's reset of a focused piece's sub-attributes: after the choice is confirmed the server rolls a new
	// Addition for Equip_ResetSub_Gem[Quality_Icon] gems; below quality 2 it is refused at once, without gems by the server.
	[Fact]
	public void ResetSubAttributesRollsNewAdditionForGems()
	{
		GameWorld.EnterHub();
		ulong low = Grant(200001, 0);
		ulong piece = Grant(200002, 0);
		Refresh();
		// The gem counts below are set relative to this index-2 cost. For example, with a cost of
		// 10 the test sets 9 gems, then 15, and ends with 5.
		int cost = Const.Equip_ResetSub_Gem[2];
		List<string> shown = new List<string>();
		List<string> replies = new List<string>();
		int listener = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Open_SystemMsg, (name, args) => shown.Add(args[0] as string));
		GameService.CompleteCallback reply = (code, result, state) => replies.Add(result.ToString());
		WebServices.Instance.mGameService.Equip_Reset_SubCompletedEX += reply;
		// The confirm dialog's text is how the test tells whether the reset asked for
		// confirmation.
		SystemMsgChoice choice = GameWorld.PlaceChoice();
		GameObject desc = new GameObject("ItemDescUI");
		desc.AddComponent<ItemDescUI>();
		GameWorld.Wait(0.1f);
		try
		{
			desc.SendMessage("SetItemUID", new object[] { low, true });
			desc.SendMessage("ResetAddition");
			string failure = StringMap.instance().Get("Shop_ChkEquip_Reset_Sub_Failure");
			Assert.NotEmpty(failure);
			Assert.True(GameWorld.Run(() => shown.Contains(failure), 5f), "low quality not refused");
			// The low-quality piece is refused before any confirmation, so the dialog text stays
			// empty.
			Assert.Equal(string.Empty, choice.UITextData.text);

			// One gem short: the server replies with -3002, and gems and Addition stay unchanged
			// on both sides.
			GameWorld.SetGems(cost - 1);
			desc.SendMessage("SetItemUID", new object[] { piece, true });
			desc.SendMessage("ResetAddition");
			string ask = string.Format(StringMap.instance().Get("Shop_ChkEquip_Reset_Sub"), cost);
			Assert.Contains(cost.ToString(), ask);
			Assert.True(GameWorld.Run(() => choice.UITextData.text == ask, 5f), "choice not shown");
			choice.SendMessage("OnPressOK");
			Assert.True(GameWorld.Run(() => replies.Count == 1, 10f), "no reply");
			Assert.Contains("-3002", replies[0]);
			Assert.Equal(cost - 1, P.Gem);
			Assert.Equal(cost - 1, Info.PlayerGem);
			Assert.Equal(string.Empty, P.FindItem(piece).Addition);

			GameWorld.SetGems(cost + 5);
			// Cleared so the wait detects a fresh prompt, since it repeats the same text.
			choice.UITextData.text = string.Empty;
			desc.SendMessage("ResetAddition");
			Assert.True(GameWorld.Run(() => choice.UITextData.text == ask, 5f), "choice not shown again");
			choice.SendMessage("OnPressOK");
			Assert.True(GameWorld.Run(() => replies.Count == 2 && Addition(piece) != string.Empty, 10f), "sub-attributes not reset");
			Assert.NotEqual(string.Empty, P.FindItem(piece).Addition);
			Assert.Equal(P.FindItem(piece).Addition, Addition(piece));
			// cost + 5 minus the cost leaves exactly 5 gems on the server and on the client.
			Assert.Equal(5, P.Gem);
			Assert.Equal(5, Info.PlayerGem);
			Assert.Equal(string.Empty, P.FindItem(low).Addition);
			GameWorld.DestroyDropsListeners(desc, Const.Event_Set_GameMoney, Const.Event_UpdateItemDesc, Const.Event_Open_SystemMsg_Choice_Res, Const.Event_ClearDescUI_Cache);
		}
		finally
		{
			Singleton<EventSystemMgr>.instance().CancelEvent(listener);
			WebServices.Instance.mGameService.Equip_Reset_SubCompletedEX -= reply;
			// Destroyed so later tests do not find this ItemDescUI or dialog by name.
			UnityEngine.Object.Destroy(desc);
			UnityEngine.Object.Destroy(choice.gameObject);
		}
	}
}
