// Stand-in for NGUI 2's UIFilledSprite: a UISprite drawn only up to fillAmount (0..1), used for bars.
using UnityEngine;

public class UIFilledSprite : UISprite
{
	float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = System.Math.Clamp(value, 0f, 1f); }
	}
}
