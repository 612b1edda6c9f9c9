using UnityEngine;

/// <summary>
/// Long press on a pet icon opens the pet's info page (PetInfo_Page listens for
/// Event_Open_SkillPage and reads ProcessingInfo.PetUID). UID is the pet's UID, or -ListIndex for a
/// friend's pet. A plain click is handed to the card the icon sits on.
/// </summary>
public class PetIconPress : MonoBehaviour
{
	public int UID;

	private bool Press = false;
	private bool ShowPage = false;
	private float Timer = 0;

	void OnPress(bool isDown)
	{
		if (isDown)
		{
			// UID 0 is an empty slot and opens nothing.
			if (UID != 0)
			{
				Timer = 0;
				Press = true;
			}
		}
		else
		{
			Press = false;
		}
	}

	/// <summary>
	/// Dragging cancels the press, so scrolling never opens the page.
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		Press = false;
	}

	void OnClick()
	{
		// The click that ends a long press is swallowed.
		if (ShowPage)
		{
			ShowPage = false;
			return;
		}
		if (transform.parent != null)
		{
			transform.parent.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Update()
	{
		if (Press)
		{
			Timer += Time.deltaTime;
			if (Timer >= Const.PressTime)
			{
				Press = false;
				ShowPage = true;
				ProcessingInfo.instance.PetUID = UID;
				Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Open_SkillPage);
			}
		}
	}
}
