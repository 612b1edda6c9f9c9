// Stands in for the game's server: friend, arena (PK), mail and battle methods of the game service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class GameServiceHandlers
	{
		#region friends

		// ePKRank 1..9 from a PK score.
		private static int PKRank(int score)
		{
			return Math.Clamp(9 - (score - 500) / 200, 1, 9);
		}

		private static Dictionary<string, object> PetInfo(OtherPlayer o)
		{
			return D("PetID", o.PetID, "Level", o.PetLV, "Skill1", o.Skill[0], "Skill2", o.Skill[1], "Skill3", o.Skill[2], "Skill4", o.Skill[3],
				"Equip1", 0, "Equip2", 0, "Equip1ItemID", 0, "Equip2ItemID", 0);
		}

		private static Dictionary<string, object> FriendJson(OtherPlayer o)
		{
			return D("ID", o.ID, "Name", o.Name, "PlayerLV", o.Level, "LastTime", Now(), "URL", string.Empty,
				"PKScore", o.PKScore, "PKRank", PKRank(o.PKScore), "PetInfo", PetInfo(o));
		}

		private string FriendList(Func<OtherPlayer, bool> which)
		{
			return Js(p.Others.Where(which).Select(FriendJson).ToList());
		}

		public object Friend_GetFriendInfo_New(Req r)
		{
			return Ok("Data", p.Others.Where(o => p.Friends.Contains(o.ID)).Select(o => D("ID", o.ID, "Name", o.Name)).ToList());
		}

		public object Friend_GetFriendInfo(Req r)
		{
			return Ok("Data", FriendList(o => p.Friends.Contains(o.ID)));
		}

		public object Friend_GetRandomPlayer(Req r)
		{
			return Ok("Data", FriendList(o => !p.Friends.Contains(o.ID)));
		}

		public object Friend_GetAllAddFriendReq(Req r)
		{
			return Ok("Data", FriendList(o => p.FriendReqs.Contains(o.ID)));
		}

		public object Friend_GetDetailInfo(Req r)
		{
			OtherPlayer o = p.FindOther(Req.ToI(r.J("JsonStr")?["MyFriendID"]));
			if (o == null || !p.Friends.Contains(o.ID))
			{
				return Fail(-1, "No such friend");
			}
			return Ok("FriendData", D("PlayerLV", o.Level, "LastTime", Now(), "PKScore", o.PKScore, "PKRank", PKRank(o.PKScore),
				"URL", string.Empty, "GTInfo", null, "PetInfo", PetInfo(o)));
		}

		// -2 already asked, -3 they asked first, -4 already friends, -6 friend list full; -1 no such player (none of the codes
		// FriendDataMgr maps fits that case, so the game says nothing to it).
		public object Friend_SendAddFriendReq(Req r)
		{
			OtherPlayer o = p.FindOther(r.I("TargerID_"));
			if (o == null)
			{
				return Fail(-1, "No such player");
			}
			if (p.Friends.Contains(o.ID))
			{
				return Fail(-4, "Already friends");
			}
			if (p.SentReqs.Contains(o.ID))
			{
				return Fail(-2, "Already asked");
			}
			if (p.FriendReqs.Contains(o.ID))
			{
				return Fail(-3, "They asked first");
			}
			if (p.Friends.Count >= Cfg("StartFriendSize", 20) + p.FriendSize)
			{
				return Fail(-6, "Friend list is full");
			}
			p.SentReqs.Add(o.ID);
			return Ok();
		}

		public object Friend_SendAddFriendResult(Req r)
		{
			OtherPlayer o = p.FindOther(r.I("TargerID_"));
			if (o == null || !p.FriendReqs.Remove(o.ID))
			{
				return Fail(-1, "No such request");
			}
			if (r.I("IsAgree") == 1)
			{
				p.Friends.Add(o.ID);
			}
			return Ok("PKScore", o.PKScore, "PKRank", PKRank(o.PKScore));
		}

		public object Friend_DeleteFriend(Req r)
		{
			return p.Friends.Remove(r.I("TargetID_")) ? Ok() : Fail(-1, "No such friend");
		}

		// -101 oneself, -2 already done (once per target while the server runs); each gives 10 friend value.
		private object FriendValueDeal(Req r, HashSet<int> done)
		{
			int id = r.I("iTargetID_");
			if (id == p.AccountID)
			{
				return Fail(-101, "Not to oneself");
			}
			if (p.FindOther(id) == null)
			{
				return Fail(-1, "No such player");
			}
			if (!done.Add(id))
			{
				return D("Result", -2, "Msg", "Already done", "From", p.AccountID, "TO", id);
			}
			AddFriendValue(10);
			return Ok("From", p.AccountID, "TO", id);
		}

		// Up to MaxFriendValue; the client learns the new value through its friend-value sync (DirtyDataMgr "FriendValue").
		private void AddFriendValue(int n)
		{
			p.FriendValue = Math.Min(Cfg("MaxFriendValue", 100000), p.FriendValue + n);
			p.MarkDirty("FriendValue");
		}

		// A Facebook post of a new pet: POFriendEnergy energy, up to MaxEnergy (the client then syncs its energy).
		public object Friend_FBPOEnergy(Req r)
		{
			RefreshEnergy();
			p.Energy = Math.Max(p.Energy, Math.Min(MaxEnergy(), p.Energy + Cfg("POFriendEnergy", 0)));
			return Ok();
		}

		// A Facebook post of a stage rank: POFriendEnergy friend value, as BattleFinishControl offers it.
		public object Friend_FBPOFriendValue(Req r)
		{
			AddFriendValue(Cfg("POFriendEnergy", 0));
			return Ok();
		}

		public object Friend_NeedEnergy(Req r)
		{
			return FriendValueDeal(r, p.EnergyAsked);
		}

		public object Friend_GiveEnergy(Req r)
		{
			return FriendValueDeal(r, p.EnergyGiven);
		}

		public object Friend_SynClientFriendValue(Req r)
		{
			return Ok("strResultContent_", Js(D("TotalFriendValue", p.FriendValue)));
		}

		// The stage's board [{ID,Name,Score,URL,Rank,GTInfo}]: the player and the friends with a score there, best first (a friend
		// ahead of the player on a tie), ranked from 1.
		private List<Dictionary<string, object>> Board(int stage)
		{
			List<Dictionary<string, object>> rows = p.Others.Where(o => p.Friends.Contains(o.ID) && o.StageScore.ContainsKey(stage))
				.Select(o => D("ID", o.ID, "Name", o.Name, "Score", o.StageScore[stage], "URL", string.Empty, "GTInfo", string.Empty)).ToList();
			int score;
			if (p.StageScore.TryGetValue(stage, out score))
			{
				rows.Add(D("ID", p.AccountID, "Name", p.Name, "Score", score, "URL", string.Empty, "GTInfo", string.Empty));
			}
			rows = rows.OrderByDescending(x => (int)x["Score"]).ThenBy(x => (int)x["ID"] == p.AccountID ? 1 : 0).ToList();
			for (int i = 0; i < rows.Count; i++)
			{
				rows[i]["Rank"] = i + 1;
			}
			return rows;
		}

		// The player's rank on the stage's board; one below the last when they have no score there.
		private int BoardRank(int stage)
		{
			List<Dictionary<string, object>> board = Board(stage);
			int i = board.FindIndex(x => (int)x["ID"] == p.AccountID);
			return i < 0 ? board.Count + 1 : i + 1;
		}

		// A seeded player's best scores: the normal stages after the story, one for every five levels, at 10 points a level.
		private Dictionary<int, int> SeedScores(int level)
		{
			return data.Keys("Normal_Stage_Son").Where(id => id > 1).Take(level / 5).ToDictionary(id => id, id => level * 10);
		}

		// The player's own row.
		public object Friend_GetSpaceSelf(Req r)
		{
			return Js(Board(r.I("SpaceID")).Where(x => (int)x["ID"] == p.AccountID).ToList());
		}

		public object Friend_GetSpaceTop4(Req r)
		{
			return Js(Board(r.I("SpaceID")).Take(4).ToList());
		}

		// Info is JSON text {"<stage>":[friend IDs]}: per stage the player has a score on, the friends whose best score there is lower.
		public object Friend_GetMaxOutPose(Req r)
		{
			Dictionary<string, object> info = new Dictionary<string, object>();
			foreach (KeyValuePair<int, int> s in p.StageScore)
			{
				List<int> beaten = p.Others.Where(o => p.Friends.Contains(o.ID) && o.StageScore.ContainsKey(s.Key) && o.StageScore[s.Key] < s.Value)
					.Select(o => o.ID).ToList();
				if (beaten.Count > 0)
				{
					info[s.Key.ToString()] = beaten;
				}
			}
			return Ok("Info", Js(info));
		}

		// ParentStageInfo {"<friend ID>":[parent stage]}: the parent (Normal_Stage_Frist_No) of the friend's furthest stage.
		public object Friend_GetParentStage(Req r)
		{
			Dictionary<string, object> info = new Dictionary<string, object>();
			foreach (OtherPlayer o in p.Others.Where(o => p.Friends.Contains(o.ID) && o.StageScore.Count > 0))
			{
				info[o.ID.ToString()] = new List<int> { data.FieldInt("Normal_Stage_Son", o.StageScore.Keys.Max(), "Normal_Stage_Frist_No", 0) };
			}
			return Ok("ParentStageInfo", info);
		}

		// -1 oneself, -99 already named a recommender.
		public object Friend_AddRecommander(Req r)
		{
			int id = r.I("iToAccountID");
			if (id == p.AccountID)
			{
				return Fail(-1, "Not oneself");
			}
			if (p.Recommander != 0)
			{
				return Fail(-99, "Already named");
			}
			p.Recommander = id;
			return Ok();
		}

		// nOut: how many invitations the player has sent.
		public object FB_QueryInstallPush(Req r)
		{
			return Ok("DBResult", Js(D("nOut", p.InstallPushes.Count)));
		}

		// Keeps the invited Facebook IDs; while fewer than two invitations were sent, each ID gives PushFriendsEnergy energy
		// (RecommandUIMgr shows that sum).
		public object FB_UpdateInstallPush(Req r)
		{
			List<string> ids = new List<string>();
			if (r.J("strFBIDList") is System.Text.Json.Nodes.JsonArray a)
			{
				ids = a.Select(n => n.ToString()).ToList();
			}
			if (p.InstallPushes.Count < 2)
			{
				RefreshEnergy();
				p.Energy += ids.Count * Cfg("PushFriendsEnergy", 0);
			}
			p.InstallPushes.Add(ids);
			return Ok();
		}

		#endregion

		#region arena

		public object PK_GetChallengeList(Req r)
		{
			List<object> list = p.Others.Select(o => (object)D("AccountID", o.ID, "PlayerName", o.Name, "PlayerLevel", o.Level,
				"PKRank", PKRank(o.PKScore), "PlayerIcon", string.Empty, "PKScore", o.PKScore)).ToList();
			return Ok("Percentage", PKPercentage(), "ChallengeInfo", list);
		}

		// The player's place among all players by PK score, as a percentage (first of four is 25).
		private int PKPercentage()
		{
			return (p.Others.Count(o => o.PKScore > p.PKScore) + 1) * 100 / (p.Others.Count + 1);
		}

		// The counts, under prefix, of the PK results since from: wins, losses, revenges fought and won, and the current run of either.
		private void PKCounts(Dictionary<string, object> d, string prefix, DateTime from)
		{
			List<PKResult> results = p.PKResults.Where(x => x.Time >= from).ToList();
			int run = 0;
			for (int i = results.Count - 1; i >= 0 && results[i].Win == results[results.Count - 1].Win; i--)
			{
				run++;
			}
			bool won = results.Count > 0 && results[results.Count - 1].Win;
			d[prefix + "WinnerCount"] = results.Count(x => x.Win);
			d[prefix + "LoseCount"] = results.Count(x => !x.Win);
			d[prefix + "RevengeCount"] = results.Count(x => x.Revenge);
			d[prefix + "RevengeSuccessCount"] = results.Count(x => x.Revenge && x.Win);
			d[prefix + "ContinueWin"] = won ? run : 0;
			d[prefix + "ContinueLose"] = won ? 0 : run;
		}

		// {"<pet UID>":{PetLV,IsLeader}} for the player's used team or another player's one pet.
		public object PK_GetFightingTeamInfo(Req r)
		{
			int id = Req.ToI(r.J("JsonInfo")?["ChallengeAccountID"]);
			Dictionary<string, object> team = Ok();
			OtherPlayer o = p.FindOther(id);
			if (o != null)
			{
				team[(((ulong)o.ID << 31) + (ulong)o.PetID).ToString()] = D("PetLV", o.PetLV, "IsLeader", true);
				return team;
			}
			if (id != p.AccountID)
			{
				return Fail(-1, "No such player");
			}
			TeamRec t = p.Teams[p.UsedTeam];
			for (int i = 0; i < 3; i++)
			{
				PetRec pet;
				if (p.Pets.TryGetValue(t.Pets[i], out pet))
				{
					team[(((ulong)pet.DBID << 31) + (ulong)pet.PetID).ToString()] = D("PetLV", pet.LV, "IsLeader", t.Leader == i + 1);
				}
			}
			return team;
		}

		// LastRoundRank is the rank of the score the player ended the last day with (a round is a day); 99 (none) if they did not play.
		public object PK_GetSelfPKData(Req r)
		{
			RefreshPKPoint();
			PKResult last = p.PKResults.LastOrDefault(x => x.Time < DateTime.Today);
			Dictionary<string, object> d = Ok("PKScore", p.PKScore, "LastRoundRank", last == null ? 99 : PKRank(last.Score), "PKPoint", p.PKPoint,
				"LastRecoverTime", Time(p.PKRecoverTime), "PKInfo", RevengeMails());
			PKCounts(d, string.Empty, DateTime.MinValue);
			PKCounts(d, "D_", DateTime.Today);
			PKCounts(d, "TW_", DateTime.Today.AddDays(-13));
			return d;
		}

		// A revenge mail as the client reads it (IsWin "0" when the player won); a lost one is revenged by a revenge won
		// against that player after it.
		private List<object> RevengeMails()
		{
			return p.Challenged.Select((c, i) =>
			{
				OtherPlayer o = p.FindOther(c.Other);
				PKResult revenge = p.PKResults.FirstOrDefault(x => x.Revenge && x.Win && x.Other == c.Other && x.Time > c.Time);
				return (object)D("PK_PlayerName", o.Name, "IsWin", c.Win ? "0" : "1", "PKTime", Time(c.Time), "ActionTime", revenge == null ? string.Empty : Time(revenge.Time),
					"PlayerLevel", o.Level, "PlayerRank", PKRank(o.PKScore), "PlayerIcon", string.Empty, "PlayerScore", o.PKScore, "PlayerAccountID", o.ID, "SerialID", i + 1);
			}).ToList();
		}

		// Costs one PK point. A fight started from the revenge mail of a lost challenge by that player is a revenge.
		public object PK_Start(Req r)
		{
			RefreshPKPoint();
			OtherPlayer o = p.FindOther(Req.ToI(r.J("JsonInfo")?["ChallengeAccountID"]));
			if (o == null)
			{
				return Fail(-1, "No such player");
			}
			if (p.PKPoint <= 0)
			{
				return Fail(-1, "No PK point left");
			}
			p.PKPoint--;
			int mail = Req.ToI(r.J("JsonInfo")?["RevengeSerialID"]) - 1;
			p.PKFight = new PKResult { Other = o.ID, Revenge = mail >= 0 && mail < p.Challenged.Count && p.Challenged[mail].Other == o.ID && !p.Challenged[mail].Win };
			return Ok();
		}

		public object PK_End(Req r)
		{
			bool win = Req.ToI(r.J("JsonInfo")?["IsWin"]) == 1;
			p.PKScore = win ? p.PKScore + 20 : Math.Max(0, p.PKScore - 10);
			PKResult result = p.PKFight ?? new PKResult();
			result.Time = DateTime.Now;
			result.Win = win;
			result.Score = p.PKScore;
			p.PKResults.Add(result);
			p.PKFight = null;
			return Ok();
		}

		// A bare list [{PlayerName,PlayerLevel,PlayerURL,PetID,PetLV,Score,Level}], best score first.
		public object BillBoard_GetTWTop50(Req r)
		{
			List<Dictionary<string, object>> list = p.Others.Select(o => D("PlayerName", o.Name, "PlayerLevel", o.Level, "PlayerURL", string.Empty,
				"PetID", o.PetID, "PetLV", o.PetLV, "Score", o.PKScore, "Level", PKRank(o.PKScore))).ToList();
			PetRec lead = p.Pets.Values.FirstOrDefault();
			if (p.Created && lead != null)
			{
				list.Add(D("PlayerName", p.Name, "PlayerLevel", p.Level, "PlayerURL", string.Empty, "PetID", lead.PetID, "PetLV", lead.LV,
					"Score", p.PKScore, "Level", PKRank(p.PKScore)));
			}
			return Js(list.OrderByDescending(x => (int)x["Score"]).ToList());
		}

		#endregion

		#region mail

		public object Gift_GetAllGift(Req r)
		{
			return Ok("DBResult", Js(p.Mails.Select(m => D("MailID", m.MailID, "MailTitle", m.Title, "MailType", m.Type, "Value", m.Value)).ToList()));
		}

		// -99 when the mail is gone. GameMoney (3) the client adds itself; the rest comes back as actions.
		public object Gift_ReceiveGift(Req r)
		{
			MailRec m = p.Mails.Find(x => x.MailID == r.I("MailID_"));
			if (m == null)
			{
				return Fail(-99, "Gift already taken");
			}
			p.Mails.Remove(m);
			Actions a = new Actions();
			string[] v = m.Value.Split(';');
			int n;
			int.TryParse(v[0], out n);
			switch (m.Type)
			{
				case 1:
					Reward(a, 199994, n);
					break;
				case 2:
					Reward(a, n, 1);
					break;
				case 3:
					p.Money += n;
					break;
				case 4:
					Reward(a, 199993, n);
					break;
				case 5:
					Reward(a, 199998, n);
					break;
				case 6:
					Reward(a, n, v.Length > 1 ? int.Parse(v[1]) : 1);
					break;
			}
			return a.Into(Ok());
		}

		#endregion

		#region battle

		// {"<stage>":"<Kind>_<from>;<to>;<rate>\\..."} of the stage bonuses (StageBonusRec) of one stage type.
		private object Bonus(int type)
		{
			Dictionary<string, string> bonus = new Dictionary<string, string>();
			foreach (IGrouping<int, StageBonusRec> g in news.StageBonuses.Where(b => b.Type == type).GroupBy(b => b.SceneID))
			{
				bonus[g.Key.ToString()] = string.Join("\\", g.Select(b => b.Kind + "_" + Time(b.From) + ";" + Time(b.To) + ";" + b.Rate.ToString(CultureInfo.InvariantCulture)));
			}
			return bonus.Count == 0 ? string.Empty : Js(bonus);
		}

		public object getNormalBonus(Req r)
		{
			return Bonus(0);
		}

		public object getActiveBonus(Req r)
		{
			return Bonus(1);
		}

		public object readFinishBattleScene(Req r)
		{
			return Js(p.ClearedNormal);
		}

		public object readFinishActivityScene(Req r)
		{
			return Js(p.ClearedActivity);
		}

		// A battle still open (the game stopped before EndBattle or LeaveBattle) is closed and its energy and money given back:
		// {"Energy":"<n>","GameMoney":"<n>"}; "" when there is none.
		public object checkIsInBattle(Req r)
		{
			PendingBattle b = p.Battle;
			if (b == null)
			{
				return string.Empty;
			}
			p.Battle = null;
			RefreshEnergy();
			p.Energy += b.Energy;
			p.Money += b.NeedMoney;
			return Js(D("Energy", b.Energy.ToString(), "GameMoney", b.NeedMoney.ToString()));
		}

		// Takes the stage's energy and Stage_Need_Money; refuses a stage whose previous one (_Brother) is not cleared. Each of the
		// stage's _Many enemies carries the next of the scene's drops (SceneDropItem) until they run out; the pay is Stage_Money.
		// Answers an error word the game handles or the enemy list.
		public object StartBattle(Req r)
		{
			int type = r.I("BattleType");
			int scene = r.I("SceneKey");
			string table = type == 0 ? "Normal_Stage_Son" : "Activity_Stage_Son";
			string prefix = type == 0 ? "Normal_Stage_" : "Activity_Stage_";
			// The arena battle (client's pkScene, BattleType 1, SceneID 1087) has no stage row.
			bool pk = type == 1 && scene == 1087;
			int before = data.FieldInt(table, scene, prefix + "Brother", 0);
			if (!pk && data.Table(table).Count > 0 && (!data.Table(table).ContainsKey(scene) || before > 0 && !(type == 0 ? p.ClearedNormal : p.ClearedActivity).Contains(before)))
			{
				return "No Scene";
			}
			int teamIdx = r.I("TeamIdx") - 1;
			if (teamIdx < 0 || teamIdx >= p.Teams.Length || p.Teams[teamIdx].Pets.All(id => !p.Pets.ContainsKey(id)))
			{
				return "Get Team Error";
			}
			RefreshEnergy();
			PendingBattle b = new PendingBattle();
			b.Energy = data.FieldInt(table, scene, prefix + "Energy", 0);
			if (p.Energy < b.Energy)
			{
				return "No Energy";
			}
			b.NeedMoney = data.FieldInt(table, scene, "Stage_Need_Money", 0);
			if (p.Money < b.NeedMoney)
			{
				return "Not Enough GameMoney";
			}
			p.Energy -= b.Energy;
			p.Money -= b.NeedMoney;
			b.Type = type;
			b.SceneID = scene;
			b.Exp = data.FieldInt(table, scene, prefix + "Exp", 10);
			b.Money = data.FieldInt(table, scene, "Stage_Money", 0);
			List<int> drops = SceneDrops(data.Field(table, scene, prefix + "Sence"));
			List<object> npcs = new List<object>();
			for (int i = 1; i <= data.FieldInt(table, scene, prefix + "Many", 0); i++)
			{
				int id = i <= drops.Count ? drops[i - 1] : 0;
				if (id > 0)
				{
					b.DropIDs.Add(id);
				}
				npcs.Add(D("NPCIdx", i, "Key", id == 0 ? 0 : id < 100000 ? 3 : id < 200000 ? 2 : 1, "Value", id));
			}
			p.Battle = b;
			return Js(npcs);
		}

		// The scene's SceneDropItem list ({"<scene>":[ids]}); none when the scene has no entry.
		private List<int> SceneDrops(string sceneName)
		{
			try
			{
				string raw = data.Raw("SceneDropItem");
				if (raw != null)
				{
					Dictionary<string, List<int>> map = JsonSerializer.Deserialize<Dictionary<string, List<int>>>(raw);
					List<int> ids;
					if (map.TryGetValue(sceneName, out ids) && ids.Count > 0)
					{
						return ids;
					}
				}
			}
			catch (JsonException)
			{
			}
			return new List<int>();
		}

		// Pays out the drops, money and exp rolled by StartBattle; "" when no battle is running.
		public object EndBattle(Req r)
		{
			PendingBattle b = p.Battle;
			if (b == null)
			{
				return string.Empty;
			}
			p.Battle = null;
			Dictionary<string, object> reply = D("SceneClear", string.Empty, "BattleSceneIdx", b.SceneID, "BattleType", b.Type);
			List<string> drops = new List<string>();
			List<string> uids = new List<string>();
			foreach (int id in b.DropIDs)
			{
				string super = string.Empty;
				if (id < 100000)
				{
					PetRec pet = AddPet(id);
					uids.Add((((ulong)pet.DBID << 31) + (ulong)id).ToString());
					super = string.Join(";", pet.Skill);
					drops.Add("3:" + id);
				}
				else
				{
					ItemRec item = AddItem(id);
					uids.Add(item.UID.ToString());
					drops.Add((item.IsEquip ? "1:" : "2:") + id);
				}
				reply["Super" + (drops.Count - 1)] = super;
			}
			reply["Drop_info"] = string.Join("|", drops);
			reply["ItemUID_info"] = string.Join("|", uids);
			p.Money += b.Money;
			p.Exp += b.Exp;
			int need;
			while ((need = data.FieldInt("Player_Exp", p.Level, "Play_exp", 100 * p.Level)) > 0 && p.Exp >= need)
			{
				p.Exp -= need;
				p.Level++;
			}
			(b.Type == 0 ? p.ClearedNormal : p.ClearedActivity).Add(b.SceneID);
			p.StageFinishes.Add(DateTime.Now);
			// The story battle (NewComerStory: scene 1) done, the hub starts the tutorial at step 0 (DontDestroyMgr reads it
			// from the player's attributes).
			if (b.Type == 0 && b.SceneID == 1 && p.NewPlayerState == -1)
			{
				p.NewPlayerState = 0;
			}
			// The player's rank among the friends on the stage with the new best score, and how many places it rose.
			int before = BoardRank(b.SceneID);
			int best;
			p.StageScore.TryGetValue(b.SceneID, out best);
			p.StageScore[b.SceneID] = Math.Max(best, r.I("Score"));
			reply["Rank"] = BoardRank(b.SceneID);
			reply["DiffRank"] = before - (int)reply["Rank"];
			// Up to three friends of the board nearest the player's place, in place order, as the results page reads them: name,
			// picture URL, score as text, place.
			List<Dictionary<string, object>> near = Board(b.SceneID).Where(x => (int)x["ID"] != p.AccountID)
				.OrderBy(x => Math.Abs((int)x["Rank"] - (int)reply["Rank"])).Take(3).OrderBy(x => (int)x["Rank"]).ToList();
			for (int i = 0; i < near.Count; i++)
			{
				reply["Info" + i] = new List<object> { near[i]["Name"], near[i]["URL"], near[i]["Score"].ToString(), near[i]["Rank"] };
			}
			return Js(reply);
		}

		public object LeaveBattle(Req r)
		{
			p.Battle = null;
			return Ok();
		}

		#endregion
	}
}
