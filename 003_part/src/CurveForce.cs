/*
 * Drives a Rigidbody through its ConstantForce component. Each physics step sets the force on each
 * axis to that axis's curve, sampled at scaled elapsed time, times a per-axis multiplier, and
 * until the first collision turns the object from the initial look direction toward its velocity.
 * Init restores the multiplier saved in Awake and reruns Start, so the object can be relaunched.
 */
using UnityEngine;

/// <summary>
/// æ²çº¿éåçå¼æ²çº¿åçº¿æ§åï¼éåéæ¹åï¼å¦XæY
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(ConstantForce))]
public class CurveForce : MonoBehaviour
{
    //ä»ç©å¾æåºåæçæåä½ç½®ï¼ä»ç©å¿é¡»æé«æ¥±ä¿æçé¤äºéåä¹å¤çå¶ä»åéï¼åä»ç©éåº¦æ¹åè¾ä¸ºç¨³å®
    //å³ï¼ä¸ä¸è½æé æ¥åæ§ç AddForceï¼AddTorqueå¨CurveForceä¸ä½¿ç¨
    public Vector3 initialLookAtVector;
    public AnimationCurve forceCurve;
    public bool splitForce;
    /// <summary>
    /// Read only when splitForce is set. Both split curves must then be assigned, since FixedUpdate
    /// evaluates every entry of constForceCurve.
    /// </summary>
    public AnimationCurve splitForceCurveY = null;
    public AnimationCurve splitForceCurveZ = null;
    public AnimationCurve[] constForceCurve;
    /// <summary>
    /// 0 --> x
    /// 1 --> y
    /// 2 --> z
    /// </summary>
    public Vector3 bonusMultifier;
    private Vector3 mInitBonusMultifier = new Vector3();
    public float RandomXPercent = 0f;
    public float RandomYPercent = 0f;
    public float RandomZPercent = 0f;
    public bool stopWhenCollision;

    public float timeFactor = 1f;
    public bool enableLookAt = true;
    /// <summary>
    /// å®é æ¶é´
    /// </summary>
    float rawGametime = 0;
    /// <summary>
    /// æ¹åæ¶é´
    /// </summary>
    float gametime = 0f;
    bool bHadCollided = false;

    public Vector3 InitBonusMultifier
    {
        get
        {
            return mInitBonusMultifier;
        }
        set
        {
            mInitBonusMultifier = value;
        }
    }

    void Awake()
    {
        mInitBonusMultifier.x = bonusMultifier.x;
        mInitBonusMultifier.y = bonusMultifier.y;
        mInitBonusMultifier.z = bonusMultifier.z;
    }

    // Use this for initialization
	void Start () {
        rawGametime = 0;
        gametime = 0f;
        bHadCollided = false;
        if (splitForce)
        {
            constForceCurve = new AnimationCurve[] { forceCurve, splitForceCurveY, splitForceCurveZ };
        }
        else
        {
            constForceCurve = new AnimationCurve[] { forceCurve, forceCurve, forceCurve };
        }
        // Each axis is rerolled within plus or minus its percent of the base value. For example, x
        // = 10 with RandomXPercent 0.2 gives seedX = 2 and a new x between 8 and 12, and a percent
        // of 0 leaves the axis unchanged.
        float seedX = bonusMultifier.x * RandomXPercent;
        float seedY = bonusMultifier.y * RandomYPercent;
        float seedZ = bonusMultifier.z * RandomZPercent;
        bonusMultifier = new Vector3(Random.Range(bonusMultifier.x - seedX, bonusMultifier.x + seedX),
            Random.Range(bonusMultifier.y - seedY, bonusMultifier.y + seedY),
            Random.Range(bonusMultifier.z - seedZ, bonusMultifier.z + seedZ));

        transform.LookAt(initialLookAtVector);
	}
	
	// Update is called once per frame
	void FixedUpdate () {
        if (!bHadCollided && enableLookAt)
        {
            // The Lerp factor is raw seconds elapsed, and Lerp clamps it to 1. The aim therefore
            // blends from the initial direction to the velocity over the first second, and at 0.5
            // s points halfway between the two offsets.
            transform.LookAt(Vector3.Lerp(transform.position + initialLookAtVector, transform.position + rigidbody.velocity, rawGametime));
        }

        if (stopWhenCollision && bHadCollided)
        {
            constantForce.force = Vector3.zero;
        }
        else
        {
            constantForce.force = new Vector3(constForceCurve[0].Evaluate(gametime) * bonusMultifier.x,
                constForceCurve[1].Evaluate(gametime) * bonusMultifier.y,
                constForceCurve[2].Evaluate(gametime) * bonusMultifier.z);
        }

        rawGametime += Time.deltaTime;
        // gametime is updated after the force is set, so each step evaluates the curves at the
        // previous step's time. Inside FixedUpdate, Time.deltaTime is the fixed step length.
        gametime = rawGametime * timeFactor;
	}
    #region åºå¼ reseté

    //åæ»
    void OnCollisionEnter(Collision collision)
    {
        // Stays set until Init reruns Start. While set, steering stops, and with stopWhenCollision
        // the force is zeroed.
        bHadCollided = true;
    }

    /// <summary>
    /// æ¹åéæ¶é´ä½åºå
    /// </summary>
    public void Init()
    {
            // Restarts timers and rerolls the multiplier from the saved initial value.
            bonusMultifier = mInitBonusMultifier;
            Start();
    }

    #endregion
}
