/*
 * Moves the object straight at a target each frame, speeding up linearly over time. Its heading is
 * tilted up or down by a curve sampled at the fraction of the starting distance already travelled,
 * and it stops advancing within 0.5 units. Physics does not move it: Start makes the Rigidbody
 * kinematic, and motion is done with Translate.
 */
using UnityEngine;

/// <summary>
/// ç§»å¨è½¨è¿¹ä¸¤ç§è¡¨ç°å½¢å¼ï¼æ¢ç®åä»è´§åæ¶é´åæ°ï¼
/// 1.ä»èµ·ç¹åç»ç¹ï¼éåº¦ = åé
/// 2.åç§»é æ¶é´åæ°åå· éåº¦ = åé + åéåº¦*(å®é æ¶é´/æ»å½¢å¼æ¶é´)
/// ï¼å½¢å¼æ¶é´ï¼Pathlength / runSpeedï¼ï¼
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class TracingObject : MonoBehaviour
{
    public Transform target;
    public float startVelocity;
    public float acceleration;
    public AnimationCurve yOffsetCurve;

    /// <summary>
    /// æ¶é´
    /// </summary>
    float gametime;
    /// <summary>
    /// å¯¹è±¡æ»è¡ç¨
    /// </summary>
    float runLength;
    /// <summary>
    /// æ»è·ç¦»
    /// </summary>
    float distance;
    Vector3 lastPos;
    Transform targetHP;

	// Use this for initialization
	public void Start () {
        Vector3 targetPos = new Vector3();
        // Unless the target is tagged "AIObject", its SkillCommend "HP_chest" entry is aimed at
        // instead of its pivot.
        if (target.tag != "AIObject")
            targetHP = target.GetComponent<SkillCommend>().hpMap["HP_chest"];
        gametime = 0;
        lastPos = gameObject.transform.position;
        if (targetHP == null)
        {
            targetPos = target.transform.position;
        }
        else
        {
            targetPos = targetHP.position;
        }
        // Measured once here, so runLength / distance passes 1 if the path curves or the target
        // moves away.
        distance = (gameObject.transform.position - targetPos).magnitude;
        runLength = 0;
        rigidbody.isKinematic = true;
	}
	
	// Update is called once per frame
	void Update () {
        if (target == null)
            return;
        Vector3 targetPos = new Vector3();
        if (targetHP == null)
        {
            targetPos = target.transform.position;
        }
        else
        {
            targetPos = targetHP.position;
        }
        if ((transform.position - targetPos).magnitude > 0.5f)
        {
            float yOffset = GetYOffset();
            // Speed grows with elapsed time. For example, startVelocity 2 and acceleration 4 give
            // 6 units per second after one second.
            float speed = startVelocity + acceleration * gametime;
            Vector3 direction = (targetPos - transform.position).normalized;
            // yOffset tilts the aim. With a horizontal direction (1, 0, 0) and yOffset 1, the
            // object looks along (1, 1, 0), 45 degrees up, and Translate then moves along that
            // local forward.
            transform.LookAt(transform.position + direction + yOffset * new Vector3(0, 1f, 0));   
            transform.Translate(Vector3.forward * speed * Time.deltaTime);
        }

        gametime += Time.deltaTime;
        runLength += (transform.position - lastPos).magnitude;
        lastPos = transform.position;
	}

    private float GetYOffset()
    {
        if (yOffsetCurve == null)
        {
            return 0;
        }
        return yOffsetCurve.Evaluate(runLength / distance);
    }
}
