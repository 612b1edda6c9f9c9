/*
 * Drives one player-side pet avatar. A Behave tree, ticked from the Start coroutine, handles
 * death, while tempo and command code calls SendPlayerState, PlayerGo, CastSuperSkill and
 * StartLine to set animator parameters through ActionMatcher. Trigger enter and exit keep two
 * lists of nearby NPCs. These lists drive the warrior approach and are passed player commands
 * through NPC_AI. Attacks go through processAttack, which runs an optional wind-up from the Skill
 * table, then the skill action, then a HitFrame callback that plays a pet voice and fires the
 * skill. Component references and WalkSpeed are only filled in Start, so calls made before Start
 * has run find them unset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Behave.Runtime;

/// <summary>
/// Implements IAgent so the instance can be handed to InstantiateTree as the agent of its behaviour
/// tree.
/// </summary>
public class Avatar_AI : MonoBehaviour , Behave.Runtime.IAgent
{

    /* build target */
    private Behave.Runtime.Tree mTree;

    private EntityAvatar EntiyAvatarScrip;
    private ActionMatcher AvatarActionMatcher;
    private SkillCommend AvatarSkillCommand;
    private SkillBuff AvatarSkillBuff;
    private EntityCommAttr EntiyCommAttrScrip;
    private StaticTable SkillTable;
    private StaticTable PetTable;

    /// <summary>
    /// True while EnemyList has entries; every change is mirrored to PlayerAvatarObj.SetPetState.
    /// </summary>
    private bool IsAttack = false;
    private bool IsRuning = false;
    /// <summary>
    /// Set when the death action starts and cleared by StartRelive, so InitDeadAction lets the
    /// death sequence run once per death.
    /// </summary>
    private bool IsDeadRunning = false;

    /// <summary>
    /// Name of the animator parameter last driven. "Speed" is a float (1 forward, -1 back, 0 stop)
    /// and every other name is used as a bool, which is why PlayerGo and SendPlayerIdle branch on
    /// it.
    /// </summary>
    private string ActionState = "IsReady";
    private float FastSpeed = 2.5f;
    private bool mIsCameraFocus = false;
    public bool IsCameraFocus
    {
        get
        {
            return mIsCameraFocus;
        }
        set
        {
            mIsCameraFocus = value;
        }
    }

    /// <summary>
    /// EnemyList holds killable NPCs that had HP above zero when they entered the trigger;
    /// CanNotKillEnemyList holds NPCs whose IsToKill is 0. Both lists are sent player commands.
    /// </summary>
    List<GameObject> EnemyList = new List<GameObject>();
    List<GameObject> CanNotKillEnemyList = new List<GameObject>();

    /// <summary>
    /// Last killable NPC to enter the trigger; ClearAfterEnemy resets it 2 seconds later.
    /// </summary>
    [System.NonSerialized]
    public GameObject afterEnemy;

    /// <summary>
    /// 0 attack, 1 defense, 2 super combo; set by processAttack and used by onAttackHitFrame to
    /// choose the voice column.
    /// </summary>
    private int CastSkillType = 0;
    [System.NonSerialized]
    public int superComb = 0;
    Transform self;

    /// <summary>
    /// -1 means no skill, in which case castSkill does nothing; processAttack still uses this id to
    /// read the Skill table.
    /// </summary>
    private int mCastSkillID = -1;
    public int CastSkillID
    {
        get
        {
            return mCastSkillID;
        }
        set
        {
            mCastSkillID = value;
        }
    }

    /// <summary>
    /// Runs as a coroutine: it sets up components, the event handler and the tables, builds the
    /// tree, then ticks it at mTree.Frequency. For example, a Frequency of 10 gives one tick every
    /// 0.1 s until play stops or the tree is null.
    /// </summary>
    IEnumerator Start()
    {
        
        EntiyAvatarScrip = this.GetComponent<EntityAvatar>();
        AvatarActionMatcher = this.GetComponent<ActionMatcher>();
        AvatarSkillCommand = this.GetComponent<SkillCommend>();
        AvatarSkillBuff = this.GetComponent<SkillBuff>();
        EntiyCommAttrScrip = this.GetComponent<EntityCommAttr>();
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Tempo_Change, playerTempoChangeCallBack);
        SkillTable = new StaticTable("Skill");
        PetTable = new StaticTable("Pet");
        // The config value is a percentage read as an integer and divided as a float, so "150"
        // gives a WalkSpeed of 1.5.
        WalkSpeed = System.Convert.ToInt32(Config.instance().Get("WalkSpeed")) / 100.0f;
        self = this.gameObject.transform;

        mTree = BLAvatar_Behave.InstantiateTree(BLAvatar_Behave.TreeType.Player_Player_Behave, this); 
        while (Application.isPlaying && mTree != null)
        {
            AITick();
            yield return new WaitForSeconds(1.0f / mTree.Frequency);
        }
    }

    /// <summary>
    /// Expects args[0] to be a boxed int, which is cast to PlayerTempoState and stored on the
    /// avatar.
    /// </summary>
    void playerTempoChangeCallBack(string EventName, object[] args)
    {
        PlayerTempoState state = (PlayerTempoState)((int)args[0]);

        EntiyAvatarScrip.TempoState = state;
    }

    /// <summary>
    /// Drops component and table references and empties both NPC lists when the object is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        EntiyAvatarScrip = null;
        AvatarActionMatcher = null;
        AvatarSkillCommand = null;
        AvatarSkillBuff = null;
        EntiyCommAttrScrip = null;
        SkillTable = null;
        PetTable = null;
        afterEnemy = null;
        self = null;
        EnemyList.Clear();
        EnemyList = null;
        CanNotKillEnemyList.Clear();
        CanNotKillEnemyList = null;
    }

    void Awake()
    {
  
    }

    void AITick()
    {
        mTree.Tick();
    }

    /// <summary>
    /// Target of StartLine; Update lerps toward it while isOrder is set.
    /// </summary>
    Vector3 vOrderPosition;
    bool isOrder = false;
    /// <summary>
    /// Slot in the pet line. Slot 0 skips forward speed matching and skips the leader check when
    /// moving back.
    /// </summary>
    public int orderIndex { get; set; }

    Vector3 vBackPosition;
    bool isBack_To_ForWard = false;//检测碰撞标致
    bool isBackOver = false;//向后跑回头标致
    bool isBacking = false;

    /// <summary>
    /// Movement direction flags set by PlayerGo and read by Update to pick the walk animation
    /// speed.
    /// </summary>
    bool isForWardNow = false;
    bool isBackNow = false;

    void Update()
    {
        // Each frame covers a 5 × deltaTime fraction of the remaining gap; at 60 fps that is about
        // 8%. It stops within 0.5 units, when a return-forward starts, or when OrderTimeOut fires.
        if (isOrder)
        {
            if(isBack_To_ForWard)
			{
				isOrder = false;
			}
			if((self.position - vOrderPosition).magnitude > 0.5f)
			{
				self.position = Vector3.Lerp(self.position, vOrderPosition, Time.deltaTime * 5.0f);
			}
			else 
			{
				isOrder = false;
			}
        }
		
		// Forward: a pet behind the leader (x at or below lLinePet[0]) that is farther than its
		// slot distance + 1 runs at 2× walk speed, and otherwise at 1×. A pet ahead of the leader
		// drops to 0.5×. Example: slot distance 3 and gap 4.5 > 4 gives 2×.
		if(isForWardNow)
		{
            if (orderIndex == 0) { return; }
			if(self.position.x <= PlayerAvatarObj.instance.lLinePet[0].transform.position.x)
			{
				if((self.position - PlayerAvatarObj.instance.lLinePet[0].transform.position).magnitude > Mathf.Abs(PlayerAvatarObj.instance.GetOrederDistance(orderIndex)) + 1f)
				{
					setAnimationSpeed(WalkSpeed * 2.0f);
				}
				else
				{
					setAnimationSpeed(WalkSpeed * 1.0f);
				}
			}
			else
			{
				setAnimationSpeed(WalkSpeed * 0.5f);
			}
		}
		if(isBackNow)
		{
            // Moving back: a non-leader pet closer than its slot distance − 0.5, or ahead of the
            // leader on x, runs at 2× and returns before the tail check.
            if (orderIndex != 0)
            {
                if ((self.position - PlayerAvatarObj.instance.lLinePet[0].transform.position).magnitude < Mathf.Abs(PlayerAvatarObj.instance.GetOrederDistance(orderIndex)) - 0.5f || self.position.x > PlayerAvatarObj.instance.lLinePet[0].transform.position.x)
                {
                    setAnimationSpeed(WalkSpeed * 2.0f);
                    return;
                }
            }
			// Tail check against the last pet: if this pet is at or past its x and the gap exceeds
			// the difference of the two slot distances + 1, it runs at 2×, otherwise at 1×. A pet
			// behind the last one moves at 0.5×.
			if(self.position.x >= PlayerAvatarObj.instance.lLinePet[PlayerAvatarObj.instance.lLinePet.Count - 1].transform.position.x)
			{
				if((self.position - PlayerAvatarObj.instance.lLinePet[PlayerAvatarObj.instance.lLinePet.Count - 1].transform.position).magnitude > Mathf.Abs(PlayerAvatarObj.instance.GetOrederDistance(orderIndex) - PlayerAvatarObj.instance.GetOrederDistance(PlayerAvatarObj.instance.lLinePet.Count - 1)) + 1f)
				{
					setAnimationSpeed(WalkSpeed * 2.0f);
				}
				else
				{
					setAnimationSpeed(WalkSpeed * 1.0f);
				}
			}
			else
			{
				setAnimationSpeed(WalkSpeed * 0.5f);
			}
		}
    }
	
	/// <summary>
	/// While returning forward, touching an NPC stops the return for every avatar in
	/// avatarEntityContainer, not only this one.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if(isBack_To_ForWard)
		{
			if(collision.gameObject.tag == "NPC")
			{
                foreach(KeyValuePair<int, GameObject> kvp in EntityManager.Instance.avatarEntityContainer)
                {
                    kvp.Value.GetComponent<Avatar_AI>().StopBack_To_ForWard();
                }
			}
		}
	}
	
	/// <summary>
	/// Ends the return and resets animation to idle; StopBackToForward only zeroes Speed.
	/// </summary>
	public void StopBack_To_ForWard()
	{
		isBack_To_ForWard = false;
		SendPlayerIdle();
	}

	/// <summary>
	/// IAgent hooks: Tick always succeeds, Reset does nothing, and SelectTopPriority returns 0
	/// whatever IDs are passed.
	/// </summary>
	public BehaveResult Tick(Behave.Runtime.Tree sender, bool init)
    {
		return BehaveResult.Success;
    }

    public void Reset(Behave.Runtime.Tree sender)
    {
        
    }

    public int SelectTopPriority(Behave.Runtime.Tree sender, params int[] IDs)
    {
        return 0;
    }

    /// <summary>
    /// Succeeds only while the player is dead and the death sequence has not started yet.
    /// </summary>
    public BehaveResult InitDeadAction(Behave.Runtime.Tree Sender)
    {
        if(PlayerAvatarObj.instance.IsDead && IsDeadRunning == false)
        {
            return BehaveResult.Success;
        }
        return BehaveResult.Failure;
    }

    /// <summary>
    /// Marks the death as running first so later ticks fail InitDeadAction. It then stops movement,
    /// pulses the knockdown bool and freezes the rigidbody completely; StartRelive undoes these
    /// steps.
    /// </summary>
    public BehaveResult TickDeadAction(Behave.Runtime.Tree Sender)
    {
        IsDeadRunning = true;
        EntityManager.SendPlayerEvent(this.gameObject);
        AvatarActionMatcher.SetActionMatcherState("Speed", 0);
        IsRuning = false;
        AvatarActionMatcher.SetActionMatcherState("IsCharge", false);
        AvatarActionMatcher.isDead = true;
        StartCoroutine(startActionTime("IsKnockdown"));
        this.gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        return BehaveResult.Success;
    }

    /// <summary>
    /// Holds a bool parameter true for 0.1 s so that it acts as a one-shot trigger.
    /// </summary>
    IEnumerator startActionTime(string ActionName)
    {
        AvatarActionMatcher.SetActionMatcherState(ActionName, true);
        yield return new WaitForSeconds(0.1f);
        AvatarActionMatcher.SetActionMatcherState(ActionName, false);
    }
	
	float WalkSpeed;
	
	/// <summary>
	/// Set from PlayerGo's isAction and cleared by each SendPlayerState; while it is true,
	/// WarriorAttack exits at once.
	/// </summary>
	bool isPlayerGo_Flag = false;
	
	/// <summary>
	/// Applies one tempo command. Each command first clears the return-forward flags and
	/// isPlayerGo_Flag, and all of them except MakePower and GoBack notify nearby NPCs. GoBack
	/// sends Speed -1 and returns; a dizzy avatar ignores it.
	/// </summary>
	public void SendPlayerState(TempoCommand Command)
    {
		float AttackTime = TempoControl.m_instance.PlayTotalTime;
		isBack_To_ForWard = false;
		isBackOver = false;
		
		isPlayerGo_Flag = false;
		
        switch (Command)
        {
            case TempoCommand.ForWardAndAttack:
                NotifyPlayerCommandEvent(TempoCommand.ForWardAndAttack);
                ActionState = "Speed";
                if (TempoControl.m_instance.IsInFever)
                {
                    setAnimationSpeed(WalkSpeed * 1.0f);
                }
                else
                {
                    setAnimationSpeed(WalkSpeed);
                }
                AvatarActionMatcher.SetActionMatcherState(ActionState, 1);
                break;
            case TempoCommand.MakePower:
                // A warrior with killable NPCs in range approaches them through WarriorAttack
                // instead of attacking in place.
                if(EntiyCommAttrScrip.Career == EntityCareer.Warrior)
                {
                    if(EnemyList.Count != 0)
                    {
                        _WarriorAttackCount = 0;
                        // Started and stopped by name, so a restart replaces any running approach
                        // loop and the counter starts again from zero.
                        StopCoroutine("WarriorAttack");
                        StartCoroutine("WarriorAttack");
                        return;
                    }
                }
                setAnimationSpeed(1);
                AvatarActionMatcher.SetActionMatcherState("Speed", 0);
                StartCoroutine(processAttack(0));
                break;
            case TempoCommand.Defeat:
                setAnimationSpeed(1);
                AvatarActionMatcher.SetActionMatcherState("Speed", 0);
                NotifyPlayerCommandEvent(TempoCommand.Defeat);
                StartCoroutine(processAttack(1));
                break;
            case TempoCommand.Jump:
                setAnimationSpeed(1);
                AvatarActionMatcher.SetActionMatcherState("Speed", 0);
                NotifyPlayerCommandEvent(TempoCommand.Jump);
                ActionState = "IsJump";
                AvatarActionMatcher.PlayerJump();
                break;
            case TempoCommand.GoBack:
                setAnimationSpeed(1);
				
				if(this.GetComponent<EntityCommAttr>().IsDizzily)
				{
					break;
				}
				
                AvatarActionMatcher.SetActionMatcherState("Speed", 0);
                NotifyPlayerCommandEvent(TempoCommand.GoBack);
                ActionState = "Speed";
                AvatarActionMatcher.SetActionMatcherState(ActionState, -1);
                return;
            default:
                Singleton<DebugLogger>.instance().WriteLog("Avatar", LogPriority.CRITICAL, string.Format("PlayerState is Error , Command = {0}", Command));
                break;
        }
        if (ActionState == "Speed") {
            AttackTime = TempoControl.m_instance.PlayTotalTime * 0.5f;
        }
    }
	
	/// <summary>
	/// Starts or stops walking. Coming from a non-Speed state, it first clears the previous bool
	/// action and the combat, tempo and jump bools. With isAction true it sets Speed to +1 or -1
	/// and the direction flag used by Update; with false it zeroes Speed and clears both flags.
	/// </summary>
	public void PlayerGo(bool isForWord,bool isAction, bool cancelAnimation)
	{
		isPlayerGo_Flag = isAction;
		
		if(ActionState != "Speed")
		{
            AvatarActionMatcher.SetActionMatcherState(ActionState, false);
			AvatarActionMatcher.SetActionMatcherState("IsBattle", false);
			AvatarActionMatcher.SetActionMatcherState("IsCast", false);
			AvatarActionMatcher.SetActionMatcherState("IsDefense", false);
			AvatarActionMatcher.SetActionMatcherState("IsRange", false);
			AvatarActionMatcher.SetActionMatcherState("IsSpecial", false);
			
			AvatarActionMatcher.SetActionMatcherState("FailedTempo", false);
			AvatarActionMatcher.SetActionMatcherState("GoodTempo", false);
			AvatarActionMatcher.SetActionMatcherState("FinishTempo", false);
			
			AvatarActionMatcher.SetActionMatcherState("IsJump", false);
		}
		
		float mFloat = 1.0f;
        setAnimationSpeed(WalkSpeed);
		if(isAction)
		{
			if(!isForWord)
			{
                mFloat = -1.0f;
				isBackNow = true;
				isForWardNow = false;
			}
            else
            {
                isForWardNow = true;
                isBackNow = false;
            }

			// cancelAnimation aborts the attack animation through StopATK, but only when the
			// avatar was not already moving.
			if(ActionState != "Speed" && cancelAnimation)
			{
				StartCoroutine(AvatarActionMatcher.StopATK());
			}
			
			ActionState = "Speed";
			AvatarActionMatcher.SetActionMatcherState(ActionState, mFloat);
		}
		else
		{
			isForWardNow = false;
			isBackNow = false;
			AvatarActionMatcher.SetActionMatcherState("Speed", 0);
		}
	}
	
	/// <summary>
	/// Aborts the attack animation and the warrior approach loop, and sets Speed to 0.
	/// </summary>
	public void CancelAnimation()
	{
		StartCoroutine(AvatarActionMatcher.StopATK());
		
		StopCoroutine("WarriorAttack");
		AvatarActionMatcher.SetActionMatcherState("Speed", 0);
	}
	
	int _WarriorAttackCount = 0;
	
	/// <summary>
	/// Takes the enemy whose front edge (from GetPosition) has the smallest x as the target. If
	/// there are no enemies, or this avatar's edge + 1 reaches that x, it attacks in place.
	/// Otherwise it runs at 1.5× walk speed, waits half a tempo and starts itself again, up to 8
	/// passes. Example: a 0.5 s tempo gives at most 8 × 0.25 = 2 s of running.
	/// </summary>
	IEnumerator WarriorAttack()
	{
		if(isPlayerGo_Flag)
		{
			yield break;
		}
		
		Vector3 targetPos = new Vector3(0,0,0);
		Vector3 selfPos = GetPosition(gameObject, false);
		
		float AttackTime = TempoControl.m_instance.PlayTotalTime;
		
		for(int i = 0; i < EnemyList.Count; i++ )
		{
			Vector3 _newTargetPos = GetPosition(EnemyList[i], true);
			
			if(i == 0)
			{
				targetPos = _newTargetPos;
			}
			else
			{
				if(_newTargetPos.x < targetPos.x)
				{
					targetPos = _newTargetPos;
				}
			}
		}
		
		// The Count == 0 test comes first here, so the zero targetPos left by an empty list is
		// never used for a decision.
		if(EnemyList.Count == 0 || selfPos.x + 1.0f >= targetPos.x)
		{
			setAnimationSpeed(1);
			AvatarActionMatcher.SetActionMatcherState("Speed", 0);
			StartCoroutine(processAttack(0));
			IsRuning = false;
		}
		else
		{
			if (TempoControl.m_instance.IsInFever)
			{
				setAnimationSpeed(WalkSpeed * 1.5f);
			}
			else
			{
				setAnimationSpeed(WalkSpeed * 1.5f);
			}
			AvatarActionMatcher.SetActionMatcherState("Speed", 1);
			IsRuning = true;
		}
		
		if(IsRuning == true)
		{
			yield return new WaitForSeconds(TempoControl.m_instance.GetTempoTime / 2);
			_WarriorAttackCount ++;
			if(_WarriorAttackCount < 8)
			{
				StartCoroutine("WarriorAttack");
			}
			else
			{
				AvatarActionMatcher.SetActionMatcherState("Speed", 0);
				IsRuning = false;
			}
		}
	}
	
	/// <summary>
	/// Offsets the position on x by the SphereCollider's center.z plus its radius scaled by
	/// localScale.x: toward −x for an NPC, toward +x for the avatar. Example: x 10, center.z 0.2,
	/// radius 0.5, scale 2 gives an NPC edge at 8.8. The object must have a SphereCollider.
	/// </summary>
	Vector3 GetPosition(GameObject obj ,bool isNpc)
	{
		Vector3 mVector = new Vector3(0f, 0f, 0f);
		if(isNpc)
		{
			mVector = obj.transform.position - new Vector3(obj.GetComponent<SphereCollider>().center.z + (obj.GetComponent<SphereCollider>().radius * obj.transform.localScale.x), 0, 0);
		}
		else
		{
			mVector = obj.transform.position + new Vector3(obj.GetComponent<SphereCollider>().center.z + (obj.GetComponent<SphereCollider>().radius * obj.transform.localScale.x), 0, 0);
		}
		
		return mVector;
	}
	
	
	/// <summary>
	/// Sends the command to NPC_AI on every entry in both lists; destroyed objects fail the Unity
	/// bool test and are skipped.
	/// </summary>
	void NotifyPlayerCommandEvent(TempoCommand Command)
    {
        foreach (GameObject EnemyObj in EnemyList)
        {
            if (EnemyObj)
            {
                EnemyObj.GetComponent<NPC_AI>().PlayerNotityCommand(Command);
            }
        }

        foreach (GameObject EnemyObj in CanNotKillEnemyList)
        {
            if (EnemyObj)
            {
                EnemyObj.GetComponent<NPC_AI>().PlayerNotityCommand(Command);
            }
        }
    }
	
	/// <summary>
	/// After `time` it ends isBacking, turns to walk forward, and 0.5 s later sets
	/// isBack_To_ForWard so that a collision or ForWardOver can end the return.
	/// </summary>
	IEnumerator BackOver(float time)
	{
		yield return new WaitForSeconds(time);
		
		isBacking = false;
		
		if (TempoControl.m_instance.IsInFever)
        {
            setAnimationSpeed(WalkSpeed);
        }
        else
        {
            setAnimationSpeed(WalkSpeed);
        }
		
		AvatarActionMatcher.SetActionMatcherState("Speed", 1f);
		
		yield return new WaitForSeconds(0.5f);
		
		isBack_To_ForWard = true;
	}
	
	/// <summary>
	/// Works only during a return-forward: it plays at 2× animation speed and goes idle 0.5 s later
	/// through StopForWard.
	/// </summary>
	public void ForWardOver()
	{
		if(isBack_To_ForWard)
		{
			isBack_To_ForWard = false;
			isBackOver = true;
			setAnimationSpeed(2f);
			StartCoroutine("StopForWard");
		}
	}
	
	IEnumerator StopForWard()
	{
		yield return new WaitForSeconds(0.5f);
		isBackOver = false;
		SendPlayerIdle();
	}
	
	/// <summary>
	/// All animation speed changes pass through here and are ignored while the avatar is dizzy.
	/// </summary>
	void setAnimationSpeed(float SpeedValue)
	{
		if(!EntiyCommAttrScrip.IsDizzily)
		{
			AvatarActionMatcher.SetSpeed(SpeedValue);
		}
	}
	
	/// <summary>
	/// If the last state was Speed it is zeroed; otherwise the last bool action and every combat
	/// and tempo bool are cleared.
	/// </summary>
	void SendPlayerIdle()
    {
        setAnimationSpeed(1);
        if (ActionState == "Speed")
        {
            AvatarActionMatcher.SetActionMatcherState(ActionState, 0);
            IsRuning = false;
        }
        else
        {
            AvatarActionMatcher.SetActionMatcherState(ActionState, false);
            AvatarActionMatcher.SetActionMatcherState("IsBattle", false);
            AvatarActionMatcher.SetActionMatcherState("IsCast", false);
            AvatarActionMatcher.SetActionMatcherState("IsDefense", false);
            AvatarActionMatcher.SetActionMatcherState("IsRange", false);
            AvatarActionMatcher.SetActionMatcherState("IsSpecial", false);

            AvatarActionMatcher.SetActionMatcherState("FailedTempo", false);
            AvatarActionMatcher.SetActionMatcherState("GoodTempo", false);
            AvatarActionMatcher.SetActionMatcherState("FinishTempo", false);
        }
    }

    /// <summary>
    /// 执行动作，会执行前摇，后摇
    /// </summary>
    /// <param name="AttackType">0,攻击，1.防御，2超级技能Combo</param>
    /// <returns></returns>
    IEnumerator processAttack(int AttackType = 0)
    {
        if(mIsCameraFocus)
        {
            CameraControl.setFocusGameObj(gameObject, 5f , false);
        }
        //判断技能是否有前摇
        int SkillReadyTime = SkillTable.ReadField_AsInt("Skill_Ready_Time", mCastSkillID);
        if (SkillReadyTime > 0)
        {
            int isShock = SkillTable.ReadField_AsInt("Skill_Ready_Shock", mCastSkillID);
            if (isShock == 1)
            {
                SuperManModule.instance.ShockCamer(SkillReadyTime, 1);
            }

            ActionState = "IsCharge";
            AvatarActionMatcher.SetActionMatcherState(ActionState, true);

            GameObject aEffectObj = this.gameObject;
            // Format is effect name, then optionally ';' and an attach-point key into
            // SkillCommend.hpMap; for example, "fx;hand" attaches fx at hpMap["hand"].
            string[] aReadyEffect = SkillTable.ReadField_AsString("Skill_Ready_Effect", mCastSkillID).Split(';');
            if(aReadyEffect.Length > 1)
            {
                aEffectObj = GetComponent<SkillCommend>().hpMap[aReadyEffect[1]].gameObject;
            }
            ParticleEffectMgr.ShowAttachedParticle(aReadyEffect[0], aEffectObj, (float)SkillReadyTime, null, null);

            yield return new WaitForSeconds(SkillReadyTime);
            AvatarActionMatcher.SetActionMatcherState(ActionState, false);
        }

        // Focus is released after the wind-up, or at once when there is none, and the flag is
        // cleared so it covers a single attack.
        if(mIsCameraFocus)
        {
            CameraControl.recoverFocusGameObj();
            mIsCameraFocus = false;
        }
        //执行技能动作
        ActionState = SkillTable.ReadField_AsString("Skill_Action", CastSkillID);
        AvatarActionMatcher.SetActionMatcherState(ActionState, true);
        // Set before the hit frame so onAttackHitFrame picks the matching voice column.
        CastSkillType = AttackType;
        EntiyCommAttrScrip.SkillModelScale(CastSkillID);
        //注册Hitfram通知
        AvatarActionMatcher.RegisterStateChangeCallback("HitFrame", ActionStateType.Float, Attack, onAttackHitFrame, CallBackType.Once);
        yield return null;
    }

    public void onAnimatorStart(string ActionName)
    {
        TempoControl.m_instance.SetAvatarAnimatiorStart();
    }

    /// <summary>
    /// Reports the end to TempoControl and clears the bool that matches the clip name; unknown
    /// names are only reported.
    /// </summary>
    public void onAnimatorEnd(string ActionName)
    {
        switch (ActionName)
        {
            case "defense":
                AvatarActionMatcher.SetActionMatcherState("IsDefense", false);
                break;
            case "attack":
                AvatarActionMatcher.SetActionMatcherState("IsBattle", false);
                break;
            case "cast":
                AvatarActionMatcher.SetActionMatcherState("IsCast", false);
                break;
            case "range":
                AvatarActionMatcher.SetActionMatcherState("IsRange", false);
                break;
            default:
                break;
        }
        TempoControl.m_instance.SetAvatarAnimatiorEnd();
    }

    /// <summary>
    /// Unboxes the value as a float, so a value of any other boxed type throws
    /// InvalidCastException.
    /// </summary>
    bool Attack(System.Object Value)
    {
        float mValue = (float)Value;
        if (mValue != 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The voice field is split on '|' and one entry is chosen at random; with "a|b|c",
    /// Random.Range(0, 3) returns 0, 1 or 2. The skill then fires and ActionState goes back to the
    /// table action.
    /// </summary>
    void onAttackHitFrame()
    {
        string hitVoice = string.Empty;
        switch (CastSkillType)
        {
            case 0:
                hitVoice = PetTable.ReadField_AsString("Pet_Atk_Voice", EntiyAvatarScrip.PetID);
                break;
            case 1:
                hitVoice = PetTable.ReadField_AsString("Pet_Def_Voice", EntiyAvatarScrip.PetID);
                break;
            case 2:
                hitVoice = PetTable.ReadField_AsString("Pet_Super_Voice", EntiyAvatarScrip.PetID);
                break;
        }
        if (hitVoice != string.Empty)
        {
            string[] hitVoiceArr = Singleton<StringUtility>.instance().Split(hitVoice, "|");
            int ranVoiceNum = Random.Range(0, hitVoiceArr.Length);
            TempoControl.m_instance.PlayAudio(hitVoiceArr[ranVoiceNum]);
        }
        castSkill();
        ActionState = SkillTable.ReadField_AsString("Skill_Action", CastSkillID);
    }
	 
	 void OnTriggerEnter(Collider other) {
        // IsToKill 0 puts the NPC in CanNotKillEnemyList. A killable NPC with HP at or below 0 is
        // ignored; otherwise it joins EnemyList, raises the attack flag and becomes afterEnemy.
        if (other.tag == "NPC" && !EnemyList.Contains(other.gameObject))
        {
            if (other.gameObject.GetComponent<EntityNPC>().IsToKill == 0)
            {
                CanNotKillEnemyList.Add(other.gameObject);
            }
            else
            {
                if (other.gameObject.GetComponent<EntityCommAttr>().HP <= 0) { return; }
                EnemyList.Add(other.gameObject);
                SetAttackFlag();
                afterEnemy = other.gameObject;
                StartCoroutine("ClearAfterEnemy");
            }
        }
    }
	
	IEnumerator ClearAfterEnemy()
	{
		yield return new WaitForSeconds(2);
		
		afterEnemy = null;
	}
	
	/// <summary>
	/// 设置NPC 攻击客户端攻击标志位
	/// </summary>
	void SetAttackFlag() {
		IsAttack = true;
		PlayerAvatarObj.instance.SetPetState(gameObject, IsAttack);
	}

    /// <summary>
    /// The attack flag is re-checked on every exit, not only for NPCs, and is cleared once
    /// EnemyList is empty.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.tag == "NPC" && EnemyList.Contains(other.gameObject))
        {
            EnemyList.Remove(other.gameObject);
        }
        if (other.tag == "NPC" && CanNotKillEnemyList.Contains(other.gameObject))
        {
            CanNotKillEnemyList.Remove(other.gameObject);
        }
        if (EnemyList.Count <= 0)
        {
			IsAttack = false;
			PlayerAvatarObj.instance.SetPetState(gameObject, IsAttack);
		}
    }

    /// <summary>
    /// NPC 死亡通知
    /// </summary>
    /// <param name="NPCObj"></param>
    public void NPCDeadNotice(GameObject NPCObj)
    {
        if (NPCObj.tag == "NPC" && EnemyList.Contains(NPCObj))
        {
            EnemyList.Remove(NPCObj);
        }
        if (NPCObj.tag == "NPC" && CanNotKillEnemyList.Contains(NPCObj))
        {
            CanNotKillEnemyList.Remove(NPCObj);
        }
        if (EnemyList.Count <= 0)
        {
            IsAttack = false;
            PlayerAvatarObj.instance.SetPetState(gameObject, IsAttack);
        }
    }

    public void ReceiveTempleEvent()
    {
    	
    }

    /// <summary>
    /// Pulses any bool parameter for PlayTime seconds, 0.1 s by default.
    /// </summary>
    public void playAction(string ActionName , float PlayTime = 0.1f)
    {
        StartCoroutine(startPlayAction(ActionName,PlayTime));
    }

    IEnumerator startPlayAction(string ActionName, float PlayTime = 0.1f)
    {
        AvatarActionMatcher.SetActionMatcherState(ActionName, true);
        yield return new WaitForSeconds(PlayTime);
        AvatarActionMatcher.SetActionMatcherState(ActionName, false);
    }

    /// <summary>
    /// Does nothing when no skill is set; otherwise the combo value is used for this cast only.
    /// </summary>
    private void castSkill()
    {
        if (mCastSkillID != -1)
        {
            AvatarSkillCommand.CheckEvent(mCastSkillID, superComb);
            superComb = 0;
        }
    }

    /// <summary>
    /// Returns the live list itself, so callers see later changes and can modify it.
    /// </summary>
    public List<GameObject> GetEnemyList()
    {
        return EnemyList;
    }

    /// <summary>
    /// 重新启动
    /// </summary>
    public void StartRelive()
    {
        AvatarActionMatcher.isDead = false;
        StartCoroutine(startActionTime("IsKnockdownEnd"));
        IsDeadRunning = false;
        AvatarSkillBuff.ClearAllDebuff();
        ParticleEffectMgr.ShowParticle("P_r_Cure_01_01", self.position, Quaternion.identity, new Vector3(0f, 0f, 0f), TempoControl.m_instance.PlayTotalTime);
        PlayerAvatarObj.instance.ReliveSetHP(EntiyCommAttrScrip.HP);
        SendPlayerIdle();
        this.gameObject.rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
    }

    /// <summary>
    /// Plays a type 2 attack and returns to idle one tempo later through Invoke by name.
    /// </summary>
    public void CastSuperSkill()
    {
        StartCoroutine(processAttack(2));
        Invoke("SendPlayerIdle" , TempoControl.m_instance.GetTempoTime);
    }

	/// <summary>
	/// Moves toward position for at most 1 s (OrderTimeOut), or until within 0.5 units.
	/// </summary>
	public void StartLine(Vector3 position)
	{
		vOrderPosition = position;
		isOrder = true;
		StartCoroutine("OrderTimeOut");
	}
	
	IEnumerator OrderTimeOut()
	{
		yield return new WaitForSeconds(1f);
		isOrder = false;
	}
	
	/// <summary>
	/// Ends the return by zeroing Speed only, without resetting animation speed or the action
	/// bools.
	/// </summary>
	public void StopBackToForward()
	{
		isBack_To_ForWard = false;
        AvatarActionMatcher.SetActionMatcherState("Speed", 0);
	}
	
}
