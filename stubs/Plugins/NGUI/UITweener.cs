// Stand-in for NGUI 2's UITweener: the base of the tweens; moves a factor 0..1 over duration and reports the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool steeperCurves = false;
	public int tweenGroup = 0;
	public float delay = 0f;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;

	bool mStarted = false;
	float mDelayLeft = 0f;
	float mDirection = 1f;
	float mFactor = 0f;

	// Runs while enabled: waits out delay after (re)start, then moves the factor by
	// deltaTime / duration. Style.Once stops at the end, switches itself off and sends
	// callWhenFinished(this) to eventReceiver; Loop starts over; PingPong turns round.
	void Update()
	{
		float delta = Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			return;
		}
		mFactor += mDirection * (duration > 0f ? 1f / duration : 1000f) * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f)
			{
				mFactor -= (float)System.Math.Floor(mFactor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - (float)System.Math.Floor(mFactor));
				mDirection = -1f;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= (float)System.Math.Floor(mFactor);
				mDirection = 1f;
			}
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = System.Math.Clamp(mFactor, 0f, 1f);
			Sample(mFactor, true);
			// Switched off first, so the receiver may start it again.
			if ((mFactor == 1f && mDirection > 0f) || (mFactor == 0f && mDirection < 0f))
			{
				enabled = false;
			}
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	// Plays towards `to` (forward) or back towards `from`, from where the tween is now.
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// Puts the tween back at its start (`from` when playing forward), with the delay to wait again.
	public void Reset()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	// Restarts the tween of type T on go (adding it if missing) as a single forward run of duration.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.enabled = true;
		return comp;
	}

	protected void Sample(float factor, bool isFinished)
	{
		float val = factor;
		if (method == Method.EaseIn)
		{
			val = 1f - (float)System.Math.Sin(0.5 * System.Math.PI * (1f - val));
			if (steeperCurves)
			{
				val *= val;
			}
		}
		else if (method == Method.EaseOut)
		{
			val = (float)System.Math.Sin(0.5 * System.Math.PI * val);
			if (steeperCurves)
			{
				val = 1f - val;
				val = 1f - val * val;
			}
		}
		else if (method == Method.EaseInOut)
		{
			val = val - (float)(System.Math.Sin(val * 2.0 * System.Math.PI) / (2.0 * System.Math.PI));
			if (steeperCurves)
			{
				val = val * 2f - 1f;
				float sign = System.Math.Sign(val);
				val = 1f - System.Math.Abs(val);
				val = 1f - val * val;
				val = sign * val * 0.5f + 0.5f;
			}
		}
		else if (method == Method.BounceIn)
		{
			val = 1f - Bounce(1f - val);
		}
		else if (method == Method.BounceOut)
		{
			val = Bounce(val);
		}
		OnUpdate(val, isFinished);
	}

	static float Bounce(float val)
	{
		if (val < 0.363636f)
		{
			return 7.5625f * val * val;
		}
		if (val < 0.727272f)
		{
			val -= 0.545454f;
			return 7.5625f * val * val + 0.75f;
		}
		if (val < 0.909090f)
		{
			val -= 0.818181f;
			return 7.5625f * val * val + 0.9375f;
		}
		val -= 0.9545454f;
		return 7.5625f * val * val + 0.984375f;
	}

	// Applies the eased factor (0 = from, 1 = to) to what the tween drives.
	protected abstract void OnUpdate(float factor, bool isFinished);
}
