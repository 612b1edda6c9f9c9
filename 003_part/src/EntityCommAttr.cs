/*
 * Holds an entity's combat stats and keeps three keyed stat layers (base, buff, equipment);
 * UpBuffAttr sums these into the flat fields and then tells the avatar or NPC component to
 * refresh. Property setters for stun and added mass change the rigidbody and action state right
 * away. It also parses weighted skill lists from strings and grows or shrinks the model for a
 * timed skill effect, which Update eases toward frame by frame. Behaviour branches on the
 * GameObject tag, "Player" or "NPC", throughout.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One weighted choice. processSkillData stores RandomValue as a running total of weights, so it
/// works as an upper threshold rather than a single weight.
/// </summary>
public class SkillData
{
    private int mSkillID;
    private int mRandomValue;
    public SkillData(int RandomValue,int SkillID)
    {
        this.mSkillID = SkillID;
        this.mRandomValue = RandomValue;
    }
    public int SkillID
    {
        get { return mSkillID; }
        set { mSkillID = value; }
    }
    public int RandomValue
    {
        get { return mRandomValue; }
        set { mRandomValue = value; }
    }
}
public class EntityCommAttr : MonoBehaviour
{
    private int entityID;
    private StaticTable SkillTable;
    private ActionMatcher ActionMatcherObj = null;
    private EntityAvatar AvatarAttr = null;
    private EntityNPC NPCAttr = null;
    private float InitScaleValue;
    private float ModelScaleValue = 0f;
    private Vector3 ModelScale = new Vector3(1.0f, 1.0f, 1.0f);
    [System.NonSerializedAttribute()]
    public int mHP;
    [System.NonSerializedAttribute()]
    public int mATK;

    [System.NonSerializedAttribute()]
    public EntityCareer mCareer;
    [System.NonSerializedAttribute()]
    public int mDEF;
    [System.NonSerializedAttribute()]
    public int mCrit;
    [System.NonSerializedAttribute()]
    public int mResist_Crit;
    [System.NonSerializedAttribute()]
    public bool mIsDizzily;
    [System.NonSerializedAttribute()]
    public bool mIsAddMass;
    [System.NonSerializedAttribute()]
    public int AddMassNumb = 0;
    [System.NonSerializedAttribute()]
    public int mHeal;
    [System.NonSerializedAttribute()]
    public int mSP;
    [System.NonSerializedAttribute()]
    public int mKB;
    [System.NonSerializedAttribute()]
    public int mDA;
    [System.NonSerializedAttribute()]
    private EntityRace mRace;
    private PetAttr mSelfAttr = PetAttr.Nothing;

    //各自的屬性
    public Dictionary<string, int> BuffAttr = new Dictionary<string, int>();

    //角色基本屬性
    public Dictionary<string, int> BaseAttr = new Dictionary<string, int>();

    //裝備屬性
    public Dictionary<string, int> EquipAttr = new Dictionary<string, int>();

    //技能隨機數
    private Dictionary<string, List<SkillData>> mSkillDataMap = new Dictionary<string, List<SkillData>>();

    public int id
    {
        get { return this.entityID; }
        set { this.entityID = value; }
    }
    #region MyRegion
    public int HP
    {
        get{return mHP;}
        set{
            mHP = value;
        }
    }
    public int ATK
    {
        get{return mATK;}
        set{
            mATK = value;
        }
    }
    public EntityCareer Career
    {
        get{return mCareer;}
        set{
            mCareer = value;
        }
    }
    public int DEF
    {
        get{return mDEF;}
        set{
            mDEF = value;
        }
    }
    public int Crit
    {
        get{return mCrit;}
        set{
            mCrit = value;
        }
    }
    public int ResistCrit
    {
        get{return mResist_Crit;}
        set{
            mResist_Crit = value;
        }
    }
    /// <summary>
    /// Setting true freezes all movement and rotation and stops actions. Setting false unfreezes
    /// movement and resets the action state.
    /// </summary>
    public bool IsDizzily
    {
        get { return mIsDizzily; }
        set
        {
            mIsDizzily = value;
            if (value==true)
            {
                gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
                ActionMatcherObj.stopAction();
                if (this.gameObject.tag == "Player")
                {
                    TempoControl.m_instance.SetAvatarAnimatiorEnd();
                }
            }
            else
            {
                if (this.gameObject.tag == "NPC")
                {
                    int tempValue = this.gameObject.GetComponent<EntityNPC>().IsWalk;
                    // An NPC with IsWalk 0 stays fully frozen after the stun ends. Otherwise, only
                    // X movement is freed, the same as for non-NPC tags.
                    if (tempValue == 0)
                    {
                        gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
                    }
                    else
                    {
                        gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
                    }
                }
                else
                {
                    gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
                }
                // Speed is reset to 0 and, for the player, every battle and tempo flag is cleared,
                // so the entity resumes from idle.
                ActionMatcherObj.startAction();
                ActionMatcherObj.SetActionMatcherState("Speed", 0f);
                if (this.gameObject.tag == "Player")
                {
                    ActionMatcherObj.SetActionMatcherState("IsBattle", false);
                    ActionMatcherObj.SetActionMatcherState("IsCast", false);
                    ActionMatcherObj.SetActionMatcherState("IsRange", false);
                    ActionMatcherObj.SetActionMatcherState("IsSpecial", false);
                    ActionMatcherObj.SetActionMatcherState("FailedTempo", false);
                    ActionMatcherObj.SetActionMatcherState("GoodTempo", false);
                    ActionMatcherObj.SetActionMatcherState("FinishTempo", false);
                    ActionMatcherObj.SetActionMatcherState("IsDefense", false);
                    ActionMatcherObj.SetActionMatcherState("IsJump", false);
                    ActionMatcherObj.StopATK();
                }
                else
                {
                    gameObject.GetComponent<NPC_AI>().IsSkillCast = false;
                }

            }
        }
    }
    /// <summary>
    /// Switching the flag swaps the rigidbody mass between 35 and 1; it does not add to the current
    /// mass.
    /// </summary>
    public bool IsAddMass
    {
        get { return mIsAddMass; }
        set
        {
            mIsAddMass = value;
            if (value)
            {
                gameObject.rigidbody.mass = 35.0f;
            }
            else
            {
                gameObject.rigidbody.mass = 1.0f;
            }
        }
    }
    public int Heal
    {
        get{return mHeal;}
        set{
            mHeal = value;
        }
    }
    public int SP
    {
        get{return mSP;}
        set{
            mSP = value;
        }
    }
    public int KB
    {
        get{return mKB;}
        set{
            mKB = value;
        }
    }
    public int DA
    {
        get { return mDA; }
        set {
            mDA = value;
        }
    }
    public EntityRace Race
    {
        get{return mRace;}
        set{
            mRace = value;
        }
    }
    public PetAttr SelfAttr
    {
        get { return mSelfAttr; }
        set { mSelfAttr = value; }
    }
#endregion

    /// <summary>
    /// Sklill
    /// </summary>
    /// <value>
    /// The skill data map.
    /// </value>
    public Dictionary<string, List<SkillData>> SkillDataMap
    {
        get
        {
            return mSkillDataMap;
        }
    }

    /// <summary>
    /// 處理SkillData
    /// </summary>
    /// <param name='SkillKey'>
    /// Skill key.
    /// </param>
    /// <param name='SkillValue'>
    /// Skill value.
    /// </param>
    public void processSkillData(string SkillKey, string SkillValue)
    {
        //8|1002;2|1003;
        string[] tempStrSplit = Singleton<StringUtility>.instance().Split(SkillValue, ";");
        // Sums weights in parse order; for example, "8|1002;2|1003;" yields (8,1002) then
        // (10,1003).
        int TotalValue = 0;
        // An existing list for this key is cleared, so a repeated call replaces the entries rather
        // than adding to them. The list is only created once there is at least one piece to parse.
        if (SkillDataMap.ContainsKey(SkillKey))
        {
            SkillDataMap[SkillKey].Clear();
        }

        foreach (var mKeyValuePair in tempStrSplit)
        {
            if (!SkillDataMap.ContainsKey(SkillKey))
            {
                SkillDataMap.Add(SkillKey, new List<SkillData>());
            }
            string[] temp = Singleton<StringUtility>.instance().Split(mKeyValuePair, "|");
            // Empty pieces are skipped after being split. Any other piece needs a "weight|skillID"
            // pair of integers, or int.Parse or the index into temp throws.
            if (mKeyValuePair == string.Empty)
            {
                continue;
            }
            int RandomValue = int.Parse(temp[0]);
            TotalValue += RandomValue;
            int SkillID = int.Parse(temp[1]);
            SkillData tmpSkillData = new SkillData(TotalValue,SkillID);
            SkillDataMap[SkillKey].Add(tmpSkillData);
        }
    }
    /// <summary>
    /// Releases the dictionaries and cached components. After this, UpBuffAttr or processSkillData
    /// would meet null collections.
    /// </summary>
    void OnDestroy()
    {
        BuffAttr.Clear();
        BuffAttr = null;
        BaseAttr.Clear();
        BaseAttr = null;
        EquipAttr.Clear();
        EquipAttr = null;
        ActionMatcherObj = null;
        AvatarAttr = null;
        NPCAttr = null;
        mSkillDataMap.Clear();
        mSkillDataMap = null;
    }
    /// <summary>
    /// Seeds all three layers with every attribute key at 0, so the key lookups in UpBuffAttr find
    /// each key it reads.
    /// </summary>
    void Awake()
    {
        foreach (var mKeyValuePair in Singleton<BaseAttrData>.instance().getAllAttrKey())
        {
            BuffAttr[mKeyValuePair] = 0;
            BaseAttr[mKeyValuePair] = 0;
            EquipAttr[mKeyValuePair] = 0;
        }
    }
    void Start()
    {
        ActionMatcherObj = this.GetComponent<ActionMatcher>();
        SkillTable = new StaticTable("Skill");
        // The default return size is the current x scale, but avatars replace it with "Pet_Body"
        // from the pet table for their pet ID.
        InitScaleValue = this.gameObject.transform.localScale.x;
        if (this.gameObject.tag == "Player")
        {
            // AvatarAttr is set only here and only for the Player tag. The set*Buff methods rely
            // on it for players.
            AvatarAttr = this.GetComponent<EntityAvatar>();
        }
        else if (this.gameObject.tag == "NPC")
        {
            NPCAttr = this.GetComponent<EntityNPC>();
        }
        if (AvatarAttr != null)
        {
            InitScaleValue = EntityManager.Instance.PetTable.ReadField_AsFloat("Pet_Body", AvatarAttr.mPetID);
        }
    }
    void Update()
    {
        // A nonzero ModelScaleValue means a resize is under way. Each frame the scale moves a
        // deltaTime fraction toward the target, and the resize stops once the scale is within
        // 0.02.
        if (ModelScaleValue != 0)
        {
            gameObject.transform.localScale = Vector3.Slerp(gameObject.transform.localScale, ModelScale, Time.deltaTime);
            if (Vector3.Distance(gameObject.transform.localScale, ModelScale) < 0.02f)
            {
                ModelScaleValue = 0;
            }
        }
    }
    /// <summary>
    /// Each stat is base + buff + equipment; for example, 10 + 5 + 3 gives an ATK of 18. HP is
    /// summed only for the player. The owning EntityAvatar or EntityNPC is notified after the sum.
    /// </summary>
    public void UpBuffAttr()
    {
        mATK = BaseAttr["ATK"] + BuffAttr["ATK"] + EquipAttr["ATK"];
        mDEF = BaseAttr["DEF"] + BuffAttr["DEF"] + EquipAttr["DEF"];
        mCrit = BaseAttr["Crit"] + BuffAttr["Crit"] + EquipAttr["Crit"];
        mResist_Crit = BaseAttr["Resist_Crit"] + BuffAttr["Resist_Crit"] + EquipAttr["Resist_Crit"];
        mHeal = BaseAttr["Heal"] + BuffAttr["Heal"] + EquipAttr["Heal"];
        if (this.gameObject.tag == "Player")
        {
            mHP = BaseAttr["HP"] + BuffAttr["HP"] + EquipAttr["HP"];
            this.GetComponent<EntityAvatar>().UpBuffAttrPlayer();
        }
        else
        {
            this.GetComponent<EntityNPC>().UpBuffAttrNPC();
        }
    }
    /// <summary>
    /// For the player, a nonzero value registers the buff UID with the avatar and 0 removes it;
    /// NPCs only record the UID. SP is stored in every case. setKBBuff and setDABuff follow the
    /// same pattern.
    /// </summary>
    public void setSPBuff(int SPValue, int BuffUID)
    {
        if (this.gameObject.tag == "Player")
        {
            if (SPValue != 0)
                AvatarAttr.SetSP(BuffUID, SPValue);
            else
                AvatarAttr.RemoveSP_BuffID(BuffUID);
        }
        else if (this.gameObject.tag == "NPC")
        {
            GetNPCAttr().setSPBuffUID = BuffUID;
        }
        this.SP = SPValue;
    }
    public void setKBBuff(int KBValue, int BuffUID)
    {
        if (this.gameObject.tag == "Player")
        {
            if (KBValue != 0)
                AvatarAttr.SetKB(BuffUID, KBValue);
            else
                AvatarAttr.RemoveKB_BuffID(BuffUID);
        }
        else if (this.gameObject.tag == "NPC")
        {
            GetNPCAttr().setKBBuffUID = BuffUID;
        }
        this.KB = KBValue;
    }
    public void setDABuff(int DAValue, int BuffUID)
    {
        if (this.gameObject.tag == "Player")
        {
            if (DAValue != 0)
                AvatarAttr.SetDA(BuffUID, DAValue);
            else
                AvatarAttr.RemoveDA_BuffID(BuffUID);
        }
        else if (this.gameObject.tag == "NPC")
        {
            GetNPCAttr().setDABuffUID = BuffUID;
        }
        this.DA = DAValue;
    }
    /// <summary>
    /// Lazily looks up the NPC component, so NPC-tagged objects work even when Start has not yet
    /// cached it.
    /// </summary>
    private EntityNPC GetNPCAttr()
    {
        if (NPCAttr == null)
            NPCAttr = this.GetComponent<EntityNPC>();
        return NPCAttr;
    }
    /// <summary>
    /// "Skill_Bigsmall" holds "scale|seconds"; for example, "1.5|3" eases the model toward 1.5 and,
    /// after 3 seconds, back to its starting size. Negative IDs and empty entries do nothing.
    /// </summary>
    public void SkillModelScale(int SkillID)
    {
        if (SkillID < 0) return;
        string TempStr = SkillTable.ReadField_AsString("Skill_Bigsmall", SkillID);
        if (TempStr != string.Empty)
        {
            float TempScaleValue = float.Parse(TempStr.Split('|')[0]);
            float TempStroeTime = float.Parse(TempStr.Split('|')[1]);
            ModelScaleValue = TempScaleValue;
            ModelScale = new Vector3(ModelScaleValue, ModelScaleValue, ModelScaleValue);
            Invoke("ModelScaleCancel", TempStroeTime);
        }
    }
    /// <summary>
    /// Restarts the easing in Update, toward InitScaleValue. If that value is 0, Update treats the
    /// resize as finished and leaves the scale where it is.
    /// </summary>
    private void ModelScaleCancel()
    {
        ModelScaleValue = InitScaleValue;
        ModelScale = new Vector3(ModelScaleValue, ModelScaleValue, ModelScaleValue);
    }
}
