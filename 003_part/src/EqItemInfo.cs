/*
 * Shows the name and icon of one equipment item, set by UID through SetItemUID, and closes itself
 * when a "SellEqItem" choice event comes back confirmed.
 */
using UnityEngine;

public class EqItemInfo : MonoBehaviour
{	
	private ulong ItemUID = 0;
	// Use this for initialization
	void Start () 
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res,new EventSystemMgr.OnEventCallback(ReceiveChoice));
	}
	
	void OnEnable()
	{
		ItemUID = 0;
	}
	
	void SetItemUID(ulong SlotItemUID)
	{
		Debug.Log("[EqItemInfo] SetItemUID : " + SlotItemUID);
		ItemUID = SlotItemUID;
		SetUIInfo();
	}
	
	int GetItemID()
	{
		CItemData TmpData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(ItemUID);
		// Throws when the UID has no item data, because TmpData is used without a null check.
		return (int)TmpData.Get("ItemID");
	}
	
	void SetUIInfo()
	{
		UILabel[] labels = gameObject.transform.GetComponentsInChildren<UILabel>();
		
		foreach (UILabel lab in labels)
		{
			if (lab.name == "Label_PropsName")
				lab.text = Singleton<ItemMgr>.instance().GetItemName(GetItemID());
			else if (lab.name == "Label_PropsText")
				lab.text = string.Empty;
		}
		
		// The icon is found by a scene-wide name search, not among this object's children.
		GameObject iconObj = GameObject.Find("EqInfoItemIcon");
		iconObj.GetComponent<UISlicedSprite>().spriteName =  Singleton<ItemMgr>.instance().GetItemIcon(GetItemID());
	}
	
	void OnButtonStrengthPress()
	{
		Debug.Log("[EqItemInfo] StrengthItem : " + ItemUID);
	}
	
	void CloseUI()
	{
		NGUITools.SetActive(this.gameObject,false);
	}
	
	/// <summary>
	/// The keyword and choice are read from args[0] and args[1]; the panel closes only for a true
	/// choice on "SellEqItem".
	/// </summary>
	void ReceiveChoice(string eventName,params object[] args)
	{
		if(this == null)
		{
			return;
		}
		Debug.Log("[DEBUG_LOG_Tester] ReceiveChoic");
		string keyWord = (string)args[0];
		bool Choice = (bool)args[1];
		
		if(!Choice)
		{
			Debug.Log("[DEBUG_LOG_Tester] Result is false");
			return;
		}
		
		if(keyWord != "SellEqItem")
		{
			Debug.Log("[DEBUG_LOG_Tester] Not Match KeyWord");
			return;
		}
				
		
		CloseUI();
		
	}
}
