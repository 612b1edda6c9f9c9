using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class ItemTests
{
	/// <summary>
	/// The server's player record, read directly; most checks compare it with the client's copy.
	/// </summary>
	static PlayerState P
	{
		get { return GameWorld.Server.Player; }
	}

	/// <summary>
	/// The client's player record, which changes only once a server reply has been handled.
	/// </summary>
	static PlayerInfo Info
	{
		get { return Singleton<PlayerInfo>.instance(); }
	}

	// The hub's message window (SystemMsgModify) and choice window (SystemMsgChoice), with the fields they use.
	static SystemMsgModify msg;
	static SystemMsgChoice choice;

	/// <summary>
	/// The windows live in statics and are built only on the first call, so every test shares them;
	/// their texts are cleared on each call so that a wait cannot match a message left over from an
	/// earlier test.
	/// </summary>
	static void InHub()
	{
		GameWorld.EnterHub();
		if (msg == null)
		{
			GameObject m = new GameObject("SystemMsg");
			// The window stays inactive while its fields are set, so its Awake and OnEnable run
			// with the labels and buttons already in place.
			m.SetActive(false);
			msg = m.AddComponent<SystemMsgModify>();
			msg.UITextData = GameWorld.Ui<UILabel>("Text", m);
			msg.UITextTital = GameWorld.Ui<UILabel>("Title", m);
			msg.UIButtonYes = GameWorld.Ui<UIButton>("Yes", m);
			msg.UIButtonNo = GameWorld.Ui<UIButton>("No", m);
			msg.UIButtonOnlyYes = GameWorld.Ui<UIButton>("OnlyYes", m);
			m.SetActive(true);
			GameObject c = new GameObject("SystemMsgChoice");
			c.SetActive(false);
			choice = c.AddComponent<SystemMsgChoice>();
			choice.UITextData = GameWorld.Ui<UILabel>("Text", c);
			choice.UIButtonYes = GameWorld.Ui<UIButton>("Yes", c);
			choice.UIButtonNo = GameWorld.Ui<UIButton>("No", c);
			choice.UIButtonOnlyYes = GameWorld.Ui<UIButton>("OnlyYes", c);
			choice.UIBackground = GameWorld.Ui<UISprite>("Background", c);
			c.SetActive(true);
			// Drives the backpack refreshes the game asks for (BackpackMgr.UpdateBackpack).
			GameObject n = new GameObject("BackpackNew");
			n.SetActive(false);
			n.AddComponent<BackpackNew>().Target = new GameObject("NewMark");
			n.SetActive(true);
		}
		msg.UITextData.text = string.Empty;
		choice.UITextData.text = string.Empty;
	}

	// A tap on Yes in the choice window.
	static void Confirm(string shown)
	{
		// Waits for the exact text, then clears it so a later Confirm that expects the same text
		// cannot pass on this stale one; OnPressOK then answers Yes.
		Assert.True(GameWorld.Run(() => choice.UITextData.text == shown, 10f), "choice not shown: " + shown + " / " + choice.UITextData.text);
		choice.UITextData.text = string.Empty;
		choice.SendMessage("OnPressOK");
	}

	static void Tap(string eventName)
	{
		// A throwaway button whose ClickEvent raises the named event, as a tap on a shop button
		// does; Destroy removes it after the frame.
		GameObject go = new GameObject("Button_" + eventName);
		go.AddComponent<ClickEvent>().EventName = eventName;
		go.SendMessage("OnClick");
		UnityEngine.Object.Destroy(go);
	}

	static void SetEnergy(int energy)
	{
		P.Energy = energy;
		// Resetting EnergyTime makes the server count its regeneration from now, so the level set
		// here is the one read back.
		P.EnergyTime = DateTime.Now;
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.Net_SyncServerEnergy);
		// Waits until the client's energy equals the value set on the server.
		Assert.True(GameWorld.Run(() => Info.PlayerEnerge == energy, 10f), "energy not synced");
	}

	// Items the server grants the account (no shop sells them), then the game's own backpack refresh.
	static List<ulong> Give(params int[] itemIds)
	{
		List<ulong> uids = new List<ulong>();
		foreach (int id in itemIds)
		{
			ItemRec item = new ItemRec();
			// DBIDs come from the server's counter, so each call adds new records and never
			// overwrites earlier ones; the returned UIDs follow the order of itemIds.
			item.DBID = P.NextDBID++;
			item.ItemID = id;
			P.Items[item.DBID] = item;
			uids.Add(item.UID);
		}
		Refresh();
		return uids;
	}

	static void Refresh()
	{
		// The game's own backpack request; the wait ends only when the client's item and equipment
		// UIDs, as a set, equal the server's and no login protocol is still queued.
		Singleton<BackpackMgr>.instance().UpdateBackpack();
		Assert.True(GameWorld.Run(() => BackpackUids().SetEquals(P.Items.Values.Select(i => i.UID)) && GameWorld.LoginQueueEmpty(), 10f),
			"backpack not refreshed");
	}

	static HashSet<ulong> BackpackUids()
	{
		BackpackMgr b = Singleton<BackpackMgr>.instance();
		// Item and equipment backpacks together, because Refresh compares them with every server
		// item of either kind.
		return new HashSet<ulong>(b.GetItemBackpackData().Concat(b.GetEqBackpackData()).Select(d => d.GetItemUID()));
	}

	static int Count(int itemId)
	{
		// Counts on the server, so it does not wait for any client refresh.
		return P.Items.Values.Count(i => i.ItemID == itemId);
	}

	// J14: shop buttons (ClickEvent -> BuyMgr) buy item backpack space and energy, BuyGem turns gems into money.
	[Fact]
	public void ShopBuysBackpackSpaceEnergyAndMoney()
	{
		InHub();
		GameWorld.SetGems(100);
		int size = Info.ItemBackpackSize;
		int serverSize = P.ItemBackpackSize;
		Tap("BuyItemBackpack");
		// The confirmation formats 5 slots for 5 gems; after it, 100 gems become 95 and both
		// backpack sizes grow by 5.
		Confirm(string.Format(StringMap.instance().Get("Shop_ChkBuy_ItemBackPack"), 5, 5));
		Assert.True(GameWorld.Run(() => Info.ItemBackpackSize == size + 5, 10f), "item backpack not grown");
		Assert.Equal(serverSize + 5, P.ItemBackpackSize);
		Assert.Equal(95, P.Gem);

		// Energy starts at 10 so the purchase has room to raise it: it ends at 50, and gems fall
		// by 5 more, from 95 to 90.
		SetEnergy(10);
		Tap("BuyEnerge");
		Confirm(string.Format(StringMap.instance().Get("Shop_ChkBuy_Energy"), 5));
		Assert.True(GameWorld.Run(() => Info.PlayerEnerge == 50 && Info.PlayerGem == 90, 10f), "energy not bought");
		Assert.Equal(90, P.Gem);
		Assert.Equal(50, P.Energy);
		// The purchase also shows the full-energy message in the message window.
		Assert.Equal("能量己全部恢復", msg.UITextData.text);

		int money = Info.PlayerGameMoney;
		int serverMoney = P.Money;
		GameObject buy = new GameObject("BuyGem");
		// GemNumber 10 is traded for 20000 game money: gems fall from 90 to 80 on both server and
		// client.
		buy.AddComponent<BuyGem>().GemNumber = 10;
		buy.SendMessage("OnClick");
		Confirm("確定花費10靈石購買遊戲幣x20000?!");
		Assert.True(GameWorld.Run(() => Info.PlayerGameMoney == money + 20000, 10f), "gems not changed to money");
		Assert.Equal(serverMoney + 20000, P.Money);
		Assert.Equal(80, P.Gem);
		Assert.Equal(80, Info.PlayerGem);
	}

	// J14/J15: without gems a purchase is refused (nothing bought, the message offers the gem shop), and the offer
	// ("GemNotEnough" -> "BuyStone") opens the purchase web, which the stand-in answers unpaid: no gems arrive.
	[Fact]
	public void ShopRefusesWithoutGemsAndOffersGemShop()
	{
		InHub();
		GameWorld.SetGems(0);
		int size = P.ItemBackpackSize;
		int opened = MuseStandIn.MusePlatform.PurchaseWindowOpened;
		Tap("BuyItemBackpack");
		Confirm(string.Format(StringMap.instance().Get("Shop_ChkBuy_ItemBackPack"), 5, 5));
		// The second window is the gem shortage message; answering Yes leads to the gem shop.
		Confirm(ErrorMap.instance().Get("Gem_Not_Enough"));
		Assert.True(GameWorld.Run(() => MuseStandIn.MusePlatform.PurchaseWindowOpened == opened + 1, 10f), "gem shop not opened");
		// A second of frames gives any stray reply time to land before the checks confirm that
		// nothing was bought.
		GameWorld.Wait(1f);
		Assert.Equal(size, P.ItemBackpackSize);
		Assert.Equal(0, P.Gem);
		Assert.Equal(0, Info.PlayerGem);
		// Restores the gems, since other tests in the class expect a funded account.
		GameWorld.SetGems(100);
	}

	// The gacha machine as the shop holds it: GemRotateInit, a FunctionUpWard child, the UseHappyRotate button below.
	static UseHappyRotate Machine(string type)
	{
		GameObject root = new GameObject(type + "RotateUI");
		// Built inactive so GemRotateInit sees StartBtn when it wakes; the Wait below lets the
		// components start before the button is used.
		root.SetActive(false);
		GemRotateInit init = root.AddComponent<GemRotateInit>();
		init.StartBtn = GameWorld.Ui<TweenPosition>("StartBtn", root).gameObject;
		GameObject upward = GameWorld.Ui<FunctionUpWard>("Anim", root).gameObject;
		// The button sits two levels below the root (root, Anim, button), which is why the tests
		// reach the root through transform.parent.parent.
		UseHappyRotate button = GameWorld.Ui<UseHappyRotate>("Button_Rotate", upward);
		button.HappyRotateType = type;
		root.SetActive(true);
		GameWorld.Wait(0.1f);
		return button;
	}

	// J16: a pet draw and an equipment draw paid with gems add a new pet and a new piece of equipment.
	[Fact]
	public void GachaDrawsAddPetAndEquipment()
	{
		InHub();
		GameWorld.SetGems(100);
		int pets = P.Pets.Count;
		UseHappyRotate pet = Machine("Pet");
		pet.SendMessage("OnClick");
		// The client must also hold the pet with the highest DBID in its pet dictionary.
		Assert.True(GameWorld.Run(() => P.Pets.Count == pets + 1 && GameWorld.PetDict().ContainsKey(P.Pets.Keys.Max()), 10f), "no pet drawn");
		// With 100 gems to start, a pet draw leaves 75, and the equipment draw below leaves 50.
		Assert.True(GameWorld.Run(() => Info.PlayerGem == 75, 10f), "gems not synced after pet draw");
		Assert.Equal(75, P.Gem);

		int equips = P.Items.Values.Count(i => i.IsEquip);
		UseHappyRotate eq = Machine("Eq");
		eq.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => P.Items.Values.Count(i => i.IsEquip) == equips + 1, 10f), "no equipment drawn");
		Assert.True(GameWorld.Run(() => Singleton<BackpackMgr>.instance().GetEqBackpackSize() == equips + 1 && Info.PlayerGem == 50, 10f), "equipment not in backpack");
		Assert.Equal(50, P.Gem);
		// Turns both machines off so they stop reacting once this test is over.
		pet.transform.parent.parent.gameObject.SetActive(false);
		eq.transform.parent.parent.gameObject.SetActive(false);
	}

	// J16: a ticket in the backpack is offered first and pays for the draw; without gems or tickets the draw is refused.
	[Fact]
	public void GachaUsesTicketFirstAndRefusesWithoutGems()
	{
		InHub();
		GameWorld.SetGems(0);
		// Gems are 0, so the only way to pay for the draw is the ticket given here.
		Give(100101);
		int tickets = Count(100101);
		int pets = P.Pets.Count;
		UseHappyRotate button = Machine("Pet");
		button.SendMessage("OnClick");
		// The offer names the ticket's item name and a count of 1.
		Confirm(string.Format(StringMap.instance().Get("Rotate_Use_Item"), Singleton<ItemMgr>.instance().GetItemName(100101), 1));
		// A draw paid with the ticket adds one pet and removes exactly one ticket.
		Assert.True(GameWorld.Run(() => P.Pets.Count == pets + 1 && Count(100101) == tickets - 1, 10f), "ticket draw failed");
		Refresh();

		// With every ticket gone and 0 gems, the next tap can only be refused.
		GameWorld.TakeItems(100101);
		Refresh();
		button.SendMessage("OnClick");
		Confirm(StringMap.instance().Get("Shop_NoGem_GoTo_IAP"));
		GameWorld.Wait(1f);
		// Still pets + 1: the refused draw added nothing.
		Assert.Equal(pets + 1, P.Pets.Count);
		Assert.Equal(0, P.Gem);
		// Destroying the machine must remove its listener for the choice window's answer.
		GameWorld.DestroyDropsListeners(button.transform.parent.parent.gameObject, Const.Event_Open_SystemMsg_Choice_Res);
		GameWorld.SetGems(100);
	}

	// The exchange screen's list (ItemChangeTargetList) with the parts it reads: offer units, material list, button.
	static ItemChangeTargetList exchange;

	/// <summary>
	/// Returns the screen built on an earlier call while the stored reference still compares as
	/// non-null.
	/// </summary>
	static ItemChangeTargetList ExchangeScreen()
	{
		if (exchange != null)
		{
			return exchange;
		}
		GameObject page = new GameObject("UI_ItemChange");
		GameObject unit = new GameObject("TargetUnit");
		ItemListUnit ilu = unit.AddComponent<ItemListUnit>();
		ilu.Num_UI = GameWorld.Ui<UILabel>("Label_Num", unit);
		GameWorld.Ui<UISprite>("Sprite Quality", unit);
		GameWorld.Ui<UISlicedSprite>("SlicedSprite_Icon", unit);
		GameWorld.Ui<UILabel>("Label_StarNum", unit);
		GameWorld.Ui<UISprite>("Sprite Star", unit);
		GameWorld.Ui<UISlicedSprite>("Flash", unit).gameObject.AddComponent<UISpriteAnimation>();
		GameObject material = new GameObject("ItemUnit");
		// The material template stays inactive, as a prefab would.
		material.SetActive(false);
		material.AddComponent<TweenPosition>();
		material.AddComponent<TweenScale>();
		material.AddComponent<TweenAlpha>();
		GameWorld.Ui<UILabel>("Lable_Num", material);

		GameObject go = new GameObject("TargetList");
		go.transform.parent = page.transform;
		// The list stays inactive until all its references are set, so its start-up code finds
		// them.
		go.SetActive(false);
		go.AddComponent<UIGrid>();
		ItemChangeTargetList list = go.AddComponent<ItemChangeTargetList>();
		list.BackGround = GameWorld.Ui<UISlicedSprite>("BackGround", page);
		list.Selected = GameWorld.Ui<UISprite>("Selected", page);
		list.Money = GameWorld.Ui<UILabel>("Money", page);
		list.Remain_Times = GameWorld.Ui<UILabel>("Remain_Times", page);
		list.Count_Down = GameWorld.Ui<UILabel>("Count_Down", page);
		list.TargetUnit = unit;
		list.ScrollBar = GameWorld.Ui<UIScrollBar>("ScrollBar", page);
		list.SourceList = GameWorld.Ui<ItemChangeSourceList>("SourceList", page);
		list.SourceList.ItemUnit = material;
		list.Button = GameWorld.Ui<Button_ExchangeStart>("Button_ExchangeStart", page);
		go.SetActive(true);
		exchange = list;
		return list;
	}

	static void Pick(ItemChangeTargetList list, int exchangeId)
	{
		// Shows the page that holds the exchange: 1 for time-limited exchanges, 0 for the others.
		list.UpdateList(Singleton<ExchangeMgr>.instance().GetExchangeData(exchangeId).HasTimeLimit() ? 1 : 0);
		int target = Singleton<ExchangeMgr>.instance().GetExchangeData(exchangeId).TargetItemInfo.ItemID;
		for (int i = 0; i < list.transform.GetChildCount(); i++)
		{
			// Taps each entry whose item matches the exchange's target, e.g. 100002 for exchange
			// 1.
			if (list.transform.GetChild(i).GetComponent<ItemListUnit>().ID == target)
			{
				list.transform.GetChild(i).SendMessage("OnClick");
			}
		}
	}

	// J17: the permanent exchange trades three 100001 and 100 money for one 100002 and counts down its rest; with two
	// 100001 the game itself refuses it and sends nothing.
	[Fact]
	public void ExchangeTradesItemsAndCountsRest()
	{
		InHub();
		// Takes every 100001 away first, so the account holds exactly the two given next, one
		// short of the three the trade needs.
		GameWorld.TakeItems(100001);
		Give(100001, 100001);
		ItemChangeTargetList list = ExchangeScreen();
		// Waits until the game has read its remaining exchange counts, which the label checks
		// below rely on.
		Assert.True(GameWorld.Run(() => Singleton<PlayerExchangeData>.instance().ChkTimeStamp(), 10f), "rest counts not read");
		Pick(list, 1);
		int rest = Singleton<PlayerExchangeData>.instance().GetRestExchangeTime(1);
		Assert.Equal(rest.ToString(), list.Remain_Times.text);
		string refusal = StringMap.instance().Get("Exchange_No_Item");
		Assert.NotEmpty(refusal);
		// Selecting the exchange already stored the refusal in the button, before any tap.
		Assert.Equal(refusal, list.Button.Msg);
		msg.UITextData.text = string.Empty;
		list.Button.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => msg.UITextData.text == refusal, 5f), "refusal not shown");
		GameWorld.Wait(1f);
		// Nothing was sent: the two items and the remaining count are unchanged.
		Assert.Equal(2, Count(100001));
		Assert.Equal(rest, Singleton<PlayerExchangeData>.instance().GetRestExchangeTime(1));

		// The third 100001 meets the cost, so the button's stored message is now empty.
		Give(100001);
		Pick(list, 1);
		Assert.Equal(string.Empty, list.Button.Msg);
		int have = Count(100001);
		int got = Count(100002);
		int money = P.Money;
		list.Button.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => Count(100002) == got + 1, 10f), "nothing traded");
		// Three 100001 and 100 money are spent for one 100002, and the remaining count and its
		// label drop by one.
		Assert.Equal(have - 3, Count(100001));
		Assert.Equal(money - 100, P.Money);
		Assert.True(GameWorld.Run(() => Singleton<PlayerExchangeData>.instance().GetRestExchangeTime(1) == rest - 1
			&& list.Remain_Times.text == (rest - 1).ToString(), 10f), "rest not counted");
		// Destroying the screen must remove each of its three listeners.
		GameWorld.DestroyDropsListeners(list.transform.parent.gameObject, Const.Event_Server_Updated_ItemBackpack, Const.Event_Exchange_Finish, Const.Event_Exchange_Info_Updated);
	}

	// J17: the closed exchange is not offered; a time-windowed one is offered in its window and refused outside it.
	[Fact]
	public void ExchangeRefusedOutsideItsWindow()
	{
		InHub();
		// Exchange 3 yields no data at all, while exchange 2 is in the time-limited list.
		Assert.Null(Singleton<ExchangeMgr>.instance().GetExchangeData(3));
		Assert.Contains(2, Singleton<ExchangeMgr>.instance().GetTimeLimitExchange());
		ExchangeData windowed = Singleton<ExchangeMgr>.instance().GetExchangeData(2);
		DateTime end = windowed.EndTime;
		try
		{
			// The ExchangeData object is shared with ExchangeMgr, so moving its end an hour back
			// closes the window for the game; finally puts it back for the other tests.
			windowed.EndTime = DateTime.Now.AddHours(-1);
			Assert.DoesNotContain(2, Singleton<ExchangeMgr>.instance().GetTimeLimitExchange());
			Give(100201, 100201, 100201, 100201, 100201, 100011);
			int stones = Count(100201);
			ItemChangeTargetList list = ExchangeScreen();
			// Selects exchange 2 directly, because the closed window keeps it out of the list.
			list.UpdateSource(2);
			Assert.Equal(StringMap.instance().Get("Exchange_TimeOut"), list.Button.Msg);
			int used = P.ExchangeUsed.ContainsKey(2) ? P.ExchangeUsed[2] : 0;
			list.Button.SendMessage("OnClick");
			Assert.True(GameWorld.Run(() => msg.UITextData.text == StringMap.instance().Get("Exchange_TimeOut"), 5f), "refusal not shown");
			GameWorld.Wait(1f);
			// Neither the server's use count for exchange 2 nor the items change after the
			// refusal.
			Assert.Equal(used, P.ExchangeUsed.ContainsKey(2) ? P.ExchangeUsed[2] : 0);
			Assert.Equal(stones, Count(100201));
			}
		finally
		{
			windowed.EndTime = end;
		}
	}

	// The backpack screen (BackPackController) and a slot panel with the slot template and labels it looks up.
	static BackPackController Backpack()
	{
		GameObject go = new GameObject("UI_BackPack");
		// Inactive until the buttons and labels are set.
		go.SetActive(false);
		BackPackController c = go.AddComponent<BackPackController>();
		c.ItemSellBtn = new GameObject("Button_ItemSell");
		c.EqSellBtn = new GameObject("Button_EqSell");
		c.EqingBtn = new GameObject("Button_Eqing");
		c.BackBtn = new GameObject("Button_Back");
		c.NewItem = new GameObject("NewItem");
		c.NewEq = new GameObject("NewEq");
		c.TittleLabel = GameWorld.Ui<UILabel>("Label_Tittle", go);
		c.ItemNumberLabel = GameWorld.Ui<UILabel>("Label_ItemNumber", go);
		go.SetActive(true);
		return c;
	}

	static GameObject Panel<T>(string name, string template) where T : MonoBehaviour
	{
		foreach (string label in new[] { "Template_Label", "Template_Label2" })
		{
			// The shared labels and the slot template are created only when no object of that name
			// is found, so a second panel reuses those of the first.
			if (GameObject.Find(label) == null)
			{
				GameWorld.Ui<UILabel>(label);
			}
		}
		if (GameObject.Find(template) == null)
		{
			ItemSlot slot = GameWorld.Ui<ItemSlot>(template);
			slot.gameObject.AddComponent<UISlicedSprite>();
			GameWorld.Ui<UISprite>("ItemIcon", slot.gameObject);
		}
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T panel = go.AddComponent<T>();
		GameObject grid = GameWorld.Ui<UIGrid>("Grid", go).gameObject;
		// T is tested at run time; the cast through object is needed because T is only known to be
		// a MonoBehaviour, and a T of any other kind would fail the ItemBackpackSlot cast.
		if (panel is EqBackpackSlot)
		{
			((EqBackpackSlot)(object)panel).EquipmentGrid = grid;
			((EqBackpackSlot)(object)panel).BackpackLabel = GameWorld.Ui<UILabel>("BackpackLabel", go).gameObject;
		}
		else
		{
			((ItemBackpackSlot)(object)panel).ItemGrid = grid;
		}
		go.SetActive(true);
		// Returns the grid, since the slots appear under it.
		return grid;
	}

	// A tap on the slot that shows the item.
	static void PickSlot(GameObject grid, ulong uid)
	{
		for (int i = 0; i < grid.transform.GetChildCount(); i++)
		{
			// Slots are grandchildren of the grid: one holder per cell, with the slot inside it;
			// the first matching slot is tapped.
			Transform holder = grid.transform.GetChild(i);
			for (int j = 0; j < holder.GetChildCount(); j++)
			{
				ItemSlot slot = holder.GetChild(j).GetComponent<ItemSlot>();
				if (slot != null && slot.GetSlotUID() == uid)
				{
					slot.SendMessage("OnClick");
					return;
				}
			}
		}
		Assert.Fail("no slot shows " + uid);
	}

	// J13: in the sell modes the tapped slots' items are sold, and tapped equipment is broken down into millstones.
	[Fact]
	public void BackpackSellsPickedItemsAndBreaksDownEquipment()
	{
		InHub();
		List<ulong> items = Give(100002, 100002, 200001);
		BackPackController backpack = Backpack();
		GameObject props = Panel<ItemBackpackSlot>("UI_BackpackPropsSell", "UI_BackpackProps_Slot_Template");
		// Opens the backpack in item sell mode; the mode arrives as the first string of the array.
		backpack.SendMessage("BackPackOpen", new string[] { "PropSell" });
		PickSlot(props, items[0]);
		// The tap only marks the item: SellItemList holds exactly the first UID, and the second
		// 100002 stays unsold.
		Assert.Equal(new List<ulong> { items[0] }, Singleton<BackpackMgr>.instance().SellItemList);
		int price = Singleton<ItemMgr>.instance().GetItemPrice(100002);
		Assert.True(price > 0);
		int money = P.Money;
		Tap("SellItems");
		// The confirmation names 1 item and its price; the server's money then rises by exactly
		// that price.
		Confirm(string.Format(StringMap.instance().Get("Equip_Sell"), 1, price));
		Assert.True(GameWorld.Run(() => !BackpackUids().Contains(items[0]) && GameWorld.LoginQueueEmpty(), 10f), "sold item still in the backpack");
		Assert.Null(P.FindItem(items[0]));
		Assert.NotNull(P.FindItem(items[1]));
		Assert.Equal(money + price, P.Money);
		// A minute on, the hub's background sync reads the money back.
		GameWorld.SyncAfterAMinute();
		Assert.True(GameWorld.Run(() => Info.PlayerGameMoney == P.Money, 10f), "money not read back");
		GameWorld.DestroyDropsListeners(props.transform.parent.gameObject, Const.m_strEvent_Update_Item_Backpack_Size, Const.m_strEvent_Slot_LockSelf);

		int stones = Count(100201);
		GameObject equips = Panel<EqBackpackSlot>("UI_BackpackEquipmentSell", "UI_EqBackpackProps_Slot_Template");
		backpack.SendMessage("BackPackOpen", new string[] { "EquipSell" });
		// items[2] is the 200001 equipment; breaking it down yields one 100201.
		PickSlot(equips, items[2]);
		Tap("EqTrans");
		Confirm(string.Format(StringMap.instance().Get("Equip_Translate"), 1, Singleton<ItemMgr>.instance().GetItemName(100201)));
		Assert.True(GameWorld.Run(() => !BackpackUids().Contains(items[2]), 10f), "equipment not broken down");
		Assert.Null(P.FindItem(items[2]));
		Assert.Equal(stones + 1, Count(100201));
		// Brings the client backpack back in line with the server before the panel is destroyed.
		Refresh();
		GameWorld.DestroyDropsListeners(equips.transform.parent.gameObject, Const.m_strEvent_Update_Eq_Backpack_Size, Const.m_strEvent_Slot_LockSelf, Const.Event_Update_Equip);
		backpack.gameObject.SetActive(false);
	}

	// The strengthening screen (EqStrength) with the objects it finds by name.
	static EqStrength StrengthScreen()
	{
		GameObject go = new GameObject("UI_EqStrength");
		go.SetActive(false);
		// EqStrength finds these objects by name, so they must exist before the component is
		// added.
		foreach (string name in new[] { "Before_Item_Icon", "Before_Item_OutLine", "After_Item_Icon", "After_Item_OutLine" })
		{
			GameWorld.Ui<UISlicedSprite>(name, go);
		}
		foreach (string name in new[] { "Before_Label_PropsName", "After_Label_PropsName", "Before_Label_PropsText", "After_Label_PropsText",
			"Before_Label_LVXXX", "After_Label_LVXXX", "GameMoney_Strength_Text", "GameGem_Strength_Text", "GameGem_Strength_GameMoney" })
		{
			GameWorld.Ui<UILabel>(name, go);
		}
		foreach (string name in new[] { "After_Background", "GameGem_Strength_Bg", "GameMoney_Strength_Bg", "Button_Main_Buttonsave" })
		{
			Scenes.Child(go, name);
		}
		EqStrength eq = go.AddComponent<EqStrength>();
		eq.StrengthAni = GameWorld.Ui<UISpriteAnimation>("StrengthAni", go).gameObject;
		eq.StrengthParticle = GameWorld.Ui<UISpriteAnimation>("StrengthParticle", go).gameObject;
		eq.SaveAni = GameWorld.Ui<UISpriteAnimation>("SaveAni", go).gameObject;
		eq.SaveParticle = GameWorld.Ui<UISpriteAnimation>("SaveParticle", go).gameObject;
		go.SetActive(true);
		return eq;
	}

	static System.Collections.IDictionary EquipMap()
	{
		// PetTeamManager's map from equipment UID to the DBID of the pet wearing it.
		return (System.Collections.IDictionary)GameWorld.Field(GameWorld.PetTeam, "EquipMap");
	}

	// J12: equipment goes onto a pet of its profession (Button_EquipChange -> PetTeamManager.UpdateEquip), is refused
	// by a pet of another one, and is strengthened with money and saved (EqStrength).
	[Fact]
	public void EquipmentIsWornAndStrengthened()
	{
		InHub();
		int warrior = GameWorld.GivePet(501);
		ulong sword = Give(200001)[0];
		// The server's equipment DBID is taken from the UID's bits from bit 31 up, the form in
		// which pets list their EquipDBID; a UID of 7 << 31 gives 7.
		int swordDb = (int)(sword >> 31);
		Button_EquipChange change = GameWorld.Ui<Button_EquipChange>("Button_EquipChange");
		change.ItemUID = sword;
		ProcessingInfo.instance.ItemUID = 0;
		// The first pet chosen at role creation (PetID 502) must refuse the sword, and no pet may
		// list it afterwards.
		ProcessingInfo.instance.PetUID = P.Pets.Values.First(p => p.PetID == 502).DBID;
		string refused = StringMap.instance().Get("Pet_EquipNotCompare");
		Assert.NotEmpty(refused);
		change.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => msg.UITextData.text == refused, 5f), "wrong profession not refused");
		Assert.DoesNotContain(swordDb, P.Pets.Values.SelectMany(p => p.EquipDBID));

		// The pet given as 501 takes it: the server lists the DBID, and the client's map points
		// the UID at that pet.
		ProcessingInfo.instance.PetUID = warrior;
		change.SendMessage("OnClick");
		Assert.True(GameWorld.Run(() => P.Pets[warrior].EquipDBID.Contains(swordDb) && EquipMap().Contains(sword), 10f), "not worn");
		Assert.Equal(warrior, EquipMap()[sword]);
		change.gameObject.SetActive(false);

		EqStrength eq = StrengthScreen();
		// The strengthening screen works on the backpack's focused item, so the sword is focused
		// first.
		Singleton<BackpackMgr>.instance().SetFocusItemUID(sword);
		int lv = P.FindItem(sword).StrengthLV;
		int cost = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(sword).GetStrengthGameMoney();
		int money = P.Money;
		int clientMoney = Info.PlayerGameMoney;
		eq.SendMessage("StrengthGameMoneyAndGameGem");
		GameObject save = eq.transform.FindChild("Button_Main_Buttonsave").gameObject;
		// The save button turns on once the result is shown; the money cost has already been taken
		// from both sides by then, before saving.
		Assert.True(GameWorld.Run(() => save.activeSelf, 10f), "no strengthening result");
		Assert.Equal(clientMoney - cost, Info.PlayerGameMoney);
		Assert.Equal(money - cost, P.Money);
		eq.SendMessage("PressSave");
		// Saving raises the strength level by one on the server and in the client's item data.
		Assert.True(GameWorld.Run(() => P.FindItem(sword).StrengthLV == lv + 1
			&& Convert.ToInt32(Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(sword).Get("StrengthLV")) == lv + 1, 10f), "strengthening not saved");
		GameWorld.DestroyDropsListeners(eq.gameObject, Const.Event_Receive_NetWork, Const.Event_Open_SystemMsg_Choice_Res, Const.m_strEvent_Strength_Faild, Const.Event_Network_Retry_Three_Time);
	}
}
