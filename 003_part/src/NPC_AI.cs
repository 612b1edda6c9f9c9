using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Behave.Runtime;

/// <summary>
/// 控制NPC專用的AI
/// </summary>
public class NPC_AI : MonoBehaviour, IAgent
{
    #region 變數
    /// <summary>
    /// delNPCObj calls SetParticel on the SelfDestroy component of each of these effects before the
    /// NPC is destroyed; MobDeadEffect is filled by ParticleCallBack.
    /// </summary>
    public ParticleSystem MobBornEffect = null;
    public ParticleSystem MobDeadEffect = null;
    //事件系統相關變數
    public string SuperSkillEventName = string.Empty;
    /// <summary>
    /// Each ...EventName is paired with the ...EventIDList after it: when that trigger happens, the
    /// name is raised through EventSystemMgr with the list as the target IDs, and an empty name
    /// turns the trigger off.
    /// </summary>
    public List<int> SuperSkillEventIDList = new List<int>();
    public string MakePowerEventName = string.Empty;
    public List<int> MakePowerEventIDList = new List<int>();
    public string AttackEventName = string.Empty;
    public List<int> AttackEventIDList = new List<int>();
    public string JumpEventName = string.Empty;
    public List<int> JumpEventIDList = new List<int>();
    public string BackEventName = string.Empty;    //後退
    public List<int> BackEventIDList = new List<int>();
    public string DefenceEventName = string.Empty;
    public List<int> DefenceEventIDList = new List<int>();
    /// <summary>
    /// ID this NPC answers to in incoming events; each callback acts only when this value appears
    /// in the event's ID list, and a value of 0 makes all four callbacks ignore every event.
    /// </summary>
    public int SelfEventID = 0;
    public string SkillEventName = string.Empty;
    public List<int> SkillEventIDList = new List<int>();
    public string DeadEventName = string.Empty;
    public List<int> DeadEventIDList = new List<int>();
    /// <summary>
    /// Handles returned by RegisterEvent in Start; TickDeadAction passes each one to CancelEvent so
    /// a dead NPC stops reacting.
    /// </summary>
    private int EventID = 0;
    private int EventEnemyPassID = 0;
    private int EventAddBuffID = 0;
    private int EventNPCChangeAttrID = 0;
    //事件系統相關變數
    private Tree mTree;
    /// <summary>
    /// -1 means no skill is chosen; getCastSkillID sets it, setFightAction reads it to pick the
    /// animation, and CastSkill consumes it and puts it back to -1.
    /// </summary>
    private int mCastSkillID = -1;
    /// <summary>
    /// Set to 120 when the PK super skill is chosen and to 0 on a normal random pick; CastSkill
    /// passes it to SkillCommend.CheckEvent.
    /// </summary>
    private int SuperBonus = 0;
    /// <summary>
    /// Both flags are copied into PlayerAvatarObj.TouchPhaseFlag: the dead flag at the end of
    /// PlayDeadAction, the trigger flag on the first qualifying OnTriggerEnter, after which it is
    /// reset so it fires once.
    /// </summary>
    public TempoCommand NPC_Dead_NewFlag = TempoCommand.NoCommand;
    public TempoCommand NPC_Trigger_NewFlag = TempoCommand.NoCommand;
    /// <summary>
    /// Changed only through ChangeState, which refuses any change once the state is IsDead.
    /// </summary>
    public NPCState mState = NPCState.Idle;
    /// <summary>
    /// Filled by OnTriggerEnter and emptied by OnTriggerExit and AIObjectRemove; while it is empty,
    /// TickFightAction walks the NPC toward the pets instead of attacking.
    /// </summary>
    public List<GameObject> EnemyList = new List<GameObject>();
    /// <summary>
    /// Other NPC-tagged objects inside the trigger; when IsHate is 1 they are told through
    /// HelpPartner to join a fight.
    /// </summary>
    public List<GameObject> PartnerList = new List<GameObject>();
    private EntityNPC EntiyNPCScrip = null;
    private SkillCommend SkillCmd = null;
    private ActionMatcher NpcActionMatcher = null;
    private EntityCommAttr CommAttrObj = null;
    private SkillBuff NPCSkillBuff = null;
    private NPCBloodUI BloodUIObj = null;
    private StaticTable SkillTable = null;
    private StaticTable NPCTable = null;
    private bool IsDefenceAction = false;
    /// <summary>
    /// True while an attack, skill cast or timed movement coroutine is running; TickFightAction
    /// returns at once while it is set, which keeps a second attack from starting on top of the
    /// first.
    /// </summary>
    public bool IsSkillCast = false;    //是否正在施放技能階段
    /// <summary>
    /// mSkillCastIdx cycles 0..3 through this count; starting from -1, the first pick uses table
    /// suffix 01, then 02, 03, 04 and back to 01.
    /// </summary>
    private int SkillCastRangeNum = 4;  //技能施放的范围数
    private int mSkillCastIdx = -1;
    /// <summary>
    /// In seconds; for non-PK NPCs SkillCast waits 0.75 of it after the hit, so a value of 4 gives
    /// a 3 second wait.
    /// </summary>
    public int SkillCastTime = 0;   //技能動畫施放時間
    private bool IsDead = false;
    private bool IsSuperSkill = false;

    #region Player主控台相關變數
    [HideInInspector]
    public string ActionName = string.Empty;
    private float stopx = 0f;
    private GameObject NearEnemy = null;
    private bool IsAttackAction = false;
    /// <summary>
    /// Filled from the Mob_Atk_Voice column split on '|'; StartSkillCast plays one random entry per
    /// cast.
    /// </summary>
    private List<string> SkillVoiceStrList = new List<string>();
    /// <summary>
    /// Objects that have already caused a call for help; an object is added once, so it spreads
    /// aggro to partners only the first time.
    /// </summary>
    private List<GameObject> hitMeEnemy = new List<GameObject>();
    /// <summary>
    /// Time.time when the HitFrame callback is registered; the PK branch of SkillCast measures its
    /// wait from here.
    /// </summary>
    private float hitframeStartTime = 0;
    #endregion Player主控台相關變數

    #region IBehaveBuildAI介面相關參數
    /// <summary>
    /// Queue of skill IDs taken from the front by getCastSkillID before any random pick.
    /// </summary>
    private List<int> mHighPriorySkillIDList = new List<int>();  //特殊技能執行優先權csv
    /// <summary>
    /// 特殊技能執行優先權
    /// </summary>
    public List<int> HighPriorySkillIDList {
        get { return mHighPriorySkillIDList; }
        set { mHighPriorySkillIDList = value; }
    }

    /// <summary>
    /// Positions the skill cycle; the next pick uses (value + 1) % 4, so setting 1 makes the next
    /// table suffix 03.
    /// </summary>
    public int SkillCastIdx {
        set { mSkillCastIdx = value; }
    }
    #endregion IBehaveBuildAI介面相關參數

    /// <summary>
    /// Last object to enter the trigger; each ClearAfterEnemy run sets it back to null 2 seconds
    /// after it starts.
    /// </summary>
    public GameObject afterEnemy;
    #endregion 變數

