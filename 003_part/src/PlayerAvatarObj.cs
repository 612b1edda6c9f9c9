/*
 * Runs the player's side of a battle scene. Awake publishes the static instance and loads the
 * equipment tables. Start then reads the current stage's data: it sets the clock, the buff icon
 * slots and the command limits, and it registers the relive handler; Update counts the clock down
 * while the battle runs. The pets share one HP pool, defense, attack and other buff stats, and
 * each stat keeps one entry per entity ID and is rebuilt from all entries on every change. Pets
 * are ordered by x position, and that order drives line-up targets and the per-slot equipment
 * skills that tempo commands and combos trigger.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerAvatarObj : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. setTurtorialFlag, Start, ChangeHP and CallStartRelive
    /// read members through it, so they depend on Awake having run first.
    /// </summary>
    [NonSerialized]
    public static PlayerAvatarObj instance;
    /// <summary>
    /// While true, setTurtorialFlag drives the hint sprites and notify text, Start shows the
    /// tutorial button, and getSceneCondStr leaves out the forbidden-command line.
    /// </summary>
    public bool IsNew = true;

    /// <summary>
    /// Current tutorial phase. It is written through TouchPhaseFlag and decides which hint sprites
    /// and text appear and which tutorial prefab createTurtorialUI loads.
    /// </summary>
    public TempoCommand mTouchPhaseFlag = TempoCommand.ForWardAndAttack;

    /// <summary>
    /// Holds the last phase value that was a key of TurtorialFirstPlayMap. createTurtorialUI uses
    /// it instead of the phase when IsInfoBtn is true, so the info button reopens the most recent
    /// tutorial after the phase has moved on to a plain command.
    /// </summary>
    private TempoCommand mTouchInfoFlag;

    #region Tempo Command to Turtorial
    /// <summary>
    /// Commands forbidden on this stage, filled once by CheckCanNotUseCmd. Only the keys are read;
    /// every value is 0.
    /// </summary>
    Dictionary<TempoCommand, int> mCanNotUseCmdMap = new Dictionary<TempoCommand, int>();
    /// <summary>
    /// Command budget as read at load. CallStartRelive restores SceneUseCmdCount to it. A value of
    /// 0 means no budget: the counter UI stays hidden and getSceneCondStr adds no count line.
    /// </summary>
    private int mInitSceneUseCmdCount;
    private int mSceneUseCmdCount;
    GameObject mTurtorialUIObj;
    /// <summary>
    /// Records whether each tutorial prefab has been shown. createTurtorialUI hides the cancel
    /// button the first time a phase's prefab opens and shows it on every later opening. The keys
    /// also decide which phases update mTouchInfoFlag.
    /// </summary>
    Dictionary<TempoCommand, bool> TurtorialFirstPlayMap = new Dictionary<TempoCommand, bool>() {
    { TempoCommand.Turtorial_Attack,false},
    {TempoCommand.Turtorial_Back,false},
    {TempoCommand.Turtorial_Defend,false},
    {TempoCommand.Turtorial_Foward,false},
    {TempoCommand.Turtorial_Jump,false},
    {TempoCommand.Turtorial_Super01,false},
    {TempoCommand.Turtorial_Super02,false},
  };
    private bool isRelive;

    public Dictionary<TempoCommand, int> CanNotUseCmdMap
    {
        get { return mCanNotUseCmdMap; }
    }

    public int SceneUseCmdCount
    {
        get { return mSceneUseCmdCount; }
        set { mSceneUseCmdCount = value; }
    }

    public GameObject TurtorialUIObj
    {
        get { return mTurtorialUIObj; }
    }

    /// <summary>
    /// One assignment both refreshes the hint UI and tries to open the phase's prefab. Because
    /// createTurtorialUI gets IsReplay false, a prefab that is still open is kept, and the new
    /// phase's prefab only appears after destroyMainObj has closed the old one.
    /// </summary>
    public TempoCommand TouchPhaseFlag
    {
        get
        {
            return mTouchPhaseFlag;
        }
        set
        {
            mTouchPhaseFlag = value;
            if (TurtorialFirstPlayMap.ContainsKey(value))
            {
                mTouchInfoFlag = value;
            }
            setTurtorialFlag(mTouchPhaseFlag);
            createTurtorialUI(false);
        }
    }
    #endregion

    /// <summary>
    /// Acts only while instance.IsNew. Each of the four hint sprites is switched on for its own
    /// commands and off for all others; for example, Turtorial_Foward turns on only Sprite_T_Move.
    /// The notify label then takes the localized text for the command's group and a voice cue is
    /// requested. A command outside every group leaves the label unchanged, except NoAction, which
    /// clears it.
    /// </summary>
    public void setTurtorialFlag(TempoCommand Tempovalue, bool IsNeedVoice = true)
    {
        // 做新手任務的string
        if (instance.IsNew)
        {
            if (Tempovalue == TempoCommand.Turtorial_Foward ||
                Tempovalue == TempoCommand.ForWardAndAttack)
            {
                BattleUIObj.mInstance.Sprite_T_Move.SetActive(true);

            }
            else
            {
                BattleUIObj.mInstance.Sprite_T_Move.SetActive(false);
            }

            // 攻擊圖檔設置
            if (Tempovalue == TempoCommand.MakePower ||
                Tempovalue == TempoCommand.Turtorial_Super01)
            {
                BattleUIObj.mInstance.Sprite_T_Attack.SetActive(true);
            }
            else
            {
                BattleUIObj.mInstance.Sprite_T_Attack.SetActive(false);
            }

            // 跳躍
            if (Tempovalue == TempoCommand.Jump)
            {
                BattleUIObj.mInstance.Sprite_T_Up.SetActive(true);
            }
            else
            {
                BattleUIObj.mInstance.Sprite_T_Up.SetActive(false);
            }

            // 防禦
            if (Tempovalue == TempoCommand.Defeat)
            {
                BattleUIObj.mInstance.Sprite_T_Defence.SetActive(true);
            }
            else
            {
                BattleUIObj.mInstance.Sprite_T_Defence.SetActive(false);
            }


            if (Tempovalue == TempoCommand.ForWardAndAttack ||
                Tempovalue == TempoCommand.Turtorial_Foward)
            {
                BattleUIObj.mInstance.NotifyLabel.text = StringMap.instance().Get("NewPlayer_Move");
                playVoice("PW_TipVoice_Go", IsNeedVoice);
            }
            else if (Tempovalue == TempoCommand.MakePower ||
              Tempovalue == TempoCommand.Turtorial_Attack)
            {
                BattleUIObj.mInstance.NotifyLabel.text = StringMap.instance().Get("NewPlayer_Attack");
                playVoice("PW_TipVoice_Stop", IsNeedVoice);
            }
            else if (Tempovalue == TempoCommand.Jump ||
              Tempovalue == TempoCommand.Turtorial_Jump)
            {
                BattleUIObj.mInstance.NotifyLabel.text = StringMap.instance().Get("NewPlayer_Up");
                playVoice("PW_TipVoice_Jump", IsNeedVoice);
            }
            else if (Tempovalue == TempoCommand.GoBack ||
              Tempovalue == TempoCommand.Turtorial_Back)
            {
                BattleUIObj.mInstance.NotifyLabel.text = StringMap.instance().Get("NewPlayer_Back");
                playVoice("PW_TipVoice_Back", IsNeedVoice);
            }
            else if (Tempovalue == TempoCommand.Defeat ||
                Tempovalue == TempoCommand.Turtorial_Defend1 ||
              Tempovalue == TempoCommand.Turtorial_Defend)
            {
                BattleUIObj.mInstance.NotifyLabel.text = StringMap.instance().Get("NewPlayer_Down");
                playVoice("PW_TipVoice_Def", IsNeedVoice);
            }
            else if (Tempovalue == TempoCommand.SuperSkill ||
              Tempovalue == TempoCommand.Turtorial_Super01)
            {
                BattleUIObj.mInstance.NotifyLabel.text = StringMap.instance().Get("NewPlayer_Super");
                // The super-skill hint picks its voice cue from the Star gauge: below 1 it uses
                // the same cue as the attack hint, otherwise the god-skill cue.
                if (SuperManModule.instance.SuperGasInfo["Star"] < 1)
                {
                    playVoice("PW_TipVoice_Stop", IsNeedVoice);
                }
                else
                {
                    playVoice("PW_TipVoice_Godskill", IsNeedVoice);
                }
            }
            else if (Tempovalue == TempoCommand.NoAction)
            {
                BattleUIObj.mInstance.NotifyLabel.text = string.Empty;
            }
        }
    }

    private void playVoice(string VoiceStr, bool IsNeedVoice)
    {
    }

    #region Turtorial

    /// <summary>
    /// True exactly while a tutorial prefab instance is open.
    /// </summary>
    public bool IsTurtorialObj()
    {
        if (mTurtorialUIObj == null) return false;
        return true;
    }

    /// <summary>
    /// Does nothing when no prefab is open. If the phase is Turtorial_Super02, closing the prefab
    /// also makes the super skill UI visible again.
    /// </summary>
    public void destroyMainObj()
    {
        if (mTurtorialUIObj != null)
        {
            Destroy(mTurtorialUIObj);
            mTurtorialUIObj = null;

            if (mTouchPhaseFlag == TempoCommand.Turtorial_Super02)
            {
                SuperSkillUIModule.instance.setSuperSkillVisible(true);
            }
        }
    }

    /// <summary>
    /// With IsReplay false an open prefab is kept; with IsReplay true it is destroyed and rebuilt.
    /// The phase, or mTouchInfoFlag for the info button, maps to a Resources prefab name. Phases
    /// with no name, which includes Turtorial_Super01 and every non-tutorial command, only write a
    /// debug log line and open nothing.
    /// </summary>
    public void createTurtorialUI(bool IsReplay, bool IsInfoBtn = false)
    {
        if (!IsReplay && mTurtorialUIObj != null) return;

        if (IsReplay && mTurtorialUIObj != null)
        {
            Destroy(mTurtorialUIObj);
            mTurtorialUIObj = null;
        }

        string LoadUIName = string.Empty;

        TempoCommand TmepUIValue = mTouchPhaseFlag;
        if (IsInfoBtn) TmepUIValue = mTouchInfoFlag;

        switch (TmepUIValue)
        {
            case TempoCommand.Turtorial_Foward:
                LoadUIName = "Teach_MoveObj";
                break;
            case TempoCommand.Turtorial_Attack:
                LoadUIName = "Teach_AtkObj";
                break;
            case TempoCommand.Turtorial_Back:
                LoadUIName = "Teach_BackObj";
                break;
            case TempoCommand.Turtorial_Defend:
                LoadUIName = "Teach_DefObj"; // Hard Code for tempo
                break;
            case TempoCommand.Turtorial_Defend1:
                LoadUIName = "Teach_DefObj1";
                break;

            case TempoCommand.Turtorial_Super01:
                break;
            case TempoCommand.Turtorial_Super02:
                LoadUIName = "Teach_GodSkill02Obj";
                break;
            case TempoCommand.Turtorial_Jump:
                LoadUIName = "Teach_JumpObj";
                break;
        }


        if (LoadUIName == string.Empty)
        {
            Singleton<DebugLogger>.instance().WriteLog("PlayerAvatar", LogPriority.DEBUG, "no LOadUIName can load!!");
            return;
        }

        mTurtorialUIObj = Instantiate(Resources.Load(LoadUIName)) as GameObject;
        // Setting transform.parent keeps the world transform, which changes localScale under a
        // scaled camera. The prefab's own local scale is therefore read before reparenting and
        // written back afterwards, and the instance sits at local z -200 in front of the camera.
        Vector3 TempScale = mTurtorialUIObj.transform.localScale;
        mTurtorialUIObj.transform.parent = CameraControl.CameraObj.transform;
        mTurtorialUIObj.transform.localPosition = new Vector3(0, 0, -200);
        mTurtorialUIObj.transform.localScale = new Vector3(TempScale.x, TempScale.y, TempScale.z);

        // 只要是前六項的新手教學, 有任何一項觸發就把所有的Cancel都打開
        if (TurtorialFirstPlayMap.ContainsKey(mTouchPhaseFlag))
        {
            // The first-play flag is looked up by the current phase, not by mTouchInfoFlag, even
            // when the info button chose the prefab. Phases missing from the map never show or
            // hide the cancel button here.
            if (TurtorialFirstPlayMap[mTouchPhaseFlag] == false)
            {
                mTurtorialUIObj.GetComponent<NewTurtorialUIMgr>().showCancelBtn(false);
            }
            else
            {
                mTurtorialUIObj.GetComponent<NewTurtorialUIMgr>().showCancelBtn(true);
            }

            TurtorialFirstPlayMap[mTouchPhaseFlag] = true;
        }
    }
    #endregion

    public AnimationClip ExclamationAniClip = null;
    /// <summary>
    /// Per-pet flag set through SetPetState. IsBattleState returns true as soon as any pet's flag
    /// is true, and LineUp uses that to choose fight mode.
    /// </summary>
    [NonSerialized]
    public Dictionary<GameObject, bool> dPetState = new Dictionary<GameObject, bool>();
    /// <summary>
    /// Sorted by descending x, so index 0 is the rightmost pet. It serves as leader for line-up
    /// targets, exclamation calls and the death log position. Each pet's Avatar_AI.orderIndex
    /// equals its index here, and equipment and skills are keyed by that index.
    /// </summary>
    [NonSerialized]
    public List<GameObject> lLinePet = new List<GameObject>();
    /// <summary>
    /// Per-stat contributions keyed by entity ID. Each setter replaces that entity's entry and
    /// recomputes the stat from all entries, so a repeated call from the same entity overwrites its
    /// value rather than stacking it.
    /// </summary>
    private Dictionary<int, int> BuffDef = new Dictionary<int, int>();
    private Dictionary<int, int> BuffATK = new Dictionary<int, int>();
    private Dictionary<int, int> BuffCrit = new Dictionary<int, int>();
    private Dictionary<int, int> BuffSP = new Dictionary<int, int>();
    private Dictionary<int, int> BuffKB = new Dictionary<int, int>();
    private Dictionary<int, int> BuffDA = new Dictionary<int, int>();
    private Dictionary<int, int> BuffResist_Crit = new Dictionary<int, int>();
    private Dictionary<int, int> BuffHeal = new Dictionary<int, int>();
    private Dictionary<int, int> BuffMaxHP = new Dictionary<int, int>();

    /// <summary>
    /// Built in Start with one slot per BattleUIObj.BuffUIList icon. BuffID -1 marks a free slot,
    /// and the shown icons are kept packed at the front of the list.
    /// </summary>
    List<BuffIconData> BuffIconDataList = new List<BuffIconData>();
    StaticTable BuffTable = null;
    StaticTable SceneTable = null;//活動關卡是另一張表
    /// <summary>
    /// Used instead of SceneTable whenever ProcessingInfo.instance.Type is not 0, for both the
    /// stage time and the command limits.
    /// </summary>
    StaticTable ActivitySceneTable = null;
    StaticTable Sepower = null;

    /// <summary>
    /// Remaining seconds, or -1 on stages without a time limit; Update only counts down while the
    /// value is above 0. InitBattleFinishSec keeps the starting value for the clock fill ratio, the
    /// conditions text and the reset on relive.
    /// </summary>
    private float BattleFinishSec = 0f;
    private float InitBattleFinishSec = 0f;

    private TweenColor BattleSecTweenColor = null;
    private TweenColor BattleHPTweenColor = null;

    /// <summary>
    /// Update switches the clock tween to the fast duration at 15 seconds left, and relive restores
    /// the initial duration.
    /// </summary>
    private float TimeLableTweenInitDur = 1.0f;
    private float TimeLableTweenFastDur = 0.5f;

    private PlayerEquipSkill EquipSkillScript;
    private FPSDebug FPSscript;

#region Blood
    /// <summary>
    /// The party's shared HP pool. The maximum is the sum of the BuffMaxHP entries, and ChangeHP
    /// and SetMaxBlood clamp the current value to it.
    /// </summary>
    public int mBloodValue;
    public int mMaxBloodValue;
    public int BloodValue
    {
        get { return mBloodValue; }
        set { mBloodValue = value; }
    }
#endregion

#region Defend
    /// <summary>
    /// ChangeDefense rebuilds this value from BuffDef alone, starting from 0. initSetDef adds to it
    /// directly without any dictionary entry.
    /// </summary>
    [NonSerialized]
    public int mDefense = 0;
    public int Defense
    {
        get { return mDefense; }
        set { mDefense = value; }
    }
#endregion

#region ATK Value
    private int mATK = 0;
    public int ATK
    {
        get { return mATK; }
        set { mATK = value; }
    }
#endregion

#region IsInSuperMan
    private bool mIsInSuperMan = false;
    public bool IsInSuperMan
    {
        get { return mIsInSuperMan; }
        // Clearing the flag also resets SuperSkillUIModule.instance.IsFinal; setting it to true
        // changes nothing else.
        set
        {
            if (value == false)
            {
                SuperSkillUIModule.instance.IsFinal = false;
            }
            mIsInSuperMan = value;
        }
    }
#endregion

#region IsSelfSP
    [NonSerialized]
    public int mSP = 0;
    public int SP
    {
        get { return mSP; }
        set { mSP = value; }
    }
    /// <summary>
    /// Buff ID passed to the latest setSP call, so it is 0 after a removal.
    /// </summary>
    [NonSerialized]
    public int SPBuffID = 0;
    /// <summary>
    /// A nonzero BuffID adds or replaces the entity's entry, rebuilds SP as the sum of all entries
    /// and raises Event_SP_Start with that buff ID. BuffID 0 means removal: the entry is written
    /// first and then removed, so values has no effect on that path.
    /// </summary>
    public void setSP(int EntityID, int values, int BuffID)
    {
        SPBuffID = BuffID;
        // Buff新版
        if (BuffSP.ContainsKey(EntityID))
        {
            BuffSP[EntityID] = values;
        }
        else
        {
            BuffSP.Add(EntityID, values);
        }

        if (BuffID != 0)
        {
            SP = 0;
            foreach (KeyValuePair<int, int> kvp in BuffSP)
            {
                mSP += kvp.Value;
            }

            // Event To Buff UIManagement
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_SP_Start, new object[] { BuffID });
        }
        else
        {
            if (BuffSP.ContainsKey(EntityID)) BuffSP.Remove(EntityID);

            // SP is cleared and the end event is raised only when the last entry is gone. While
            // other entries remain, SP is recomputed as the sum of the remaining entries.
            if (BuffSP.Count == 0)
            {
                // Event To Buff UIManagement
                Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_SP_End);
                SP = 0;
            }
            else
            {
                SP = 0;
                foreach (KeyValuePair<int, int> kvp in BuffSP)
                {
                    mSP += kvp.Value;
                }
            }
        }
    }
#endregion

#region KB
    private int mKB = 0;
    public int KB
    {
        get { return mKB; }
        set { mKB = value; }
    }
    [NonSerialized]
    public int KBBuffID = 0;
    /// <summary>
    /// Same scheme as setSP, applied to BuffKB and the KB events. Example: from {2:4}, setKB(5, 6,
    /// 11) gives {2:4, 5:6}, KB 10 and Event_KB_Start with 11. A later setKB(2, 0, 0) leaves {5:6}
    /// and KB 6, and raises no end event.
    /// </summary>
    public void setKB(int EntityID, int values, int BuffID)
    {
        KBBuffID = BuffID;
        // Buff新版
        if (BuffKB.ContainsKey(EntityID))
        {
            BuffKB[EntityID] = values;
        }
        else
        {
            BuffKB.Add(EntityID, values);
        }

        if (BuffID != 0)
        {
            KB = 0;
            foreach (KeyValuePair<int, int> kvp in BuffKB)
            {
                mKB += kvp.Value;
            }

            // Event To Buff UIManagement
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_KB_Start, new object[] { BuffID });
        }
        else
        {
            if (BuffKB.ContainsKey(EntityID)) BuffKB.Remove(EntityID);

            // Event_KB_End is raised only when the removal empties BuffKB; otherwise KB becomes
            // the sum of the remaining entries.
            if (BuffKB.Count == 0)
            {
                // Event To Buff UIManagement
                Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_KB_End);
                KB = 0;
            }
            else
            {
                KB = 0;
                foreach (KeyValuePair<int, int> kvp in BuffKB)
                {
                    mKB += kvp.Value;
                }
            }
        }
    }
#endregion

#region DA
    private int mDA = 0;
    public int DA
    {
        get { return mDA; }
        set { mDA = value; }
    }
    [NonSerialized]
    public int DABuffID = 0;
    /// <summary>
    /// Same scheme as setSP, applied to BuffDA with Event_DA_Start and Event_DA_End. The end event
    /// fires only when the last entry is removed.
    /// </summary>
    public void setDA(int EntityID, int values, int BuffID)
    {
        DABuffID = BuffID;
        // Buff新版
        if (BuffDA.ContainsKey(EntityID))
        {
            BuffDA[EntityID] = values;
        }
        else
        {
            BuffDA.Add(EntityID, values);
        }

        if (BuffID != 0)
        {
            DA = 0;
            foreach (KeyValuePair<int, int> kvp in BuffDA)
            {
                mDA += kvp.Value;
            }

            // Event To Buff UIManagement
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_DA_Start, new object[] { BuffID });
        }
        else
        {
            if (BuffDA.ContainsKey(EntityID)) BuffDA.Remove(EntityID);

            if (BuffDA.Count == 0)
            {
                // Event To Buff UIManagement
                Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_DA_End);
                DA = 0;
            }
            else
            {
                DA = 0;
                foreach (KeyValuePair<int, int> kvp in BuffDA)
                {
                    mDA += kvp.Value;
                }
            }
        }
    }
#endregion

#region Crit Value
    [NonSerialized]
    public int mCrit = 0;
    public int Crit
    {
        get { return mCrit; }
        set { mCrit = value; }
    }
#endregion


#region Resist_Crit Value
    [NonSerialized]
    public int mResist_Crit = 0;
    public int Resist_Crit
    {
        get { return mResist_Crit; }
        set { mResist_Crit = value; }
    }
#endregion

#region mHeal Value
    [NonSerialized]
    public int mHeal = 0;
    public int Heal
    {
        get { return mHeal; }
        set { mHeal = value; }
    }
#endregion

#region Flag
    /// <summary>
    /// Set by ChangeHP when HP reaches 0. While it is true, ChangeHP ignores every change, heals
    /// included, until CallStartRelive clears it.
    /// </summary>
    [NonSerialized]
    public bool IsDead = false;
    /// <summary>
    /// While above 0, ChangeHP drops negative changes but still applies heals. Nothing in this
    /// class changes the value.
    /// </summary>
    [NonSerialized]
    public int Invincible = 0;

    [NonSerialized]
    public bool IsDefense = false;
#endregion

    StaticTable EquipTable;
    StaticTable ComposeTable;
#region Unity Event Function
    /// <summary>
    /// Publishes the instance before any Start runs and loads the Equip and Compose tables that
    /// SetEquipAttr and SetPlayerEquip read.
    /// </summary>
    void Awake()
    {
        instance = this;
        EquipTable = new StaticTable("Equip");
        ComposeTable = new StaticTable("Compose");
    }

    /// <summary>
    /// Clears the static instance, then empties and releases the collections and table references.
    /// Buff, line-up or equipment calls on this object after destruction would find those fields
    /// null.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
        ExclamationAniClip = null;
        dPetState.Clear();
        dPetState = null;
        lLinePet.Clear();
        lLinePet = null;
        BuffDef.Clear();
        BuffDef = null;
        BuffATK.Clear();
        BuffATK = null;
        BuffCrit.Clear();
        BuffCrit = null;
        BuffSP.Clear();
        BuffSP = null;
        BuffKB.Clear();
        BuffKB = null;
        BuffDA.Clear();
        BuffDA = null;
        BuffResist_Crit.Clear();
        BuffResist_Crit = null;
        BuffHeal.Clear();
        BuffHeal = null;
        BuffMaxHP.Clear();
        BuffMaxHP = null;
        BuffIconDataList.Clear();
        BuffIconDataList = null;
        BuffTable = null;
        SceneTable = null;
        Sepower = null;
        BattleSecTweenColor = null;
        EquipSkillScript = null;
        FPSscript = null;
    }

    /// <summary>
    /// Builds the stage-condition text from the tip, time limit, score target, forbidden commands
    /// and command budget, adding each line only when its value is set. It reads
    /// InitBattleFinishSec and the command data that Start fills, so it has to run after Start.
    /// Each line is prefixed by formatting EndLineStr with StrCount.
    /// </summary>
    public string getSceneCondStr()//是這樣的 戰鬥前的CondStr 和任務的CondStr不一樣
    {
        string CondStr = string.Empty;
        int StrCount = 1;
        string EndLineStr = "-";
        string JumpStr = string.Empty;

        #region des Str
        string TimeStr = StringMap.instance().Get("SCENE_COND_StageTimeStr");
        string TimeOutStr = StringMap.instance().Get("SCENE_COND_StageTimeOutStr");
        string ScoreStr = StringMap.instance().Get("SCENE_COND_StageSoreStr");
        string NotUseStr = StringMap.instance().Get("SCENE_COND_StageNotUseStr");
        string CountStr = StringMap.instance().Get("SCENE_COND_SatgeCmdCountStr");
        #endregion

        #region TimeStr
        // 把活動關卡和任務關卡分開的區別是在這 一開始靜態表就存不一樣的 到這就只有讀的是logic的haveFastTime
        StaticTable ST;
        // Type 0 selects the normal stage table and any other type the activity table. A new
        // StaticTable is built on each call rather than reusing the fields set in Start.
        if (ProcessingInfo.instance.Type == 0)//只好在這邊再存局部變數了
        {
            ST = new StaticTable("Normal_Stage_Son");
        }
        else
        {
            ST = new StaticTable("Activity_Stage_Son");
        }
        string tipStr = ST.ReadField_AsString("Stage_Tip", ProcessingInfo.instance.SceneID);
        // The tip text is added as it is, followed by a newline, with no format placeholders
        // applied.
        if (tipStr != String.Empty)
        {
            CondStr += String.Format(EndLineStr, StrCount) + tipStr + "\n";
            StrCount++;
        }

        // The time line appears only on limited stages, because Start stores -1 for unlimited
        // ones. Stage_Timeout 1 picks the timeout wording and any other value the plain time
        // wording; both get the total seconds, so "02:30" formats as 150.
        if (InitBattleFinishSec > 0)//只剩下限時就不一樣了 就是有沒有Stage_Timeout
        {
            int SceneTimeSec = ST.ReadField_AsInt("Stage_Timeout", ProcessingInfo.instance.SceneID);
            if (SceneTimeSec == 1)
            {
                CondStr += String.Format(EndLineStr, StrCount) + String.Format(TimeOutStr, InitBattleFinishSec) + JumpStr;
                StrCount++;
            }
            else
            {
                CondStr += String.Format(EndLineStr, StrCount) + String.Format(TimeStr, InitBattleFinishSec) + JumpStr;
                StrCount++;
            }
        }
        #endregion

        #region ScoreStr
        int StageScore = ST.ReadField_AsInt("Stage_Score", ProcessingInfo.instance.SceneID);
        if (StageScore > 0)
        {
            CondStr += String.Format(EndLineStr, StrCount) + String.Format(ScoreStr, StageScore) + JumpStr;
            StrCount++;
        }
        #endregion

        #region NotUseStr
        // Forbidden commands are listed only outside tutorial mode. Each map key takes a fixed
        // label for the five listed commands, and the labels are joined in map order with '、'.
        if(CanNotUseCmdMap.Count != 0 && !IsNew )
        {
            string[] CanNotUse = new string[CanNotUseCmdMap.Count];
            int Nounber = 0;
            foreach(KeyValuePair<TempoCommand,int> kvp in CanNotUseCmdMap )
            {
                switch( kvp.Key )
                {
                    case TempoCommand.Defeat:
                        CanNotUse[Nounber] = "防禦";
                        break;
                    case TempoCommand.ForWardAndAttack:
                        CanNotUse[Nounber] = "前進";
                        break;
                    case TempoCommand.GoBack:
                        CanNotUse[Nounber] = "後退";
                        break;
                    case TempoCommand.Jump:
                        CanNotUse[Nounber] = "跳躍";
                        break;
                    case TempoCommand.MakePower:
                        CanNotUse[Nounber] = "攻擊";
                        break;
                }
                Nounber++; 
            }
            string CanNotUseStr = string.Empty;
            if(CanNotUse.Length != 0)
            {
                CanNotUseStr = String.Join("、",CanNotUse);
            }

            if(CanNotUseStr != String.Empty)
            {
                CondStr += String.Format(EndLineStr, StrCount) + String.Format(NotUseStr, CanNotUseStr) + JumpStr;
                StrCount++;
            }
        }
        #endregion

        #region SceneCount
        // Uses the current budget rather than the initial one, so calling this after commands have
        // been spent shows the remaining count.
        if (mSceneUseCmdCount != 0)
        {
            CondStr += String.Format(EndLineStr, StrCount) + String.Format(CountStr, mSceneUseCmdCount) + JumpStr;
            StrCount++;
        }
        #endregion

        // An empty result is returned as it is. Otherwise a newline is put in front and
        // TxtColorMgr.TxTColorMap applies colour markup.
        if (CondStr != String.Empty)
        {
            CondStr = "\n" + CondStr;
            CondStr = CondStr.Substring(0, CondStr.Length - JumpStr.Length);
            CondStr = TxtColorMgr.TxTColorMap(CondStr);
        }

        return CondStr;
    }

    /// <summary>
    /// Needs BattleUIObj.mInstance, ProcessingInfo.instance and SkillMgr.instance to exist already.
    /// It also adds the PlayerEquipSkill and FPSDebug components that the skill-casting methods and
    /// ReturnFPS2Server depend on.
    /// </summary>
    void Start()
    {
        // Turns off physics contacts within layers 10, 11 and 12, between layers 9 and 11, between
        // 8 and 10, and between 12 and each of layers 8 to 11.
        Physics.IgnoreLayerCollision(10, 10, true);
        Physics.IgnoreLayerCollision(11, 11, true);
        Physics.IgnoreLayerCollision(12, 12, true);
        Physics.IgnoreLayerCollision(9, 11, true);
        Physics.IgnoreLayerCollision(8, 10, true);

        Physics.IgnoreLayerCollision(12, 8, true);
        Physics.IgnoreLayerCollision(12, 9, true);
        Physics.IgnoreLayerCollision(12, 10, true);
        Physics.IgnoreLayerCollision(12, 11, true);

        BuffTable = new StaticTable("Buff");
        SceneTable = new StaticTable("Normal_Stage_Son");
        ActivitySceneTable = new StaticTable("Activity_Stage_Son");
        Sepower = Singleton<ItemDataMgr>.instance().Sepower;

		// Every icon starts as a free slot with BuffID -1. addBuffIconToPlayer detects a free slot
		// by the icon's enabled flag, not by this ID.
		for (int i = 0; i < BattleUIObj.mInstance.BuffUIList.Count; i++)
		{
        	BuffIconData BD = new BuffIconData();
        	BD.BuffIcon = BattleUIObj.mInstance.BuffUIList[i];
        	BD.BuffID = -1;
        	BuffIconDataList.Add(BD);
		}
		
        // CallStartRelive handles Event_Relive, which ReliveCheckCallBack raises.
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Relive, CallStartRelive);

        if (!instance.IsNew)
        {
            BattleUIObj.mInstance.NotifyLabel.text = string.Empty;
        }

        gameObject.AddComponent<PlayerEquipSkill>();
        EquipSkillScript = gameObject.GetComponent<PlayerEquipSkill>();

        string SceneCoundSec = string.Empty;
        if (ProcessingInfo.instance.Type == 0)
        {
            SceneCoundSec = SceneTable.ReadField_AsString("Normal_Stage_Time", ProcessingInfo.instance.SceneID);
        }
        else
        {
            SceneCoundSec = ActivitySceneTable.ReadField_AsString("Activity_Stage_Time", ProcessingInfo.instance.SceneID);
        }
        BattleSecTweenColor = BattleUIObj.mInstance.ClockTimeLabel.GetComponent<TweenColor>();
        BattleSecTweenColor.enabled = false;
        BattleHPTweenColor = BattleUIObj.mInstance.BloodUIObj.GetComponent<TweenColor>();
        BattleHPTweenColor.enabled = false;
        BattleUIObj.mInstance.ClockTimeLabel.color = Color.yellow;
        // "0" or an empty field means no limit: both seconds fields become -1, so Update never
        // counts down. Any other value is parsed as "mm:ss", for example "02:30" gives 2*60+30 =
        // 150.
        if (SceneCoundSec == "0" || SceneCoundSec == string.Empty)
        {
            InitBattleFinishSec = BattleFinishSec = -1;
            BattleUIObj.mInstance.ClockTimeLabel.text = "無限時";
            BattleUIObj.mInstance.ClockTimeLabel.transform.localScale = new Vector3(30.0f, 20.0f, 0.0f);
        }
        else
        {
            string[] TempSec = SceneCoundSec.Split(':');
            int MinitSec = Convert.ToInt16(TempSec[0]);
            int Sec = Convert.ToInt16(TempSec[1]);

            InitBattleFinishSec = BattleFinishSec = MinitSec * 60 + Sec;
            showTheClock();
        }

        // Applies the starting phase's hint sprites and text without opening a tutorial prefab,
        // because createTurtorialUI is not called here.
        setTurtorialFlag(mTouchPhaseFlag);

        if (IsNew)
            BattleUIObj.mInstance.TurtorialBtn.SetActive(true);
        else
            BattleUIObj.mInstance.TurtorialBtn.SetActive(false);

        SkillMgr.instance.InitPetParticle();
        CheckCanNotUseCmd();

        gameObject.AddComponent<FPSDebug>();
        FPSscript = GetComponent<FPSDebug>();
    }

    /// <summary>
    /// Reads the stage's command budget and forbidden-command list; a nonzero budget shows the
    /// counter image and label. Stage_Import holds ';'-separated TempoCommand integer values, so
    /// "3;5" adds (TempoCommand)3 and (TempoCommand)5, while "", "1" and "0" mean none. Int32.Parse
    /// throws on a non-numeric entry, and Dictionary.Add throws on a repeated one.
    /// </summary>
    private void CheckCanNotUseCmd()
    {
        // 活動關卡和任務關卡分開的區別是在這 一開始靜態表就存不一樣的
        StaticTable ST;
        if (ProcessingInfo.instance.Type == 0)//只好在這邊再存局部變數
        {
            ST = SceneTable;
        }
        else
        {
            ST = ActivitySceneTable;
        }
        string NotUseString = ST.ReadField_AsString("Stage_Import", ProcessingInfo.instance.SceneID);
        mInitSceneUseCmdCount = mSceneUseCmdCount = ST.ReadField_AsInt("Stage_Command", ProcessingInfo.instance.SceneID);
        if (mInitSceneUseCmdCount != 0)
        {
            BattleUIObj.mInstance.SceneCountImg.SetActive(true);
            BattleUIObj.mInstance.SceneCountLabel.text = mSceneUseCmdCount.ToString();
        }

        if (NotUseString == string.Empty || NotUseString == "1" || NotUseString == "0") return;

        string[] CanNotUse = NotUseString.Split(';');

        foreach (var str in CanNotUse)
        {
            int tempo = Int32.Parse(str);
            mCanNotUseCmdMap.Add((TempoCommand)tempo, 0);
        }
    }

    /// <summary>
    /// The cast applies before the division, so 95.7 seconds become 95, which shows "01:35". The
    /// fill uses the float ratio, for example 95.7/150 ≈ 0.64.
    /// </summary>
    void showTheClock()
    {
        int MinitSec = (int)BattleFinishSec / 60;
        int Sec = (int)BattleFinishSec % 60;
        BattleUIObj.mInstance.ClockTimeLabel.text = string.Format("{0:00}:{1:00}", MinitSec, Sec);
        BattleUIObj.mInstance.TimeFillSprite.fillAmount = BattleFinishSec / InitBattleFinishSec;
    }

    public int AddSuperNumb// 技能點數ex: charge 50% -> 100%
    {
        get { return mAddSuperNumb; }
        set { mAddSuperNumb = value; }
    }

    private int mAddSuperNumb;

    public int AddSuperTime// 限時
    {
        get { return mAddSuperTime; }
        set { mAddSuperTime = value; }
    }

    private int mAddSuperTime;

    /// <summary>
    /// Starts at 5. The setter forwards each new value to TempoControl.m_instance.FeverComboCount,
    /// but the initial 5 is not forwarded until the setter is first used.
    /// </summary>
    private int mFeverNumb = 5;
    public int FeverNumb// 天堂级技能 Fever combo
    {
        get { return mFeverNumb; }
        set
        {
            mFeverNumb = value;
            TempoControl.m_instance.FeverComboCount = mFeverNumb;
        }
    }

    /// <summary>
    /// Counts down only after StartUIControl reports the start, while time remains and IsWin is
    /// -99. The thresholds use truncated seconds: at 30 or less the colour tween is enabled, and at
    /// 15 or less its duration switches to the fast value. Since 0.6 truncates to 0, time runs out
    /// once less than one second remains.
    /// </summary>
    void Update()
    {
        if (StartUIControl.instance.IsStartGO)
        {
            if (BattleFinishSec > 0f && BattleInfoMgr.instance().IsWin == -99)//有限時且狀態是戰鬥中
            {
                BattleFinishSec -= Time.deltaTime;//秒數計時
                showTheClock();//display clock

                if ((int)BattleFinishSec <= 15)//快結束了以後
                {
                    BattleSecTweenColor.duration = TimeLableTweenFastDur;//tween動畫加倍
                }
                else if ((int)BattleFinishSec <= 30)
                {
                    BattleSecTweenColor.enabled = true;//時間快到的colorTween
                }
                // On time-out the clock is clamped to 0. IsSceneTimeOut 1 sets IsWin to 1 and any
                // other value sets -1; either way IsWin leaves -99, so the countdown stops.
                if ((int)BattleFinishSec <= 0)//時間到
                {
                    BattleFinishSec = 0f;
                    if (TreasureNPCMgr.instance.IsSceneTimeOut == 1)//0s 打怪完成任務 勝利
                    {
                        BattleInfoMgr.instance().IsWin = 1;
                    }
                    else
                    {
                        BattleInfoMgr.instance().IsWin = -1;//0s 沒打完 敗了
                    }
                }
            }
        }
    }

    #endregion

    #region 戰鬥系統 LineUP

    /// <summary>
    /// EquipAttr存各種裝備與技能的影響值
    /// 
    /// 怪物效果-------------------------------------------------
    /// SkillAtk -- 孔的暴擊怪物 1
    /// SkillCure-- 孔的回血怪物
    /// 技能施放-------------------------------------------------
    /// SkillCure-- 孔EX1 物理
    /// ** 孔EX1 SkillCure 是物理
    /// SkillHero-- 孔EX2 孔的EX集氣速度提升 (如果是1.5倍 這邊存0.5)
    /// 孔的EX可自動釋放
    /// FEVERCOMBO-- 拉瑪EX1 COMBO連接
    /// ** 拉瑪EX1 FeverComb 會重新核設 影響觸發接比較少的裝備或技能 應該再思考
    /// SkillAtk -- 拉瑪EX2 拉瑪EX增加攻擊力
    /// SkillCure-- 拉瑪EX3 原地不動會HP(但是那個時間段 不能攻擊 會偷懶)
    /// AddFeverComc-- 拉瑪EX4 彩球
    /// * 拉瑪EX4 AddFeverComc 第六個是Mine -- Use ItemScriptGetItemMine and ItemEffect
    /// 裝備效果-------------------------------------------------
    /// ATK -- ATK
    /// DEF -- DEF
    /// MaxHP -- MaxHP
    /// SkillCure-- Cure Cure倍
    /// Cri -- 裝備暴擊
    /// UnCri --不暴擊
    /// BuffLife-- Buff回合Up
    /// </summary>
    public void SetPlayerEquip()
    {
        // 關卡裝備計算
        int CompositeID = ProcessingInfo.instance.getCompositeID();
        // CompositeID -1 and 0 are skipped. Otherwise the Compose table's Euipe_Id, when nonzero,
        // is recorded as stage-wide equipment under line order -1, with no item UID.
        if (CompositeID != -1 && CompositeID != 0)// -1 點石成金, 0 序章 , Compose12是關卡
        {
            
            int euipID = ComposeTable.ReadField_AsInt("Euipe_Id",CompositeID);
            if(euipID != 0)
            {
                SetEquipAttr(0, -1, euipID);
            }
        }

        // 先設置所有角色背包裝備
        foreach (GameObject Avatar in lLinePet)
        {
            // Each pet's nonzero equipment UIDs are recorded under its orderIndex, so SetLinePet
            // must have numbered the pets first. Every call appends, and nothing here clears
            // dPlayerEquip.
            Avatar_AI AAI = Avatar.GetComponent<Avatar_AI>();
            EntityAvatar EA = Avatar.GetComponent<EntityAvatar>();

            for (int i = 0; i < EA.PetEquips.Count; i++)
            {
                if (EA.PetEquips[i] == 0) continue;

                SetEquipAttr(EA.PetEquips[i], AAI.orderIndex);
            }

            EA.EquipAttrFlag = true;
        }
    }

    /// <summary>
    /// Builds one EquipAttr and appends it to dPlayerEquip[lineOrder]. With a nonzero
    /// AdditionItemID the item ID is used as given, with no additions and zero strength values.
    /// Otherwise the item data is looked up by UID for its ID, addition list and two strength
    /// values.
    /// </summary>
    private void SetEquipAttr(ulong ItemUID, int lineOrder, int AdditionItemID = 0)
    {
        EquipAttr EA = new EquipAttr();

        int strength1 = 0;
        int strength2 = 0;
        List<int> itemaddition = new List<int>();

        if (AdditionItemID != 0)
        {
            EA.ItemID = AdditionItemID;
        }
        else
        {
            CItemData cItemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(ItemUID);
            EA.ItemID = (int)cItemData.Get("ItemID");
            itemaddition = cItemData.GetAddition();
            strength1 = Convert.ToInt32(cItemData.Get("StrengthValue1").ToString());
            strength2 = Convert.ToInt32(cItemData.Get("StrengthValue2").ToString());
        }

        // 裝備隨機加成值
        // 之所以不直接讀static就把加成值存起來是之後應該會有隨機值的部分寶石可以變換水晶出來的加成應該會不一樣)
        for (int i = 0; i < itemaddition.Count; i++)
        {
            if (itemaddition[i] == 0) continue;
   
            // Each nonzero addition ID is looked up in Sepower for a property key and a value.
            // Zero IDs and keys the EquipAttr does not already hold are skipped.
            string ItemAdditionKey = Sepower.ReadField_AsString("Se1_Property", itemaddition[i]);
            // Only property keys that the EquipAttr already knows are applied, percentage keys by
            // their base name. Unknown keys are skipped instead of added.
            if (!EA.Itemaddition.ContainsKey(ItemAdditionKey) && !(ItemAdditionKey.IndexOf('%') != -1 && EA.Itemaddition_pre.ContainsKey(ItemAdditionKey.Split('%')[0]))) continue;

            int ItemAdditionValue = Sepower.ReadField_AsInt("Se1_value", itemaddition[i]);
            // A key containing '%' adds to Itemaddition_pre under the text before '%', so "Key%"
            // with value 5 adds 5 to Itemaddition_pre["Key"]. "FEVERCOMBO" keeps the smaller of
            // the stored and the new value, and every other key adds its value.
            if (ItemAdditionKey.IndexOf('%') != -1)
            {
                EA.Itemaddition_pre[ItemAdditionKey.Split('%')[0]] += ItemAdditionValue;
            }
            else if (ItemAdditionKey == "FEVERCOMBO")//所以長度取得最小的連接數
            {
                if (ItemAdditionValue < EA.Itemaddition[ItemAdditionKey])
                {
                    EA.Itemaddition[ItemAdditionKey] = ItemAdditionValue;
                }
            }
            else
            {
                EA.Itemaddition[ItemAdditionKey] += ItemAdditionValue;
            }
        }

        // 裝備效果, 用來對玩家造成最終影響
        List<KeyValuePair<string, string>> StrengthTypeList = Singleton<ItemMgr>.instance().GetStrengthType(EA.ItemID);
        // Equip_App_Profession is a '|'-separated list of codes: "0" to "4" add one career each
        // and "5" adds all five. For example, "1|3" gives Warrior and Arrow. Item ID 0 leaves the
        // list empty.
        string[] eApp = new string[] { };
        if (EA.ItemID != 0)
        {
            eApp = EquipTable.ReadField_AsString("Equip_App_Profession", EA.ItemID) //職業參考flag設計
                   .Split('|');
        }

        foreach (string EquipApp in eApp)
        {
            switch (EquipApp)
            {
                case "0"://(少數特殊)
                    {
                        EA.Profession.Add(EntityCareer.Special);
                        break;
                    }
                case "1":
                    {
                        EA.Profession.Add(EntityCareer.Warrior);
                        break;
                    }
                case "2":
                    {
                        EA.Profession.Add(EntityCareer.Magic);
                        break;
                    }
                case "3":
                    {
                        EA.Profession.Add(EntityCareer.Arrow);
                        break;
                    }
                case "4":
                    {
                        EA.Profession.Add(EntityCareer.Minister);
                        break;
                    }
                case "5":
                    {
                        EA.Profession.Add(EntityCareer.Special);
                        EA.Profession.Add(EntityCareer.Warrior);
                        EA.Profession.Add(EntityCareer.Magic);
                        EA.Profession.Add(EntityCareer.Arrow);
                        EA.Profession.Add(EntityCareer.Minister);
                        break;
                    }
            }
        }

        // Codes 1 to 5 pick one trigger command and 6 picks all five. Any other value adds no
        // trigger, so IsCastEquipSkill_Tempo never fires this entry.
        switch (EquipTable.ReadField_AsInt("Equip_app_command", EA.ItemID))
        {
            case 1:
                {
                    EA.TempoFlag.Add(TempoCommand.MakePower);
                    break;
                }
            case 2:
                {
                    EA.TempoFlag.Add(TempoCommand.ForWardAndAttack);
                    break;
                }
            case 3:
                {
                    EA.TempoFlag.Add(TempoCommand.Defeat);
                    break;
                }
            case 4:
                {
                    EA.TempoFlag.Add(TempoCommand.GoBack);
                    break;
                }
            case 5:
                {
                    EA.TempoFlag.Add(TempoCommand.Jump);
                    break;
                }
            case 6:
                {
                    EA.TempoFlag.Add(TempoCommand.MakePower);
                    EA.TempoFlag.Add(TempoCommand.ForWardAndAttack);
                    EA.TempoFlag.Add(TempoCommand.Defeat);
                    EA.TempoFlag.Add(TempoCommand.GoBack);
                    EA.TempoFlag.Add(TempoCommand.Jump);
                    break;
                }
        }

        // Combo interval used by IsCastEquipSkill_Comb; the value 0 keeps the entry from firing on
        // combos.
        EA.CombNumber = EquipTable.ReadField_AsInt("Equip_app_combo", EA.ItemID);

        {//把數字弄進list
            // Only the first two strength types are used: the first gets strength1, the second
            // strength2, and the loop breaks on the third. The base number is the second ';' field
            // of the value, so "x;20" with strength1 3 sets 23 on the first type's attribute.
            int index = 0;
            foreach (KeyValuePair<string, string> kvp in StrengthTypeList)
            {
                int strengthValue = strength1;
                if (index == 1)
                    strengthValue = strength2;
                else if (index > 1) break;

                int Value = Convert.ToInt32(kvp.Value.Split(';')[1]) + strengthValue;
                index++;
                switch (kvp.Key)
                {
                    case "Equip_Function_Atk":
                        {
                            EA.ATK = Value;
                            break;
                        }
                    case "Equip_Function_Def":
                        {
                            EA.DEF = Value;
                            break;
                        }
                    case "Equip_Function_MaxHp":
                        {
                            EA.MaxHP = Value;
                            break;
                        }
                    case "Equip_Function_Cure":
                        {
                            EA.Cure = Value;
                            break;
                        }
                    case "Equip_Function_Cri":
                        {
                            EA.Cri = Value;
                            break;
                        }
                    case "Equip_Function_Uncri":
                        {
                            EA.UnCri = Value;
                            break;
                        }
                    case "Equip_AIObject_Atk":
                        {
                            EA.SkillAtk = Value;
                            break;
                        }
                    case "Equip_AIObject_Cure":
                        {
                            EA.SkillCure = Value;
                            break;
                        }
                    case "Equip_Buff_Life":
                        {
                            EA.BuffLife = Value;
                            break;
                        }
                }
            }
        }

        // 裝備技能部分, 這邊記錄的是這件裝備的所存在的技能
        EA.ExclusivePetType = EquipTable.ReadField_AsInt("Equip_Pet_Type", EA.ItemID); // 上陣是偵測到這個type才會有技能
        EA.ExclusiveSkillType = EquipTable.ReadField_AsInt("Equip_Skill_Type", EA.ItemID); // 1-4 是戰鬥EX
        EA.ExclusiveSkillID = EquipTable.ReadField_AsString("Equip_Skill_ID", EA.ItemID); // 裝備技能ID

        // Entries are grouped by line order, and -1 holds the stage equipment from SetPlayerEquip.
        if (!dPlayerEquip.ContainsKey(lineOrder))
            dPlayerEquip.Add(lineOrder, new List<EquipAttr>());
        dPlayerEquip[lineOrder].Add(EA);
    }

    #region EquipSkill
    /// <summary>
    /// Filled here only by SetLeaderSkill. Key -1 holds player-level skills; for other keys the
    /// cast methods use the key as an index into lLinePet, so it must be a valid index there.
    /// </summary>
    [NonSerialized]
    public Dictionary<int, List<EquipAttr>> dPlayerEquipSkill = new Dictionary<int, List<EquipAttr>>();//lineOrder, Skill
    [NonSerialized]
    public Dictionary<int, List<EquipAttr>> dPlayerEquip = new Dictionary<int, List<EquipAttr>>();
    /// <summary>
    /// Time.time of the last accepted Jump. Because it starts at 0, Jumps during the first 2
    /// seconds of play time are ignored too.
    /// </summary>
    private float JumpSkillCD = 0.0f;

    /// <summary>
    /// Starts a CastSkillByEquip coroutine for every skill whose TempoFlag contains the command.
    /// Key -1 passes no pet and slot 0; other keys pass the pet at that line index and i+1 as a
    /// 1-based position in its list. Jump is throttled to once per 2 seconds: a Jump at 10.0 is
    /// accepted, one at 11.5 is ignored and one at 12.1 is accepted.
    /// </summary>
    public void IsCastEquipSkill_Tempo(TempoCommand TC)
    {
        if (TC == TempoCommand.Jump)
        {
            if (JumpSkillCD + 2.0f > Time.time) return;
            JumpSkillCD = Time.time;
        }

        foreach (KeyValuePair<int, List<EquipAttr>> EA in dPlayerEquipSkill)
        {
            for (int i = 0; i < dPlayerEquipSkill[EA.Key].Count; i++)
            {
                if (dPlayerEquipSkill[EA.Key][i].TempoFlag.Contains(TC))
                {
                    if (EA.Key != -1)
                    {
                        StartCoroutine(EquipSkillScript.CastSkillByEquip(dPlayerEquipSkill[EA.Key][i], lLinePet[EA.Key], i+1));
                    }
                    else
                    {
                        StartCoroutine(EquipSkillScript.CastSkillByEquip(dPlayerEquipSkill[EA.Key][i], null, 0));
                    }

                }
            }
        }
    }

    /// <summary>
    /// Fires each skill whose CombNumber divides the combo count. With CombNumber 5, combos 5, 10
    /// and 15 fire and 7 does not; CombNumb 0 fires every entry with a nonzero interval, because 0
    /// % n is 0.
    /// </summary>
    public void IsCastEquipSkill_Comb(int CombNumb)
    {
        foreach (KeyValuePair<int, List<EquipAttr>> EA in dPlayerEquipSkill)
        {
            for (int i = 0; i < dPlayerEquipSkill[EA.Key].Count; i++)
            {
                if (dPlayerEquipSkill[EA.Key][i].CombNumber != 0 && CombNumb % dPlayerEquipSkill[EA.Key][i].CombNumber == 0)
                {
                    if (EA.Key != -1)
                    {
                        StartCoroutine(EquipSkillScript.CastSkillByEquip(dPlayerEquipSkill[EA.Key][i], lLinePet[EA.Key], i + 1));
                    }
                    else
                    {
                        StartCoroutine(EquipSkillScript.CastSkillByEquip(dPlayerEquipSkill[EA.Key][i], null, 0));
                    }
                }
            }
        }
    }
    #endregion

   

    /// <summary>
    /// Creates the list for a new line order and appends to it. Line order -1 accepts only its
    /// first skill, while other line orders take every call, repeats included.
    /// </summary>
    public void SetLeaderSkill(int lineOrder, EquipAttr EA)
    {
        if (!dPlayerEquipSkill.ContainsKey(lineOrder))
            dPlayerEquipSkill.Add(lineOrder, new List<EquipAttr>());

        //prevent skill been re-add
        if (lineOrder == -1 && dPlayerEquipSkill[-1].Count != 0)
            return;

        dPlayerEquipSkill[lineOrder].Add(EA);
    }
    #endregion LinePos

    /// <summary>
    /// Returns 0 when EntityManager has no count for the race; getCareerCount does the same for
    /// careers.
    /// </summary>
    public int getRaceCount(EntityRace Race)
    {
        int Count = 0;
        if (!EntityManager.Instance.PetRaceCountMap.ContainsKey(Race)) return Count;

        return EntityManager.Instance.PetRaceCountMap[Race];
    }

    public int getCareerCount(EntityCareer Career)
    {
        int Count = 0;
        if (!EntityManager.Instance.PetCareerCountMap.ContainsKey(Career)) return Count;

        return EntityManager.Instance.PetCareerCountMap[Career];
    }

    /// <summary>
    /// Adds changeHP to the pool, with negative values as damage. The change is skipped when the
    /// party is dead, when IsWin is already 1, or for damage during Invincible. Only the upper
    /// bound is clamped before the death check: 30/100 with -45 gives -15, which is then set to 0,
    /// marks the party dead and sets IsWin to 0.
    /// </summary>
    public void ChangeHP(int changeHP, GameObject obj, int Type, int killerOrder = -1)
    {
        if (IsDead) return;
        if (BattleInfoMgr.instance().IsWin == 1) return;
        if (changeHP < 0 && Invincible > 0) return;

        mBloodValue += changeHP;
        if (mBloodValue > mMaxBloodValue) mBloodValue = mMaxBloodValue;

        AnimationMgr.playBloodAni(obj, changeHP, Type, default(Vector3), killerOrder);

        if (mBloodValue <= 0)
        {
            Vector3 myPos = new Vector3(0, 0, 0);
            // The death log uses the leader's position, or the origin when no pets are lined up.
            if (instance.lLinePet.Count > 0)
            {
                myPos = instance.lLinePet[0].transform.position;
                Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("Fight:{0}:Dead", ProcessingInfo.instance.SceneName), myPos);
            }

            mBloodValue = 0;
            IsDead = true;
            BattleInfoMgr.instance().IsWin = 0;

            string enemyName = string.Empty;
            // The logged enemy is the first enemy of the first pet, in line order, whose enemy
            // list is not empty; it stays empty when no pet has one.
            for (int i = 0; i < lLinePet.Count; i++)
            {
                if (lLinePet[i].GetComponent<Avatar_AI>().GetEnemyList().Count > 0)
                {
                    enemyName = lLinePet[i].GetComponent<Avatar_AI>().GetEnemyList()[0].name;
                    break;
                }
            }
            Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("Fight:{0}:Status:Dead:{1}", ProcessingInfo.instance.SceneName, enemyName), myPos);
        }

        processBloodLabel();
        BattleUIObj.mInstance.BloodSprite.fillAmount = (float)mBloodValue / (float)mMaxBloodValue;
    }

    /// <summary>
    /// The defense value is the sum of all entries. From {1:10}, ChangeDefense(2, 5) gives 15, and
    /// ChangeDefense(1, 0) then gives 5; entries set to 0 stay in the map.
    /// </summary>
    public void ChangeDefense(int EntityID, int changeDefense)
    {
        mDefense = 0;

        if (BuffDef.ContainsKey(EntityID))
        {
            BuffDef[EntityID] = changeDefense;
        }
        else
        {
            BuffDef.Add(EntityID, changeDefense);
        }

        foreach (KeyValuePair<int, int> kvp in BuffDef)
        {
            mDefense += kvp.Value;
        }
    }

    /// <summary>
    /// Unlike defense, the result is the integer average of the entries: {1:10, 2:15} gives 25/2 =
    /// 12. The count is at least 1 because the entry has just been written.
    /// </summary>
    public void ChangeATK(int EntityID, int changeATK)
    {
        mATK = 0;

        if (BuffATK.ContainsKey(EntityID))
        {
            BuffATK[EntityID] = changeATK;
        }
        else
        {
            BuffATK.Add(EntityID, changeATK);
        }

        foreach (KeyValuePair<int, int> kvp in BuffATK)
        {
            mATK += kvp.Value;
        }
        mATK /= BuffATK.Count;
    }

    /// <summary>
    /// Averaged the same way as ChangeATK, with integer division truncating toward zero.
    /// </summary>
    public void ChangeCrit(int EntityID, int changeCrit)
    {
        mCrit = 0;
        if (BuffCrit.ContainsKey(EntityID))
        {
            BuffCrit[EntityID] = changeCrit;
        }
        else
        {
            BuffCrit.Add(EntityID, changeCrit);
        }

        foreach (KeyValuePair<int, int> kvp in BuffCrit)
        {
            mCrit += kvp.Value;
        }
        mCrit /= BuffCrit.Count;
    }

    /// <summary>
    /// Sum of all entries, like defense.
    /// </summary>
    public void ChangeHeal(int EntityID, int Heal)
    {
        mHeal = 0;

        if (BuffHeal.ContainsKey(EntityID))
        {
            BuffHeal[EntityID] = Heal;
        }
        else
        {
            BuffHeal.Add(EntityID, Heal);
        }

        foreach (KeyValuePair<int, int> kvp in BuffHeal)
        {
            mHeal += kvp.Value;
        }
    }

    /// <summary>
    /// Writes the entity's max-HP entry, rebuilds the max as the sum of all entries, and adds HP to
    /// the current value instead of setting it. Starting from 0, entities with 100 and 50 give
    /// 150/150. On scene "NS01_04" only half of each HP, truncated, is added, giving 75/150.
    /// Nothing here clamps the current value.
    /// </summary>
    public void initSetHP(int EntityID, int HP)
    {
        mMaxBloodValue = 0;

        if (BuffMaxHP.ContainsKey(EntityID))
        {
            BuffMaxHP[EntityID] = HP;
        }
        else
        {
            BuffMaxHP.Add(EntityID, HP);
        }

        foreach (KeyValuePair<int, int> kvp in BuffMaxHP)
        {
            mMaxBloodValue += kvp.Value;
        }


        if (ProcessingInfo.instance.SceneName == "NS01_04")
        {
            mBloodValue += (int)(HP * 0.5); //裝備與玩家血量影響
        }
        else
        {
            mBloodValue += HP;//裝備與玩家血量影響
        }


        BattleUIObj.mInstance.BloodSprite.fillAmount = (float)mBloodValue / (float)mMaxBloodValue;
        processBloodLabel();
    }

    /// <summary>
    /// Raising an entity's max also raises current HP by the difference, and lowering it only
    /// reduces current HP through the clamp. With 80/150, an entry going from 100 to 120 gives
    /// 100/170; going back from 120 to 60 gives 100/110. A new entity raises only the max.
    /// </summary>
    public void SetMaxBlood(int EntityID, int HP)
    {
        mMaxBloodValue = 0;

        if (BuffMaxHP.ContainsKey(EntityID))
        {
            if (HP > BuffMaxHP[EntityID])
            {
                mBloodValue += (HP - BuffMaxHP[EntityID]);
            }

            BuffMaxHP[EntityID] = HP;
        }
        else
        {
            BuffMaxHP.Add(EntityID, HP);
        }


        foreach (KeyValuePair<int, int> kvp in BuffMaxHP)
        {
            mMaxBloodValue += kvp.Value;
        }

        // MaxHP减少时，如果当前血量>Max 调整为Max
        if (mBloodValue > mMaxBloodValue) mBloodValue = mMaxBloodValue;

        BattleUIObj.mInstance.BloodSprite.fillAmount = (float)mBloodValue / (float)mMaxBloodValue;
        processBloodLabel();
    }

    /// <summary>
    /// The label shows "current/max". Below 25% the HP colour tween is enabled; otherwise it is
    /// disabled and the colour reset to white, so 24/100 flashes and 25/100 does not.
    /// </summary>
    private void processBloodLabel()
    {
        BattleUIObj.mInstance.BloodLabel.text = string.Format("{0}/{1}", mBloodValue, mMaxBloodValue);

        if ((float)mBloodValue / (float)mMaxBloodValue < 0.25f)
            BattleHPTweenColor.enabled = true;
        else
        {
            BattleHPTweenColor.enabled = false;
            BattleUIObj.mInstance.BloodUIObj.color = Color.white;
        }
    }

    /// <summary>
    /// Adds straight to mDefense without a BuffDef entry, so the next ChangeDefense rebuilds the
    /// value without this amount.
    /// </summary>
    public void initSetDef(int Def)
    {
        mDefense += Def;
    }

    /// <summary>
    /// Only zeroes the total; the entries in BuffSP are left as they are. initSetKB does the same
    /// for KB.
    /// </summary>
    public void initSetSP()
    {
        SP = 0;
    }

    public void initSetKB()
    {
        KB = 0;
    }

    /// <summary>
    /// Scans the slots in order: the first disabled slot takes the buff's sprite and ID, unless an
    /// earlier slot already shows the same buff ID, in which case nothing changes. When every slot
    /// is taken, the buff gets no icon.
    /// </summary>
    public void addBuffIconToPlayer(int BuffUID, int BuffID)
    {
        string BuffIconstr = BuffTable.ReadField_AsString("Buff_Pic", BuffID);

        for (int i = 0; i < BuffIconDataList.Count; i++)
        {
            if (BuffIconDataList[i].BuffIcon.enabled == false)
            {
                BuffIconDataList[i].BuffIcon.enabled = true;

                BuffIconDataList[i].BuffID = BuffID;
                BuffIconDataList[i].BuffIcon.spriteName = BuffIconstr;
                break;
            }
            else if (BuffIconDataList[i].BuffID == BuffID)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Frees the first shown slot with that buff ID. A single forward pass then moves each
    /// following icon one slot left, so [A,B,C,-] minus B becomes [A,-,C,-] and then [A,C,-,-].
    /// When the ID is not shown, nothing changes.
    /// </summary>
    public void delBuffIconToPlayer(int BuffUID, int BuffID)
    {
        bool TmepBool = false;
        for (int i = 0; i < BuffIconDataList.Count; i++)
        {
            if (BuffIconDataList[i].BuffIcon.enabled == true)
            {
                if (BuffIconDataList[i].BuffID == BuffID)
                {
                    BuffIconDataList[i].BuffID = -1;
                    BuffIconDataList[i].BuffIcon.enabled = false;
                    TmepBool = true;
                    break;
                }
            }
        }

        if (TmepBool == true)
        {
            for (int i = 0; i < BuffIconDataList.Count; i++)
            {
                if ((BuffIconDataList[i].BuffID == -1) &&
                    (i != BuffIconDataList.Count - 1) &&
                    (BuffIconDataList[i + 1].BuffID != -1))
                {
                    BuffIconDataList[i].BuffIcon.enabled = true;
                    BuffIconDataList[i].BuffIcon.spriteName = BuffIconDataList[i + 1].BuffIcon.spriteName;

                    BuffIconDataList[i].BuffID = BuffIconDataList[i + 1].BuffID;

                    BuffIconDataList[i + 1].BuffID = -1;
                    BuffIconDataList[i + 1].BuffIcon.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Sum of all entries, like defense.
    /// </summary>
    public void ChangeResist_Crit(int EntityID, int changeResist_Crit)
    {
        mResist_Crit = 0;
        if (BuffResist_Crit.ContainsKey(EntityID))
        {
            BuffResist_Crit[EntityID] = changeResist_Crit;
        }
        else
        {
            BuffResist_Crit.Add(EntityID, changeResist_Crit);
        }
        foreach (KeyValuePair<int, int> kvp in BuffResist_Crit)
        {
            mResist_Crit += kvp.Value;
        }
    }

    public void SetPetState(GameObject Entity, bool State)
    {
        if (dPetState.ContainsKey(Entity))
        {
            dPetState[Entity] = State;
        }
        else
        {
            dPetState.Add(Entity, State);
        }
    }

    /// <summary>
    /// Empties the pet states and the line list; lOrderDistance and the pets' orderIndex values are
    /// left as they were.
    /// </summary>
    public void ClearPerData()
    {
        dPetState.Clear();
        lLinePet.Clear();
    }

    /// <summary>
    /// Returns the stored x offset from the leader; index must be below the number of offsets
    /// recorded by the last SetLinePet.
    /// </summary>
    public float GetOrederDistance(int index)
    {
        return lOrderDistance[index];
    }

    /// <summary>
    /// x offset of each line index from the leader, taken when the last new pet was added. The
    /// leader's offset is 0 and the others are 0 or negative because of the descending sort: leader
    /// x 10 with others at 7 and 2 gives [0, -3, -8].
    /// </summary>
    List<float> lOrderDistance = new List<float>();
    /// <summary>
    /// A pet already in the list is ignored. Otherwise the list is re-sorted, every orderIndex
    /// renumbered and all offsets recomputed from the current positions.
    /// </summary>
    public void SetLinePet(GameObject pet)
    {
        if (!lLinePet.Contains(pet))
        {
            lLinePet.Add(pet);
            lLinePet.Sort((x, y) => y.transform.position.x.CompareTo(x.transform.position.x));

            lOrderDistance.Clear();
            float TempX = 0f;
            for (int i = 0; i < lLinePet.Count; i++)
            {
                lLinePet[i].GetComponent<Avatar_AI>().orderIndex = i;

                if (i == 0)
                {
                    lOrderDistance.Add(0f);
                    TempX = lLinePet[i].transform.position.x;
                }
                else
                {
                    lOrderDistance.Add(lLinePet[i].transform.position.x - TempX);
                }
            }
        }
    }

    /// <summary>
    /// An empty list is rebuilt from EntityManager's avatar container first; at least one avatar
    /// has to exist for lLinePet[0]. Each non-leader is sent to leader x plus its offset, at y and
    /// z 0. In fight mode a pet already within |offset|+10 of the leader (3D distance) stays put:
    /// with offset -8, a distance of 15 is skipped and one of 20 is moved.
    /// </summary>
    public void DoLineUp(bool isFight = false)
    {
        if (lLinePet.Count == 0)
        {
            ReSetLinePet();
        }
        GameObject Leader = lLinePet[0];

        for (int i = 0; i < lLinePet.Count; i++)
        {
            if (i == 0) continue;
            if (isFight)
            {
                if ((Leader.transform.position - lLinePet[i].transform.position).magnitude < Mathf.Abs(lOrderDistance[i]) + 10f)
                {
                    continue;
                }
            }

            Vector3 vec = new Vector3(Leader.transform.position.x + lOrderDistance[i], 0, 0);
            lLinePet[i].GetComponent<Avatar_AI>().StartLine(vec);
        }
    }

    public void LineUp()
    {
        // Fight mode is chosen as soon as any pet's state flag is true.
        bool TmepBool = IsBattleState();

        DoLineUp(TmepBool);
    }

    public void ReSetLinePet()
    {
        foreach (var pair in EntityManager.Instance.avatarEntityContainer)
        {
            SetLinePet(pair.Value);
        }
    }

    public bool IsBattleState()
    {
        bool tempBool = false;
        foreach (KeyValuePair<GameObject, bool> kvp in dPetState)
        {
            if (kvp.Value == true)
            {
                tempBool = true;
                break;
            }
        }
        return tempBool;
    }

    /// <summary>
    /// ////////////////////計算寵物定位點 LinePosition///////////////////////
    /// </summary>
    public Vector3 GetLinePosition(int index)
    {
        // Same target formula as DoLineUp, built from the leader's current x and the stored
        // offset.
        Vector3 vec = new Vector3(lLinePet[0].transform.position.x + lOrderDistance[index], 0, 0);
        return vec;
    }

    public void SetExclamation()
    {
        // Acts on the leader's PlayerSkillHit, so the line list must not be empty; ShowExclamation
        // runs that component's coroutine on this object.
        lLinePet[0].GetComponent<PlayerSkillHit>().SetExclamation();
    }

    public void ShowExclamation()
    {
        StartCoroutine(lLinePet[0].GetComponent<PlayerSkillHit>().ShowExclamation());
    }

    /// <summary>
    /// Calls the callback directly with errCode 0, so Event_Relive is always raised with true and
    /// reaches CallStartRelive through the listener registered in Start.
    /// </summary>
    public void ReliveCheck()
    {
        ReliveCheckCallBack(0, null, null);
    }

    private static void ReliveCheckCallBack(int errCode, object result, object userObject)
    {
        if (errCode == 0)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Relive, new object[] { true });
        }
    }

    /// <summary>
    /// Acts only when the first argument is true. It unpauses, revives the pets and sets IsWin back
    /// to -99 so Update resumes counting. Unless IsSceneTimeOut is 1, the clock and its tween
    /// return to their initial state. It then restores the command budget, removes the buff
    /// configured as "DeadBuffID" from all pets and closes the continue UI. HP is not restored
    /// here; ReliveSetHP adds it separately.
    /// </summary>
    void CallStartRelive(string EventName, object[] args)
    {
        bool tempRel = (bool)args[0];

        if (tempRel)
        {
            IsDead = false;

            GameStateController.ControlGameStatePause(false);
            CallPetRelive();

            BattleInfoMgr.instance().IsWin = -99;

            if (TreasureNPCMgr.instance.IsSceneTimeOut != 1)//0, or -1 限時模式 restart time
            {
                BattleFinishSec = InitBattleFinishSec;

                BattleSecTweenColor.duration = TimeLableTweenInitDur;//恢復tween動畫
                BattleSecTweenColor.enabled = false;
                BattleUIObj.mInstance.ClockTimeLabel.color = Color.yellow;//顏色也恢復
            }

            instance.SceneUseCmdCount = mInitSceneUseCmdCount;
            BattleUIObj.mInstance.SceneCountLabel.text = instance.SceneUseCmdCount.ToString();

            EntityManager.DelAllPetBuff(int.Parse(Config.instance().Get("DeadBuffID")));

            BattleContinueUI.instance.close();
        }
    }

    /// <summary>
    /// Each non-null avatar gets StartRelive and the invincibility buff with the arguments shown,
    /// each NPC is notified, and TempoControl is switched back to life.
    /// </summary>
    private void CallPetRelive()           //寵物復生
    {
        GameStateController.ControlGameStatePause(false);
        foreach (var pet in EntityManager.Instance.avatarEntityContainer)
        {
            if (pet.Value != null)
            {
                pet.Value.GetComponent<Avatar_AI>().StartRelive();
                pet.Value.GetComponent<SkillBuff>().AddBuff(
                    (int)eBuffID.無敵, //無敵Buffer
                      pet.Value.GetComponent<EntityCommAttr>().id,
                      1,
                      1,
                      0);
            }
        }
        foreach (var npc in EntityManager.Instance.npcEntityContainer)
        {
            if (npc.Value != null)
            {
                npc.Value.GetComponent<NPC_AI>().PetReliveNotice();
            }
        }
        TempoControl.m_instance.LifeOrDead(true);
    }
	
	/// <summary>
	/// Adds hp directly instead of going through ChangeHP, so it takes effect whatever IsDead,
	/// IsWin or Invincible hold, then refreshes the bar and label.
	/// </summary>
	public void ReliveSetHP(int hp)
	{
		mBloodValue += hp;
		BattleUIObj.mInstance.BloodSprite.fillAmount = (float)mBloodValue / (float)mMaxBloodValue;
		processBloodLabel();
	}

    public void FreezePet(bool isFreeze)
    {
        // Freezing locks everything; unfreezing frees only x movement by keeping rotation, y and z
        // locked.
        if (isFreeze)
        {
            for (int i = 0; i < lLinePet.Count; i++)
                lLinePet[i].rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        }
        else
        {
            for (int i = 0; i < lLinePet.Count; i++)
                lLinePet[i].rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
        }
    }

    public void ReturnFPS2Server()
    {
        // Needs the FPSDebug component that Start adds and sends its average and minimum frame
        // rates to the analysis log.
        Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("[FPS] AvgFPS,{0},MiniFPS,{1}", FPSscript.AvgFPS, FPSscript.MiniFPS));
    }

    // 戰鬥中輸入記錄 For LUA
    List<int> lInputEvnt = new List<int>();
    /// <summary>
    /// Parallel lists in which entry n of each belongs to the same input. The getters return these
    /// same list objects, so callers see later additions.
    /// </summary>
    List<int> lInputTime = new List<int>();
    public void SetBattleInput(int Evnt, int time)
    {
        lInputEvnt.Add(Evnt);
        lInputTime.Add(time);
    }
    public List<int> GetBattleInputEvnt()
    {
        return lInputEvnt;
    }
    public List<int> GetBattleInputTime()
    {
        return lInputTime;
    }

    /// <summary>
    /// Integer percent, truncated: 37/150 gives 3700/150 = 24. A max of 0 returns 0 instead of
    /// dividing.
    /// </summary>
    public int GetNowBloodPercent()
    {
        if (mMaxBloodValue == 0)
            return 0;
        return mBloodValue * 100 / mMaxBloodValue;
    }
}
