// Stands in for the game's server: the one in-memory player account, the few other players it meets, and what it announces to all.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class PetRec
	{
		public int DBID;
		public int PetID;
		public int LV = 1;
		public int Exp;
		public int[] Skill = new int[4];
		public int[] EquipDBID = new int[2];
		public int[] EquipItemID = new int[2];
	}

	// An owned item or piece of equipment (ItemID 200000 and up); UID = (DBID << 31) + ItemID.
	public class ItemRec
	{
		public int DBID;
		public int ItemID;
		public int StrengthLV = 1;
		public int Value1;
		public int Value2;
		public string Addition = string.Empty;

		public bool IsEquip
		{
			get { return ItemID >= 200000; }
		}

		public ulong UID
		{
			get { return ((ulong)DBID << 31) + (ulong)ItemID; }
		}
	}

	public class TeamRec
	{
		public int Leader = 1;
		public int[] Pets = new int[3];
		public ulong[] Equips = new ulong[2];
	}

	public class MailRec
	{
		public int MailID;
		public string Title;
		public int Type;
		public string Value;
	}

	public class OtherPlayer
	{
		public int ID;
		public string Name;
		public int Level;
		public int PetID;
		public int PetLV;
		public int[] Skill = new int[] { 1, 2, 3, 4 };
		public int PKScore;
		// Best score per stage played (seeded by SeedScores; a host may set more).
		public Dictionary<int, int> StageScore = new Dictionary<int, int>();
	}

	// A strengthening result waiting for Shop_EquipStrengthSaveServerTwo.
	public class PendingStrength
	{
		public ulong UID;
		public int LV;
		public int Value1;
		public int Value2;
	}

	// Drops rolled by StartBattle and paid out by EndBattle.
	public class PendingBattle
	{
		public int Type;
		public int SceneID;
		public int Energy;
		public int NeedMoney;
		public int Money;
		public int Exp;
		public List<int> DropIDs = new List<int>();
	}

	// A GM broadcast: shown every LoopTime minutes between StartTime and EndTime.
	public class GMBroadcastRec
	{
		public string Msg;
		public int LoopTime;
		public DateTime StartTime = DateTime.Now;
		public DateTime EndTime = DateTime.Now.AddDays(1);
	}

	// A GM message of a type (eBulletinType) or a numbered system bulletin (above 100).
	public class GMMessageRec
	{
		public int Type;
		public string Text;
	}

	// A stage bonus: Kind (Treasure, AIObject, Equipment, Item, Pet, Money) times Rate between From and To.
	public class StageBonusRec
	{
		public int Type;
		public int SceneID;
		public string Kind;
		public float Rate;
		public DateTime From = DateTime.Now;
		public DateTime To = DateTime.Now.AddDays(1);
	}

	// What the server announces to every player: broadcasts by ID, GM broadcasts by ID, GM messages and stage bonuses.
	public class NewsState
	{
		public SortedDictionary<int, string> Broadcasts = new SortedDictionary<int, string>();
		public SortedDictionary<int, GMBroadcastRec> GMBroadcasts = new SortedDictionary<int, GMBroadcastRec>();
		public List<GMMessageRec> GMMessages = new List<GMMessageRec>();
		public List<StageBonusRec> StageBonuses = new List<StageBonusRec>();
	}

	// One PK result as PK_End records it: against Other, a revenge when started from a revenge mail.
	public class PKResult
	{
		public DateTime Time;
		public bool Win;
		public int Score;
		public int Other;
		public bool Revenge;
	}

	public class PlayerState
	{
		public bool Created;
		public int AccountID = 10001;
		public string Name = string.Empty;
		public int Sex;
		public int Level = 1;
		public int Exp;
		public int Energy;
		public DateTime EnergyTime = DateTime.Now;
		public int Money = 5000;
		public int Gem = 100;
		public int FriendValue;
		public int NewPlayerState = -1;
		public int ItemBackpackSize;
		public int PetBackpackSize;
		public int FriendSize;
		public int EqBackpackSize;
		public HashSet<int> Book = new HashSet<int>();
		public SortedDictionary<int, PetRec> Pets = new SortedDictionary<int, PetRec>();
		public SortedDictionary<int, ItemRec> Items = new SortedDictionary<int, ItemRec>();
		public TeamRec[] Teams = new TeamRec[5];
		public int UsedTeam;
		public List<MailRec> Mails = new List<MailRec>();
		public List<OtherPlayer> Others = new List<OtherPlayer>();
		public HashSet<int> Friends = new HashSet<int>();
		public HashSet<int> FriendReqs = new HashSet<int>();
		// Gifts the GameTower platform holds for the player, moved to the mailbox by Player_GetGameTowerGift.
		public List<MailRec> GameTowerGifts = new List<MailRec>();
		public HashSet<int> SentReqs = new HashSet<int>();
		public HashSet<int> EnergyAsked = new HashSet<int>();
		public HashSet<int> EnergyGiven = new HashSet<int>();
		public int Recommander;
		public List<List<string>> InstallPushes = new List<List<string>>();
		// Attainment ID -> when its award was last paid.
		public Dictionary<int, DateTime> AchievementPaid = new Dictionary<int, DateTime>();
		public SortedSet<int> ClearedNormal = new SortedSet<int>();
		public SortedSet<int> ClearedActivity = new SortedSet<int>();
		public Dictionary<int, int> StageScore = new Dictionary<int, int>();
		public List<DateTime> StageFinishes = new List<DateTime>();
		public Dictionary<int, int> ExchangeUsed = new Dictionary<int, int>();
		public PendingBattle Battle;
		public PendingStrength Strength;
		public int PKScore = 1000;
		public int PKPoint;
		public DateTime PKRecoverTime = DateTime.Now;
		public List<PKResult> PKResults = new List<PKResult>();
		// The PK started and not ended yet; the other players' challenges of the player (its revenge mails), Win as the player fared.
		public PKResult PKFight;
		public List<PKResult> Challenged = new List<PKResult>();
		public int NextDBID = 1;
		public int NextMailID = 1;
		// Action words for the client's next GM_SynDirtyData (DirtyDataMgr.DoDrityAction), set when the account changes outside its requests.
		public List<string> DirtyActions = new List<string>();
		public List<string> CriticalLogs = new List<string>();
		public List<string> AnalyzeLogs = new List<string>();

		public PlayerState()
		{
			for (int i = 0; i < Teams.Length; i++)
			{
				Teams[i] = new TeamRec();
			}
		}

		// Adds an action word for the client's next GM_SynDirtyData, once.
		public void MarkDirty(string word)
		{
			if (!DirtyActions.Contains(word))
			{
				DirtyActions.Add(word);
			}
		}

		public ItemRec FindItem(ulong uid)
		{
			ItemRec item;
			return Items.TryGetValue((int)(uid >> 31), out item) && item.UID == uid ? item : null;
		}

		public OtherPlayer FindOther(int id)
		{
			return Others.Find(o => o.ID == id);
		}

		// Takes a pet out of the account, its teams and any equipment it wears.
		public void RemovePet(int dbid)
		{
			Pets.Remove(dbid);
			foreach (TeamRec t in Teams)
			{
				for (int i = 0; i < t.Pets.Length; i++)
				{
					if (t.Pets[i] == dbid)
					{
						t.Pets[i] = 0;
					}
				}
			}
		}

		public void RemoveItem(ulong uid)
		{
			Items.Remove((int)(uid >> 31));
			foreach (PetRec p in Pets.Values)
			{
				for (int i = 0; i < 2; i++)
				{
					if (p.EquipDBID[i] == (int)(uid >> 31))
					{
						p.EquipDBID[i] = 0;
						p.EquipItemID[i] = 0;
					}
				}
			}
		}
	}
}