    /// <summary>
    /// Drops effect, component and table references and clears the lists when the GameObject is
    /// destroyed, including the Destroy issued by delNPCObj; a null mTree also ends the tick loop
    /// in Start.
    /// </summary>
    void OnDestroy() {
        if (MobBornEffect != null) {
            MobBornEffect = null;
        }
        if (MobDeadEffect != null) {
            MobDeadEffect = null;
        }

        MakePowerEventIDList.Clear();
        MakePowerEventIDList = null;

        AttackEventIDList.Clear();
        AttackEventIDList = null;

        JumpEventIDList.Clear();
        JumpEventIDList = null;

        BackEventIDList.Clear();
        BackEventIDList = null;

        DefenceEventIDList.Clear();
        DefenceEventIDList = null;

        SkillEventIDList.Clear();
        SkillEventIDList = null;

        DeadEventIDList.Clear();
        DeadEventIDList = null;

        if (mTree != null) {
            mTree = null;
        }

        EntiyNPCScrip = null;
        SkillCmd = null;
        NpcActionMatcher = null;
        CommAttrObj = null;
        SkillTable = null;
        NPCTable = null;

        EnemyList.Clear();
        EnemyList = null;

        PartnerList.Clear();
        PartnerList = null;
        
        hitMeEnemy.Clear();
        hitMeEnemy = null;

        SkillVoiceStrList.Clear();
        SkillVoiceStrList = null;

        afterEnemy = null;
    }


    #region pk部分
    /// <summary>
    /// Skill cast in PK whenever NPCPKMgr reports skill type 2.
    /// </summary>
    private int pkSuperSkillID;
    /// <summary>
    /// Maps a normal PK skill ID to the weighted list of fever skills that replaces it when
    /// NPCPKMgr reports skill type 1.
    /// </summary>
    private Dictionary<int, List<SkillData> > pkSkillMap = new Dictionary<int, List<SkillData>>();
    public void SetPKSuperSkillID(int skillID) {
        pkSuperSkillID = skillID;
    }

    //process pkSkillMap
    public void processPkSkillMap(Dictionary<int ,string> EquipSkill) {
        // Reads the pet table row for PkPetId, and EquipSkill overrides it by slot: keys 1 and 2
        // replace the normal and fever attack strings, 3 and 4 the defence pair, 5 the super skill
        // ID. Both pairs write into the same pkSkillMap, so a skill ID present in both keeps the
        // defence mapping, which is written second.
        string PetSkillNormalStr = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Atk_Skill", EntiyNPCScrip.PkPetId);
        string PetSkillPowerStr = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Super_Atk", EntiyNPCScrip.PkPetId);
        if (EquipSkill.ContainsKey(1)) {
            PetSkillNormalStr = EquipSkill[1];
        }
        if (EquipSkill.ContainsKey(2)) {
            PetSkillPowerStr = EquipSkill[2];
        }
        __processPkSkillMap(PetSkillNormalStr, PetSkillPowerStr);

        string PetSkillDefenceStr = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Def_Skill", EntiyNPCScrip.PkPetId);
        string PetSkillDefencePowerStr = EntityManager.Instance.PetTable.ReadField_AsString("Pet_Super_Def", EntiyNPCScrip.PkPetId);
        if (EquipSkill.ContainsKey(3)) {
            PetSkillDefenceStr = EquipSkill[3];
        }
        if (EquipSkill.ContainsKey(4)) {
            PetSkillDefencePowerStr = EquipSkill[4];
        }
        __processPkSkillMap(PetSkillDefenceStr, PetSkillDefencePowerStr);

        pkSuperSkillID = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_God_Skill", EntiyNPCScrip.PkPetId);
        if (EquipSkill.ContainsKey(5)) {
            // int.Parse throws a FormatException if slot 5 is not an integer.
            pkSuperSkillID = int.Parse(EquipSkill[5]);
        }
    }
    /// <summary>
    /// Fever entries are "weight|skillID" joined by ';', e.g. "50|1001;100|1002" gives
    /// SkillData(50,1001) and SkillData(100,1002); normal entries contribute only the ID after '|',
    /// so "60|2001" maps 2001 to that list. All normal IDs of one call share the same list object.
    /// An empty string on either side skips the pair; an entry without '|' or with non-numeric
    /// parts throws.
    /// </summary>
    private void __processPkSkillMap(string PetNormalStr, string PetFeverStr) {
        if (PetNormalStr == string.Empty || PetFeverStr == string.Empty) {
            return;
        }
        List<SkillData> SkillForFever = new List<SkillData>();
        foreach (string SkillProbStr in PetFeverStr.Split(';')) {
            int SkillTriggerProb = int.Parse(SkillProbStr.Split('|')[0]);
            int SkillID = int.Parse(SkillProbStr.Split('|')[1]);
            SkillData TempSkillData = new SkillData(SkillTriggerProb, SkillID);
            SkillForFever.Add(TempSkillData);
        }
        foreach (string SkillProbStr in PetNormalStr.Split(';')) {
            int SkillTriggerProb = int.Parse(SkillProbStr.Split('|')[1]);
            pkSkillMap[SkillTriggerProb] = SkillForFever;
        }
    }
    #endregion pk部分

    #region 系統函式

    void Awake() {

    }

