/*
 * Drives one object's Animator: it sets and reads animator parameters, polls registered
 * per-parameter callbacks, and lets animation curves reshape the collider and toggle rigidbody
 * gravity. Start caches whichever capsule, box or sphere collider exists as a base shape, and
 * Update then offsets that base each frame by the "ColliderY" and "ColliderHeight" values. For
 * objects tagged "Player", FixedUpdate watches state transitions on layer 0 and reports start and
 * end of the jump, attack, cast, range and defense states to Avatar_AI. The isDead flag blocks
 * most parameter writes, and boolean writes record the time that PlayerJump1 reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public delegate bool CheckerFunctor(object obj);

public delegate void NotisfyCallback();

[RequireComponent(typeof(Animator))]
public class ActionMatcher : MonoBehaviour
{
    /// <summary>
    /// Maps each animator parameter name to at most one callback record, built in Awake so
    /// registration works before Start runs.
    /// </summary>
    Dictionary<string, NotisfyStruct> mActionStateCallbackDict;
    Animator animator;
    CapsuleCollider capCollider;
    BoxCollider boxCollider;
    SphereCollider sphereCollider;
    /// <summary>
    /// Base collider shape used as the origin for the curve offsets; if several collider types
    /// exist, the last one found in Start (capsule, then box, then sphere) wins.
    /// </summary>
    Vector3 colliderCenter;
    float colliderHeight;
    StaticTable MobTable;
    //通知相关
    private Dictionary<int, string> Events = new Dictionary<int, string>();
    private int layer = 0;
    private string layerName = string.Empty;
    /// <summary>
    /// Full-path name hashes of the current and next states seen last FixedUpdate, compared each
    /// step to spot transitions.
    /// </summary>
    private int lastEvent = 0;
    private int nextEvent = 0;
    bool misDead = false;//是否已死
    /// <summary>
    /// Time of the most recent SetActionMatcherState call that set a bool to true; PlayerJump1
    /// measures its delay from it.
    /// </summary>
    float lastTime;
    bool isJump = false;
    /// <summary>
    /// When false, FixedUpdate leaves Rigidbody.useGravity untouched.
    /// </summary>
    bool IsUpdateGravity = true;
    // Use this for initialization

    void Awake()
    {
        mActionStateCallbackDict = new Dictionary<string, NotisfyStruct>();
    }

    void Start () {
        animator = this.gameObject.GetComponent<Animator>();

        capCollider = this.gameObject.GetComponent<CapsuleCollider>();
        if (capCollider != null)
        {
            colliderCenter = capCollider.center;
            colliderHeight = capCollider.height;
        }

        boxCollider = this.gameObject.GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            colliderCenter = boxCollider.center;
            colliderHeight = boxCollider.size.y;
        }

        sphereCollider = this.gameObject.GetComponent<SphereCollider>();
        if (sphereCollider != null)
        {
            colliderCenter = sphereCollider.center;
            colliderHeight = sphereCollider.radius * 2;
        }

        // Loaded here because the NPC check below reads the "Mob_Hide_AI" field for this NPC's id.
        MobTable = new StaticTable("Mob");

        //查找gameobject的renderer, 存在则初始化animation.
        Renderer target_render_ = this.gameObject.GetComponentInChildren<Renderer>();
        if (target_render_ != null&&this.gameObject.tag!="Player")
        {
            // An AnimatorCtrl is attached to the renderer's object only for non-player NPCs whose
            // "Mob_Hide_AI" field reads 0.
            if (this.gameObject.tag == "NPC" && MobTable.ReadField_AsInt("Mob_Hide_AI", this.GetComponent<EntityNPC>().NPCid) == 0)
            {
                AnimatorCtrl atorCtrl = target_render_.gameObject.AddComponent<AnimatorCtrl>();
                atorCtrl.controlAnimator = animator;
            }
        }
        if (this.gameObject.tag=="NPC")
        {
            // NPCs start with their animation nearly frozen until startAction restores speed 1.
            stopAction();
        }
        lastEvent = animator.GetCurrentAnimatorStateInfo(layer).nameHash;
        nextEvent = animator.GetNextAnimatorStateInfo(layer).nameHash;
        layerName = animator.GetLayerName(layer);
        List<string> eventNames = new List<string>() { "jump", "attack", "cast", "range","defense"};

        foreach (var name in eventNames)
        {
            // Hashes the full path such as "Base Layer.jump", so the keys match
            // AnimatorStateInfo.nameHash rather than short names.
            int nameHash = Animator.StringToHash(layerName + "." + name);
            Events[nameHash] = name;
        }   
    }
    /// <summary>
    /// 设置动画速度
    /// </summary>
    public void SetSpeed(float speed) 
    {
        animator.speed = speed;
    }
    //是否已死
    public bool isDead
    {
        get { return misDead; }
        set { misDead = value; }
    }

    /// <summary>
    /// 设置动画状态变量接口, 
    /// </summary>
    /// <param name="stateName"> 动画变量名</param>
    /// <param name="stateValue"> 动画变量值 </param>
    public void SetActionMatcherState(string stateName ,float stateValue)
    {
        // A dead object ignores every parameter write except "IsKnockdown", which is still allowed
        // through; the same gate guards each overload.
        if (isDead && stateName != "IsKnockdown") return;
        animator.SetFloat(stateName, stateValue);
    }
    public void SetActionMatcherState(string stateName, int stateValue)
    {
        if (isDead && stateName != "IsKnockdown") return;
        animator.SetInteger(stateName, stateValue);
    }
    public void SetActionMatcherState(string stateName, bool stateValue)
    {
        if (isDead && stateName != "IsKnockdown") return;
        if (stateValue) lastTime=Time.time;
        animator.SetBool(stateName, stateValue);
    }
    public void SetActionMatcherState(string stateName, Vector3 stateValue)
    {
        if (isDead && stateName != "IsKnockdown") return;
        animator.SetVector(stateName, stateValue);
    }
    /// <summary>
    /// 停止攻击动画
    /// </summary>
    /// <returns></returns>
    public IEnumerator StopATK()
    {
        // Death is checked again after the wait, so a death during the 0.01 s pulse leaves IsReady
        // true instead of clearing it.
        if (isDead) yield break;
        animator.SetBool("IsReady", true);
        yield return new WaitForSeconds(0.01f);
        if (isDead) yield break;
        animator.SetBool("IsReady", false);
    }
    /// <summary>
    /// 玩家跳跃
    /// </summary>
    public void PlayerJump()
    {
        // Starting by string name lets StopCoroutine cancel a jump already in progress, so a
        // repeated call restarts the whole timed sequence.
        StopCoroutine("PlayerJump1");
        StartCoroutine("PlayerJump1");
    }
    public IEnumerator PlayerJump1()
    {
      // The wait is 0.5 s minus the time since the last bool was set true, then clamped to 0.01 s
      // whenever it falls below 1.
      float  _time= (0.5f- (Time.time-lastTime));
      if (_time < 1) _time = 0.01f;
        yield return new WaitForSeconds(_time);
        // Pulses IsReady on and off, then holds IsJump true for one second before clearing it.
        animator.SetBool("IsReady", true);
      yield return new WaitForSeconds(0.01f);
      animator.SetBool("IsReady", false);
      yield return new WaitForSeconds(0.02f);
      animator.SetBool("IsJump", true);
      yield return new WaitForSeconds(1.00f);
      animator.SetBool("IsJump", false);
    }
    /// <summary>
    /// 停止全部动画
    /// </summary>
    public void stopAction() 
    {
        // Slows playback to a crawl rather than setting speed to exactly 0.
        animator.speed = 0.001f;    
    }
    public void startAction() 
    {
        animator.speed = 1;
    }
    /// <summary>
    /// 获取动画变量
    /// </summary>
    public float GetActionStateValue_Float(string stateName)
    {
            return animator.GetFloat(stateName);            
    }
    public bool GetActionStateValue_Bool(string stateName)
    {
        return animator.GetBool(stateName);
    }
    public int GetActionStateValue_Int(string stateName)
    {
        return animator.GetInteger(stateName);
    }
    /// <summary>
    /// 注册动画变量回调
    /// </summary>
    /// <param name="stateName"> 动画变量名</param>
    /// <param name="stateType"> 动画变量类型 </param>
    /// <param name="checker"> 动画变量条件方法 </param>
    /// <param name="callback"> 动画满足条件后的回调方法 </param>
    /// <param name="CBType"> 是否只触发一次回调 </param>
    public void RegisterStateChangeCallback(string stateName, ActionStateType stateType, CheckerFunctor checker,
        NotisfyCallback callback, CallBackType CBType)
    {
        NotisfyStruct notifier = new NotisfyStruct(checker, callback, CBType, stateType);

        // Indexing replaces any earlier callback registered for the same parameter name.
        mActionStateCallbackDict[stateName] = notifier;
    }

    // Update is called once per frame
    /// <summary>
    /// 轮询动画变量回调
    /// </summary>
    void Update ()
    {
        List<string> tempList = new List<string>();
        foreach (var pair in mActionStateCallbackDict)
        {
            // Only parameters currently driven by an animation curve are checked; any other
            // registered entry is skipped this frame and stays registered.
            if (!animator.IsParameterControlledByCurve(pair.Key))
            {
                continue;
            }

            bool isSatisfy = false;

            // The checker receives the value boxed as object, read with the getter that matches
            // the registered type.
            if (pair.Value.stateType == ActionStateType.Bool)
            {
                isSatisfy = pair.Value.checkerFunction(animator.GetBool(pair.Key));
            }
            else if (pair.Value.stateType == ActionStateType.Float)
            {
                isSatisfy = pair.Value.checkerFunction(animator.GetFloat(pair.Key));
            }
            else if (pair.Value.stateType == ActionStateType.Integer)
            {
                isSatisfy = pair.Value.checkerFunction(animator.GetInteger(pair.Key));
            }
            else if (pair.Value.stateType == ActionStateType.Vector)
            {
                isSatisfy = pair.Value.checkerFunction(animator.GetVector(pair.Key));
            }

            if (isSatisfy)
            {
                pair.Value.callbackFunction();
                if (pair.Value.callBackType == CallBackType.ExecuteOnlyOnce)
                {
                    // Once-only keys are collected and removed after the loop, since the
                    // dictionary cannot be changed while it is being enumerated.
                    tempList.Add(pair.Key);
                }
            }
        }
        foreach (var name in tempList)
        {
            mActionStateCallbackDict.Remove(name);
        }
        //设置碰撞体（主要用于动作翻滚时）
        if (capCollider != null)
        {
            float _y = animator.GetFloat("ColliderY");
            float _height = animator.GetFloat("ColliderHeight");
            // Curve values are added to the cached base, not the current shape, so offsets never
            // accumulate; a base height of 2 with ColliderHeight -1 gives height 1.
            capCollider.center = new Vector3(colliderCenter.x, colliderCenter.y + _y, colliderCenter.z);
            capCollider.height = colliderHeight + _height;
        }
        if (boxCollider != null)
        {
            float _y = animator.GetFloat("ColliderY");
            float _height = animator.GetFloat("ColliderHeight");
            boxCollider.center = new Vector3(colliderCenter.x, colliderCenter.y + _y, colliderCenter.z);
            boxCollider.size =new Vector3(boxCollider.size.x,colliderHeight + _height,boxCollider.size.z);
        }
        if (sphereCollider != null)
        {
            float _y = animator.GetFloat("ColliderY");
            float _height = animator.GetFloat("ColliderHeight");
            // A sphere's center moves with ColliderY, but ColliderHeight is read and left unused.
            sphereCollider.center = new Vector3(colliderCenter.x, colliderCenter.y + _y, colliderCenter.z);
        }
    }
    public void setIsUpdateGravity(bool IsUpdate)
    {
        IsUpdateGravity = IsUpdate;
    }
    //刚体跳跃时取消重力
    void FixedUpdate()
    {
        if (this.gameObject.tag == "Player")
        {
            AnimatorStateInfo tempState = animator.GetCurrentAnimatorStateInfo(layer);
            // Leaving a tracked state reports it to Avatar_AI.onAnimatorEnd by its short name.
            if (tempState.nameHash != lastEvent)
            {
                if (Events.ContainsKey(lastEvent))
                {
                    this.gameObject.GetComponent<Avatar_AI>().onAnimatorEnd(Events[lastEvent]);
                }
            }
            AnimatorStateInfo nextState = animator.GetNextAnimatorStateInfo(layer);
            // A change of the next state reports the new next state, if tracked, to
            // Avatar_AI.onAnimatorStart.
            if (nextState.nameHash != nextEvent)
            {
                if (Events.ContainsKey(nextState.nameHash))
                {
                    this.gameObject.GetComponent<Avatar_AI>().onAnimatorStart(Events[nextState.nameHash]);
                }
            }
            lastEvent = tempState.nameHash;
            nextEvent = nextState.nameHash;
        }
        if (!IsUpdateGravity) return;
        // A curve-driven positive ColliderY disables gravity; a curve value of exactly 0, or no
        // curve control, enables it; a curve-driven negative value matches neither branch and
        // leaves gravity as it was.
        if (animator.IsParameterControlledByCurve("ColliderY") == true && animator.GetFloat("ColliderY") > 0)
        {
            this.gameObject.GetComponent<Rigidbody>().useGravity = false;
        }
        else if ((animator.IsParameterControlledByCurve("ColliderY") == true && animator.GetFloat("ColliderY") == 0) ||
                animator.IsParameterControlledByCurve("ColliderY")==false)
        {
            this.gameObject.GetComponent<Rigidbody>().useGravity = true;
        }
    }
}
