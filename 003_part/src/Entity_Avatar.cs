/*
 * Sets up a summoned pet avatar, routes damage taken by the pet through its buff stores, and
 * applies its equipment. Start reads the pet's row in the "Pet" table by PetID and PetLV, fills
 * EntityCommAttr with base stats and skills, sizes the body and attack collider, adds a shadow,
 * registers the pet with the managers and applies any composite buffs. Once Start has finished and
 * EquipAttrFlag has been set from outside, Update runs Pet_SetEquip once, which folds the matching
 * equipment into the attributes and pushes the totals to PlayerAvatarObj. ChangeHP checks the DA,
 * KB and SP stores, in that order, before any damage reaches PlayerAvatarObj.
 */
using UnityEngine;

using System.Collections.Generic;
using System;


/// <summary>
/// 人物状态,Rampage为愤怒状态,无法使用普通进攻;
/// Busy忙碌,
/// Normal正常,
/// OnMoving移动中
/// 
/// </summary>

public enum PlayerTempoState{
	Rampage,
	Busy,
	Normal,
	OnMoving,
	/// <summary>
	/// BasicAttack has the same value as Normal and Fever the same as Rampage, so code cannot tell
	/// the paired names apart at runtime, and ToString on such a value may return either name.
	/// </summary>
	BasicAttack = Normal,
	Fever = Rampage,
}



/// <summary>
/// Unity adds these components with this one in the editor, so the GetComponent calls below for
/// these types are expected to find them.
/// </summary>
[RequireComponent(typeof(SkillCommend))]
[RequireComponent(typeof(SkillBuff))]
[RequireComponent(typeof(PlayerSkillHit))]
[RequireComponent(typeof(ActionMatcher))]
[RequireComponent(typeof(EntityCommAttr))]
[RequireComponent(typeof(Avatar_AI))]
[RequireComponent(typeof(BuffIcon))]
public class EntityAvatar : MonoBehaviour
{
	#region 召唤兽移动相关

	/// <summary>
	/// Awake sets this to Normal before Start runs.
	/// </summary>
	private PlayerTempoState mTempoState;
	
	public PlayerTempoState TempoState {
		get { return mTempoState;}
		set { mTempoState = value; }
	}
	//是否为冲刺中
	private bool mIsCharge;

	public bool IsCharge {
		get { return mIsCharge; }
		set { mIsCharge = value; }
	}


	private void Awake()
	{
		TempoState = PlayerTempoState.Normal;
		
	}
	
	private int mTargetID;
	
	public int TargetID
	{
		get { return mTargetID; }
		set { mTargetID = value; }
	}
	
	#endregion
    #region 召唤兽扣血类型调用
    //推荐使用,会在BLOOD动画界面上有体现.
    private void initSetAttr() {
        // Sends the current CommAttrObj values to PlayerAvatarObj under the entity id, so it
        // depends on Start having assigned that id. In PK mode it also adds the buff with ID 5,
        // passing PetID.
        PlayerAvatarObj.instance.initSetHP(CommAttrObj.id, CommAttrObj.HP);
        PlayerAvatarObj.instance.ChangeResist_Crit(CommAttrObj.id, CommAttrObj.ResistCrit);
        PlayerAvatarObj.instance.ChangeHeal(CommAttrObj.id, CommAttrObj.Heal);
        PlayerAvatarObj.instance.ChangeATK(CommAttrObj.id, CommAttrObj.ATK);
        PlayerAvatarObj.instance.ChangeCrit(CommAttrObj.id, CommAttrObj.Crit);
        if (IsPK) {
			gameObject.GetComponent<SkillBuff>().AddBuff(5, PetID, 1, 1, 0);//归真
        }
    }
    /// <summary>
    /// Each map holds a buff UID and its remaining value. The matching order list keeps UIDs in the
    /// order they were last set, and the subtract methods spend from the front of that list, the
    /// oldest entry first.
    /// </summary>
    private Dictionary<int, int> SP = new Dictionary<int, int>();
    private Dictionary<int, int> KB = new Dictionary<int, int>();
    private Dictionary<int, int> DA = new Dictionary<int, int>();
    private List<int> SPOrder = new List<int>();
    private List<int> KBOrder = new List<int>();
    private List<int> DAOrder = new List<int>();
    
