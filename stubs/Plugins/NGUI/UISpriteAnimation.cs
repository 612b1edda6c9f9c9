// Stand-in for NGUI 2's UISpriteAnimation: steps the sprite on its object through the atlas sprites named namePrefix*.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cycles the sprite through the atlas sprites named namePrefix*, sorted ordinally; unlike NGUI,
/// which moves at most one frame per update, one long update here skips ahead several frames.
/// </summary>
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public string namePrefix = "";
	public bool loop = true;

	UISprite mSprite;
	List<string> mFrames = new List<string>();
	float mDelta = 0f;
	int mIndex = 0;
	bool mActive = true;

	public bool isPlaying
	{
		get { return enabled && mActive; }
	}

	void Start()
	{
		RebuildFrames();
	}

	void Update()
	{
		if (!mActive || mFrames.Count < 2 || framesPerSecond <= 0)
		{
			return;
		}
		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (mDelta >= rate)
		{
			mDelta -= rate;
			if (++mIndex >= mFrames.Count)
			{
				if (!loop)
				{
					mIndex = mFrames.Count - 1;
					mActive = false;
					break;
				}
				mIndex = 0;
			}
		}
		mSprite.spriteName = mFrames[mIndex];
	}

	// Starts the animation again from its first frame.
	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		RebuildFrames();
		if (mSprite != null && mFrames.Count > 0)
		{
			mSprite.spriteName = mFrames[0];
		}
	}

	void RebuildFrames()
	{
		mSprite = GetComponent<UISprite>();
		mFrames = new List<string>();
		if (mSprite == null || mSprite.atlas == null)
		{
			return;
		}
		foreach (string name in mSprite.atlas.spriteList)
		{
			if (string.IsNullOrEmpty(namePrefix) || name.StartsWith(namePrefix, System.StringComparison.Ordinal))
			{
				mFrames.Add(name);
			}
		}
		mFrames.Sort(System.StringComparer.Ordinal);
	}
}