    /// <summary>
    /// Runs as a coroutine: gathers sibling components, applies PK setup, loads the Skill and Mob
    /// tables, builds the behaviour tree, registers event handlers and attaches the dead effect,
    /// then loops ticking the tree.
    /// </summary>
    IEnumerator Start() {
        NpcActionMatcher = GetComponent<ActionMatcher>();
        EntiyNPCScrip = GetComponent<EntityNPC>();
        SkillCmd = GetComponent<SkillCommend>();
        NPCSkillBuff = GetComponent<SkillBuff>();
        BloodUIObj = GetComponent<NPCBloodUI>();

        if (EntiyNPCScrip.NPCid == 0) {
            Singleton<DebugLogger>.instance().WriteLog("NPC", LogPriority.CRITICAL, "NPCid = 0 , 無法作業喔 = " + this.gameObject.name);
            yield return false;
        }
        //pk
        if (EntiyNPCScrip.IsPK) {
            // With 4 pets in the PK team list this yields "Event_NPC_ChangeAttr:HP|-30" (ceil of
            // 120 / 4) raised at ID 9999 on death; PK NPCs also enter Attack at once instead of
            // waiting for a trigger.
            DeadEventName = string.Format("Event_NPC_ChangeAttr:HP|-{0}", Mathf.Ceil(120.0f / PetTeamManager.instance.PkTeamData.Pet_List.Count));
            DeadEventIDList.Add(9999);
            ChangeState(NPCState.Attack);
        }

        CommAttrObj = GetComponent<EntityCommAttr>();
        SkillTable = new StaticTable("Skill");
        NPCTable = new StaticTable("Mob");
        if (!EntiyNPCScrip.IsPK) {
            // Non-PK NPCs take their hit time from the Mob table; PK NPCs use the truncated
            // PlayTotalTime, though the PK branch of SkillCast waits on its own 1.5 second rule.
            SkillCastTime = NPCTable.ReadField_AsInt("Mob_Hitseconds", EntiyNPCScrip.NPCid);
        }
        else {
            SkillCastTime = (int)TempoControl.m_instance.PlayTotalTime;
        }

        mTree = BLNPC_Behave.InstantiateTree(BLNPC_Behave.TreeType.NPC_NPC_Behave, this);
        EntiyNPCScrip.readTableData();

        // Trap, Battery and Talk NPCs have gravity updates turned off in the ActionMatcher.
        if (EntiyNPCScrip.Type == EntityNPC.NPCType.Trap || EntiyNPCScrip.Type == EntityNPC.NPCType.Battery
             || EntiyNPCScrip.Type == EntityNPC.NPCType.Talk) {
            NpcActionMatcher.setIsUpdateGravity(false);
        }
        string Mob_Atk_VoiceStr = NPCTable.ReadField_AsString("Mob_Atk_Voice", EntiyNPCScrip.NPCid);
        if (Mob_Atk_VoiceStr != string.Empty) {
            string[] SplitResult = Singleton<StringUtility>.instance().Split(Mob_Atk_VoiceStr, "|");
            for (int i = 0; i < SplitResult.Length; i++) {
                SkillVoiceStrList.Add(SplitResult[i]);
            }
        }

        // The returned IDs are kept so TickDeadAction can cancel each registration.
        EventID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_NPC_KILL, this.EventNPCKillCallBack);
        EventEnemyPassID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_NPC_Enemy_Pass, this.EventNPCEnemyPassCallBack);
        EventAddBuffID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_NPC_Add_Buff, this.EventNPCAddBuffCallBack);
        EventNPCChangeAttrID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_NPC_ChangeAttr, this.EventChangeAttrCallBack);
        // The dead effect is attached at spawn, before the tick loop, which ends only with this
        // object; delNPCObj hands it back to its pool when the NPC is removed.
        string MobEffectStr = NPCTable.ReadField_AsString("Mob_Dead_Effect", EntiyNPCScrip.NPCid);
        if (MobEffectStr != string.Empty) {
            // ParticleCallBack receives the created system and stores it in MobDeadEffect.
            Quaternion TmpQ = new Quaternion();
            TmpQ.eulerAngles = new Vector3(270, 0, 0);
            ParticleEffectMgr.ShowAttachedParticle(MobEffectStr, this.gameObject, Vector3.zero, TmpQ, 0f, this.ParticleCallBack, null);
        }
        // Ticks every 1 / Frequency seconds, e.g. 0.1 s at Frequency 10, until play stops or
        // OnDestroy sets mTree to null.
        while (Application.isPlaying && mTree != null) {
            AITick();
            yield return new WaitForSeconds(1.0f / mTree.Frequency);
        }
    }

    /// <summary>
    /// A null result is ignored, leaving MobDeadEffect unchanged.
    /// </summary>
    private void ParticleCallBack(object particleObj, object userType) {
        if (particleObj == null) {
            return;
        }

        this.MobDeadEffect = (ParticleSystem)particleObj;
    }

    //執行AI決策流程
    private void AITick() {
        mTree.Tick();
    }

    /// <summary>
    /// 改變屬性值效果
    /// </summary>
    public void EventChangeAttrCallBack(string eventName, object[] args) {
        // args[0] holds the target IDs and args[1] a "Key|Percent" string. "Scale|150" multiplies
        // localScale by 1.5, compounding on each event; the other keys, compared with
        // BaseAttrData's attribute names, add BaseAttr[key] * Percent / 100 truncated to int, so
        // base ATK 200 with -25 subtracts 50. An unmatched key changes nothing, and the loop
        // breaks after the first match so a repeated ID applies once.
        if (this.SelfEventID == 0) {
            return;
        }

        List<int> InEvent = (List<int>)args[0];
        string ChangeAttrString = (string)args[1];

        string KeyValue = ChangeAttrString.Split('|')[0];
        int Percentage = int.Parse(ChangeAttrString.Split('|')[1]);

        for (int i = 0; i < InEvent.Count; i++) {
            if (InEvent[i] == this.SelfEventID) {
                if (KeyValue == "Scale") {
                    this.gameObject.transform.localScale = ((Percentage / 100.0f) * this.gameObject.transform.localScale);
                }
                else if (KeyValue == Singleton<BaseAttrData>.instance().HP) {
                    CommAttrObj.HP += (int)(CommAttrObj.BaseAttr[KeyValue] * Percentage / 100.0f);
                    // Only the HP branch refreshes the blood bar.
                    BloodUIObj.changeHPUI();
                }
                else if (KeyValue == Singleton<BaseAttrData>.instance().Defense) {
                    CommAttrObj.DEF += (int)(CommAttrObj.BaseAttr[KeyValue] * Percentage / 100.0f);
                }
                else if (KeyValue == Singleton<BaseAttrData>.instance().Crit) {
                    CommAttrObj.Crit += (int)(CommAttrObj.BaseAttr[KeyValue] * Percentage / 100.0f);
                }
                else if (KeyValue == Singleton<BaseAttrData>.instance().Resist_Crit) {
                    CommAttrObj.ResistCrit += (int)(CommAttrObj.BaseAttr[KeyValue] * Percentage / 100.0f);
                }
                else if (KeyValue == Singleton<BaseAttrData>.instance().Heal) {
                    CommAttrObj.Heal += (int)(CommAttrObj.BaseAttr[KeyValue] * Percentage / 100.0f);
                }
                else if (KeyValue == Singleton<BaseAttrData>.instance().Attack) {
                    CommAttrObj.ATK += (int)(CommAttrObj.BaseAttr[KeyValue] * Percentage / 100.0f);
                }

                break;
            }
        }
    }

    /// <summary>
    /// args[1] is the buff ID; the buff is added with this NPC's id, ATK and Heal as its source
    /// values.
    /// </summary>
    public void EventNPCAddBuffCallBack(string eventName, object[] args) {
        if (this.SelfEventID == 0) {
            return;
        }

        List<int> InEvent = (List<int>)args[0];
        int BuffID = (int)args[1];

        for (int i = 0; i < InEvent.Count; i++) {
            if (InEvent[i] == this.SelfEventID) {
                NPCSkillBuff.AddBuff(BuffID, CommAttrObj.id, CommAttrObj.ATK, CommAttrObj.Heal, 0);
                break;
            }
        }
    }

    /// <summary>
    /// NoBrain and Trap NPCs ignore this; others switch to Attack even with no enemy in range, so
    /// TickFightAction walks them toward the pets.
    /// </summary>
    public void EventNPCEnemyPassCallBack(string eventName, object[] args) {
        if (this.SelfEventID == 0) {
            return;
        }

        if (EntiyNPCScrip.Type == EntityNPC.NPCType.NoBrain || EntiyNPCScrip.Type == EntityNPC.NPCType.Trap) {
            return;
        }

        List<int> InEvent = (List<int>)args[0];

        for (int i = 0; i < InEvent.Count; i++) {
            if (InEvent[i] == this.SelfEventID) {
                (this).ChangeState(NPCState.Attack);
                break;
            }
        }
    }

    /// <summary>
    /// Setting HP to 0 lets InitDeadAction succeed on the next tree tick for non-PK NPCs; in PK
    /// that check reads NPCPKMgr's HP instead.
    /// </summary>
    public void EventNPCKillCallBack(string eventName, object[] args) {
        if (this.SelfEventID == 0) {
            return;
        }

        List<int> InEvent = (List<int>)args[0];

        for (int i = 0; i < InEvent.Count; i++) {
            if (InEvent[i] == this.SelfEventID) {
                CommAttrObj.HP = 0;
                break;
            }
        }
    }

    #region 接收角色主控台事件指令
    //撒必殺技後叫用
    public void PlayerNotifySuperCmd() {
        // Raised with the plain name and ID list, without the "name:data" parsing processEvent
        // applies.
        if (SuperSkillEventName != string.Empty) {
            Singleton<EventSystemMgr>.instance().OnEvent(SuperSkillEventName, SuperSkillEventIDList);
        }
    }

    /// <summary>
    /// Maps each player command to its configured event; commands without a case do nothing.
    /// </summary>
    public void PlayerNotityCommand(TempoCommand Command) {
        switch (Command) {
            case TempoCommand.ForWardAndAttack:
                if (AttackEventName != string.Empty) {
                    Singleton<EventSystemMgr>.instance().OnEvent(AttackEventName, AttackEventIDList);
                }
                break;
            case TempoCommand.MakePower:
                if (MakePowerEventName != string.Empty) {
                    Singleton<EventSystemMgr>.instance().OnEvent(MakePowerEventName, MakePowerEventIDList);
                }
                break;
            case TempoCommand.GoBack:
                if (BackEventName != string.Empty) {
                    Singleton<EventSystemMgr>.instance().OnEvent(BackEventName, BackEventIDList);
                }
                break;
            case TempoCommand.Jump:
                if (JumpEventName != string.Empty) {
                    Singleton<EventSystemMgr>.instance().OnEvent(JumpEventName, JumpEventIDList);
                }
                break;
            case TempoCommand.Defeat:
                if (DefenceEventName != string.Empty) {
                    Singleton<EventSystemMgr>.instance().OnEvent(DefenceEventName, DefenceEventIDList);
                }
                // Setting IsWakeUpAI to 0 lifts the block InitFightAction applies while it equals
                // 1.
                EntiyNPCScrip.IsWakeUpAI = 0;
                break;
        }
    }

    /// <summary>
    /// 開始執行對應的動作名稱
    /// </summary>
    IEnumerator startActionTime(string ActionName) {
        // Pulses a boolean state true for 0.1 s and then false, so the animator sees a single-shot
        // signal.
        NpcActionMatcher.SetActionMatcherState(ActionName, true);
        yield return new WaitForSeconds(0.1f);
        NpcActionMatcher.SetActionMatcherState(ActionName, false);
    }


    void Update() {
        // While walking, stops once this NPC is within 2 units ahead of the first pet in lLinePet;
        // at x 12 against a pet at 10, 12 - 2 <= 10, so Speed goes to 0.
        if (ActionName == "Speed") {
            if (this.transform.position.x - 2.0f <= PlayerAvatarObj.instance.lLinePet[0].transform.position.x) {
                NpcActionMatcher.SetActionMatcherState("Speed", 0);
            }
        }
    }
    #endregion 接收角色主控台事件指令
    #endregion 系統函式

    #region Behave Tool用函式

    /// <summary>
    /// IAgent members the Behave runtime requires; Tick reports Success every time and
    /// SelectTopPriority returns index 0.
    /// </summary>
    public BehaveResult Tick(Tree sender, bool init) {
        return BehaveResult.Success;
    }
    public void Reset(Tree sender) { }  //reset this when you run a new tree.
    public int SelectTopPriority(Tree sender, params int[] IDs) { return 0; } //select the index of a valid node in the array
    /// <summary>
    /// 初始化死亡動作
    /// </summary>
    public BehaveResult InitDeadAction(Tree Sender) {
        // In PK the condition reads the shared NPCPKMgr HP instead of this NPC's own attributes.
        if (EntiyNPCScrip.IsPK) {
            if (NPCPKMgr.instance.HP <= 0) {
                return BehaveResult.Success;
            }
            else {
                return BehaveResult.Failure;
            }
        }
        else {
            if (CommAttrObj.HP <= 0) {
                return BehaveResult.Success;
            }
            else {
                return BehaveResult.Failure;
            }
        }
    }


    /// <summary>
    /// 初始化防禦動作
    /// </summary>
    public BehaveResult InitDefenceAction(Tree Sender) {
        if (mState == NPCState.Defence) {
            return BehaveResult.Success;
        }

        return BehaveResult.Failure;
    }

    /// <summary>
    /// 初始化閒置動作
    /// </summary>
    public BehaveResult InitIdleAction(Tree Sender) {
        // NoBrain NPCs never take the idle branch.
        if (mState == NPCState.Idle && EntiyNPCScrip.Type != EntityNPC.NPCType.NoBrain) {
            return BehaveResult.Success;
        }

        return BehaveResult.Failure;
    }

    /// <summary>
    /// 初始化戰鬥動作
    /// </summary>
    public BehaveResult InitFightAction(Tree Sender) {
        // Fighting needs Attack state, IsWakeUpAI not equal to 1, a type other than NoBrain and
        // the start UI's IsStartGO flag.
        if (mState == NPCState.Attack && EntiyNPCScrip.IsWakeUpAI != 1 && EntiyNPCScrip.Type != EntityNPC.NPCType.NoBrain && StartUIControl.instance.IsStartGO) {
            return BehaveResult.Success;
        }

        return BehaveResult.Failure;
    }

    /// <summary>
    /// 防禦動作
    /// </summary>
    public BehaveResult TickDefenceAction(Tree Sender) {
        // IsJump is set true and false in the same call, then the state returns to Idle, so a
        // defence runs once per entry into Defence.
        ActionName = "IsJump";
        NpcActionMatcher.SetActionMatcherState(ActionName, true);
        NpcActionMatcher.SetActionMatcherState(ActionName, false);
        ChangeState(NPCState.Idle);
        return BehaveResult.Success;
    }

    /// <summary>
    /// 死亡動作
    /// </summary>
    public BehaveResult TickDeadAction(Tree Sender) {
        // The IsDead check makes later ticks return at once, and ChangeState(IsDead) locks the
        // state. The four registrations are cancelled before the dead event is raised, so this
        // NPC's own callbacks do not act on it.
        if (mState == NPCState.IsDead) {
            return BehaveResult.Success;
        }

        ChangeState(NPCState.IsDead);
        if (EntiyNPCScrip.Type != EntityNPC.NPCType.NoBrain) {
            NpcActionMatcher.startAction();
        }
        Singleton<EventSystemMgr>.instance().CancelEvent(EventID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventEnemyPassID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventAddBuffID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventNPCChangeAttrID);

        processEvent(DeadEventName, DeadEventIDList);

        StartCoroutine(PlayDeadAction());

        return BehaveResult.Success;
    }

    /// <summary>
    /// 處理事件
    /// </summary>
    /// <param name="InputEventName">輸入事件名稱</param>
    /// <param name="InputIDList">輸入事件的編號</param>
    private void processEvent(string InputEventName, List<int> InputIDList) {
        // Add_Buff and ChangeAttr names carry data after ':': "...:12" raises the name with buff
        // ID 12 (0 when the part is not a number), while the PK string sends "HP|-30" as text. The
        // names are matched with Contains; a matched name without ':' throws on the [1] index, and
        // any other name is raised unchanged.
        if (InputEventName == string.Empty) {
            return;
        }

        if (InputEventName.Contains(Const.Event_NPC_Add_Buff)) {
            string EventName = InputEventName.Split(':')[0];
            string DataValues = InputEventName.Split(':')[1];
            int nIndex = 0;
            bool Flag = int.TryParse(DataValues, out nIndex);
            Singleton<EventSystemMgr>.instance().OnEvent(EventName, InputIDList, nIndex);
        }
        else if (InputEventName.Contains(Const.Event_NPC_ChangeAttr)) {
            string EventName = InputEventName.Split(':')[0];
            string DataValues = InputEventName.Split(':')[1];
            Singleton<EventSystemMgr>.instance().OnEvent(EventName, InputIDList, DataValues);
        }
        else {
            Singleton<EventSystemMgr>.instance().OnEvent(InputEventName, InputIDList);
        }
                
    }

    /// <summary>
    /// 播放死亡動畫以及的所需流程
    /// </summary>
    private IEnumerator PlayDeadAction() {
        // Making the collider a trigger stops the dying NPC from physically blocking others.
        gameObject.collider.isTrigger = true;

        // Bosses and Killers outside pkScene get a camera focus, background off and a speed-ray
        // effect 2 up and 1 forward, adding 1.5 s before the knockdown.
        if ((EntiyNPCScrip.Type == EntityNPC.NPCType.Boss || EntiyNPCScrip.Type == EntityNPC.NPCType.Killer) && ProcessingInfo.instance.SceneName != "pkScene") {
            CameraControl.RegisterAllNoMoveObj();
            CameraControl.setFocusGameObj(gameObject, 2, true);
            SuperManModule.instance.SetActiveScenesBG(false);
            yield return new WaitForSeconds(1);
            GameObject SpeedRay = Instantiate(Resources.Load("P_stg_SpeedRay_03_01")) as GameObject;
            SpeedRay.transform.position = gameObject.transform.position + new Vector3(0, 2, 1);

            yield return new WaitForSeconds(0.5f);
        }
        setAnimationSpeed(1.0f);
        NpcActionMatcher.SetActionMatcherState("Speed", 0);
        setFightAction(false);
        NpcActionMatcher.SetActionMatcherState("IsCharge", false);
        NpcActionMatcher.isDead = true;
        // Walking, fight and charge states are cleared before the knockdown pulse.
        StartCoroutine(startActionTime("IsKnockdown"));

        EntityManager.SendNPCDeadEvent(this.gameObject);

        if (EntiyNPCScrip.Type == EntityNPC.NPCType.Boss || EntiyNPCScrip.Type == EntityNPC.NPCType.Killer) {
            // Reaching a Boss or Killer death ends the stage through GameFinish.
            TempoControl.m_instance.GameFinish();
        }
        //*等待死亡動畫
        if (EntiyNPCScrip.Type == EntityNPC.NPCType.NoBrain || EntiyNPCScrip.Type == EntityNPC.NPCType.Boss || EntiyNPCScrip.Type == EntityNPC.NPCType.Battery || EntiyNPCScrip.Type == EntityNPC.NPCType.Talk || EntiyNPCScrip.Type == EntityNPC.NPCType.Killer) {
            if (PlayerAvatarObj.instance.IsNew) {
                yield return new WaitForSeconds(0.5f);
            }
            else {
                if (EntiyNPCScrip.Type == EntityNPC.NPCType.Boss || EntiyNPCScrip.Type == EntityNPC.NPCType.Killer) {
                    ControlMgr.instance.setAllBtnNoClick();
                    ControlMgr.instance.EndCD();
                    ControlMgr.instance.endJumpCD();
                    Debug.Log("如果過關清除所有按鈕");

                    // WaitForSeconds runs on scaled time, so at timeScale 0.25 the 1.0 s wait
                    // below lasts 4 real seconds.
                    Time.timeScale = 0.25f;
                    SuperManModule.instance.ShockCamer(1.0f, 2);
                    yield return new WaitForSeconds(1.0f);
                }
                else {
                    yield return new WaitForSeconds(2);
                }
            }
        }
        else {
            yield return new WaitForSeconds(1.0f);
        }

        //*掉落寶物
        if (this.gameObject.GetComponent<EntityNPC>().mHasTreasure) {
            Dictionary<string, int> DropData = this.gameObject.GetComponent<EntityNPC>().dTreasureInfo;


            GameObject DropItem = TreasureNPCMgr.instance.GetDropItem();

            if (DropItem != null) {
                GameObject DropObj = Instantiate(DropItem) as GameObject;
                TreasureMove TM = DropObj.GetComponent<TreasureMove>();
                TM.SetParticle();
                DropObj.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y + 3.0f, 0.0f);
                DropObj.transform.rotation = Quaternion.identity;
                DropObj.GetComponent<TreasureMove>().key = DropData["Key"];

                // Keys 1 to 4 set the value, choose a sprite and auto-pick the item.
                if (DropData["Key"] == 4) {
                    TM.getValues = DropData["Value"];
                    DropObj.transform.FindChild("Img").GetComponent<UISprite>().spriteName = "Icon_Dropped_T10";
                    DropObj.GetComponent<TreasureMove>().AutoPick();
                }
                else if (DropData["Key"] == 3) {
                    TM.getValues = DropData["Value"];
                    DropObj.transform.FindChild("Img").GetComponent<UISprite>().spriteName = "Icon_Dropped_T07";
                    DropObj.GetComponent<TreasureMove>().AutoPick();
                }
                else if (DropData["Key"] == 2) {
                    TM.getValues = DropData["Value"];
                    DropObj.transform.FindChild("Img").GetComponent<UISprite>().spriteName = "Icon_Dropped_T18";
                    DropObj.GetComponent<TreasureMove>().AutoPick();
                }
                else if (DropData["Key"] == 1) {
                    TM.getValues = DropData["Value"];
                    DropObj.transform.FindChild("Img").GetComponent<UISprite>().spriteName = "Icon_Dropped_T09";
                    DropObj.GetComponent<TreasureMove>().AutoPick();
                }
                else if (DropData["Key"] == 0) {
                    // Key 0 picks the sprite by Value / 10: 0-9, 10-19 and 20-29 select the three
                    // sprites, e.g. 15 gives Type 1; other values keep the first. This branch does
                    // not call AutoPick.
                    TM.getValues = DropData["Value"];
                    int Type = (DropData["Value"] / 10);
                    string ImgName = "Icon_Dropped_T14";
                    if (Type == 0) {
                        ImgName = "Icon_Dropped_T14";
                    }
                    else if (Type == 1) {
                        ImgName = "Icon_Dropped_T15";
                    }
                    else if (Type == 2) {
                        ImgName = "Icon_Dropped_T16";
                    }

                    DropObj.transform.FindChild("Img").GetComponent<UISprite>().spriteName = ImgName;
                }

                // A nonzero AddMoney spawns a second item 1 unit to the right with key 4 and
                // auto-picks it; with no DropItem neither item appears.
                if (DropData["AddMoney"] != 0) {
                    GameObject DropObjAddMoney = Instantiate(DropItem) as GameObject;
                    DropObjAddMoney.transform.position = new Vector3(this.gameObject.transform.position.x + 1.0f, this.gameObject.transform.position.y + 3.0f, 0.0f);
                    DropObjAddMoney.transform.rotation = Quaternion.identity;
                    TreasureMove TMAddMoney = DropObjAddMoney.GetComponent<TreasureMove>();
                    TMAddMoney.SetParticle();
                    DropObjAddMoney.GetComponent<TreasureMove>().key = 4;
                    TMAddMoney.getValues = DropData["AddMoney"];
                    DropObjAddMoney.transform.FindChild("Img").GetComponent<UISprite>().spriteName = "Icon_Dropped_T10";
                    DropObjAddMoney.GetComponent<TreasureMove>().AutoPick();
                }
            }
        }
        //*如果新手引導要播放劇情
        if (EntiyNPCScrip.IsWarningPlay) {
            TempoControl.m_instance.playWarningImgVisible();
        }

        //*如果有設定傳給角色主控台新的控制旗標
        if (NPC_Dead_NewFlag != TempoCommand.NoCommand) {
            PlayerAvatarObj.instance.TouchPhaseFlag = NPC_Dead_NewFlag;
        }

        if (EntiyNPCScrip.Type == EntityNPC.NPCType.NoBrain) {
            CameraControl.NotifyNoMoveObjDead(this.gameObject);
        }

        if (EntiyNPCScrip.Type == EntityNPC.NPCType.Boss || EntiyNPCScrip.Type == EntityNPC.NPCType.Killer) {
            ParticleEffectMgr.ShowParticle("P_r_DeathPop_01_02", this.gameObject.transform.position, Quaternion.identity, Vector3.zero, 2.0f, null, null);
        }
        else if (EntiyNPCScrip.Type == EntityNPC.NPCType.NoBrain || EntiyNPCScrip.Type == EntityNPC.NPCType.Battery) {
            ParticleEffectMgr.ShowParticle("P_r_DeathPop_01_01", this.gameObject.transform.position, Quaternion.identity, Vector3.zero, 2.0f, null, null);
        }

        TempoControl.m_instance.PlayAudio("PW_PetVoice_Mobdie");

        // Destroy takes effect at the end of the frame, so the win flag and background restore
        // below still run.
        this.delNPCObj();
        if (EntiyNPCScrip.Type == EntityNPC.NPCType.Boss || EntiyNPCScrip.Type == EntityNPC.NPCType.Killer) {
            BattleInfoMgr.instance().IsWin = 1;
            SuperManModule.instance.SetActiveScenesBG(true);
        }

        //*End
        yield return null;
    }

    /// <summary>
    /// 死亡後消去NPC
    /// </summary>
    private void delNPCObj() {
        // Hands each attached effect to its SelfDestroy component before the NPC object is
        // destroyed.
        if(MobDeadEffect) {
            MobDeadEffect.gameObject.GetComponent<SelfDestroy>().SetParticel();
        }

        if (MobBornEffect) {
            MobBornEffect.gameObject.GetComponent<SelfDestroy>().SetParticel();
        }

        MobDeadEffect = null;
        MobBornEffect = null;

        Destroy(this.gameObject);
    }

    /// <summary>
    /// 閒置動作
    /// </summary>
    public BehaveResult TickIdleAction(Tree Sender) {
        // Entering idle clears the casting flag, letting the next fight tick start an attack.
        IsSkillCast = false;
        return BehaveResult.Success;
    }

    /// <summary>
    /// With ActionFlag true and a chosen skill, plays the skill's Skill_Action. "BACK;3" and
    /// "GOWAY;3" run Speed -1 or 1 for 3 s at animation speed 1.5, JUMP and STOP run for the
    /// truncated PlayTotalTime, and these return false, so StartAttack registers no hit-frame cast.
    /// Other actions set their own boolean state and return true. Any other call, including a true
    /// flag with no skill, clears the listed combat states.
    /// </summary>
    private bool setFightAction(bool ActionFlag) {

        if (ActionFlag && mCastSkillID > 0) {          
            ActionName = SkillTable.ReadField_AsString("Skill_Action", mCastSkillID);
            // Find returns -1 when the text is absent, and the substring checks run in order, so
            // an action containing both BACK and GOWAY is treated as BACK.
            if (Singleton<StringUtility>.instance().Find(ActionName, "BACK") != -1) {   //如果是撤退指令
                string[] StrArray = Singleton<StringUtility>.instance().Split(ActionName, ";");
                int i = System.Convert.ToInt32(StrArray[1]);
                setAnimationSpeed(1.5f);
                StartCoroutine(playSkillAcion("Speed", -1.0f, i));
                return false;
            }
            if (Singleton<StringUtility>.instance().Find(ActionName, "GOWAY") != -1) {   //如果是衝刺指令
                string[] StrArray = Singleton<StringUtility>.instance().Split(ActionName, ";");
                int i = System.Convert.ToInt32(StrArray[1].ToString());
                setAnimationSpeed(1.5f);
                StartCoroutine(playSkillAcion("Speed", 1.0f, i));
                return false;
            }

            if (Singleton<StringUtility>.instance().Find(ActionName, "JUMP") != -1) {   //如果是跳躍指令
                setAnimationSpeed(1.0f);
                StartCoroutine(playSkillAcion("IsJump", true, (int)TempoControl.m_instance.PlayTotalTime));
                return false;
            }

            if (Singleton<StringUtility>.instance().Find(ActionName, "STOP") != -1) {   //如果是停止指令
                setAnimationSpeed(1.0f);
                StartCoroutine(playSkillAcion("Speed", 0, (int)TempoControl.m_instance.PlayTotalTime));
                return false;
            }

            StartAttackAction();
            NpcActionMatcher.SetActionMatcherState(ActionName, ActionFlag);
        }
        else {
            IsAttackAction = false;
            NpcActionMatcher.SetActionMatcherState("IsBattle", false);
            NpcActionMatcher.SetActionMatcherState("IsRange", false);
            NpcActionMatcher.SetActionMatcherState("IsCast", false);
            NpcActionMatcher.SetActionMatcherState("IsSpecial", false);
            NpcActionMatcher.SetActionMatcherState("FailedTempo", false);
            NpcActionMatcher.SetActionMatcherState("GoodTempo", false);
            NpcActionMatcher.SetActionMatcherState("FinishTempo", false);
            NpcActionMatcher.SetActionMatcherState("IsDefense", false);
            NpcActionMatcher.SetActionMatcherState("IsJump", false);
        }

        return true;
    }

    /// <summary>
    /// Holds IsSkillCast for ActionSec seconds, blocking TickFightAction, then resets the float
    /// state to 0.
    /// </summary>
    IEnumerator playSkillAcion(string ActionName, float ActionValue, int ActionSec) {
        IsSkillCast = true;
        NpcActionMatcher.SetActionMatcherState(ActionName, ActionValue);
        yield return new WaitForSeconds(ActionSec);
        IsSkillCast = false;
        NpcActionMatcher.SetActionMatcherState(ActionName, 0f);
    }

    /// <summary>
    /// Holds IsSkillCast for ActionSec seconds, then writes the opposite of ActionValue back.
    /// </summary>
    IEnumerator playSkillAcion(string ActionName, bool ActionValue, int ActionSec) {
        IsSkillCast = true;
        NpcActionMatcher.SetActionMatcherState(ActionName, ActionValue);
        yield return new WaitForSeconds(ActionSec);
        IsSkillCast = false;
        NpcActionMatcher.SetActionMatcherState(ActionName, !ActionValue);
    }

    /// <summary>
    /// Gap is measured from the nearest enemy's left edge to this NPC's right edge, with 2 ×
    /// SphereCollider radius as the half-width for Player and NPC tags: enemy x 10, r 0.5 gives 9;
    /// self x 7, r 0.5 gives 8; a gap of 1 is under 1.5. The X freeze applies only when stopx is
    /// nonzero, and assigning constraints replaces every other constraint flag.
    /// </summary>
    private void StartAttackAction() {
        NearEnemy = GetComponent<SkillCommend>().GetSkillEnemy("Near");
        if (NearEnemy != null) {
            float CheckX = NearEnemy.transform.localPosition.x;

            if (NearEnemy.tag == "Player" || NearEnemy.tag == "NPC") {
                CheckX = NearEnemy.transform.localPosition.x - ((NearEnemy).GetComponent<SphereCollider>()).radius * 2;
            }

            float CheckChartacterX = this.transform.localPosition.x + ((this).GetComponent<SphereCollider>()).radius * 2;

            if (stopx != 0) {
                if (Mathf.Abs(CheckX - CheckChartacterX) < 1.5f) {
                    this.gameObject.rigidbody.constraints = RigidbodyConstraints.FreezePositionX;
                }
            }
        }
    }

    /// <summary>
    /// 戰鬥動作
    /// </summary>
    public BehaveResult TickFightAction(Tree Sender) {
        // With no enemies, only NPCs with IsWalk 1 move: a PK archer stops and attacks within 10
        // units of the front pet, others stop within 1.5 units, and otherwise walk at Speed 1 with
        // animation speed 1.5. With enemies the NPC stops and attacks. Coroutines are started by
        // name so ChangeState's StopCoroutine("StartAttack") can stop them.
        if (IsSkillCast) {
            return BehaveResult.Success;
        }
        if (EnemyList.Count == 0) {
            if (EntiyNPCScrip.IsWalk == 1) {
                if (EntiyNPCScrip.IsPK && CommAttrObj.Career == EntityCareer.Arrow) {   //pk弓箭手距離
                    if (this.transform.position.x - 10f <= PlayerAvatarObj.instance.lLinePet[0].transform.position.x) {
                        setAnimationSpeed(1f);
                        NpcActionMatcher.SetActionMatcherState("Speed", 0);   //根据速度获取移动速度
                        IsSkillCast = true;
                        StartCoroutine("StartAttack");
                        return BehaveResult.Success;
                    }
                }
                setFightAction(false);
                if (this.transform.position.x - 1.5f <= PlayerAvatarObj.instance.lLinePet[0].transform.position.x) {
                    return BehaveResult.Success;
                }
                ActionName = "Speed";
                setAnimationSpeed(1.5f);
                NpcActionMatcher.SetActionMatcherState(ActionName, 1.0f);   //根据速度获取移动速度
            }
            return BehaveResult.Success;
        }
        else {
            setAnimationSpeed(1);
            NpcActionMatcher.SetActionMatcherState("Speed", 0.0f);       //新需求不能移动的NPC 動作 即Speed 動作應該為0 改成攻擊動作
            IsSkillCast = true;
            this.StartCoroutine("StartAttack");

            return BehaveResult.Success;
        }
    }
   

    /// <summary>
    /// 開始施放技能
    /// </summary>
    void StartSkillCast() {
        // Runs from the one-shot HitFrame callback; the random voice plays before SkillCast starts
        // by name, which lets ChangeState stop it.
        if (SkillVoiceStrList.Count != 0) {
            int index = Random.Range(0, SkillVoiceStrList.Count);
            TempoControl.m_instance.PlayAudio(SkillVoiceStrList[index]);
        }

        StartCoroutine("SkillCast");
    }

    /// <summary>
    /// 可以播放技能施放動畫，已經到達hitframe
    /// </summary>
    /// <param name="Value">hitframe_flag</param>
    bool HitFrameCheck(object Value) {
        // Unboxes the state value as float, so a non-float value throws; any nonzero hit-frame
        // value counts as reached.
        float CheckHitFrameValue = (float)Value;

        if (CheckHitFrameValue != 0.0f) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 開始技能攻擊動作
    /// </summary>
    IEnumerator StartAttack() {
        //*拿指定技能
        getCastSkillID();

        if (mCastSkillID == -1) {
            yield return false;
        }

        //*施法
        int SkillReadyTime = SkillTable.ReadField_AsInt("Skill_Ready_Time", mCastSkillID);
        if (SkillReadyTime > 0) {
            int isShock = SkillTable.ReadField_AsInt("Skill_Ready_Shock", mCastSkillID);
            if (isShock == 1) {
                //震動畫面
                SuperManModule.instance.ShockCamer((float)SkillReadyTime, 1);
            }

            string Skill_Ready_WordsStr = SkillTable.ReadField_AsString("Skill_Ready_Words", mCastSkillID);
            if (Skill_Ready_WordsStr != string.Empty) {
                AnimationMgr.PlayBubbleTalk(this.gameObject, Skill_Ready_WordsStr, 0);
            }

            int iSkillType = SkillTable.ReadField_AsInt("Skill_Type", mCastSkillID);
            if (iSkillType == 6) {
                PlayerAvatarObj.instance.ShowExclamation();                
            }

            string Skill_Ready_TipStr = SkillTable.ReadField_AsString("Skill_Ready_Tip", mCastSkillID);
            if (Skill_Ready_TipStr != string.Empty) {
                // A tip of "@@" clears the notify word instead of showing text.
                if (Skill_Ready_TipStr == "@@") {
                    BattleUIObj.mInstance.setNotifyWord(string.Empty);
                }
                else {
                    BattleUIObj.mInstance.setNotifyWord(Skill_Ready_TipStr);
                }
            }

            ActionName = "IsCharge";
            NpcActionMatcher.SetActionMatcherState(ActionName, true);

            GameObject aEffectObj = this.gameObject;
            // Skill_Ready_Effect is "effect" or "effect;point"; with a point, the effect attaches
            // to that entry of SkillCommend.hpMap, which must contain the key.
            string [] aReadyEffect = SkillTable.ReadField_AsString("Skill_Ready_Effect", mCastSkillID).Split(';');
            if (aReadyEffect.Length > 1) {
                aEffectObj = GetComponent<SkillCommend>().hpMap[aReadyEffect[1]].gameObject;
            }
            ParticleEffectMgr.ShowAttachedParticle(aReadyEffect[0], aEffectObj, SkillReadyTime, null, null);

            yield return new WaitForSeconds(SkillReadyTime);

            NpcActionMatcher.SetActionMatcherState("IsCharge", false);
        }
        //*動畫表演
        bool IsActionFlag = setFightAction(true);
        if (IsActionFlag == false) {
            yield return null;
        }
        else {
            //*換外型
            CommAttrObj.SkillModelScale(mCastSkillID);
            //*等到hitframe
            NpcActionMatcher.RegisterStateChangeCallback("HitFrame", ActionStateType.Float, HitFrameCheck, this.StartSkillCast, CallBackType.Once);
            hitframeStartTime = Time.time;

            yield return null;
        }
    }

    /// <summary>
    /// 技能施放流程
    /// </summary>
    IEnumerator SkillCast() {
        //*開始施放技能
        CastSkill();
        //*觸發事件
        processEvent(SkillEventName, SkillEventIDList);
        //*停止動畫、轉正常外型
        setFightAction(false);

        float waittime = 0.0f;
        if (EntiyNPCScrip.IsPK) {
            // PK waits until 1.5 s after hit-frame registration: 0.4 s already elapsed gives 1.1
            // s, and a negative result becomes 0.5 s.
            waittime = 1.5f - (Time.time - hitframeStartTime);//等到fever畫面結束
            if (waittime < 0) {
                waittime = 0.5f;
            }
            yield return new WaitForSeconds(waittime);

        }
        else {
            yield return new WaitForSeconds(SkillCastTime * 0.75f);
        }
        //*向施法系統要求停止攻擊
        StartCoroutine(NpcActionMatcher.StopATK());

        IsSkillCast = false;
    }

    /// <summary>
    /// 隨機到主動技能
    /// </summary>
    void getCastSkillID() {   
        //拿特殊技能的优先权        
        if (mHighPriorySkillIDList.Count != 0) {
            mCastSkillID = mHighPriorySkillIDList[0];                                   
            mHighPriorySkillIDList.RemoveAt(0);           
            return;
        }
        mSkillCastIdx = (mSkillCastIdx + 1) % SkillCastRangeNum;
        List<SkillData> SkillGroupNodeInfo;
        float HPPer = 1.0f;//HP % NPC;
        if (EntiyNPCScrip.IsPK) {
            HPPer = NPCPKMgr.instance.GetHpPer();
        }
        else {
            HPPer = (CommAttrObj.HP / (float)EntiyNPCScrip.InitHP);
        }
        if (HPPer >= 0.75) {
            SkillGroupNodeInfo = CommAttrObj.SkillDataMap["Mob_Skill_A0" + (mSkillCastIdx + 1).ToString()];
        }
        else if (HPPer >= 0.50 && HPPer < 0.75) {
            SkillGroupNodeInfo = CommAttrObj.SkillDataMap["Mob_Skill_B0" + (mSkillCastIdx + 1).ToString()];
        }
        else if (HPPer >= 0.25 && HPPer < 0.50) {
            SkillGroupNodeInfo = CommAttrObj.SkillDataMap["Mob_Skill_C0" + (mSkillCastIdx + 1).ToString()];
        }
        else {
            SkillGroupNodeInfo = CommAttrObj.SkillDataMap["Mob_Skill_D0" + (mSkillCastIdx + 1).ToString()];
        }
        // Random.Range with ints excludes the maximum, giving 1 to last-1, so RandomValue works as
        // a cumulative threshold: with 30, 70, 100 a roll of 45 takes the second skill, and the
        // last entry catches every roll.
        int randomValue = Random.Range(1, SkillGroupNodeInfo[SkillGroupNodeInfo.Count - 1].RandomValue);
        foreach (SkillData objSkillData in SkillGroupNodeInfo) {
            if (randomValue < objSkillData.RandomValue) {
                mCastSkillID = objSkillData.SkillID;
                break;
            }
        }

        SuperBonus = 0;       
        //pk
        if (EntiyNPCScrip.IsPK) {           
            // Skill type 2 swaps in the PK super skill with bonus 120; type 1 remaps through
            // pkSkillMap, reusing the same roll against the fever thresholds.
            int SkillType = NPCPKMgr.instance.GetSkillType();
            if (SkillType == 2) {
                mCastSkillID = pkSuperSkillID;
                SuperBonus = 120;
            }
            else if (SkillType == 1 && pkSkillMap.ContainsKey(mCastSkillID)) {
                foreach (SkillData objSkillData in pkSkillMap[mCastSkillID]) {
                    if (randomValue < objSkillData.RandomValue) {
                        mCastSkillID = objSkillData.SkillID;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 施放技能
    /// </summary>
    void CastSkill() {
        // Hands the skill and bonus to SkillCommend and marks no skill as chosen.
        if (mCastSkillID != -1) {
            SkillCmd.CheckEvent(mCastSkillID, SuperBonus);
            mCastSkillID = -1;
        }
    }

    /// <summary>
    /// 如果有其他玩家或AIObject物件進入NPC偵測範圍
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter(Collider other) {
        //如果有玩家角色
        if (other.tag == "Player" || other.tag == "AIObject") {
            //*如果進到範圍的是AIObject
            if (other.tag == "AIObject") {
                // AIObjects with AtkType 0, on layer 11, or to the right of this NPC are ignored;
                // players always count.
                if (other.gameObject.GetComponent<Battle>().AtkType == 0 || other.gameObject.layer == 11) {
                    return;
                }

                //*如果該敵人的位於NPC的右邊
                if (other.transform.position.x > this.gameObject.transform.position.x) {
                    return;
                }
            }

            //*如果加入敵人清單中
            if (!EnemyList.Contains(other.gameObject)) {
                EnemyList.Add(other.gameObject);
            }

            if (NPC_Trigger_NewFlag != TempoCommand.NoCommand) {
                PlayerAvatarObj.instance.TouchPhaseFlag = NPC_Trigger_NewFlag;
                NPC_Trigger_NewFlag = TempoCommand.NoCommand;
            }

            // Any accepted entry moves the NPC into Attack, since the list cannot be empty here.
            if (EnemyList.Count != 0) {
                ChangeState(NPCState.Attack);
            }

            afterEnemy = other.gameObject;
            StartCoroutine("ClearAfterEnemy");
            //*將主角加入仇恨列表

            if (!hitMeEnemy.Contains(other.gameObject)) {
                hitMeEnemy.Add(other.gameObject);

                // With IsHate 1, the first entry of each object calls every living partner into
                // Attack against it.
                if (EntiyNPCScrip.IsHate == 1) {//接受呼喚
                    for (int i = 0; i < PartnerList.Count; i++) {
                        if (PartnerList[i] != null) {
                            PartnerList[i].GetComponent<NPC_AI>().HelpPartner(NPCState.Attack, other.gameObject);
                        }
                    }
                }
            }
        }

        // NPC-tagged objects become partners whatever tag branch ran above.
        if (other.tag == "NPC" && !PartnerList.Contains(other.gameObject)) {
            PartnerList.Add(other.gameObject);
        }
    }

    /// <summary>
    /// 改變狀態
    /// </summary>
    /// <param name="State">目標狀態(Attack/Defence/Idle/IsDead)</param>
    private void ChangeState(NPCState State) {
        // Once IsDead, no state change is accepted. Entering Idle stops the attack and cast
        // coroutines, zeroes walking and jumping and clears fight states before the state is
        // stored.
        if (mState == NPCState.IsDead) {
            return;
        }

        if (State == NPCState.Idle) {
            setAnimationSpeed(1.0f);
            StopCoroutine("StartAttack");
            IsSkillCast = false;
            StopCoroutine("SkillCast");
            NpcActionMatcher.SetActionMatcherState("Speed", 0);   //根据速度获取移动速度
            NpcActionMatcher.SetActionMatcherState("IsJump", false);
            setFightAction(false);
        }

        mState = State;
    }

    /// <summary>
    /// 如果有其他玩家或AIObject物件離開NPC偵測範圍
    /// </summary>
    /// <param name="other"></param>
    void OnTriggerExit(Collider other) {
        //如果有玩家角色
        if (other.tag == "Player" || other.tag == "AIObject") {
            //*如果離開範圍的是AIObject
            if (other.tag == "AIObject") {
                // Exit uses the same AIObject filter as entry but no position check; removing the
                // last enemy leaves the state as it is, so TickFightAction falls back to walking.
                if (other.gameObject.GetComponent<Battle>().AtkType == 0 || other.gameObject.layer == 11) {
                    return;
                }
            }

            //*如果該敵人在清單裡面
            if (EnemyList.Contains(other.gameObject)) {
                EnemyList.Remove(other.gameObject);
            }
        }

        if (other.tag == "NPC" && PartnerList.Contains(other.gameObject)) {
            PartnerList.Remove(other.gameObject);
        }
    }

    /// <summary>
    /// 改變NPC狀態
    /// </summary>
    /// <param name="State">目標狀態</param>
    /// <param name="killer">目標玩家</param>
    public void changeNPCState(NPCState State, GameObject killer) {
        // The state changes only when not already attacking. A Player-tagged killer not yet seen
        // is recorded and, with IsHate 1, partners are asked into the given state.
        if (mState != NPCState.Attack) {
            ChangeState(State);
        }

        if (killer != null && (killer.tag == "Player" && !EnemyList.Contains(killer) && !hitMeEnemy.Contains(killer))) {
            hitMeEnemy.Add(killer);

            if (EntiyNPCScrip.IsHate == 1) {//如果會呼叫同伴
                for (int i = 0; i < PartnerList.Count; i++) {
                    if (PartnerList[i] != null) {
                        PartnerList[i].GetComponent<NPC_AI>().HelpPartner(State, killer);
                    }
                }
            }        
        }
    }

    public void HelpPartner(NPCState State, GameObject killer) {
        // NoBrain and Trap NPCs never answer; an NPC already holding the killer as an enemy keeps
        // its state.
        if (EntiyNPCScrip.Type == EntityNPC.NPCType.NoBrain || EntiyNPCScrip.Type == EntityNPC.NPCType.Trap) {
            return;
        }

        if (!EnemyList.Contains(killer)) {
            ChangeState(State);
        }
    }

    /// <summary>
    /// 獲得目前影響的玩家清單
    /// </summary>
    /// <returns>玩家清單</returns>
    public List<GameObject> GetEnemyList() {
        // Returns the live list, so callers see later trigger changes.
        return EnemyList;
    }

    /// <summary>
    /// 寵物死亡時叫用的函數
    /// </summary>
    /// <param name="PetObj">死亡的寵物</param>
    public void PetDeadNotice(GameObject PetObj) {
        // Only a Player-tagged pet in the enemy list sends the NPC to Idle; the pet stays in
        // EnemyList, so PetReliveNotice can resume Attack.
        if (PetObj.tag == "Player") {
            if (EnemyList.Contains(PetObj)) {
                ChangeState(NPCState.Idle);
            }
        }
    }

    /// <summary>
    /// 玩家復活時候叫用的函數
    /// </summary>
    public void PetReliveNotice() {
        if (EnemyList.Count > 0) {
            ChangeState(NPCState.Attack);
        }
    }

    public void AIObjectRemove(GameObject AIObject) {
        if (EnemyList.Contains(AIObject)) {
            EnemyList.Remove(AIObject);
        }
    }

    private IEnumerator ClearAfterEnemy() {
        yield return new WaitForSeconds(2.0f);
        afterEnemy = null;
    }

    #endregion Behave Tool

    private void setAnimationSpeed(float SpeedValue) {
        // Animation speed is left untouched while CommAttrObj.IsDizzily is set.
        if (!CommAttrObj.IsDizzily) {
            NpcActionMatcher.SetSpeed(SpeedValue);
        }
    }
    public enum NPCState {
        Attack, //戰鬥狀態
        Defence,    //防禦狀態
        Idle,   //閒置狀態
        IsDead  //是否死掉了
    }
}