    #region SPFunction
    /// <summary>
    /// Setting a UID that is already present overwrites its value and moves it to the back of the
    /// order. It does not add a second entry.
    /// </summary>
    public void SetSP(int BuffUID, int Values)
    {
        if (SPOrder.Contains(BuffUID))
            SPOrder.Remove(BuffUID);
        SPOrder.Add(BuffUID);

        if (SP.ContainsKey(BuffUID))
        {
            SP[BuffUID] = Values;
            return;
        }
        SP.Add(BuffUID, Values);

        return;
    }
    /// <summary>
    /// Takes a negative damage amount and drains the SP entries oldest first. Example with [A:30,
    /// B:50] and -60: A gives 30 (val -30) and is emptied; B gives 30 (val 20 ≥ 0), so B keeps 20.
    /// TotalSub is 80 − 20 = 60, and 0 is returned. With -100, both are emptied and -20 is
    /// returned.
    /// </summary>
    private int SubSP(int values)
    {
        int val = values;
        int TotalSub = 0;
        List<int> remove = new List<int>();
        for (int i = 0; i < SPOrder.Count; i++)
        {
            TotalSub +=SP[SPOrder[i]];
            val = SP[SPOrder[i]] + val;
            if (val >= 0)
            {
                SP[SPOrder[i]] = val;
                // Subtracting what remains in the last entry leaves TotalSub as exactly the amount
                // absorbed.
                TotalSub -= val;
                if (SP[SPOrder[i]] == 0) 
                    remove.Add(SPOrder[i]);

                // A value of 0 tells ChangeHP that the whole hit was absorbed.
                val = 0;
                break;
            }
            SP[SPOrder[i]] = 0; ;
            remove.Add(SPOrder[i]);
        }
        // Removal waits until after the loop because the loop indexes SPOrder, and removing during
        // it would skip entries. Each emptied entry also has its buff removed from SkillBuff.
        for (int i = 0; i < remove.Count; i++)
        {
            gameObject.GetComponent<SkillBuff>().RemoveBuffUID(remove[i]);
            if (SP.ContainsKey(remove[i]))
                SP.Remove(remove[i]);
            if (SPOrder.Contains(remove[i]))
                SPOrder.Remove(remove[i]);
        }
        remove.Clear();
        // The absorbed amount is shown as a negative number in the blood animation, and only when
        // something was absorbed.
        if(TotalSub!=0)
            AnimationMgr.playBloodAni(gameObject, -TotalSub, 2, new Vector3(), -1, "White");

        // Returns 0 when the hit was fully absorbed, or else the part of the damage that is still
        // negative.
        return val;
    }
    /// <summary>
    /// Clears only this object's records. Unlike SubSP, it does not call SkillBuff.RemoveBuffUID.
    /// </summary>
    public void RemoveSP_BuffID(int BuffUID)
    {
        if (SP.ContainsKey(BuffUID))
        {
            SP.Remove(BuffUID);
        }
        if (SPOrder.Contains(BuffUID))
            SPOrder.Remove(BuffUID);
    }
    #endregion
    #region KBFunction
    public void SetKB(int BuffUID, int Values)
    {
        if (KBOrder.Contains(BuffUID))
            KBOrder.Remove(BuffUID);
        
        KBOrder.Add(BuffUID);

        if (KB.ContainsKey(BuffUID))
        {
            KB[BuffUID] = Values;
            return;
        }
        KB.Add(BuffUID, Values);

        return;
    }
    /// <summary>
    /// Each call spends one count from the oldest entry, whatever the damage is, and returns true
    /// whenever any entry exists. The variable remove uses 0 to mean that there is nothing to
    /// remove.
    /// </summary>
    private bool SubKB()
    {
        bool re = false;
        int remove = 0;
        if (KBOrder.Count > 0)
        {
            re = true;
            KB[KBOrder[0]]--;
            if (KB[KBOrder[0]] == 0)
                remove = KBOrder[0];
            // A -1 is shown for each hit this store takes.
            AnimationMgr.playBloodAni(gameObject, -1, 2, new Vector3(), -1, "White");

        }
        if (remove != 0)
        {
            // An entry that reaches zero is removed from SkillBuff and from both records.
            gameObject.GetComponent<SkillBuff>().RemoveBuffUID(remove);
            if (KB.ContainsKey(remove))
                KB.Remove(remove);
            if (KBOrder.Contains(remove))
                KBOrder.Remove(remove);
        }
        return re;
    }
    public void RemoveKB_BuffID(int BuffUID)
    {
        if (KB.ContainsKey(BuffUID))
        {
            KB.Remove(BuffUID);
        }
        if (KBOrder.Contains(BuffUID))
            KBOrder.Remove(BuffUID);
    } 
    #endregion
    #region DAFunction
    public void SetDA(int BuffUID, int Values)
    {
        if (DAOrder.Contains(BuffUID))
            DAOrder.Remove(BuffUID);
        
        DAOrder.Add(BuffUID);

        if (DA.ContainsKey(BuffUID))
        {
            DA[BuffUID] = Values;
            return;
        }
        DA.Add(BuffUID, Values);

        return;
    }
    /// <summary>
    /// Works the same way as SubKB, spending one count from the oldest DA entry per hit, but plays
    /// no animation.
    /// </summary>
    private bool SubDA()
    {
        bool re = false;
        int remove = 0;
        if (DAOrder.Count > 0)
        {
            re = true;
            DA[DAOrder[0]]--;
            if (DA[DAOrder[0]] == 0)
                remove = DAOrder[0];
        }
        if (remove != 0)
        {
            gameObject.GetComponent<SkillBuff>().RemoveBuffUID(remove);
            if (DA.ContainsKey(remove))
                DA.Remove(remove);
            if (DAOrder.Contains(remove))
                DAOrder.Remove(remove);
        }
        return re;
    }
    public void RemoveDA_BuffID(int BuffUID)
    {
        if (DA.ContainsKey(BuffUID))
        {
            DA.Remove(BuffUID);
        }
        if (DAOrder.Contains(BuffUID))
            DAOrder.Remove(BuffUID);
    } 
    #endregion
   
    
    
