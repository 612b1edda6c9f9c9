// Stands in for the game's server: backpack, equipment, shop, gacha and exchange methods of the game service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class GameServiceHandlers
	{
		// {"<DBID>":[ItemID]}
		public object Player_GetItemBackpackInfo(Req r)
		{
			Dictionary<string, object> content = new Dictionary<string, object>();
			foreach (ItemRec item in p.Items.Values.Where(i => !i.IsEquip))
			{
				content[item.DBID.ToString()] = new List<int> { item.ItemID };
			}
			return Ok("ResultContent", Js(content));
		}

		// {"<DBID>":[ItemID,0,StrengthLV,0,StrengthValue1,StrengthValue2,AdditionValue]}
		public object Player_GetEquipBackpackInfo(Req r)
		{
			Dictionary<string, object> content = new Dictionary<string, object>();
			foreach (ItemRec item in p.Items.Values.Where(i => i.IsEquip))
			{
				content[item.DBID.ToString()] = new List<object> { item.ItemID, 0, item.StrengthLV, 0, item.Value1, item.Value2, item.Addition };
			}
			return Ok("ResultContent", Js(content));
		}

		// Type 0 item, 1 pet, 2 friend, 3 equipment backpack; -3000 at the Max*Size, -3002 short of gems.
		public object Shop_BuyBackpack(Req r)
		{
			int type = r.I("ucBuyBackpackType_");
			string[] names = { "Item", "Pet", "Friend", "Eq" };
			if (type < 0 || type > 3)
			{
				return Fail(-1, "No such backpack");
			}
			string n = names[type];
			string gemKey = type == 2 ? "GemFriend" : "Gem" + n + "Backpack";
			int bought = type == 0 ? p.ItemBackpackSize : type == 1 ? p.PetBackpackSize : type == 2 ? p.FriendSize : p.EqBackpackSize;
			int start = Cfg(type == 2 ? "StartFriendSize" : "Start" + n + "BackpackSize", 20);
			int max = Cfg(type == 2 ? "MaxFriendSize" : "Max" + n + "BackpackSize", 100);
			if (bought + start >= max)
			{
				return Fail(-3000, "Backpack is at its largest");
			}
			Dictionary<string, object> refused = SpendGem(Cfg(gemKey, 10));
			if (refused != null)
			{
				return refused;
			}
			int add = Cfg(gemKey + "AddSize", 5);
			if (type == 0)
			{
				p.ItemBackpackSize += add;
			}
			else if (type == 1)
			{
				p.PetBackpackSize += add;
			}
			else if (type == 2)
			{
				p.FriendSize += add;
			}
			else
			{
				p.EqBackpackSize += add;
			}
			return Ok();
		}

		// Pays the items' Item_Value / Equip_Value (the sum the client shows); the client reads its money back on "PlayerAttr".
		public object Shop_SellMultiItem(Req r)
		{
			List<ulong> uids = Req.UList(r.J("strDictionary")?["ItemList"]);
			int price = uids.Select(p.FindItem).Where(i => i != null).Sum(i => data.FieldInt(i.IsEquip ? "Equip" : "Item", i.ItemID, i.IsEquip ? "Equip_Value" : "Item_Value", 0));
			if (!TakeItems(uids))
			{
				return Fail(-1, "No such item");
			}
			p.Money += price;
			p.MarkDirty("PlayerAttr");
			return Ok();
		}

		// Breaks equipment down into one MillStoneItemID item each.
		public object Shop_EquipDestroy(Req r)
		{
			List<ulong> uids = Req.UList(r.J("strInfo")?["ItemUIDList"]);
			if (uids.Count == 0 || !TakeItems(uids))
			{
				return Fail(-1, "No such equipment");
			}
			int stone = Cfg("MillStoneItemID", 0);
			if (stone > 0)
			{
				uids.ForEach(u => AddItem(stone));
			}
			return Ok();
		}

		// StrengthType is a StringMap key naming the value: the n-th Equip_Function_* column of the item holding "x;base",
		// in the client's order (ItemMgr.GetStrengthType); BasicValue is that base.
		private Dictionary<string, object> StrengthInfo(ItemRec item, int n, int result, int lv, int value)
		{
			string type = new[] { "Atk", "Def", "MaxHp", "Cure", "Cri", "Uncri" }.Select(f => "Equip_Function_" + f)
				.Where(f => data.Field("Equip", item.ItemID, f).Contains(';')).ElementAtOrDefault(n) ?? string.Empty;
			int basic;
			int.TryParse(data.Field("Equip", item.ItemID, type).Split(';').Last(), out basic);
			return D("StrengthResult", result, "NewStrengthLV", lv, "MaxStrengthLV", data.FieldInt("Equip", item.ItemID, "Max_Lv", 10), "NewStrengthValue", value,
				"MaxStrengthValue", 100, "StrengthType", type, "BasicValue", basic);
		}

		// Rolls a strengthening (type 0 money, type 1 gems plus part money); kept until the save call.
		public object Shop_EquipStrengthServerTwo(Req r)
		{
			JsonNode info = r.J("strInfoJson");
			ItemRec item = p.FindItem(Req.ToU(info?["ItemUID"]));
			int type = Req.ToI(info?["UseStrengthType"]);
			if (item == null || !item.IsEquip)
			{
				return Fail(-1, "No such equipment");
			}
			if (item.StrengthLV >= data.FieldInt("Equip", item.ItemID, "Max_Lv", 10))
			{
				return Fail(-1, "Strength level is at its top");
			}
			int money = data.FieldInt("Equip", item.ItemID, "Equip_Strength_Gold", 0);
			int gem = 0;
			if (type == 1)
			{
				money = money * Cfg("EqStrengtheningGem", 50) / 100;
				gem = data.FieldInt("Equip", item.ItemID, "Equip_Strength_Gem", 0);
				Dictionary<string, object> refused = SpendGem(gem);
				if (refused != null)
				{
					return refused;
				}
			}
			if (p.Money < money)
			{
				p.Gem += gem;
				return Fail(-1, "Not enough money");
			}
			p.Money -= money;
			int up1 = rnd.Next(type == 1 ? 1 : -2, 6);
			int up2 = rnd.Next(type == 1 ? 1 : -2, 6);
			PendingStrength s = new PendingStrength();
			s.UID = item.UID;
			s.LV = item.StrengthLV + 1;
			s.Value1 = Math.Clamp(item.Value1 + up1, 0, 100);
			s.Value2 = Math.Clamp(item.Value2 + up2, 0, 100);
			p.Strength = s;
			return Ok("UseStrengthType", type, "StrengthMoney", money, "StrengthGem", gem,
				"Info0", StrengthInfo(item, 0, up1, s.LV, s.Value1), "Info1", StrengthInfo(item, 1, up2, s.LV, s.Value2));
		}

		public object Shop_EquipStrengthSaveServerTwo(Req r)
		{
			PendingStrength s = p.Strength;
			ItemRec item = s == null ? null : p.FindItem(s.UID);
			if (item == null)
			{
				return Fail(-1, "Nothing to save");
			}
			item.StrengthLV = s.LV;
			item.Value1 = s.Value1;
			item.Value2 = s.Value2;
			p.Strength = null;
			return Ok("StrengthInfo", Js(D("ItemUID", item.UID.ToString(), "Info0", D("NewStrengthLV", s.LV, "NewStrengthValue", s.Value1),
				"Info1", D("NewStrengthLV", s.LV, "NewStrengthValue", s.Value2))));
		}

		// Feeds one piece of equipment to another and turns it into its Equip_Evolution_To, for
		// Equip_Evolution_Gold and the Equip_Evolution_Item materials ("ID;Number|...", as the client reads them).
		public object Shop_EquipUpgrade(Req r)
		{
			JsonNode info = r.J("jsonInfo");
			ItemRec item = p.FindItem(Req.ToU(info?["UpgradeItemUID"]));
			ulong del = Req.ToU(info?["DeleteItemUID"]);
			ItemRec fed = p.FindItem(del);
			if (item == null || fed == null || item == fed || !item.IsEquip)
			{
				return Fail(-1, "No such equipment");
			}
			int next = data.FieldInt("Equip", item.ItemID, "Equip_Evolution_To", 0);
			int money = data.FieldInt("Equip", item.ItemID, "Equip_Evolution_Gold", 0);
			if (next <= 0 || p.Money < money)
			{
				return Fail(-1, "This equipment cannot be upgraded");
			}
			Dictionary<string, object> used = new Dictionary<string, object>();
			foreach (string need in data.Field("Equip", item.ItemID, "Equip_Evolution_Item").Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] part = need.Split(';');
				int itemId = int.Parse(part[0]);
				int count = part.Length > 1 ? int.Parse(part[1]) : 1;
				List<ItemRec> have = p.Items.Values.Where(i => i.ItemID == itemId && !used.ContainsKey(i.DBID.ToString())).Take(count).ToList();
				if (have.Count < count)
				{
					return Fail(-1, "Materials missing");
				}
				have.ForEach(i => used[i.DBID.ToString()] = i.ItemID);
			}
			ulong oldUid = item.UID;
			TakeItems(used.Keys.Select(k => ((ulong)int.Parse(k) << 31) + (ulong)(int)used[k]).ToList());
			p.RemoveItem(del);
			p.Money -= money;
			item.ItemID = next;
			item.StrengthLV = 0;
			foreach (PetRec pet in p.Pets.Values)
			{
				for (int i = 0; i < 2; i++)
				{
					if (pet.EquipDBID[i] == item.DBID)
					{
						pet.EquipItemID[i] = next;
					}
				}
			}
			return Ok("UpgradeUID", oldUid.ToString(), "DeleteItemUID", del.ToString(), "FinalItemID", next,
				"iNewStrengthValue1", item.Value1, "iNewStrengthValue2", item.Value2, "Sub", item.Addition,
				"Money", money, "NeedItemUID", Js(used));
		}

		// Rolls new sub-attributes: two Sepower row ids, comma-separated.
		public object Equip_Reset_Sub(Req r)
		{
			JsonNode info = r.J("jsonEquip");
			ItemRec item;
			if (!p.Items.TryGetValue(Req.ToI(info?["ItemDBID"]), out item) || !item.IsEquip)
			{
				return Fail(-1, "No such equipment");
			}
			// The gems the client asks the player to confirm (Const.Equip_ResetSub_Gem by Quality_Icon).
			int[] gemByQuality = { 0, 0, 20, 30, 50, 70, 90, 110, 130, 150 };
			int cost = gemByQuality[Math.Min(data.FieldInt("Equip", item.ItemID, "Quality_Icon", 0), gemByQuality.Length - 1)];
			Dictionary<string, object> refused = SpendGem(cost);
			if (refused != null)
			{
				return refused;
			}
			List<int> subs = data.Keys("Sepower");
			item.Addition = subs.Count == 0 ? string.Empty : Pick(subs) + "," + Pick(subs);
			Actions a = new Actions();
			a.Gem = -cost;
			return a.Into(Ok("ItemDBID", item.DBID, "ItemID", item.ItemID, "NewSub", item.Addition));
		}

		public object Shop_BuyEnergy(Req r)
		{
			Dictionary<string, object> refused = SpendGem(Cfg("GemEnergy", 10));
			if (refused != null)
			{
				return refused;
			}
			p.Energy = Math.Max(p.Energy, MaxEnergy());
			p.EnergyTime = DateTime.Now;
			return Ok();
		}

		// Gems to money at the client's rates (Const.listGemToMoney); other amounts at 2000 a gem.
		public object Shop_ChangeGemToMoney(Req r)
		{
			int gems = r.I("strMoneyIndex");
			int money = gems == 50 ? 120000 : gems == 100 ? 300000 : gems * 2000;
			if (gems <= 0)
			{
				return Fail(-1, "Nothing to change");
			}
			Dictionary<string, object> refused = SpendGem(gems);
			if (refused != null)
			{
				return refused;
			}
			p.Money += money;
			Actions a = new Actions();
			a.Gem = -gems;
			a.Money = money;
			return a.Into(Ok());
		}

		public object Shop_BuyPKPoint(Req r)
		{
			int cost = Cfg("AreanStarGem", 10);
			Dictionary<string, object> refused = SpendGem(cost);
			if (refused != null)
			{
				return refused;
			}
			p.PKPoint = Cfg("AreanStarNum", 5);
			p.PKRecoverTime = DateTime.Now;
			return Ok("CurrentGem", Js(D("PlayerGem", p.Gem)));
		}

		// Draws equipment ("Eq"), pets ("Pet") or a mix for friend value ("Friend"), paid with tickets or else gems / friend value.
		public object Shop_HappyRotate(Req r)
		{
			string type = r.S("RotateType");
			int times = Math.Max(1, r.I("iRotateTime_"));
			List<ulong> tickets = Req.UList(r.J("AdditionalItemListJson_"));
			if (type != "Eq" && type != "Pet" && type != "Friend")
			{
				return Fail(-1, "No such draw");
			}
			if (tickets.Count > 0)
			{
				if (!TakeItems(tickets))
				{
					return Fail(-1, "No such ticket");
				}
			}
			else if (type == "Friend")
			{
				int cost = Cfg("FriendRotateValue", 200) * times;
				if (p.FriendValue < cost)
				{
					return Fail(-1, "Not enough friend value");
				}
				p.FriendValue -= cost;
			}
			else
			{
				Dictionary<string, object> refused = SpendGem(Cfg(type == "Eq" ? "EqGem" : "PetRotateGem", 30) * times);
				if (refused != null)
				{
					return refused;
				}
			}
			if (type == "Eq")
			{
				return Ok(DrawItems(times, EquipIDs()));
			}
			if (type == "Pet")
			{
				return Ok(DrawPets(times));
			}
			int[] kinds = new int[3];
			for (int i = 0; i < times; i++)
			{
				kinds[rnd.Next(3)]++;
			}
			return Ok("EqResult", kinds[0] == 0 ? string.Empty : Js(DrawItems(kinds[0], EquipIDs())),
				"ItemResult", kinds[1] == 0 ? string.Empty : Js(DrawItems(kinds[1], ItemIDs())),
				"PetResult", kinds[2] == 0 ? string.Empty : Js(DrawPets(kinds[2])));
		}

		private static Dictionary<string, object> Ok(Dictionary<string, object> d)
		{
			d["Result"] = 0;
			return d;
		}

		// {ItemIDListJson:"[ids]", AttrContent:"{UID1:dbid,...}"}
		private Dictionary<string, object> DrawItems(int n, List<int> pool)
		{
			List<int> ids = new List<int>();
			Dictionary<string, object> attr = new Dictionary<string, object>();
			for (int i = 0; i < n; i++)
			{
				ItemRec item = AddItem(Pick(pool));
				ids.Add(item.ItemID);
				attr["UID" + (i + 1)] = item.DBID;
			}
			return D("ItemIDListJson", Js(ids), "AttrContent", Js(attr));
		}

		// As DrawItems, plus Skill1..Skill4 lists parallel to the pets.
		private Dictionary<string, object> DrawPets(int n)
		{
			List<int> ids = new List<int>();
			Dictionary<string, object> attr = new Dictionary<string, object>();
			List<int>[] skills = { new List<int>(), new List<int>(), new List<int>(), new List<int>() };
			List<int> pool = PetIDs();
			for (int i = 0; i < n; i++)
			{
				PetRec pet = AddPet(Pick(pool));
				ids.Add(pet.PetID);
				attr["UID" + (i + 1)] = pet.DBID;
				for (int s = 0; s < 4; s++)
				{
					skills[s].Add(pet.Skill[s]);
				}
			}
			return D("ItemIDListJson", Js(ids), "AttrContent", Js(attr),
				"Skill1", Js(skills[0]), "Skill2", Js(skills[1]), "Skill3", Js(skills[2]), "Skill4", Js(skills[3]));
		}

		// {"<ExchangeID>": times left} for each open row of the Exchange table (no Result key).
		public object Exchange_GetAllRestTime(Req r)
		{
			Dictionary<string, object> rest = new Dictionary<string, object>();
			foreach (int id in data.Keys("Exchange"))
			{
				rest[id.ToString()] = RestExchange(id);
			}
			return rest;
		}

		private int RestExchange(int id)
		{
			int used;
			p.ExchangeUsed.TryGetValue(id, out used);
			return Math.Max(0, data.FieldInt("Exchange", id, "Exchange_number", 1) - used);
		}

		// Trades the row's Exchange_Need items ("ID;Number|...") and Exchange_Money for its Exchange_Finish ("ID;Number").
		public object Exchange_ChangeItem(Req r)
		{
			int id = Req.ToI(r.J("Jsonstr")?["ExchangeID"]);
			if (!data.Table("Exchange").ContainsKey(id) || RestExchange(id) <= 0)
			{
				return Fail(-1, "This exchange is not available");
			}
			List<ulong> take = new List<ulong>();
			foreach (string need in data.Field("Exchange", id, "Exchange_Need").Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] part = need.Split(';');
				int itemId = int.Parse(part[0]);
				int count = part.Length > 1 ? int.Parse(part[1]) : 1;
				List<ulong> have = p.Items.Values.Where(i => i.ItemID == itemId && !take.Contains(i.UID)).Select(i => i.UID).Take(count).ToList();
				if (have.Count < count)
				{
					return Fail(-1, "Items missing");
				}
				take.AddRange(have);
			}
			int money = data.FieldInt("Exchange", id, "Exchange_Money", 0);
			if (p.Money < money)
			{
				return Fail(-1, "Not enough money");
			}
			TakeItems(take);
			p.Money -= money;
			p.ExchangeUsed[id] = p.ExchangeUsed.TryGetValue(id, out int used) ? used + 1 : 1;
			string[] finish = data.Field("Exchange", id, "Exchange_Finish").Split(';');
			Actions a = new Actions();
			a.Money = -money;
			int target;
			if (int.TryParse(finish[0], out target))
			{
				Reward(a, target, finish.Length > 1 ? int.Parse(finish[1]) : 1);
			}
			a.Client.Add("UpdateBackpack");
			return a.Into(Ok("RestTime", RestExchange(id)));
		}
	}
}
