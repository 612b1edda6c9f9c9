/*
 * Sets up and runs an NPC, either a table-driven monster or, when IsPK is set, a pet opponent
 * whose stats come from the pet table and its equipment. readTableData assigns an entity ID, reads
 * the Mob or pet row, scales base stats by the current stage's multipliers and, in PK mode, folds
 * equipment bonuses into EntityCommAttr before loading skills. Start (via addShadow) fixes Type,
 * spawns the shadow and parses one-time HP-threshold skills, then handles treasure lookups and
 * caches sibling components. ChangeHP sends hits through the DA, KB and SP shields, then applies
 * them to EntityCommAttr.HP or to NPCPKMgr in PK mode, queues one-time skills and resets the AI
 * skill index when the HP band changes.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(EntityCommAttr))]
[RequireComponent(typeof(NPC_AI))]
[RequireComponent(typeof(SkillCommend))]
[RequireComponent(typeof(NPCBloodUI))]
[RequireComponent(typeof(BuffIcon))]
[RequireComponent(typeof(NPCSkillHit))]
[RequireComponent(typeof(SkillBuff))]
[RequireComponent(typeof(ActionMatcher))]

public class EntityNPC : MonoBehaviour {
	/// <summary>
	/// Sibling component references, filled by readTableData and Start and dropped in OnDestroy.
	/// </summary>
	private	NPC_AI					NPCAIObj;
	private EntityCommAttr			EntityCommAttrObj;
	private	NPCBloodUI				BloodUIObj;
	private StaticTable				NormalSceneTable;
	private StaticTable				ActivitySceneTable;
	private StaticTable				EquipTable;
	private StaticTable				ComposeTable;
	[System.NonSerialized]
	public int						TriggerRadius = 10;
	/// <summary>
	/// Flags loaded from the Mob row in readTableData; mIsToKill starts at 1 until Mob_Canhit
	/// overwrites it.
	/// </summary>
	private int						mIsWakeUpAI;
	private int						mIsToKill = 1;
	/// <summary>
	/// Row key into the Mob table; Start stops all setup when it is 0.
	/// </summary>
	public int						mNPCid;
	/// <summary>
	/// PK mode: stats, career and attack range come from the pet table row mPKPetid at level
	/// mPkLevel instead of the Mob row.
	/// </summary>
	private bool					mIsPK = false;
	private int						mPkLevel;
	private int                     mPKPetid;
	/// <summary>
	/// Item UIDs of the pet's equipment; zero entries are skipped by SetEquipAttr.
	/// </summary>
	private List<ulong>             PetEquips = new List<ulong>();
    /// <summary>
    /// Maps Equip_Skill_Type to an Equip_Skill_ID string; a later item of the same type overwrites
    /// an earlier one. getSkillData and the AI read this map.
    /// </summary>
    private Dictionary<int, string> EquipSkill = new Dictionary<int,string>();
	
	/// <summary>
	/// Written by NPC_PK_SetEquip from the equipment totals; the HP and Heal percentages also scale
	/// those stats in UpBuffAttrNPC.
	/// </summary>
	private int						mCriBonus;    
	private int						mReduceDamage;
	private int						mAddHP_Per;
	private int						mAddHeal_Per;
	private int						mAddATK_Per;
	private int						mAddDEF_Per;
	
	/// <summary>
	/// Itemaddition holds flat equipment totals per property key; Itemaddition_pre holds percentage
	/// totals for only HP, HEAL, ATK and DEF.
	/// </summary>
	private Dictionary<string,int>	Itemaddition;
	private Dictionary<string,int>	Itemaddition_pre;
	private ActionMatcher			NpcActionMatcher;

	// Shadow
	private GameObject	shadowObj;
	
	// 怪物是否警告
	private	bool					IsPlayWarning = false;
	[System.NonSerialized]
	public	bool					IsWarningPlay = false;
	
	// 怪物昏倒相關
	[System.NonSerialized]
	public	int						NoBrainTxtID;

	// NPC 相關
	private StaticTable				EnemyTable	= null;
	/// <summary>
	/// Local x position captured when a Player collision starts; OnCollisionStay restores it each
	/// frame of contact.
	/// </summary>
	private float 					collisionX;
	
	/// <summary>
	/// Maximum HP: the cap for healing and the denominator of every non-PK HP percentage.
	/// </summary>
	private int						mInitHP;
	private int						mIsHate;
	private int						mIsBlood;
	private int						mIsWalk;
	private int						mIsCollider;
	[System.NonSerialized]
	public NPCType					mType;
	private int 					mTargetID;
	
	// 怪物一次性技能相關
	[System.NonSerialized]
	public	bool					mHasTreasure = false;
	[System.NonSerialized]
	public	Dictionary<string, int>	dTreasureInfo = null;
	/// <summary>
	/// HpValue is a 0..1 HP fraction threshold; IsAdd records that the skill has already been
	/// queued, so it fires once.
	/// </summary>
	private class SkillOnlyOneData
	{
		public	int		SkillID;
		public	bool	IsAdd;
		public	float	HpValue;
	}
	private List<SkillOnlyOneData>	SkillOnlyDataList = new List<SkillOnlyOneData>();
	
	/// <summary>
	/// Cast directly from the Mob_Type integer, so the order matters: Normal=0, Boss=1, Trap=2,
	/// NoBrain=3, Battery=4, Talk=5, Killer=6.
	/// </summary>
	public enum NPCType{Normal = 0,Boss,Trap,NoBrain,Battery,Talk,Killer};

	/// <summary>
	/// Seeds the bonus dictionaries with every key the rest of the class indexes, so lookups in
	/// NPC_PK_SetEquip never miss even with no equipment.
	/// </summary>
	public EntityNPC()
	{
		// 玩家損失 能力
		Dictionary<string,int> temp = new Dictionary<string, int > ();
		temp.Add("HP", 0);
		temp.Add("HEAL", 0);
		temp.Add("ATK", 0);
		temp.Add("DEF", 0);
		temp.Add("CRI", 0);
		temp.Add("UNCRI", 0);
		temp.Add("CRIDM", 0);
		temp.Add("UNCRIDM", 0);
		temp.Add("UPCOMBO", 0);
		temp.Add("UPTIME", 0);
		temp.Add("UPDM", 0);
		temp.Add("DMREDUCE", 0);
		temp.Add("UPPOWER", 0);
		// FEVERCOMBO is only ever lowered by equipment, so 5 acts as its ceiling.
		temp.Add("FEVERCOMBO", 5);
		temp.Add("DMBOSS", 0);
		Itemaddition = temp;
		
		// Only these four keys exist, so a percentage property such as "CRI%" fails the filter in
		// _SetEquipAttr and is ignored.
		temp = new Dictionary<string, int > ();
		temp.Add("HP", 0);
		temp.Add("HEAL", 0);
		temp.Add("ATK", 0);
		temp.Add("DEF", 0);
		Itemaddition_pre = temp;
		
		dTreasureInfo = new Dictionary<string, int>();
	}
	
	/// <summary>
	/// Loads the tables in Awake so SetEquipAttr, which readTableData reaches in PK mode, can read
	/// them.
	/// </summary>
	void Awake()
	{
		EquipTable = new StaticTable("Equip");
		ComposeTable = new StaticTable("Compose");
	}
	
	public int IsWakeUpAI{
		get {return mIsWakeUpAI;}
		set {mIsWakeUpAI=value;}
	}

	public int IsToKill{
		get {return mIsToKill;}
		set {mIsToKill=value;}
	}
	
	public int NPCid{
		get {return mNPCid;}
		set {mNPCid=value;}
	}	

	public bool IsPK
	{
		get{return mIsPK;}
		set{mIsPK = value;}
	}

	public int PkLevel
    {
        get { return mPkLevel; }
        set { mPkLevel = value; }
    }
    
    public int PkPetId
    {
        get { return mPKPetid; }
        set { mPKPetid = value; }
    }
    
    public void SetPetEquips(List<ulong> Equips)
    {
        PetEquips = Equips;
    }
    
    /// <summary>
    /// Gathers all equipment bonuses, then applies them. The competitor composite item comes first
    /// (-1 and 0 mean none), then each pet equipment UID, and NPC_PK_SetEquip finally writes the
    /// totals into the stats.
    /// </summary>
    private void SetEquipAttr()
    {
		int CompetitorCompositeID = ProcessingInfo.instance.getCompetitorCompositeID();
		if(CompetitorCompositeID != -1 && CompetitorCompositeID != 0)
		{
			int ItemID = ComposeTable.ReadField_AsInt("Euipe_Id", CompetitorCompositeID);
			if(ItemID != 0)
			{	
				_SetEquipAttr(0,ItemID);
			}
		}
		
        if (PetEquips != null)
        {
            for (int i = 0; i < PetEquips.Count; i++)
            {
                if (PetEquips[i] == 0) continue;
                _SetEquipAttr(PetEquips[i]);
            }
        }

        NPC_PK_SetEquip();
    }
    
    /// <summary>
    /// Two modes: with ItemID only the table item's base strength values apply and the additions
    /// and strength levels stay empty or zero; with only a UID the item data supplies the ID,
    /// additions and both strength levels.
    /// </summary>
    private void _SetEquipAttr(ulong ItemUID,int ItemID = 0)
    {
        int nItemID = 0;
        int StrengthValue1 = 0;
        int StrengthValue2 = 0;
        List<int> AdditionList = new List<int>();

        if (ItemID != 0)
        {
          	nItemID = ItemID;
        }
        else
        {
	        CItemData UnitPetData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(ItemUID);
	        nItemID = (int)UnitPetData.Get("ItemID");
	        AdditionList = UnitPetData.GetAddition();
	        StrengthValue1 = System.Convert.ToInt32(UnitPetData.Get("StrengthValue1").ToString());
			StrengthValue2 = System.Convert.ToInt32(UnitPetData.Get("StrengthValue2").ToString());
		}

        if (nItemID == 0) return;

        bool bIsSatisfy = false;
        // Equip_App_Profession is a pipe list. "0" to "4" must match the career and "5" fits any
        // career, so "1|3" passes for Warrior or Arrow and the item is ignored otherwise.
        string[] TypeList = EquipTable.ReadField_AsString("Equip_App_Profession", nItemID).Split('|');
        foreach (string sType in TypeList)
        {
            if (sType == "0" && EntityCommAttrObj.Career == EntityCareer.Default)
            {
                bIsSatisfy = true;
                break;
            }
            else if (sType == "1" && EntityCommAttrObj.Career == EntityCareer.Warrior)
            {
                bIsSatisfy = true;
                break;
            }
            else if (sType == "2" && EntityCommAttrObj.Career == EntityCareer.Magic)
            {
                bIsSatisfy = true;
                break;
            }
            else if (sType == "3" && EntityCommAttrObj.Career == EntityCareer.Arrow)
            {
                bIsSatisfy = true;
                break;
            }
            else if (sType == "4" && EntityCommAttrObj.Career == EntityCareer.Minister)
            {
                bIsSatisfy = true;
                break;
            }
            else if (sType == "5")
            {
                bIsSatisfy = true;
                break;
            }
        }

        if (!bIsSatisfy) return;

        for (int i = 0; i < AdditionList.Count; i++)
        {
            if (AdditionList[i] == 0) continue;
            string Key = Singleton<ItemDataMgr>.instance().Sepower.ReadField_AsString("Se1_Property", AdditionList[i]);
            // Keeps a key only if it is a flat key in Itemaddition or a "X%" key whose prefix is
            // in Itemaddition_pre; e.g. "ATK%" goes to Itemaddition_pre["ATK"], and an unknown key
            // is skipped.
            if (!Itemaddition.ContainsKey(Key) && !(Key.IndexOf('%') != -1 && Itemaddition_pre.ContainsKey(Key.Split('%')[0]))) continue;
            int Value = Singleton<ItemDataMgr>.instance().Sepower.ReadField_AsInt("Se1_value", AdditionList[i]);

            if (Key.IndexOf('%') != -1)
            {
                Itemaddition_pre[Key.Split('%')[0]]//Key的換成Single 減掉%號
                            += Value;
            }
            else
            {
                // FEVERCOMBO keeps the smallest value seen: starting at 5, an item with 3 sets 3
                // and a later item with 4 leaves 3.
                if (Key != "FEVERCOMBO")
                {
                    Itemaddition[Key]
                                += Value;
                }
                else
                {
                    if (Value < Itemaddition[Key])
                    {
                        Itemaddition[Key] = Value;
                    }
                }
            }
        }

        // Only the first two strength entries count: the first adds StrengthValue1, the second
        // StrengthValue2, and the loop breaks at the third. A value "a;20" with StrengthValue1 5
        // adds 25 to the mapped stat; keys outside the switch add nothing.
        List<KeyValuePair<string, string>> StrengthList = Singleton<ItemMgr>.instance().GetStrengthType(nItemID);
        int i2 = 0;
        foreach (KeyValuePair<string, string> unit in StrengthList)
        {
            int Strength = StrengthValue1;
            if (i2 == 1)
            {
                Strength = StrengthValue2;
            }
            else if (i2 > 1)
            {
                break;
            }
            i2++;
            int Value = System.Convert.ToInt32(unit.Value.Split(';')[1]) + Strength;
            switch (unit.Key)
            {
                case "Equip_Function_Atk":
                    Itemaddition["ATK"] += Value;
                    break;
                case "Equip_Function_Def":
                    Itemaddition["DEF"] += Value;
                    break;
                case "Equip_Function_MaxHp":
                    Itemaddition["HP"] += Value;
                    break;
                case "Equip_Function_Cure":
                    Itemaddition["HEAL"] += Value;
                    break;
                case "Equip_Function_Cri":
                    Itemaddition["CRI"] += Value;
                    break;
                case "Equip_Function_Uncri":
                    Itemaddition["UNCRI"] += Value;
                    break;
            }
        }
        
        // The equipment skill is recorded only when the item's Equip_Pet_Type equals the PK pet's
        // Pet_Type.
        if(EquipTable.ReadField_AsInt("Equip_Pet_Type", nItemID) == EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type", PkPetId))
        {
        	int nEquipType = EquipTable.ReadField_AsInt("Equip_Skill_Type", nItemID);
        	if (EquipSkill.ContainsKey(nEquipType))
			{
				EquipSkill[nEquipType] = EquipTable.ReadField_AsString("Equip_Skill_ID", nItemID);
			}
			else
			{
				EquipSkill.Add(nEquipType,EquipTable.ReadField_AsString("Equip_Skill_ID", nItemID));
			}
		}
    }
    
	public int CriBonus
	{
		get{return mCriBonus;}
		set{mCriBonus = value;}
	}
	
	public int ReduceDamage
	{
		get{return mReduceDamage;}
		set{mReduceDamage = value;}
	}
	
	public int AddHP_Per
	{
		get{return mAddHP_Per;}
		set{mAddHP_Per = value;}
	}
	
	public int AddHeal_Per
	{
		get{return mAddHeal_Per;}
		set{mAddHeal_Per = value;}
	}
	
	public int AddATK_Per
	{
		get{return mAddATK_Per;}
		set{mAddATK_Per = value;}
	}
	
	public int AddDEF_Per
	{
		get{return mAddDEF_Per;}
		set{mAddDEF_Per = value;}
	}
 
    /// <summary>
    /// Copies the totals into EquipAttr and rebuilds each stat as Base+Buff+Equip, with HP and Heal
    /// also scaled by their percentages. For example, base HP 1000 plus equip 200 with AddHP_Per 10
    /// gives 1200*110/100 = 1320, and integer division truncates.
    /// </summary>
    private void NPC_PK_SetEquip()
    {
        EntityCommAttrObj.EquipAttr["ATK"] = Itemaddition["ATK"];
        EntityCommAttrObj.EquipAttr["DEF"] = Itemaddition["DEF"];
        EntityCommAttrObj.EquipAttr["HP"] = Itemaddition["HP"];
        EntityCommAttrObj.EquipAttr["Crit"] = Itemaddition["CRI"];
        EntityCommAttrObj.EquipAttr["Resist_Crit"] = Itemaddition["UNCRI"];
        EntityCommAttrObj.EquipAttr["Heal"] = Itemaddition["HEAL"];
        // Crit damage bonus is the net of CRIDM and UNCRIDM and can be negative.
        mCriBonus = Itemaddition["CRIDM"] - Itemaddition["UNCRIDM"];
        mReduceDamage = Itemaddition["DMREDUCE"];
        mAddHP_Per = Itemaddition_pre["HP"];
        mAddHeal_Per = Itemaddition_pre["HEAL"];
		mAddATK_Per = Itemaddition_pre["ATK"];
		mAddDEF_Per = Itemaddition_pre["DEF"];
		EntityCommAttrObj.ATK = EntityCommAttrObj.BaseAttr["ATK"] + EntityCommAttrObj.BuffAttr["ATK"] + EntityCommAttrObj.EquipAttr["ATK"];
		EntityCommAttrObj.DEF = EntityCommAttrObj.BaseAttr["DEF"] + EntityCommAttrObj.BuffAttr["DEF"] + EntityCommAttrObj.EquipAttr["DEF"];

		EntityCommAttrObj.HP = (EntityCommAttrObj.BaseAttr["HP"] + EntityCommAttrObj.BuffAttr["HP"] + EntityCommAttrObj.EquipAttr["HP"]) *(100 + mAddHP_Per)/100;
		EntityCommAttrObj.Heal = (EntityCommAttrObj.BaseAttr["Heal"] + EntityCommAttrObj.BuffAttr["Heal"] + EntityCommAttrObj.EquipAttr["Heal"])*(100 + mAddHeal_Per)/100;
		
		EntityCommAttrObj.Crit = EntityCommAttrObj.BaseAttr["Crit"] + EntityCommAttrObj.BuffAttr["Crit"] + EntityCommAttrObj.EquipAttr["Crit"];
		EntityCommAttrObj.ResistCrit = EntityCommAttrObj.BaseAttr["Resist_Crit"] + EntityCommAttrObj.BuffAttr["Resist_Crit"] + EntityCommAttrObj.EquipAttr["Resist_Crit"];
		
		// In PK mode NPCPKMgr holds the HP, and ChangeHP reads the percentage back from it.
		NPCPKMgr.instance.InitNPCHP(EntityCommAttrObj.HP, EntityCommAttrObj.id);
		
		// (裝備技能) > AI CD time
		this.gameObject.GetComponent<SkillBuff>().AddBuff(5, EntityCommAttrObj.id, 1, 1, 0);
		// (裝備技能條件) > AI
		NPCAIObj.processPkSkillMap(EquipSkill);
    }
    
	/// <summary>
	/// Recomputes max HP and Heal after buffs change, with the same formula as NPC_PK_SetEquip.
	/// ChangeMaxBlood only moves InitHP and leaves current HP alone; in PK mode the new HP also
	/// goes to NPCPKMgr. ATK and DEF are not refreshed here.
	/// </summary>
	public void UpBuffAttrNPC()
	{
		int NowHp = (EntityCommAttrObj.BaseAttr["HP"] + EntityCommAttrObj.BuffAttr["HP"] + EntityCommAttrObj.EquipAttr["HP"]) *(100 + mAddHP_Per)/100;
		ChangeMaxBlood(NowHp);
		EntityCommAttrObj.Heal = (EntityCommAttrObj.BaseAttr["Heal"] + EntityCommAttrObj.BuffAttr["Heal"] + EntityCommAttrObj.EquipAttr["Heal"])*(100 + mAddHeal_Per)/100;
			
		if (IsPK)
			NPCPKMgr.instance.SetNPCHP(NowHp, EntityCommAttrObj.id);
	}

	 /// <summary>
	 /// Drops component references, empties the treasure data and destroys the shadow child at
	 /// once.
	 /// </summary>
	 void OnDestroy()
	 {
	 	if(NPCAIObj != null)
	 		NPCAIObj = null;
	 	if(EntityCommAttrObj != null)
	 		EntityCommAttrObj = null;
	 	if(BloodUIObj != null)
	 		BloodUIObj = null;
	 	if(dTreasureInfo != null)
	 	{
	 		dTreasureInfo.Clear();
	 		dTreasureInfo = null;
	 	}
	 
	 	if(NpcActionMatcher != null)
	 		NpcActionMatcher = null;
	 	
	 	Object.DestroyImmediate(shadowObj);
	 	shadowObj = null;
	 }

	/// <summary>
	/// addShadow runs first because it sets Type, which readTableData and Update depend on. Then,
	/// for objects named with "Mob" while a PetTeamMgr exists and the server supplies NPCs, the
	/// treasure data is fetched; with no data the NPC removes itself, and a nonzero Value marks it
	/// as a treasure holder.
	/// </summary>
	void Start () {
		if(NPCid == 0)
		{
			Singleton<DebugLogger>.instance().WriteLog("NPC", LogPriority.CRITICAL, "NPCid = 0 , 無法作業喔 = " + this.gameObject.name);
			return ;
		}
		
		addShadow();
		
		if(gameObject.name.IndexOf("Mob") != -1 && GameObject.Find("PetTeamMgr") != null)
		{
			if(TreasureNPCMgr.instance.ServerNPC)
			{
				dTreasureInfo = TreasureNPCMgr.instance.GetNPCInfoData(gameObject.name);
				if(dTreasureInfo != null)
				{
					if(dTreasureInfo["Value"] != 0)
						mHasTreasure = true;
				}
				else
				{
					gameObject.SetActive(false);
					Destroy(gameObject);
					return;
				}
			}
		}
		
		this.gameObject.tag="NPC";
		gameObject.layer = 9;

		NPCAIObj = this.GetComponent<NPC_AI>();
		BloodUIObj = this.GetComponent<NPCBloodUI>();
		EntityCommAttrObj = this.GetComponent<EntityCommAttr>();
		
		// Runs only after the component references above are cached.
		GetComponent<SkillCommend>().SkillCommandStart();
	}
	
	/// <summary>
	/// Reads Type, gives Boss and Normal a rigidbody mass of 35, and returns early for NoBrain,
	/// Trap and Talk. Those three types therefore get no shadow, no PK body scale and no one-time
	/// skills. The shadow is sized to the root SphereCollider's diameter.
	/// </summary>
	private void addShadow()
	{
		EnemyTable	= new StaticTable( "Mob" );
		Type = (NPCType)EnemyTable.ReadField_AsInt( "Mob_Type", NPCid );
		if(Type == NPCType.Boss || Type == NPCType.Normal)
			this.gameObject.rigidbody.mass = 35;
		
		if(Type == NPCType.NoBrain || Type == NPCType.Trap || Type == NPCType.Talk)
			return;

		shadowObj = Instantiate(Resources.Load("shadow")) as GameObject;
		
		SphereCollider SelfCollider = GetComponent<SphereCollider>();
		
		shadowObj.transform.parent = gameObject.transform;
		shadowObj.transform.localScale = new Vector3(SelfCollider.radius*2, SelfCollider.radius*2, shadowObj.transform.localScale.z);
		shadowObj.transform.localPosition = new Vector3(0, 0, SelfCollider.center.z);
		
		if(IsPK)
		{
			// A Pet_Body of 0 falls back to a uniform scale of 0.75.
			float fModeSize = EntityManager.Instance.PetTable.ReadField_AsFloat("Pet_Body", mPKPetid);
			if(fModeSize == 0)
				gameObject.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
			else
				gameObject.transform.localScale = new Vector3(fModeSize, fModeSize, fModeSize);
		}
		
		processSkillOneData();
	}
	
	/// <summary>
	/// Mob_Skill_Only has the form "hp|skill;hp|skill" with hp as a percentage, so "30|1001" queues
	/// skill 1001 once HP reaches 30% or less.
	/// </summary>
	private void processSkillOneData()
	{
		string SkillOnlyString = EnemyTable.ReadField_AsString("Mob_Skill_Only", NPCid);
		if(SkillOnlyString == string.Empty) return;
		
		foreach(string unit in SkillOnlyString.Split(';'))
		{
			int	HpValue = int.Parse(unit.Split('|')[0]);
			int SkillID = int.Parse(unit.Split('|')[1]);
			
			SkillOnlyOneData OneData = new SkillOnlyOneData();
			OneData.SkillID = SkillID;
			OneData.HpValue = HpValue/100.0f;
			SkillOnlyDataList.Add(OneData);
		}
	}
	
	/// <summary>
	/// Gives the NPC a fresh entity ID and registers it before reading stats. Career is set before
	/// SetEquipAttr because the profession check reads it, and skills are loaded after equipment
	/// because the PK skill lookup reads EquipSkill.
	/// </summary>
	public void readTableData()
	{
		EntityCommAttrObj = this.GetComponent<EntityCommAttr>();
		EntityCommAttrObj.id = EntityIDCounter.GetAvailableEntityID(); 
		
		EntityManager.RegisterNPCEntity(this.gameObject);		// 把物件加入 架構 內
		
		EnemyTable	= new StaticTable( "Mob" );
		NPCAIObj = this.GetComponent<NPC_AI>();
		BloodUIObj = this.GetComponent<NPCBloodUI>();


		// Looks among direct children named Bip01 and takes the first SphereCollider under one; if
		// several match, the last one wins.
		SphereCollider BodyCollider = null;
		for(int i=0;i<this.gameObject.transform.childCount;i++)
		{
			Transform childTransform = this.gameObject.transform.GetChild(i);
			if(childTransform.gameObject.name == "Bip01")
			{
				BodyCollider = childTransform.gameObject.GetComponentInChildren<SphereCollider>();
			}
		}

		if(!IsPK)
			EntityCommAttrObj.Career = (EntityCareer)EnemyTable.ReadField_AsInt("Mob_Job", NPCid);
		else
			EntityCommAttrObj.Career = (EntityCareer)EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", PkPetId);
		
		if(BodyCollider)
		{
			if(!IsPK)
				BodyCollider.radius = (float)EnemyTable.ReadField_AsInt("Mob_Atk_Range", NPCid);
			else
			{
				// PK Warrior pets get a fixed attack radius of 4 instead of Pet_Atk_Range.
				if(EntityCommAttrObj.Career == EntityCareer.Warrior)
				{
					BodyCollider.radius = 4.0f;
				}
				else
					BodyCollider.radius = (float)EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Atk_Range", PkPetId);
			}
		}
		Type = (NPCType)EnemyTable.ReadField_AsInt( "Mob_Type", NPCid );
		
		float HpValue = 0, DamageValue = 0, DefenseValue = 0, CritValue = 0, ResistCritValue = 0, HealValue = 0;
		StaticTable SceneTable = null;	// 紀錄各場景table
		string SepcialTable = string.Empty;
		
		NormalSceneTable = new StaticTable("Normal_Stage_Son");
		ActivitySceneTable = new StaticTable("Activity_Stage_Son");

		// 判斷是 一般副本 或是 活動副本
		if( ProcessingInfo.instance.Type == 0 ) SceneTable = NormalSceneTable;
		else SceneTable = ActivitySceneTable;
		
		// Bosses read the "Stage_boss_*" columns and others read "Stage_*".
		if(Type == NPCType.Boss)	SepcialTable = "_boss";
		
		HpValue = SceneTable.ReadField_AsFloat("Stage" + SepcialTable + "_Hp", ProcessingInfo.instance.SceneID);
		// Each multiplier falls back to 1.0 when it is missing or non-positive, and always for
		// Trap and NoBrain. E.g. Stage_Hp 1.5 with Mob_Hp 800 gives 1200.
		if( HpValue <= 0 || Type == NPCType.Trap || Type == NPCType.NoBrain ) 
			HpValue = 1.0f;
	
		DamageValue = SceneTable.ReadField_AsFloat("Stage" + SepcialTable + "_Damage", ProcessingInfo.instance.SceneID);
		if( DamageValue <= 0 || Type == NPCType.Trap || Type == NPCType.NoBrain )
			DamageValue = 1.0f;

		DefenseValue = SceneTable.ReadField_AsFloat("Stage" + SepcialTable + "_Defense",ProcessingInfo.instance.SceneID);
		if( DefenseValue <= 0 || Type == NPCType.Trap || Type == NPCType.NoBrain  )
			DefenseValue = 1.0f;

		CritValue = SceneTable.ReadField_AsFloat("Stage" + SepcialTable + "_Crit", ProcessingInfo.instance.SceneID);
		if( CritValue <= 0 || Type == NPCType.Trap || Type == NPCType.NoBrain  )	
			CritValue = 1.0f;
		
		ResistCritValue = SceneTable.ReadField_AsFloat("Stage" + SepcialTable + "_Resist_Crit", ProcessingInfo.instance.SceneID);
		if( ResistCritValue <= 0 || Type == NPCType.Trap || Type == NPCType.NoBrain  )
			ResistCritValue = 1.0f;

		HealValue = SceneTable.ReadField_AsFloat("Stage" + SepcialTable + "_Heal", ProcessingInfo.instance.SceneID);
		if( HealValue <= 0 || Type == NPCType.Trap || Type == NPCType.NoBrain  )
			HealValue = 1.0f;

		// NPC 基本能力
		EntityCommAttrObj.BaseAttr["HP"] = mInitHP = EntityCommAttrObj.HP = getBasicAttrValue("Mob_Hp", HpValue);
		EntityCommAttrObj.BaseAttr["ATK"] = EntityCommAttrObj.ATK = getBasicAttrValue("Mob_Damage", DamageValue);
		EntityCommAttrObj.BaseAttr["DEF"] = EntityCommAttrObj.DEF = getBasicAttrValue("Mob_Defense", DefenseValue);
		EntityCommAttrObj.BaseAttr["Crit"] = EntityCommAttrObj.Crit = getBasicAttrValue("Mob_Crit", CritValue);
		EntityCommAttrObj.BaseAttr["Resist_Crit"] = EntityCommAttrObj.ResistCrit = getBasicAttrValue("Mob_Resist_Crit", ResistCritValue);
		EntityCommAttrObj.BaseAttr["Heal"] = EntityCommAttrObj.Heal = getBasicAttrValue("Mob_Heal", HealValue);
		
		EntityCommAttrObj.SelfAttr = GetNPCAttr(EnemyTable.ReadField_AsString("Mob_Property", NPCid));

		// Runs after the base stats because NPC_PK_SetEquip adds equipment on top of BaseAttr.
		if(IsPK)
		{
			SetEquipAttr();
			BloodUIObj.IsPK = true;
		}

		IsToKill = EnemyTable.ReadField_AsInt("Mob_Canhit", NPCid);
		IsWakeUpAI = EnemyTable.ReadField_AsInt("IsWakeUpAI", NPCid);
		IsHate = EnemyTable.ReadField_AsInt("IsHate", NPCid);
		IsBlood = EnemyTable.ReadField_AsInt("IsBlood", NPCid);
		IsWalk = EnemyTable.ReadField_AsInt("IsWalk", NPCid);
		IsCollider = EnemyTable.ReadField_AsInt("IsCollider", NPCid);
		getSkillData();
		
		if(Type == NPCType.NoBrain)
			CameraControl.RegisterNoMoveObj(gameObject, NoBrainTxtID);

		// With IsCollider 0, traps keep their collider as a trigger so contact is still reported,
		// while other types lose collision entirely.
		if(IsCollider == 0 && this.gameObject.collider)
		{
			if(Type == NPCType.Trap)
				this.gameObject.collider.isTrigger = true;
			else
				this.gameObject.collider.enabled = false;
		}

		if(IsBlood == 1)
			this.GetComponent<NPCBloodUI>().UIInit();

		// 出場特效
		string bornEffectName = EnemyTable.ReadField_AsString("Mob_Effect", NPCid);
		if( bornEffectName != string.Empty )
		{
			Quaternion BarRotate = new Quaternion();
			BarRotate.eulerAngles = new Vector3(270,0,0);
				ParticleEffectMgr.ShowAttachedParticle(bornEffectName, this.gameObject, Vector3.zero, BarRotate, 0.0f, ParticleCallBack);
		}
	}
	
	// 判斷 所有 技能 用
	private void getSkillData()
	{
		if(!IsPK)
		{
			for(int i = 0; i < 4; i++)
			{
	            EntityCommAttrObj.processSkillData("Mob_Skill_A0" +(i+1).ToString(), EnemyTable.ReadField_AsString("Mob_Skill_A0" +(i+1).ToString(), NPCid));
	            EntityCommAttrObj.processSkillData("Mob_Skill_B0" +(i+1).ToString(), EnemyTable.ReadField_AsString("Mob_Skill_B0" +(i+1).ToString(), NPCid));
	            EntityCommAttrObj.processSkillData("Mob_Skill_C0" +(i+1).ToString(), EnemyTable.ReadField_AsString("Mob_Skill_C0" +(i+1).ToString(), NPCid));
	            EntityCommAttrObj.processSkillData("Mob_Skill_D0" +(i+1).ToString(), EnemyTable.ReadField_AsString("Mob_Skill_D0" +(i+1).ToString(), NPCid));
			}
		}
		else
		{
			string AiValue = string.Empty;
			for(int i = 0; i < 4; i++)
			{
				AiValue = EntityManager.Instance.getPkAIValue(PkPetId, "Mob_Skill_A0" +(i+1).ToString(), EquipSkill);
				EntityCommAttrObj.processSkillData("Mob_Skill_A0" +(i+1).ToString(), AiValue);
				AiValue = EntityManager.Instance.getPkAIValue(PkPetId, "Mob_Skill_B0" +(i+1).ToString(), EquipSkill);
				EntityCommAttrObj.processSkillData("Mob_Skill_B0" +(i+1).ToString(), AiValue);
				AiValue = EntityManager.Instance.getPkAIValue(PkPetId, "Mob_Skill_C0" +(i+1).ToString(), EquipSkill);
				EntityCommAttrObj.processSkillData("Mob_Skill_C0" +(i+1).ToString(), AiValue);
				AiValue = EntityManager.Instance.getPkAIValue(PkPetId, "Mob_Skill_D0" +(i+1).ToString(), EquipSkill);
				EntityCommAttrObj.processSkillData("Mob_Skill_D0" +(i+1).ToString(), AiValue);
			}
		}
	}

	// 取得 對應的 數值
	private int getBasicAttrValue(string AttrName, float AddSceneValue)
	{
		if(!IsPK)
		{
			return (int)(EnemyTable.ReadField_AsInt(AttrName, NPCid) * AddSceneValue);
		}
		else
		{
			AttrName = Singleton<StringUtility>.instance().Replace(AttrName, "Mob", "Pet");
			if(AttrName.IndexOf("Hp") != -1) return EntityManager.getTableKeyValue("Pet_HP", PkLevel, EntityManager.Instance.PetTable.ReadField_AsString("Pet_Hp", PkPetId), PkPetId);
			return EntityManager.getTableKeyValue(AttrName, PkLevel, EntityManager.Instance.PetTable.ReadField_AsString(AttrName, PkPetId), PkPetId);
		}
	}

	/// <summary>
	/// Hands the spawned birth effect to the AI.
	/// </summary>
	private void ParticleCallBack(object particleObj, object UserType)
	{
    	if(particleObj != null)
    		NPCAIObj.MobBornEffect = (ParticleSystem) particleObj;
	}

	/// <summary>
	/// Clamps the shadow to y 0 or below each frame, then shows the boss warning once, when the
	/// first pet in lLinePet comes within 20 units.
	/// </summary>
	void Update () {
		// shadow process
		if( shadowObj != null )
		{
			if(shadowObj.transform.position.y > 0)
				shadowObj.transform.position = new Vector3(shadowObj.transform.position.x, 0, shadowObj.transform.position.z);
		}

		if(IsPlayWarning)	return;

		// boss warning
		if(Type == NPCType.Boss)
		{
			if(PlayerAvatarObj.instance.lLinePet.Count == 0) return;
			else if(Vector3.Distance(this.gameObject.transform.position, PlayerAvatarObj.instance.lLinePet[0].transform.position)	< 20)
			{
				TempoControl.m_instance.playWarningImgVisible();
				IsPlayWarning = true;
			}
		}
	}

	/// <summary>
	/// "1" to "5" map to fixed attributes, "6" picks one at random, and any other value gives
	/// Nothing. Random.Range(0,50) on ints yields 0..49, so each of the five remainders covers 10
	/// values.
	/// </summary>
	private PetAttr GetNPCAttr(string tableValue)
	{
		PetAttr AttrVal = PetAttr.Nothing;
		switch(tableValue)
		{
			case "1": AttrVal = PetAttr.Fire; break;
			case "2": AttrVal = PetAttr.Water; break;
			case "3": AttrVal = PetAttr.Wood; break;
			case "4": AttrVal = PetAttr.Gold; break;
			case "5": AttrVal = PetAttr.Dust; break;
			case "6":
			int rondom = Random.Range(0,50), rondomMod = (int)(rondom%5);
				if(rondomMod == 0)
				{
					AttrVal = PetAttr.Fire;
				}
				else if(rondomMod == 1)
				{
					AttrVal = PetAttr.Water;
				}
				else if(rondomMod == 2)
				{
					AttrVal = PetAttr.Wood;
				}
				else if(rondomMod == 3)
				{
					AttrVal = PetAttr.Gold;
				}
				else
				{
					AttrVal = PetAttr.Dust;
				}
			break;
    	} // end switch
    	return AttrVal;
	}
	
	// 怪物碰到主角，會強制跳到主角旁邊  把X軸坐標 拿掉
	private void OnCollisionEnter(Collision collision)
    {
		if(collision.gameObject.tag == "Player")
		{
			collisionX = this.gameObject.transform.localPosition.x;
		}
    }
    private void OnCollisionStay(Collision collision)
    {
    	if(collision.gameObject.tag == "Player")
			this.gameObject.transform.localPosition = new Vector3(collisionX, this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);
			
    }

	public int InitHP
	{
		get {return mInitHP;}
		set {mInitHP=value;}
	}
	public int IsHate
	{
		get {return mIsHate;}
		set {mIsHate=value;}
	}
	public int IsBlood
	{
		get {return mIsBlood;}
		set {mIsBlood=value;}
	}
	
	public int IsWalk
	{
		get {return mIsWalk;}
		set {mIsWalk=value;}
	}
	
	public int IsCollider
	{
		get {return mIsCollider;}
		set {mIsCollider=value;}
	}
	
	public NPCType Type
	{
		get {return mType;}
		set {mType=value;}
	}
	
	/// <summary>
	/// A negative ChangeHPValue is damage. Type 0 skips all shields, which are checked in the order
	/// DA, KB, SP. The Type is also passed on to the blood-number animation.
	/// </summary>
	public void ChangeHP(int ChangeHPValue, int Type, Vector3 HitPos = new  Vector3(), int killorder = -1, string strColor="White")
	{
		// No HP changes while the player is dead.
		if (PlayerAvatarObj.instance.IsDead) return;
		
		float PreHpPer = 1;
		
		if (IsPK) PreHpPer = NPCPKMgr.instance.GetHpPer();
		else	PreHpPer = (float)EntityCommAttrObj.HP / (float)InitHP;
			
		int NowHpPerRange = processHpRange(PreHpPer);

		if (Type != 0)
		{	
			// DA spends a charge and calls itself with the value negated and Type 0, so a -50 hit
			// is applied as +50 without passing the shields again.
			if (EntityCommAttrObj.DA > 0)
			{
				EntityCommAttrObj.DA--;
				ChangeHP (- ChangeHPValue,0,HitPos);
				if (EntityCommAttrObj.DA == 0) this.gameObject.GetComponent<SkillBuff>().RemoveBuffUID(setDABuffUID);
				return; //免疫傷害
			}
		
			// KB spends a charge and drops the hit entirely.
			if (EntityCommAttrObj.KB > 0)
			{
				EntityCommAttrObj.KB--;

				if (EntityCommAttrObj.KB == 0) this.gameObject.GetComponent<SkillBuff>().RemoveBuffUID(setKBBuffUID);
				return;
			}
		
            if (EntityCommAttrObj.SP > 0)//免疫傷害 護盾值
            {
                // The shield absorbs first. With SP 30 a -50 hit leaves SP at -20, and -20 passes
                // through to HP; a -10 hit leaves SP 20, shows the number and stops.
                EntityCommAttrObj.SP += ChangeHPValue;

            	if (EntityCommAttrObj.SP <= 0)
            	{
                    ChangeHPValue = EntityCommAttrObj.SP;
                    this.gameObject.GetComponent<SkillBuff>().RemoveBuffUID(setSPBuffUID);
            	}
            	else
            	{
            		if(Type == 3)
						AnimationMgr.playBloodAni(this.gameObject, ChangeHPValue, 4);
		            else
		            	AnimationMgr.playBloodAni(this.gameObject, ChangeHPValue, 2);

		            return;
        		}
            }
		}
				
		if(IsPK)
			NPCPKMgr.instance.ChangeHP(ChangeHPValue);
		else
		{
			EntityCommAttrObj.HP += ChangeHPValue;
			// Healing is capped at InitHP; there is no lower bound here.
			if(EntityCommAttrObj.HP > InitHP) EntityCommAttrObj.HP = InitHP;
		}

		AnimationMgr.playBloodAni(this.gameObject, ChangeHPValue, Type, HitPos, killorder, strColor);

		float NowHpPer = 1;
		if(IsPK) NowHpPer = NPCPKMgr.instance.GetHpPer();
		else	NowHpPer = (float)EntityCommAttrObj.HP / (float)InitHP;
		int NowHpPerindex = processHpRange(NowHpPer);

		// 一次性技能 HP判斷
		processSkillOneData(NowHpPer);
		
		// 判斷 血量是否跨範圍
		if(NowHpPerRange != NowHpPerindex)
			NPCAIObj.SkillCastIdx = -1;
		
		// NPC 血條 UI
		BloodUIObj.changeHPUI();
	} // end ChangeHP()
	
	/// <summary>
	/// Queues each one-time skill once, the first time the HP fraction is at or below its
	/// threshold, by adding it to the AI's high-priority list.
	/// </summary>
	private void processSkillOneData(float HpPer)
	{
		if(SkillOnlyDataList.Count == 0)	return;
		
		for(int i = 0; i < SkillOnlyDataList.Count; i++)
		{
			if(SkillOnlyDataList[i].HpValue >= HpPer && !SkillOnlyDataList[i].IsAdd == true)
			{
				SkillOnlyDataList[i].IsAdd = true;
				NPCAIObj.HighPriorySkillIDList.Add(SkillOnlyDataList[i].SkillID);
			}
		}
	}
	
	/// <summary>
	/// Bands: 0.75 and above gives 1, 0.50 to 0.75 gives 2, 0.25 to 0.50 gives 3, below 0.25 gives
	/// 4; e.g. 0.6 gives 2.
	/// </summary>
	public int processHpRange(float HpPer)
	{
		if(HpPer >= 0.75)
			return 1;
		else if(HpPer >= 0.50 && HpPer < 0.75)
			return 2;
		else if(HpPer >= 0.25 && HpPer < 0.50)
			return 3;
		else
			return 4;
	}
	
	public int TargetID
	{
		get{return mTargetID;}
		set{mTargetID = value;}
	}
	
	/// <summary>
	/// Changes only the maximum HP and refreshes the bar; current HP is not clamped.
	/// </summary>
	public void ChangeMaxBlood(int HP)
	{
		InitHP = HP;
		BloodUIObj.changeHPUI();
	}
	
	/// <summary>
	/// Integer percentage: HP 333 of 1000 gives 33.
	/// </summary>
	public int GetNowBloodPercent() {	return EntityCommAttrObj.HP * 100 / InitHP;}

	/// <summary>
	/// UIDs of the active shield buffs, so ChangeHP can remove each buff when its charges or shield
	/// run out.
	/// </summary>
	public int setSPBuffUID { get; set; }
	public int setKBBuffUID { get; set; }
	public int setDABuffUID { get; set; }	
} // end EntityNPC