    /// <summary>
    /// Values of zero or more go straight to PlayerAvatarObj. Negative values may be consumed by at
    /// most one store, in this order: a DA count, then a KB count, then SP absorption. SP is only
    /// consulted when both DA and KB are empty. Example: -40 with no DA or KB and 30 SP left gives
    /// SubSP = -10, which is forwarded.
    /// </summary>
    public void ChangeHP(int valus, int Type, int killerOrder = -1)
    {
       
        if (valus < 0)
        {
            // This is checked before any store is touched, so hits taken while invincible use no
            // charges.
            if (PlayerAvatarObj.instance.Invincible > 0)
            {
                 return;
            }

            if (SubDA())
            {
                // A spent DA count replaces the hit with its negated, positive amount, passed with
                // Type 0 and killerOrder -1.
                PlayerAvatarObj.instance.ChangeHP(-valus, gameObject, 0, -1);
                return;
            }
            else if (SubKB())
            {
                return;
            }
            int setHp = SubSP(valus);
            // A result of 0 means SP took the whole hit, so nothing reaches PlayerAvatarObj.
            if (setHp == 0)
            {
                return;
            }
            PlayerAvatarObj.instance.ChangeHP(setHp, gameObject, Type, killerOrder);

        }
        else
        {
            PlayerAvatarObj.instance.ChangeHP(valus, gameObject, Type, killerOrder);
        }
        
     }
    #endregion
    /// <summary>
    /// SetEquipAttr only adds to this and the other bonus fields below. Nothing shown resets them,
    /// and Update's flag pair runs Pet_SetEquip once.
    /// </summary>
    private int mCriBonus;
	/// <summary>
	/// 暴击时倍数加成
	/// </summary>
    public int CriBonus
    {
        get { return mCriBonus; }
        set { mCriBonus = value; }
    }
    private int mEquipSuperBonus;
	/// <summary>
	/// 必杀时倍数加成
	/// </summary>
    public int EquipSuperBouns
    {
        get { return mEquipSuperBonus; }
        set { mEquipSuperBonus = value; }
    }
    private int mReduceDamage;
	/// <summary>
	/// 减少受击伤害
	/// </summary>
    public int ReduceDamage
    {
        get { return mReduceDamage; }
        set { mReduceDamage = value; }
    }
    private int mAddEnergyNumb;
	/// <summary>
	/// 增加必杀蓄力数
	/// </summary>
    public int AddEnergyNumb
    {
        get { return mAddEnergyNumb; }
        set { mAddEnergyNumb = value; }
    }
    private int mBossDamageBonus;
	/// <summary>
	/// 对Boss伤害加成
	/// </summary>
    public int BossDamageBonus
    {
        get { return mBossDamageBonus; }
        set { mBossDamageBonus = value; }
    }

