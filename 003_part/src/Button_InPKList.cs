/*
 * Forwards a click to the sibling BG object's ButtonClick handler.
 */
using UnityEngine;

public class Button_InPKList : MonoBehaviour
{

	void OnClick()
	{
		transform.parent.FindChild("BG").SendMessage("ButtonClick");
	}
}
