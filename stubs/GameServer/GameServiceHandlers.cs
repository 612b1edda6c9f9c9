// Stands in for the game's server: game service helpers, session and the login / player methods.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GameServer
{
	// Rewards a reply hands to the client's DoActionString (AddGem, AddMoney, AddPet, ClientActionList).
	public class Actions
	{
		public int Gem;
		public int Money;
		public List<string> Pets = new List<string>();
		public List<string> Client = new List<string>();

		public Dictionary<string, object> Into(Dictionary<string, object> reply)
		{
			if (Gem != 0)
			{
				reply["AddGem"] = Gem;
			}
			if (Money != 0)
			{
				reply["AddMoney"] = Money;
			}
			if (Pets.Count > 0)
			{
				reply["AddPet"] = JsonSerializer.Serialize(Pets, GameServiceHandlers.JsonOptions);
			}
			if (Client.Count > 0)
			{
				reply["ClientActionList"] = string.Join(";", Client.Distinct());
			}
			return reply;
		}
	}

	// Each public method named like a GameService method answers it; the host calls it under one lock.
	// A returned dictionary is sent as JSON text in "d"; a returned string is sent as "d" itself.
	public partial class GameServiceHandlers
	{
		private readonly GameData data;
		private PlayerState p = new PlayerState();

		// The account as the server holds it, for the hosts (tests) to read back.
		public PlayerState Player
		{
			get { return p; }
		}
		private readonly Random rnd = new Random();
		private readonly List<string> sessions = new List<string>();
		public string Otp = "OTP-1";

		// Plain JSON text: quotes as \" and letters as they are (the client's JSON reader takes both forms).
		public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public GameServiceHandlers(GameData data)
		{
			this.data = data;
		}

		public string NewSession()
		{
			string key = Guid.NewGuid().ToString("N");
			sessions.Add(key);
			return key;
		}

		public bool IsSession(string key)
		{
			return sessions.Contains(key);
		}

		#region helpers

		private static Dictionary<string, object> D(params object[] kv)
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			for (int i = 0; i + 1 < kv.Length; i += 2)
			{
				d[(string)kv[i]] = kv[i + 1];
			}
			return d;
		}

		private static Dictionary<string, object> Ok(params object[] kv)
		{
			Dictionary<string, object> d = D(kv);
			d["Result"] = 0;
			return d;
		}

		private static Dictionary<string, object> Fail(int code, string msg)
		{
			return D("Result", code, "Msg", msg);
		}

		private static string Js(object o)
		{
			return JsonSerializer.Serialize(o, JsonOptions);
		}

		private static string Now()
		{
			return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		private int Cfg(string key, int def)
		{
			return data.Config(key, def);
		}

		private int MaxEnergy()
		{
			return Cfg("MaxEnergy", 50);
		}

		// Energy comes back by RecoverEnergy every RecoverCycleTime seconds, up to MaxEnergy.
		private void RefreshEnergy()
		{
			int cycle = Math.Max(1, Cfg("RecoverCycleTime", 300));
			if (p.Energy >= MaxEnergy())
			{
				p.EnergyTime = DateTime.Now;
				return;
			}
			int n = (int)((DateTime.Now - p.EnergyTime).TotalSeconds / cycle);
			if (n > 0)
			{
				p.Energy = Math.Min(MaxEnergy(), p.Energy + n * Cfg("RecoverEnergy", 1));
				p.EnergyTime = p.EnergyTime.AddSeconds(n * cycle);
			}
		}

		// PK points come back one every PKPointRecoverTime seconds, up to AreanStarNum.
		private void RefreshPKPoint()
		{
			int cycle = Math.Max(1, Cfg("PKPointRecoverTime", 3600));
			int max = Cfg("AreanStarNum", 5);
			if (p.PKPoint >= max)
			{
				p.PKRecoverTime = DateTime.Now;
				return;
			}
			int n = (int)((DateTime.Now - p.PKRecoverTime).TotalSeconds / cycle);
			if (n > 0)
			{
				p.PKPoint = Math.Min(max, p.PKPoint + n);
				p.PKRecoverTime = p.PKRecoverTime.AddSeconds(n * cycle);
			}
		}

		private int[] RandomSkills()
		{
			int[] s = new int[4];
			for (int i = 0; i < 4; i++)
			{
				s[i] = rnd.Next(1, 6);
			}
			return s;
		}

		private List<int> PetIDs()
		{
			List<int> ids = data.Keys("Pet").Where(id => id > 0 && id < 100000).ToList();
			if (ids.Count == 0)
			{
				ids = p.Pets.Values.Select(x => x.PetID).Distinct().ToList();
			}
			return ids.Count > 0 ? ids : new List<int> { 1 };
		}

		private List<int> ItemIDs()
		{
			List<int> ids = data.Keys("Item").Where(id => id >= 100000 && id < 199990).ToList();
			return ids.Count > 0 ? ids : new List<int> { 100001 };
		}

		private List<int> EquipIDs()
		{
			List<int> ids = data.Keys("Equip").Where(id => id >= 200000).ToList();
			return ids.Count > 0 ? ids : new List<int> { 200001 };
		}

		private int Pick(List<int> ids)
		{
			return ids[rnd.Next(ids.Count)];
		}

		private PetRec AddPet(int petId)
		{
			PetRec pet = new PetRec();
			pet.DBID = p.NextDBID++;
			pet.PetID = petId;
			pet.Skill = RandomSkills();
			p.Pets[pet.DBID] = pet;
			int book = data.FieldInt("Pet", petId, "Book_ID", -1);
			if (book >= 0)
			{
				p.Book.Add(book);
			}
			return pet;
		}

		private ItemRec AddItem(int itemId)
		{
			ItemRec item = new ItemRec();
			item.DBID = p.NextDBID++;
			item.ItemID = itemId;
			p.Items[item.DBID] = item;
			return item;
		}

		private static Dictionary<string, object> PetJson(PetRec pet)
		{
			return D("PetDBID", pet.DBID, "PetID", pet.PetID, "LV", pet.LV, "Exp", pet.Exp,
				"Skill1", pet.Skill[0], "Skill2", pet.Skill[1], "Skill3", pet.Skill[2], "Skill4", pet.Skill[3]);
		}

		// Gives count of a reward id (ItemDataMgr/GiftMgr ranges: 199992 money, 199993/199999 gems,
		// 199994 friend value, 199998 energy, below 100000 a pet, else an item or equipment).
		private void Reward(Actions a, int id, int count)
		{
			if (id == 199992)
			{
				p.Money += count;
				a.Money += count;
			}
			else if (id == 199993 || id == 199999)
			{
				p.Gem += count;
				a.Gem += count;
			}
			else if (id == 199994)
			{
				p.FriendValue = Math.Min(Cfg("MaxFriendValue", 100000), p.FriendValue + count);
				a.Client.Add("Net_SynFriendValue");
			}
			else if (id == 199998)
			{
				RefreshEnergy();
				p.Energy += count;
				a.Client.Add("Net_SyncServerEnergy");
			}
			else if (id > 0 && id < 100000)
			{
				for (int i = 0; i < count; i++)
				{
					a.Pets.Add(Js(PetJson(AddPet(id))));
				}
			}
			else if (id > 0)
			{
				for (int i = 0; i < count; i++)
				{
					AddItem(id);
				}
				a.Client.Add("UpdateBackpack");
			}
		}

		// Sends the gem refusal the client shows (Result -3002 is the client's "not enough gems").
		private Dictionary<string, object> SpendGem(int cost)
		{
			if (p.Gem < cost)
			{
				return Fail(-3002, "Gem_Not_Enough");
			}
			p.Gem -= cost;
			return null;
		}

		#endregion

		#region login / session

		public object CBToGetNewOTP(Req r)
		{
			Otp = "OTP-" + rnd.Next(100000, 999999);
			return Otp;
		}

		// A new login code for the Muse session-key updater.
		public object CBToGetNewLC(Req r)
		{
			return GameServerHost.LoginCode;
		}

		public object Net_GetAccountID(Req r)
		{
			return p.AccountID.ToString();
		}

		public object LoginWriteLog(Req r)
		{
			return Ok();
		}

		#endregion

		#region player

		public object Player_CheckCreateRole(Req r)
		{
			return D("Result", p.Created ? 1 : 0);
		}

		public object Player_CreateRoleSetInfo(Req r)
		{
			if (p.Created)
			{
				return Fail(-1, "Role already created");
			}
			string name = r.S("strName_").Trim();
			if (name.Length == 0)
			{
				return Fail(-2, "Name is empty");
			}
			if (r.I("iPetID_") <= 0)
			{
				return Fail(-3, "No first pet chosen");
			}
			p.Created = true;
			p.Name = name;
			p.Sex = r.I("ucSex_");
			p.Energy = MaxEnergy();
			p.EnergyTime = DateTime.Now;
			p.PKPoint = Cfg("AreanStarNum", 5);
			PetRec pet = AddPet(r.I("iPetID_"));
			foreach (TeamRec t in p.Teams)
			{
				t.Pets[0] = pet.DBID;
			}
			SeedWorld(pet.PetID);
			return Ok("AddPetResultContent", Js(D("UID", pet.DBID)),
				"PetSkill0", pet.Skill[0], "PetSkill1", pet.Skill[1], "PetSkill2", pet.Skill[2], "PetSkill3", pet.Skill[3]);
		}

		// What a new account finds: two mails, one reached achievement, three other players (one asking to be a friend).
		private void SeedWorld(int firstPetId)
		{
			// MailType numbers follow eClientGiftType { Unknown, FriendValue, Item, GameMoney, Gem, Energy, GameTowerGift }.
			p.Mails.Add(new MailRec { MailID = p.NextMailID++, Title = "Welcome", Type = 3, Value = "1000" });
			p.Mails.Add(new MailRec { MailID = p.NextMailID++, Title = "Gift", Type = 6, Value = "199993;10" });
			List<int> goals = data.Keys("Attainment");
			if (goals.Count > 0)
			{
				p.Achievements[goals[0]] = false;
			}
			List<int> pets = PetIDs();
			string[] names = { "Aki", "Bo", "Chen" };
			for (int i = 0; i < names.Length; i++)
			{
				OtherPlayer o = new OtherPlayer();
				o.ID = p.AccountID + 1 + i;
				o.Name = names[i];
				o.Level = 5 + i * 5;
				o.PetID = pets.Count > i ? pets[i] : firstPetId;
				o.PetLV = o.Level;
				o.PKScore = 900 + i * 100;
				p.Others.Add(o);
			}
			p.FriendReqs.Add(p.Others[2].ID);
		}

		public object Player_GetPlayerAttr(Req r)
		{
			if (!p.Created)
			{
				return D("Result", 1);
			}
			RefreshEnergy();
			Dictionary<string, object> attr = D("PlayerName", p.Name, "PlayerSex", p.Sex, "PlayerLevel", p.Level,
				"PlayerExp", p.Exp, "PlayerEnerge", p.Energy, "PlayerPassedRecoverTimer", (int)(DateTime.Now - p.EnergyTime).TotalSeconds,
				"PlayerGameMoney", p.Money, "PlayerGem", p.Gem, "NewPlayerState", p.NewPlayerState, "FriendValue", p.FriendValue,
				"PetCollection", PetCollection(), "ItemBackpackSize", p.ItemBackpackSize, "PetBackpackSize", p.PetBackpackSize,
				"FriendSize", p.FriendSize, "EqBackpackSize", p.EqBackpackSize);
			return Ok("AccountID", p.AccountID, "AttrContent", Js(attr), "GT_Info", null);
		}

		// The pet book as the client keeps it: a JSON list of "0"/"1" indexed by Book_ID.
		private string PetCollection()
		{
			int max = p.Book.Count == 0 ? -1 : p.Book.Max();
			List<string> flags = new List<string>();
			for (int i = 0; i <= max; i++)
			{
				flags.Add(p.Book.Contains(i) ? "1" : "0");
			}
			return Js(flags);
		}

		public object Pet_UpdateCollection(Req r)
		{
			foreach (ulong book in Req.UList(r.J("strPetIndexList")))
			{
				p.Book.Add((int)book);
			}
			return Ok();
		}

		public object Player_SetNewPlayerState(Req r)
		{
			p.NewPlayerState = r.I("iNewPlayerState");
			return Ok();
		}

		public object Player_SyncServerEnergy(Req r)
		{
			RefreshEnergy();
			return Ok("ResultContent", Js(D("LeftEnergy", p.Energy, "PassTime", (int)(DateTime.Now - p.EnergyTime).TotalSeconds)));
		}

		public object Shop_SynGemNumber(Req r)
		{
			return Ok("CurrentGem", Js(D("PlayerGem", p.Gem)));
		}

		public object Player_SyncPKPoint(Req r)
		{
			RefreshPKPoint();
			return Ok("PKPoint", p.PKPoint, "LastRecoverTime", p.PKRecoverTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
		}

		public object Player_GetGameTowerGift(Req r)
		{
			return Ok();
		}

		// Every reached achievement is listed with Get "" until it is claimed.
		public object Player_GetAchievement(Req r)
		{
			List<object> list = new List<object>();
			foreach (KeyValuePair<int, bool> a in p.Achievements)
			{
				list.Add(D("ID", a.Key, "Award", data.FieldInt("Attainment", a.Key, "Award", 199992),
					"Number", data.FieldInt("Attainment", a.Key, "Number", 100), "Get", a.Value ? "1" : string.Empty));
			}
			return Ok("AwardList", list, "D_AwardList", new List<object>(), "TW_AwardList", new List<object>());
		}

		public object Player_GetAchievementGift(Req r)
		{
			int id = r.I("iAchievementID");
			bool got;
			if (!p.Achievements.TryGetValue(id, out got) || got)
			{
				return Fail(-1, "Achievement gift is not available");
			}
			p.Achievements[id] = true;
			Actions a = new Actions();
			Reward(a, data.FieldInt("Attainment", id, "Award", 199992), data.FieldInt("Attainment", id, "Number", 100));
			return a.Into(Ok());
		}

		public object GM_DeletePlayer(Req r)
		{
			p = new PlayerState();
			return Ok();
		}

		// The pending action words, ';'-separated, each sent once.
		public object GM_SynDirtyData(Req r)
		{
			string words = string.Join(";", p.DirtyActions);
			p.DirtyActions.Clear();
			return words;
		}

		public object GM_ReportPlayerDevice(Req r)
		{
			return Ok();
		}

		// Kept for the hosts to read back.
		public object GM_ReportCriticalLog(Req r)
		{
			p.CriticalLogs.Add(r.S("strCriticalLog_"));
			return Ok();
		}

		// One GM message of type 2 (eBulletinType.Arena); GMMessage is JSON text {"<type>":["<text>"]}.
		public const string GMMessageText = "Arena season opens today";

		public object GM_GetGMMessage(Req r)
		{
			return Ok("GMMessage", Js(D("2", new List<string> { GMMessageText })));
		}

		public object GM_GetAllGMMessage(Req r)
		{
			return GM_GetGMMessage(r);
		}

		// One broadcast, ID 1, for a client that holds none yet (MaxSerial is its highest ID).
		public const string BroadcastText = "Welcome to the game";

		public object BoardCast_GetMsgID(Req r)
		{
			return Ok("IDList", r.I("MaxSerial") < 1 ? "[1]" : "[]");
		}

		public object BoardCast_GetGMMsgID(Req r)
		{
			return Ok("IDList", "[]");
		}

		public object BoardCast_GetMsgListByIDList(Req r)
		{
			return Ok("Info", Req.UList(r.J("jsonID")).Contains(1UL) ? Js(D("1", BroadcastText)) : "{}");
		}

		public object BoardCast_GetGMMsgListByIDList(Req r)
		{
			return Ok("Info", "{}");
		}

		#endregion
	}
}
