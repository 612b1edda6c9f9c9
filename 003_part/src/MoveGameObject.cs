/*
 * MoveOut slides this object from ShowPosition to EndPosition with iTween. A timed lock set in
 * DoMovingLock blocks further moves until DoMovingUnLock clears it.
 */
using UnityEngine;

public class MoveGameObject : MonoBehaviour {
	public static Vector3 StartPosition = new Vector3( -0.5f, 0, -10 );
	public static Vector3 EndPosition	= new Vector3( 1000, 0, -1 );	
	public static Vector3 ShowPosition	= new Vector3( 0, 0, -1 );

    private bool IsMoving = false;

    private float MoveTime = 0.25f;
    /// <summary>
    /// The lock is released after DelayTime, so it has to outlast the 0.25-second tween to stop a
    /// new move starting mid-slide.
    /// </summary>
    private float DelayTime = 0.28f; // DelayTime should bigger than MoveTime

	private void MoveIn()
	{
        if(IsMoving)
            return;
	}

    private void MoveOut()
	{
        if (IsMoving)
            return;

        gameObject.transform.localPosition = ShowPosition;
        iTween.MoveTo(gameObject, iTween.Hash("position", EndPosition, "islocal", true, "time", MoveTime));
        DoMovingLock();
	}

    private void DoMovingLock()
    {
        if(IsMoving)
            return;
        IsMoving = true;
        Invoke("DoMovingUnLock", DelayTime);
    }

    private void DoMovingUnLock()
    {
        IsMoving = false;
    }
}