    private int mAddHP_Per;

    public int AddHP_Per
    {
        get { return mAddHP_Per; }
        set { mAddHP_Per = value; }
    }

    private int mAddHeal_Per;

    public int AddHeal_Per
    {
        get { return mAddHeal_Per; }
        set { mAddHeal_Per = value; }
    }

    private int mAddATK_Per;

    public int AddATK_Per
    {
        get { return mAddATK_Per; }
        set { mAddATK_Per = value; }
    }

    private int mAddDEF_Per;

    public int AddDEF_Per
    {
        get { return mAddDEF_Per; }
        set { mAddDEF_Per = value; }
    }

    #region 召唤兽装备有关
    private StaticTable PetTable;
    private StaticTable ComposeTable;
    /// <summary>
    /// Uses the equipment list for this pet's Avatar_AI.orderIndex and then the list under key -1.
    /// In both, items whose Profession does not include the pet's Career are skipped. Only the
    /// own-order list checks Leader, while every item in the -1 list is passed to
    /// SetLeaderSkill(-1, ...). An item counts as exclusive when its ExclusivePetType equals
    /// Pet_Type from EntityManager.Instance.PetTable.
    /// </summary>
    public void Pet_SetEquip()
    {
        int order = GetComponent<Avatar_AI>().orderIndex;
        if (PlayerAvatarObj.instance.dPlayerEquip.ContainsKey(order))
        {
            List<EquipAttr> list = PlayerAvatarObj.instance.dPlayerEquip[order];
            foreach (EquipAttr EA in list)
            {
                if (!EA.Profession.Contains(CommAttrObj.Career))
                {
                    continue;
                }

                SetEquipAttr(EA);
                if (Leader)//队长加成
                {
                    PlayerAvatarObj.instance.SetLeaderSkill(order, EA);
                }
                if (EA.ExclusivePetType == EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type", PetID))//专属状态
                {
                    ExclusiveEquip(EA);
                }
            }
        }
        if (PlayerAvatarObj.instance.dPlayerEquip.ContainsKey(-1))
        {
            List<EquipAttr> list = PlayerAvatarObj.instance.dPlayerEquip[-1];
            foreach (EquipAttr EA in list)
            {
                if (!EA.Profession.Contains(CommAttrObj.Career))
                {
                    continue;
                }

                SetEquipAttr(EA);
                PlayerAvatarObj.instance.SetLeaderSkill(-1, EA);
                if (EA.ExclusivePetType == EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type", PetID))//专属状态
                {
                    ExclusiveEquip(EA);
                }
            }
        }
        // This is copied after both loops so that SkillCommend gets the summed bonus.
        GetComponent<SkillCommend>().EquipSuperBonus = mEquipSuperBonus;

        // ATK, DEF, Crit and ResistCrit are plain sums of the base, buff and equipment
        // dictionaries.
        CommAttrObj.ATK = CommAttrObj.BaseAttr["ATK"]
                        + CommAttrObj.BuffAttr["ATK"]
                        + CommAttrObj.EquipAttr["ATK"];

        CommAttrObj.DEF = CommAttrObj.BaseAttr["DEF"]
                        + CommAttrObj.BuffAttr["DEF"]
                        + CommAttrObj.EquipAttr["DEF"];

        // HP and Heal are also scaled by their percent bonus, with integer division. Example:
        // (1000 + 0 + 200) * (100 + 10) / 100 = 1320.
        CommAttrObj.HP = (CommAttrObj.BaseAttr["HP"]
                        + CommAttrObj.BuffAttr["HP"]
                        + CommAttrObj.EquipAttr["HP"]) * (100+mAddHP_Per)/100;

        CommAttrObj.Heal = (CommAttrObj.BaseAttr["Heal"]
                        + CommAttrObj.BuffAttr["Heal"]
                        + CommAttrObj.EquipAttr["Heal"]) * (100 + mAddHeal_Per) / 100;

        CommAttrObj.Crit = CommAttrObj.BaseAttr["Crit"]
                        + CommAttrObj.BuffAttr["Crit"]
                        + CommAttrObj.EquipAttr["Crit"];

        CommAttrObj.ResistCrit = CommAttrObj.BaseAttr["Resist_Crit"]
                        + CommAttrObj.BuffAttr["Resist_Crit"]
                        + CommAttrObj.EquipAttr["Resist_Crit"];
        // Pushes the recomputed values to PlayerAvatarObj and applies the PK buff when IsPK is
        // set.
        initSetAttr();
    }
    private void SetEquipAttr(EquipAttr EA)
    {
        CommAttrObj.EquipAttr["ATK"] += EA.ATK + EA.Itemaddition["ATK"];
        CommAttrObj.EquipAttr["DEF"] += EA.DEF + EA.Itemaddition["DEF"];
        CommAttrObj.EquipAttr["HP"] += EA.MaxHP + EA.Itemaddition["HP"];
        CommAttrObj.EquipAttr["Crit"] += EA.Cri+EA.Itemaddition["CRI"];
        CommAttrObj.EquipAttr["Resist_Crit"] += EA.UnCri + EA.Itemaddition["UNCRI"];
        CommAttrObj.EquipAttr["Heal"] += EA.Cure + EA.Itemaddition["HEAL"];

        // The critical bonus is net: CRIDM minus UNCRIDM.
        mCriBonus += EA.Itemaddition["CRIDM"] - EA.Itemaddition["UNCRIDM"];
        mEquipSuperBonus += EA.Itemaddition["UPDM"];
        mReduceDamage += EA.Itemaddition["DMREDUCE"];
        mAddEnergyNumb += EA.Itemaddition["UPPOWER"];
        mBossDamageBonus += EA.Itemaddition["DMBOSS"];

        mAddHP_Per += EA.Itemaddition_pre["HP"];
        mAddHeal_Per += EA.Itemaddition_pre["HEAL"];
        mAddATK_Per += EA.Itemaddition_pre["ATK"];
        mAddDEF_Per += EA.Itemaddition_pre["DEF"];
        
        PlayerAvatarObj.instance.AddSuperNumb += EA.Itemaddition["UPCOMBO"];
        PlayerAvatarObj.instance.AddSuperTime += EA.Itemaddition["UPTIME"];
        // FeverNumb keeps the smallest FEVERCOMBO seen across the items and the value it already
        // had.
        if(EA.Itemaddition["FEVERCOMBO"]<PlayerAvatarObj.instance.FeverNumb)
          PlayerAvatarObj.instance.FeverNumb = EA.Itemaddition["FEVERCOMBO"];
    }
    /// <summary>
    /// Types 1 to 4 add the item's skill string to the matching category through processSkillData.
    /// Type 5 replaces SuperSkillID, but only when the string contains no '|' or ';'.
    /// Convert.ToInt32 throws if what is left is not a number. Any other type is ignored.
    /// </summary>
    private void ExclusiveEquip(EquipAttr EA)
    {
        switch (EA.ExclusiveSkillType)
        {
            case  1://攻击技能
                CommAttrObj.processSkillData("AtkSkill", EA.ExclusiveSkillID);break;
            case 2://必杀技能
                CommAttrObj.processSkillData("SuperAtk", EA.ExclusiveSkillID);break;
            case 3://防卫技能
                CommAttrObj.processSkillData("DefSkill", EA.ExclusiveSkillID); break;
            case 4://真.防卫技能
                CommAttrObj.processSkillData("SuperDef", EA.ExclusiveSkillID); break;
            case 5://神化技能
                if (EA.ExclusiveSkillID.IndexOf("|") != -1 || EA.ExclusiveSkillID.IndexOf(";") != -1)
                {
                    break;
                }
                SuperSkillID = Convert.ToInt32(EA.ExclusiveSkillID); break;
            
        }
    }
    /// <summary>
    /// 配合Common3 状态模块.更新角色攻击力,防卫力, HP最大值.
    /// </summary>
    public void UpBuffAttrPlayer()
    {   
        // Recomputes from the same three sources and percent bonuses as Pet_SetEquip. Only Heal is
        // stored back into CommAttrObj. The other values are sent to PlayerAvatarObj only, max HP
        // goes through SetMaxBlood, and DEF is not sent.
        CommAttrObj.Heal = (CommAttrObj.BaseAttr["Heal"]
                        + CommAttrObj.BuffAttr["Heal"]
                        + CommAttrObj.EquipAttr["Heal"]) * (100 + mAddHeal_Per) / 100;
        PlayerAvatarObj.instance.ChangeHeal(CommAttrObj.id, CommAttrObj.Heal);
        PlayerAvatarObj.instance.ChangeResist_Crit(  CommAttrObj.id,
                                                        CommAttrObj.BaseAttr["Resist_Crit"]
                                                        + CommAttrObj.BuffAttr["Resist_Crit"]
                                                        + CommAttrObj.EquipAttr["Resist_Crit"]);
        PlayerAvatarObj.instance.SetMaxBlood(CommAttrObj.id,   (CommAttrObj.BaseAttr["HP"]
                                                        + CommAttrObj.BuffAttr["HP"]
                                                        + CommAttrObj.EquipAttr["HP"]) * (100 + mAddHP_Per) / 100);
        PlayerAvatarObj.instance.ChangeATK(CommAttrObj.id,      CommAttrObj.BaseAttr["ATK"]
                                                        + CommAttrObj.BuffAttr["ATK"]
                                                        + CommAttrObj.EquipAttr["ATK"]);
        PlayerAvatarObj.instance.ChangeCrit(CommAttrObj.id,     CommAttrObj.BaseAttr["Crit"]
                                                        + CommAttrObj.BuffAttr["Crit"]
                                                        + CommAttrObj.EquipAttr["Crit"]);
    }
    #endregion

	
	/// <summary>
	/// 召唤兽ID，对应Pet表里的ID
	/// </summary>
	public int mPetID;
	/// <summary>
	/// Must be set before Start, because Start reads every table field by this ID.
	/// </summary>
	public int PetID
	{
		get
		{
			return mPetID;
		}
		set
		{
			mPetID = value;
		}
	}

	
	/// <summary>
	/// Set from outside to ask for equipment to be applied. Update acts on it only after Start has
	/// set BaseAttrFlag.
	/// </summary>
	public bool EquipAttrFlag = false;
	
	
	/// <summary>
	/// 索敌范围
	/// </summary>
	public int TriggerRadius = 10;
		
	
	/// <summary>
	/// 召唤兽等级
	/// </summary>
	private int mPetLV = 1;
	/// <summary>
	/// Start uses this level when looking up each base stat.
	/// </summary>
	public int PetLV
	{
		get
		{
			return mPetLV;
		}
		set
		{
			mPetLV = value;
		}
	}
	/// <summary>
	/// 召唤兽顺序
	/// </summary>
	private int mPetOrder = 0;
	public int PetOrder
	{
		get
		{
			return mPetOrder;
		}
		set
		{
			mPetOrder = value;
		}
	}
	
	/// <summary>
	/// 是否为队长
	/// </summary>
	private bool mLeader = false;
	/// <summary>
	/// Decides whether own-order items are passed to SetLeaderSkill in Pet_SetEquip.
	/// </summary>
	public bool Leader
	{
		get
		{
			return mLeader;
		}
		set
		{
			mLeader = value;
		}
	}
	/// <summary>
	/// PK主宠
	/// </summary>
	private bool mIsPK = false;
	/// <summary>
	/// Read by initSetAttr to add the buff with ID 5.
	/// </summary>
	public bool IsPK
	{
		get
		{
			return mIsPK;
		}
		set
		{
			mIsPK = value;
		}
	}
	
	/// <summary>
	/// Assigned in Start and cleared in OnDestroy, so ChangeHP, Pet_SetEquip and UpBuffAttrPlayer
	/// need Start to have run first.
	/// </summary>
	private EntityCommAttr CommAttrObj;
    
	#region  召唤兽附加属性
	public List<ulong> PetEquips = new List<ulong>();
    #endregion


    private SkillBuff AvatarSkillBuff;


    /// <summary>
    /// Set to true at the end of Start. Update uses it so that equipment is applied on top of base
    /// stats already loaded.
    /// </summary>
    private bool BaseAttrFlag = false;


    private GameObject shadowObj;

    /// <summary>
    /// The shadow is a child of this object and is destroyed at once here.
    /// </summary>
    private void OnDestroy()
	{
        DestroyImmediate(shadowObj);
        shadowObj = null;
        PetTable = null;
        CommAttrObj = null;

	}
	
	/// <summary>
	/// 神化技能
	/// </summary>
	private int mSuperSkillID;
	public int SuperSkillID {
		get { return mSuperSkillID; }
		set { mSuperSkillID = value; }
	}
	
	void Start()
	{
		// The tag and layer are set first, before any table reads.
		gameObject.tag = "Player";
        gameObject.layer = 8;
	
		CommAttrObj = GetComponent<EntityCommAttr>();
		
		// Each Start takes a new entity id, and PlayerAvatarObj then keys this pet's values by it.
		CommAttrObj.id = EntityIDCounter.GetAvailableEntityID();
		
		PetTable = new StaticTable("Pet");
        ComposeTable = new StaticTable("Compose");
        float bodyScale = PetTable.ReadField_AsFloat("Pet_Body", PetID);
        // A Pet_Body value of 0, such as a blank field, falls back to a scale of 0.75.
        if (bodyScale == 0)
        {
            gameObject.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        }
        else
        {
            gameObject.transform.localScale = new Vector3(bodyScale, bodyScale, bodyScale);
        }
        SphereCollider SC = null;
        // Looks only at direct children named "Bip01". If more than one matches, the last one
        // wins, and its first SphereCollider in descendants gets the attack range as its radius.
        for (int i = 0; i < gameObject.transform.childCount;i++ )
        {
            Transform child = gameObject.transform.GetChild(i);
            if (child.gameObject.name == "Bip01")
            {
                SC = child.gameObject.GetComponentInChildren<SphereCollider>();
            }
        }
        if (SC)
        {
            SC.radius = PetTable.ReadField_AsInt("Pet_Atk_Range", PetID);
        }
		CommAttrObj.Career = (EntityCareer)PetTable.ReadField_AsInt("Pet_Job", PetID);
        // Each stat is looked up for this level through getTableKeyValue and written both to
        // BaseAttr and to the current value, so the pet starts with its base stats before any
        // equipment.
        CommAttrObj.BaseAttr[Singleton<BaseAttrData>.instance().HP] = CommAttrObj.HP = EntityManager.getTableKeyValue("Pet_HP", PetLV, PetTable.ReadField_AsString("Pet_Hp", PetID), PetID);
		CommAttrObj.BaseAttr[Singleton<BaseAttrData>.instance().Attack] = CommAttrObj.ATK = EntityManager.getTableKeyValue("Pet_Damage", PetLV, PetTable.ReadField_AsString("Pet_Damage", PetID), PetID);
        CommAttrObj.BaseAttr[Singleton<BaseAttrData>.instance().Heal] = CommAttrObj.Heal = EntityManager.getTableKeyValue("Pet_Heal", PetLV, PetTable.ReadField_AsString("Pet_Heal", PetID), PetID);
		CommAttrObj.BaseAttr[Singleton<BaseAttrData>.instance().Defense] = CommAttrObj.DEF = EntityManager.getTableKeyValue("Pet_Defense", PetLV, PetTable.ReadField_AsString("Pet_Defense", PetID), PetID);
		CommAttrObj.BaseAttr[Singleton<BaseAttrData>.instance().Crit] = CommAttrObj.Crit = EntityManager.getTableKeyValue("Pet_Crit", PetLV, PetTable.ReadField_AsString("Pet_Crit", PetID), PetID);
		CommAttrObj.BaseAttr[Singleton<BaseAttrData>.instance().Resist_Crit] = CommAttrObj.ResistCrit = EntityManager.getTableKeyValue("Pet_Resist_Crit", PetLV, PetTable.ReadField_AsString("Pet_Resist_Crit", PetID), PetID);
        CommAttrObj.Race = (EntityRace)PetTable.ReadField_AsInt("Pet_Race", PetID);
		//技能解析处理
		CommAttrObj.processSkillData("AtkSkill", PetTable.ReadField_AsString("Pet_Atk_Skill",PetID));
		CommAttrObj.processSkillData("SuperAtk", PetTable.ReadField_AsString("Pet_Super_Atk",PetID));
		CommAttrObj.processSkillData("DefSkill", PetTable.ReadField_AsString("Pet_Def_Skill",PetID));

        CommAttrObj.processSkillData("SuperDef", PetTable.ReadField_AsString("Pet_Super_Def", PetID));
		
        SuperSkillID = PetTable.ReadField_AsInt("Pet_God_Skill",PetID);
		
		// This runs after the skills are parsed, so SkillCommend starts with them loaded.
		GetComponent<SkillCommend>().SkillCommandStart();
		
		addShadow();
		
		BaseAttrFlag = true;
		
		
		EntityManager.RegisterAvatarEntity(gameObject);
        PlayerAvatarObj.instance.SetPetState(gameObject, false);
        SuperManModule.instance.SetPetElement(gameObject);
        AvatarSkillBuff = GetComponent<SkillBuff>();
        // A composite ID of -1 or 0 means there are no buffs. The BUFF_Id field is a ';'-separated
        // list, and int.Parse throws on any entry that is not a number. Buffs are given ATK and
        // Heal as they are now, which are the base values before equipment.
        int buffid = ProcessingInfo.instance.getCompositeID();
        if (buffid != -1 && buffid != 0)
        {
            string data = ComposeTable.ReadField_AsString("BUFF_Id", buffid);
            if (data != string.Empty)
            {

                string[] databuff = data.Split(';');
                foreach (string name in databuff)
                {
                    int buff = int.Parse(name);
                    AvatarSkillBuff.AddBuff(buff, CommAttrObj.id, CommAttrObj.ATK, CommAttrObj.Heal, 0);
                }
            }
        }
	}	
	
	private void addShadow()
	{
		// Uses the SphereCollider on this object, not the one under Bip01. The shadow's x and y
		// scale are set to the collider's diameter, and it is placed at the collider's center z.
		shadowObj = Instantiate(Resources.Load("shadow")) as GameObject;
		
		SphereCollider sc = GetComponent<SphereCollider>();
		shadowObj.transform.parent = gameObject.transform;
		shadowObj.transform.localScale = new Vector3(sc.radius*2.0f, sc.radius*2.0f, shadowObj.transform.localScale.z);
		shadowObj.transform.localPosition = new Vector3(0, 0, sc.center.z);
	}

	void Update()
	{
        // Each frame, the shadow is lowered to y = 0 whenever it rises above the ground.
        if (shadowObj != null)
        {
            if (shadowObj.transform.position.y > 0)
            {
                shadowObj.transform.position = new Vector3(shadowObj.transform.position.x, 0, shadowObj.transform.position.z);
            }
        }
        if (BaseAttrFlag && EquipAttrFlag)
        {
            // Both flags are cleared before the call, so Pet_SetEquip runs only once until
            // EquipAttrFlag is set again.
            BaseAttrFlag = false;
            EquipAttrFlag = false;
            Pet_SetEquip();
        }
	}
}
