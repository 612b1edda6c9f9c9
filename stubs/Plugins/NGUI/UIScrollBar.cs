// Stand-in for NGUI 2's UIScrollBar: scroll position and bar size, each 0..1.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	float mScroll = 0f;
	float mSize = 1f;

	public float scrollValue
	{
		get { return mScroll; }
		set { mScroll = System.Math.Clamp(value, 0f, 1f); }
	}

	public float barSize
	{
		get { return mSize; }
		set { mSize = System.Math.Clamp(value, 0f, 1f); }
	}
}
