// Stand-in for NGUI 2's UIInput: an editable text field shown by its label; Submit sends the text to eventReceiver.functionName.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			if (label != null)
			{
				label.text = mText;
			}
		}
	}

	// What the return key does: hands the typed text to the receiver.
	public void Submit()
	{
		GameObject target = eventReceiver != null ? eventReceiver : gameObject;
		target.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}
