/*
 * Forwards this button's click to its parent as OnButtonSellPress.
 */
using UnityEngine;

public class InfoButtonSell : MonoBehaviour {
	
	public InfoButtonSell()
    {
        
    }

	void OnClick()
	{
		this.gameObject.transform.parent.SendMessage("OnButtonSellPress");
	}
}
