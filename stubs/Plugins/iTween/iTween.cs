// Stand-in for iTween: tweens added as a component to the target (ValueTo, MoveTo, ShakePosition), driven by Update over `time`.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind
	{
		Value,
		Move,
		Shake,
	}

	Kind mKind;
	Hashtable mArgs;
	float mTime = 1f;
	float mDelay = 0f;
	float mElapsed = 0f;
	string mEase = "easeoutexpo";
	bool mLocal = false;
	bool mRunning = false;
	Vector3 mStart;
	Vector3 mEnd;
	Vector3 mAmount;
	System.Random mRandom;

	// Turns name/value pairs into the argument table the tween calls take.
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	// Moves a value ("from" to "to": Rect, Vector3, Vector2, Color or float) and sends it to the
	// "onupdate" method of "onupdatetarget" (default: target) every frame; the last one is "to".
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Value, args);
	}

	// Moves target to "position" (Vector3 or Transform), in local space when "islocal" is true.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args);
	}

	// Shakes target's position by up to amount, fading out over time, then puts it back.
	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.Shake, Hash("amount", amount, "time", time));
	}

	// A new tween of the same kind on the target replaces the running one.
	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		foreach (iTween old in target.GetComponents<iTween>())
		{
			if (old.mKind == kind && old.enabled)
			{
				old.Stop();
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.mKind = kind;
		tween.mArgs = args;
		if (args.Contains("time"))
		{
			tween.mTime = System.Convert.ToSingle(args["time"]);
		}
		if (args.Contains("delay"))
		{
			tween.mDelay = System.Convert.ToSingle(args["delay"]);
		}
		if (args.Contains("easetype"))
		{
			tween.mEase = args["easetype"].ToString().ToLowerInvariant();
		}
		if (args.Contains("islocal"))
		{
			tween.mLocal = (bool)args["islocal"];
		}
	}

	void Update()
	{
		if (mArgs == null)
		{
			return;
		}
		if (mDelay > 0f)
		{
			mDelay -= Time.deltaTime;
			return;
		}
		if (!mRunning)
		{
			mRunning = true;
			Begin();
		}
		mElapsed += Time.deltaTime;
		bool done = mTime <= 0f || mElapsed >= mTime;
		float percent = done ? 1f : mElapsed / mTime;
		Apply(percent, done);
		if (done)
		{
			// Off before the callback, so a tween it starts does not stop this one again.
			enabled = false;
			Complete();
			Destroy(this);
		}
	}

	void Begin()
	{
		if (mKind == Kind.Move)
		{
			mStart = mLocal ? transform.localPosition : transform.position;
			object pos = mArgs["position"];
			if (pos is Transform)
			{
				mEnd = mLocal ? ((Transform)pos).localPosition : ((Transform)pos).position;
			}
			else
			{
				mEnd = (Vector3)pos;
			}
		}
		else if (mKind == Kind.Shake)
		{
			mStart = transform.position;
			mAmount = (Vector3)mArgs["amount"];
			mRandom = new System.Random();
		}
	}

	void Apply(float percent, bool done)
	{
		if (mKind == Kind.Value)
		{
			object value = done ? mArgs["to"] : Lerp(mArgs["from"], mArgs["to"], Ease(percent));
			string onUpdate = mArgs["onupdate"] as string;
			if (!string.IsNullOrEmpty(onUpdate))
			{
				GameObject receiver = mArgs["onupdatetarget"] as GameObject;
				(receiver != null ? receiver : gameObject).SendMessage(onUpdate, value, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (mKind == Kind.Move)
		{
			Vector3 pos = done ? mEnd : mStart + (mEnd - mStart) * Ease(percent);
			if (mLocal)
			{
				transform.localPosition = pos;
			}
			else
			{
				transform.position = pos;
			}
		}
		else if (mKind == Kind.Shake)
		{
			Vector3 pos = mStart;
			if (!done)
			{
				float fade = 1f - percent;
				pos.x += mAmount.x * fade * Shake();
				pos.y += mAmount.y * fade * Shake();
				pos.z += mAmount.z * fade * Shake();
			}
			transform.position = pos;
		}
	}

	// Ends the tween where it stands (a shake goes back to its start) and removes it.
	void Stop()
	{
		if (mKind == Kind.Shake && mRunning)
		{
			transform.position = mStart;
		}
		enabled = false;
		Destroy(this);
	}

	void Complete()
	{
		string onComplete = mArgs["oncomplete"] as string;
		if (string.IsNullOrEmpty(onComplete))
		{
			return;
		}
		GameObject receiver = mArgs["oncompletetarget"] as GameObject;
		if (receiver == null)
		{
			receiver = gameObject;
		}
		receiver.SendMessage(onComplete, mArgs["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}

	float Shake()
	{
		return (float)(mRandom.NextDouble() * 2.0 - 1.0);
	}

	float Ease(float t)
	{
		switch (mEase)
		{
			case "linear":
				return t;
			case "easeinoutback":
				{
					float s = 1.70158f * 1.525f;
					t *= 2f;
					if (t < 1f)
					{
						return 0.5f * (t * t * ((s + 1f) * t - s));
					}
					t -= 2f;
					return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
				}
			case "easeoutexpo":
				return 1f - (float)System.Math.Pow(2.0, -10.0 * t);
			default:
				return t;
		}
	}

	static object Lerp(object from, object to, float t)
	{
		if (from is Rect)
		{
			Rect a = (Rect)from;
			Rect b = (Rect)to;
			return new Rect(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.width + (b.width - a.width) * t, a.height + (b.height - a.height) * t);
		}
		if (from is Vector3)
		{
			Vector3 a = (Vector3)from;
			return a + ((Vector3)to - a) * t;
		}
		if (from is Vector2)
		{
			Vector2 a = (Vector2)from;
			return a + ((Vector2)to - a) * t;
		}
		if (from is Color)
		{
			Color a = (Color)from;
			Color b = (Color)to;
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		float f = System.Convert.ToSingle(from);
		return f + (System.Convert.ToSingle(to) - f) * t;
	}
}
