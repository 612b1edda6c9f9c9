using UnityEngine;

/// <summary>
/// Destroys its object once the time given to DestroyCountDown has passed, counted from that call.
/// Until then it does nothing.
/// </summary>
public class Timer_SelfDestroy : MonoBehaviour
{
	private float destroyTime;
	private float createTime;
	private bool isCounting = false;

	public void DestroyCountDown(float fTime_)
	{
		destroyTime = fTime_;
		createTime = Time.time;
		isCounting = true;
	}

	void Update()
	{
		if (isCounting && Time.time > createTime + destroyTime)
		{
			isCounting = false;
			Destroy(this.gameObject);
		}
	}
}
