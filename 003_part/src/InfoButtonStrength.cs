/*
 * Forwards a click on this button to its parent as OnButtonStrengthPress.
 */
using UnityEngine;

public class InfoButtonStrength : MonoBehaviour {
	// Use this for initialization
	public InfoButtonStrength()
    {
        
    }

	void OnClick()
	{
		this.gameObject.transform.parent.SendMessage("OnButtonStrengthPress");
	}
}
