// Stand-in for NGUI 2's TweenTransform: moves the object from the `from` transform's pose to the `to` transform's pose.
using UnityEngine;

public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (from == null || to == null)
		{
			return;
		}
		transform.position = from.position * (1f - factor) + to.position * factor;
		transform.localScale = from.localScale * (1f - factor) + to.localScale * factor;
		transform.rotation = Quaternion.Slerp(from.rotation, to.rotation, factor);
	}
}
