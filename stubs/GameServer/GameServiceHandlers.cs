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
		// Session key -> its current OTP; login codes handed out by CBToGetNewLC, each good for one login.
		private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
		private readonly HashSet<string> loginCodes = new HashSet<string>();
		private readonly NewsState news = new NewsState();

		public NewsState News
		{
			get { return news; }
		}

		// Plain JSON text: quotes as \" and letters as they are (the client's JSON reader takes both forms).
		public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public GameServiceHandlers(GameData data)
		{
			this.data = data;
		}

		public string NewSession()
		{
			string key = Guid.NewGuid().ToString("N");
			sessions[key] = "OTP-" + rnd.Next(100000, 999999);
			return key;
		}

		public string Otp(string key)
		{
			return sessions[key];
		}

		// The session is known and, unless otp is null, its current OTP is otp.
		public bool IsSession(string key, string otp)
		{
			string current;
			return sessions.TryGetValue(key, out current) && (otp == null || otp == current);
		}

		public bool UseLoginCode(string code)
		{
			return loginCodes.Remove(code);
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
			return Time(DateTime.Now);
		}

		private static string Time(DateTime t)
		{
			return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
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
			string otp = "OTP-" + rnd.Next(100000, 999999);
			sessions[r.S("sessionKey")] = otp;
			return otp;
		}

		// A new login code for the Muse session-key updater, made from the session and good for one login.
		public object CBToGetNewLC(Req r)
		{
			string code = "LC-" + r.S("sessionKey").Substring(0, 8) + "-" + rnd.Next(100000, 999999);
			loginCodes.Add(code);
			return code;
		}

		// The codes CBToGetNewLC handed out and no login has used yet, for the hosts to read back.
		public List<string> LoginCodes
		{
			get { return loginCodes.ToList(); }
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

		// What a new account finds: two mails, three other players (one asking to be a friend, one who
		// beat the player in the arena), their pets within Max_Lv.
		private void SeedWorld(int firstPetId)
		{
			// MailType numbers follow eClientGiftType { Unknown, FriendValue, Item, GameMoney, Gem, Energy, GameTowerGift }.
			p.Mails.Add(new MailRec { MailID = p.NextMailID++, Title = "Welcome", Type = 3, Value = "1000" });
			p.Mails.Add(new MailRec { MailID = p.NextMailID++, Title = "Gift", Type = 6, Value = "199993;10" });
			List<int> pets = PetIDs();
			string[] names = { "Aki", "Bo", "Chen" };
			for (int i = 0; i < names.Length; i++)
			{
				OtherPlayer o = new OtherPlayer();
				o.ID = p.AccountID + 1 + i;
				o.Name = names[i];
				o.Level = 5 + i * 5;
				o.PetID = pets.Count > i ? pets[i] : firstPetId;
				o.PetLV = Math.Min(o.Level, data.FieldInt("Pet", o.PetID, "Max_Lv", o.Level));
				o.PKScore = 900 + i * 100;
				o.StageScore = SeedScores(o.Level);
				p.Others.Add(o);
			}
			p.FriendReqs.Add(p.Others[2].ID);
			p.Challenged.Add(new PKResult { Time = DateTime.Now.AddHours(-1), Other = p.Others[0].ID });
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

		// The gifts the GameTower platform holds for the player go to the mailbox (the client reloads it on "UpdateGift").
		public object Player_GetGameTowerGift(Req r)
		{
			foreach (MailRec m in p.GameTowerGifts)
			{
				m.MailID = p.NextMailID++;
				p.Mails.Add(m);
			}
			if (p.GameTowerGifts.Count > 0)
			{
				p.MarkDirty("UpdateGift");
			}
			p.GameTowerGifts.Clear();
			return Ok();
		}

		// The start of an Attainment row's ClearDate cycle: 0 ever, 1 today, 2 the last two weeks.
		private static DateTime CycleStart(int clearDate)
		{
			return clearDate == 1 ? DateTime.Today : clearDate == 2 ? DateTime.Today.AddDays(-13) : DateTime.MinValue;
		}

		// The row's Action counted over its cycle, held against Value by Compare.
		private bool Reached(int id)
		{
			DateTime from = CycleStart(data.FieldInt("Attainment", id, "ClearDate", 0));
			int n = 0;
			switch (data.Field("Attainment", id, "Action"))
			{
				case "PlayerLevel":
					n = p.Level;
					break;
				case "FinishStage":
					n = p.StageFinishes.Count(t => t >= from);
					break;
				case "Total_Win":
					n = p.PKResults.Count(x => x.Time >= from && x.Win);
					break;
				case "Total_Figth":
					n = p.PKResults.Count(x => x.Time >= from);
					break;
			}
			int v = data.FieldInt("Attainment", id, "Value", 0);
			switch (data.Field("Attainment", id, "Compare"))
			{
				case ">":
					return n > v;
				case "<":
					return n < v;
				case "<=":
					return n <= v;
				case "=":
				case "==":
					return n == v;
				default:
					return n >= v;
			}
		}

		private bool Paid(int id)
		{
			DateTime t;
			return p.AchievementPaid.TryGetValue(id, out t) && t >= CycleStart(data.FieldInt("Attainment", id, "ClearDate", 0));
		}

		// The reached rows, by ClearDate in AwardList, D_AwardList and TW_AwardList; Get is "" until the award is paid.
		public object Player_GetAchievement(Req r)
		{
			List<object>[] lists = { new List<object>(), new List<object>(), new List<object>() };
			foreach (int id in data.Keys("Attainment").Where(Reached))
			{
				lists[Math.Clamp(data.FieldInt("Attainment", id, "ClearDate", 0), 0, 2)].Add(D("ID", id, "Award", data.FieldInt("Attainment", id, "Award", 0),
					"Number", data.FieldInt("Attainment", id, "Number", 0), "Get", Paid(id) ? Time(p.AchievementPaid[id]) : string.Empty));
			}
			return Ok("AwardList", lists[0], "D_AwardList", lists[1], "TW_AwardList", lists[2]);
		}

		public object Player_GetAchievementGift(Req r)
		{
			int id = r.I("iAchievementID");
			if (!data.Table("Attainment").ContainsKey(id) || !Reached(id) || Paid(id))
			{
				return Fail(-1, "Achievement gift is not available");
			}
			p.AchievementPaid[id] = DateTime.Now;
			Actions a = new Actions();
			Reward(a, data.FieldInt("Attainment", id, "Award", 0), data.FieldInt("Attainment", id, "Number", 0));
			return a.Into(Ok());
		}

		public object GM_DeletePlayer(Req r)
		{
			// Record IDs go on counting, as a database's do, so the next role's pets and items are new to the game.
			int nextDBID = p.NextDBID;
			p = new PlayerState();
			p.NextDBID = nextDBID;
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

		public object GM_ReportAnalyzeLog(Req r)
		{
			p.AnalyzeLogs.Add(r.S("strCriticalLog_"));
			return Ok();
		}

		// GMMessage is JSON text {"<type>":["<text>",...]} of the server's GM messages.
		public object GM_GetGMMessage(Req r)
		{
			Dictionary<string, List<string>> byType = new Dictionary<string, List<string>>();
			foreach (GMMessageRec m in news.GMMessages)
			{
				string key = m.Type.ToString();
				if (!byType.ContainsKey(key))
				{
					byType[key] = new List<string>();
				}
				byType[key].Add(m.Text);
			}
			return Ok("GMMessage", Js(byType));
		}

		public object GM_GetAllGMMessage(Req r)
		{
			return GM_GetGMMessage(r);
		}

		// IDList is JSON text of the IDs above MaxSerial, the client's highest.
		public object BoardCast_GetMsgID(Req r)
		{
			return Ok("IDList", Js(news.Broadcasts.Keys.Where(id => id > r.I("MaxSerial")).ToList()));
		}

		public object BoardCast_GetGMMsgID(Req r)
		{
			return Ok("IDList", Js(news.GMBroadcasts.Keys.Where(id => id > r.I("MaxSerial")).ToList()));
		}

		// Info is JSON text {"<ID>":"<text>"} of the asked IDs the server holds.
		public object BoardCast_GetMsgListByIDList(Req r)
		{
			Dictionary<string, object> info = new Dictionary<string, object>();
			foreach (int id in Req.UList(r.J("jsonID")).Select(u => (int)u).Where(news.Broadcasts.ContainsKey))
			{
				info[id.ToString()] = news.Broadcasts[id];
			}
			return Ok("Info", Js(info));
		}

		// Info is JSON text {"<ID>":{Msg,LoopTime,StartTime,EndTime}}.
		public object BoardCast_GetGMMsgListByIDList(Req r)
		{
			Dictionary<string, object> info = new Dictionary<string, object>();
			foreach (int id in Req.UList(r.J("jsonID")).Select(u => (int)u).Where(news.GMBroadcasts.ContainsKey))
			{
				GMBroadcastRec b = news.GMBroadcasts[id];
				info[id.ToString()] = D("Msg", b.Msg, "LoopTime", b.LoopTime, "StartTime", Time(b.StartTime), "EndTime", Time(b.EndTime));
			}
			return Ok("Info", Js(info));
		}

		#endregion
	}
}
