// Stand-in for NGUI 2's TweenColor: tweens the colour of the widget on the object from `from` to `to`.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (mWidget == null)
		{
			mWidget = GetComponent<UIWidget>();
			if (mWidget == null)
			{
				mWidget = GetComponentInChildren<UIWidget>();
			}
		}
		if (mWidget != null)
		{
			mWidget.color = Color.Lerp(from, to, factor);
		}
	}
}
