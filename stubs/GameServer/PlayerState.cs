// Stands in for the game's server: the one in-memory player account and the few other players it meets.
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
		public int Money;
		public int Exp;
		public List<int> DropIDs = new List<int>();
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
		public HashSet<int> SentReqs = new HashSet<int>();
		public HashSet<int> EnergyAsked = new HashSet<int>();
		public HashSet<int> EnergyGiven = new HashSet<int>();
		public int Recommander;
		public SortedDictionary<int, bool> Achievements = new SortedDictionary<int, bool>();
		public SortedSet<int> ClearedNormal = new SortedSet<int>();
		public SortedSet<int> ClearedActivity = new SortedSet<int>();
		public Dictionary<int, int> StageScore = new Dictionary<int, int>();
		public Dictionary<int, int> ExchangeUsed = new Dictionary<int, int>();
		public PendingBattle Battle;
		public PendingStrength Strength;
		public int PKScore = 1000;
		public int PKPoint;
		public DateTime PKRecoverTime = DateTime.Now;
		public int PKWin;
		public int PKLose;
		public int PKContinueWin;
		public int PKContinueLose;
		public int NextDBID = 1;
		public int NextMailID = 1;
		// Action words for the client's next GM_SynDirtyData (DirtyDataMgr.DoDrityAction), set when the account changes outside its requests.
		public List<string> DirtyActions = new List<string>();
		public List<string> CriticalLogs = new List<string>();

		public PlayerState()
		{
			for (int i = 0; i < Teams.Length; i++)
			{
				Teams[i] = new TeamRec();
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
