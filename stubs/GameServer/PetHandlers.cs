// Stands in for the game's server: the pet and team methods of the game service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GameServer
{
	public partial class GameServiceHandlers
	{
		// {"<petDBID>":[PetID,0,LV,Exp,0,Skill1..4,Equip1DBID,Equip2DBID,Equip1ItemID,Equip2ItemID]}; no pets is Result -1.
		public object Pet_GetAllPetInfo(Req r)
		{
			if (p.Pets.Count == 0)
			{
				return Fail(-1, "No pets");
			}
			Dictionary<string, object> content = new Dictionary<string, object>();
			foreach (PetRec pet in p.Pets.Values)
			{
				content[pet.DBID.ToString()] = new List<int> { pet.PetID, 0, pet.LV, pet.Exp, 0,
					pet.Skill[0], pet.Skill[1], pet.Skill[2], pet.Skill[3],
					pet.EquipDBID[0], pet.EquipDBID[1], pet.EquipItemID[0], pet.EquipItemID[1] };
			}
			return Ok("ResultContent", Js(content));
		}

		// {"<team 1-based>":[leaderSlot 1-based, pet1, pet2, pet3, equip0UID, equip1UID, isUsed]}.
		public object Pet_GetAllTeamInfo(Req r)
		{
			Dictionary<string, object> content = new Dictionary<string, object>();
			for (int i = 0; i < p.Teams.Length; i++)
			{
				TeamRec t = p.Teams[i];
				content[(i + 1).ToString()] = new List<object> { t.Leader, t.Pets[0], t.Pets[1], t.Pets[2],
					t.Equips[0], t.Equips[1], i == p.UsedTeam ? 1 : 0 };
			}
			return Ok("ResultContent", Js(content));
		}

		private TeamRec Team(Req r)
		{
			int idx = r.I("iTeamIdx_") - 1;
			return idx >= 0 && idx < p.Teams.Length ? p.Teams[idx] : null;
		}

		public object Pet_SetUsedTeamIndex(Req r)
		{
			int idx = r.I("iUsedIdx_");
			if (idx < 0 || idx >= p.Teams.Length)
			{
				return Fail(-1, "No such team");
			}
			p.UsedTeam = idx;
			return Ok();
		}

		public object Pet_SetTeamMember(Req r)
		{
			TeamRec t = Team(r);
			int[] pets = { r.I("iPetDBID_1"), r.I("iPetDBID_2"), r.I("iPetDBID_3") };
			if (t == null || pets.Any(id => id != 0 && !p.Pets.ContainsKey(id)))
			{
				return Fail(-1, "No such team or pet");
			}
			t.Pets = pets;
			t.Leader = Math.Max(1, r.I("sLeaderPetIdx_"));
			return Ok();
		}

		public object Pet_SetTeamLeader(Req r)
		{
			TeamRec t = Team(r);
			int slot = r.I("sPerSlot_");
			if (t == null || slot < 1 || slot > 3)
			{
				return Fail(-1, "No such team or slot");
			}
			t.Leader = slot;
			return Ok();
		}

		public object Pet_SetTeamEquip(Req r)
		{
			TeamRec t = Team(r);
			int slot = r.I("sEquipSlot_") - 1;
			ulong uid = r.U("iEquipIdx_");
			if (t == null || slot < 0 || slot > 1 || (uid != 0 && p.FindItem(uid) == null))
			{
				return Fail(-1, "No such team, slot or equipment");
			}
			t.Equips[slot] = uid;
			return Ok();
		}

		// Puts equipment (ItemDBID 0 = take off) on a pet's slot 0 or 1.
		public object Pet_SetEquipment(Req r)
		{
			PetRec pet;
			int pos = r.I("iPos");
			int dbid = r.I("iItemDBID");
			if (!p.Pets.TryGetValue(r.I("iPetID"), out pet) || pos < 0 || pos > 1 || (dbid != 0 && !p.Items.ContainsKey(dbid)))
			{
				return Fail(-1, "No such pet, slot or equipment");
			}
			pet.EquipDBID[pos] = dbid;
			pet.EquipItemID[pos] = dbid == 0 ? 0 : p.Items[dbid].ItemID;
			return Ok("PetID", pet.DBID, "Pos", pos, "ItemDBID", dbid);
		}

		private bool TakeItems(IEnumerable<ulong> uids)
		{
			List<ulong> list = uids.Where(u => u != 0).ToList();
			if (list.Any(u => p.FindItem(u) == null))
			{
				return false;
			}
			list.ForEach(p.RemoveItem);
			return true;
		}

		// Feeds materials to a pet: exp as the client counts it (Item_exp, x1.5 for a matching
		// Item_Profession), levels from the Lvup_Exp table column the pet's row names.
		public object Pet_Compositing(Req r)
		{
			PetRec pet;
			if (!p.Pets.TryGetValue(r.I("iPetDBID"), out pet))
			{
				return Fail(-1, "No such pet");
			}
			List<ulong> mats = Req.UList(r.J("strNeedItemUID")).Where(u => u != 0).ToList();
			if (mats.Count == 0 || mats.Any(u => p.FindItem(u) == null))
			{
				return Fail(-1, "Materials missing");
			}
			int job = data.FieldInt("Pet", pet.PetID, "Pet_Job", 0);
			double exp = pet.Exp;
			foreach (ulong uid in mats)
			{
				int itemId = p.FindItem(uid).ItemID;
				double e;
				double.TryParse(data.Field("Item", itemId, "Item_exp"), NumberStyles.Float, CultureInfo.InvariantCulture, out e);
				int prof = data.FieldInt("Item", itemId, "Item_Profession", 0);
				exp += prof == 5 || prof == job ? e * 1.5 : e;
			}
			TakeItems(mats);
			int max = data.FieldInt("Pet", pet.PetID, "Max_Lv", 99);
			string column = data.Field("Pet", pet.PetID, "Lvup_Exp");
			p.Money -= data.FieldInt("Lvup_Gold", pet.LV, column, 0) * mats.Count;
			int toLV = max;
			int used = 0;
			for (int lv = pet.LV; lv < max; lv++)
			{
				int need = data.FieldInt("Lvup_Exp", lv, column, 100 * lv);
				used += need;
				if (used >= exp)
				{
					toLV = lv;
					exp = exp - used + need;
					break;
				}
			}
			pet.LV = toLV;
			pet.Exp = (int)exp;
			return Ok();
		}

		// Turns the pet into its Evolution_ID, using up the listed materials and the client's price
		// (Lvup_Gold at Max_Lv-1, times 3), sent back as Money.
		public object Pet_Evolution(Req r)
		{
			PetRec pet;
			if (!p.Pets.TryGetValue(r.I("iPetIdx_"), out pet))
			{
				return Fail(-1, "No such pet");
			}
			int next = data.FieldInt("Pet", pet.PetID, "Evolution_ID", 0);
			int cost = 3 * data.FieldInt("Lvup_Gold", data.FieldInt("Pet", pet.PetID, "Max_Lv", 1) - 1, data.Field("Pet", pet.PetID, "Lvup_Exp"), 0);
			List<ulong> mats = Req.UList(r.J("strNeedItemUIDList"));
			List<string> have = mats.Select(u => p.FindItem(u) == null ? string.Empty : p.FindItem(u).ItemID.ToString()).ToList();
			bool enough = data.Field("Pet", pet.PetID, "Evolution_Need").Split(';').Select(x => x.Split('|'))
				.All(x => x.Length == 2 && have.Count(id => id == x[0]) >= int.Parse(x[1]));
			if (next <= 0 || pet.LV < data.FieldInt("Pet", pet.PetID, "Max_Lv", 1) || !enough || p.Money < cost || !TakeItems(mats))
			{
				return Fail(-1, "This pet cannot evolve");
			}
			p.Money -= cost;
			pet.PetID = next;
			int book = data.FieldInt("Pet", next, "Book_ID", -1);
			if (book >= 0)
			{
				p.Book.Add(book);
			}
			return Ok("Money", -cost);
		}

		private List<int> TakePets(Req r, string key)
		{
			List<int> ids = Req.UList(r.J(key)).Select(u => (int)u).ToList();
			if (ids.Count == 0 || ids.Any(id => !p.Pets.ContainsKey(id)) || ids.Count >= p.Pets.Count)
			{
				return null;
			}
			return ids;
		}

		// Sells pets for their Pet_Value (the client credits the same sum itself).
		public object Pet_SellPetFromClient(Req r)
		{
			List<int> ids = TakePets(r, "strPetUIDList");
			if (ids == null)
			{
				return Fail(-1, "These pets cannot be sold");
			}
			foreach (int id in ids)
			{
				p.Money += data.FieldInt("Pet", p.Pets[id].PetID, "Pet_Value", 0);
				p.RemovePet(id);
			}
			return Ok();
		}

		// Turns each pet into one random material.
		public object Pet_RandomItem(Req r)
		{
			List<int> ids = TakePets(r, "strPetUIDList");
			if (ids == null)
			{
				return Fail(-1, "These pets cannot be converted");
			}
			List<int> got = new List<int>();
			foreach (int id in ids)
			{
				p.RemovePet(id);
				got.Add(AddItem(Pick(ItemIDs())).ItemID);
			}
			return Ok("ItemIDListJson", Js(got));
		}

		// Turns each pet into one reset pill: the Item row whose Item_Profession is 10 + the pet's Pet_star (as
		// Button_ReplaceElement looks it up). The game shows no price for it, so none is charged.
		public object Pet_Replace(Req r)
		{
			List<int> ids = TakePets(r, "strPetUIDList");
			if (ids == null)
			{
				return Fail(-1, "These pets cannot be replaced");
			}
			List<int> pills = ids.Select(id => data.Keys("Item").FirstOrDefault(i => data.FieldInt("Item", i, "Item_Profession", 0) == 10 + data.FieldInt("Pet", p.Pets[id].PetID, "Pet_star", 0))).ToList();
			if (pills.Contains(0))
			{
				return Fail(-1, "No reset pill for these pets");
			}
			ids.ForEach(p.RemovePet);
			pills.ForEach(i => AddItem(i));
			return Ok();
		}

		// Rolls new elements for a pet, using up one item.
		public object Pet_ReplaceElement(Req r)
		{
			PetRec pet;
			if (!p.Pets.TryGetValue(r.I("PetUID"), out pet) || !TakeItems(new[] { r.U("ItemUID") }))
			{
				return Fail(-1, "No such pet or item");
			}
			pet.Skill = RandomSkills();
			return Ok("PetSkill0", pet.Skill[0], "PetSkill1", pet.Skill[1], "PetSkill2", pet.Skill[2], "PetSkill3", pet.Skill[3]);
		}

		// Rolls new elements for gems: 100 per Pet_star (the client's Const.Pet_Reset_Skill).
		public object Pet_Reset_Skill(Req r)
		{
			PetRec pet;
			if (!p.Pets.TryGetValue(Req.ToI(r.J("jsonPetInfo")?["PetDBID"]), out pet))
			{
				return Fail(-1, "No such pet");
			}
			int cost = 100 * Math.Clamp(data.FieldInt("Pet", pet.PetID, "Pet_star", 1), 0, 10);
			Dictionary<string, object> refused = SpendGem(cost);
			if (refused != null)
			{
				return refused;
			}
			pet.Skill = RandomSkills();
			Actions a = new Actions();
			a.Gem = -cost;
			return a.Into(Ok("UpdatePetInfo", Js(PetJson(pet))));
		}
	}
}
