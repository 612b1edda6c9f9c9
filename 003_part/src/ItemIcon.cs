/*
 * Holds an item ID and count; SetItemNum shows the count on the label, or a blank for counts below
 * 1.
 */
using UnityEngine;

public class ItemIcon {
	
	public int ItemID;
	int ItemNum;
	
	public UILabel ItemNum_UI;
	public UISlicedSprite Icon_UI;
	
	void OnDestroy()
	{
		ItemNum_UI = null;
		Icon_UI = null;
	}
	
	public void SetItemNum(int Number)
	{
		ItemNum = Number;
		if(ItemNum_UI != null)
		{
			if(ItemNum < 1)
				ItemNum_UI.text = string.Empty;
			else
			{
				ItemNum_UI.text = ItemNum.ToString();
			}
		}
	}
	
	public void SetItemID(int ID)
	{
		ItemID = ID;	
	}
}
