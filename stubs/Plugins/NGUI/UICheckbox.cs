// Stand-in for NGUI 2's UICheckbox: a toggle flipped by OnClick that reports its state to eventReceiver.functionName.
using UnityEngine;

/// <summary>
/// Toggled by OnClick; a changed isChecked sets checkSprite's alpha and messages eventReceiver,
/// while Start sets it silently.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public UISprite checkSprite;
	public bool startsChecked = true;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked = true;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value)
			{
				return;
			}
			mChecked = value;
			ShowState();
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void Start()
	{
		mChecked = startsChecked;
		ShowState();
	}

	void OnClick()
	{
		if (enabled)
		{
			isChecked = !isChecked;
		}
	}

	void ShowState()
	{
		if (checkSprite != null)
		{
			checkSprite.alpha = mChecked ? 1f : 0f;
		}
	}
}
