// Stand-in for NGUI 2's UIImageButton: swaps its target sprite between normal, hover and pressed on OnHover/OnPress.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	void Awake()
	{
		if (target == null)
		{
			target = GetComponentInChildren<UISprite>();
		}
	}

	void OnEnable()
	{
		SetSprite(normalSprite);
	}

	void OnHover(bool isOver)
	{
		if (enabled)
		{
			SetSprite(isOver ? hoverSprite : normalSprite);
		}
	}

	void OnPress(bool pressed)
	{
		if (enabled)
		{
			SetSprite(pressed ? pressedSprite : normalSprite);
		}
	}

	void SetSprite(string spriteName)
	{
		if (target != null && !string.IsNullOrEmpty(spriteName))
		{
			target.spriteName = spriteName;
		}
	}
}
