// Stand-in for NGUI 2's NGUITools: helpers for activating objects, adding widgets and playing UI sounds.
using UnityEngine;

public static class NGUITools
{
	static AudioSource mSource;

	// Turns the object on or off. Turning on also turns on its children when none of them is on,
	// so a hierarchy switched off piece by piece comes back whole.
	public static void SetActive(GameObject go, bool state)
	{
		if (state)
		{
			Activate(go.transform);
		}
		else
		{
			go.SetActive(false);
		}
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; ++i)
		{
			if (t.GetChild(i).gameObject.activeSelf)
			{
				return;
			}
		}
		for (int i = 0; i < t.childCount; ++i)
		{
			Activate(t.GetChild(i));
		}
	}

	// Adds a new child object under go carrying a widget of type T, drawn above go's other widgets.
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = 0;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>())
		{
			depth = System.Math.Max(depth, w.depth + 1);
		}
		GameObject child = new GameObject(typeof(T).Name.StartsWith("UI") ? typeof(T).Name.Substring(2) : typeof(T).Name);
		Transform t = child.transform;
		t.parent = go.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		child.layer = go.layer;
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}

	public static AudioSource PlaySound(AudioClip clip)
	{
		return PlaySound(clip, 1f, 1f);
	}

	// Plays the clip on one shared UI audio source that lives across scenes.
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		if (clip == null)
		{
			return null;
		}
		if (mSource == null)
		{
			GameObject go = new GameObject("NGUI Sound");
			Object.DontDestroyOnLoad(go);
			mSource = go.AddComponent<AudioSource>();
		}
		mSource.clip = clip;
		mSource.volume = volume;
		mSource.pitch = pitch;
		mSource.Play();
		return mSource;
	}
}
