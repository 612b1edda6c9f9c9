/*
 * On click, passes this icon's UID to CompositePage unless ItemPress is showing its box.
 */
using UnityEngine;

public class ItemClick : MonoBehaviour {
	
	void OnClick()
	{
		ItemPress pressObj = GetComponent<ItemPress>();
		if(pressObj != null && !pressObj.ShowBox)
			CompositePage.instance.SetUsedItem(GetComponent<ItemIconUnit>().UID);
	}
}
