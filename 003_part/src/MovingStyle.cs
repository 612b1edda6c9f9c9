/*
 * Bundles UITweener tween settings into one value: duration, easing method, play style,
 * steeper-curve flag and a group number. The constructor sets all five.
 */
using UnityEngine;

public struct MovingStyle
{
	public float tweenDuration;
	public UITweener.Method tweenMethod;
	public UITweener.Style tweenStyle;
	public bool tweenSteeperCurve;
    public int tweenGroup;

	public MovingStyle(float duration, UITweener.Method method, UITweener.Style style, bool steeperCurve, int groupID)
	{
		tweenDuration = duration;
		tweenMethod = method;
		tweenStyle = style;
		tweenSteeperCurve = steeperCurve;
		tweenGroup = groupID;
	}
}
