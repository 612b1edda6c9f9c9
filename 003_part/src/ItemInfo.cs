/*
 * Shows the name and icon of an inventory item picked by its unique ID, and hides the panel when a
 * yes answer to a "SellItem" choice dialog arrives. SetItemUID stores the ID and fills the labels
 * and icon, while Start registers for choice results.
 */
using UnityEngine;
public class ItemInfo : MonoBehaviour {

	private ulong ItemUID = 0;
	
	// Use this for initialization
	void Start () {
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res, ReceiveChoice);
	}

	void OnEnable() {
		// Each enable clears the stored ID, so SetItemUID must be called again after the panel is
		// shown.
		ItemUID = 0;
	}
	
	void SetItemUID(ulong SlotItemUID) {
		ItemUID = SlotItemUID;
		SetUIInfo();
	}

	int GetItemID() {
		CItemData itemData = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(ItemUID);
		return (int)(itemData.Get("ItemID"));
	}
	
	void SetUIInfo() {
		UILabel [] LabelList = gameObject.transform.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in LabelList) {
			switch(label.name) {
			case "Label_PropsName" :
				label.text = Singleton<ItemMgr>.instance().GetItemName(GetItemID());
				break;
				
			case "Label_PropsText" :
				// The description label is always emptied; only the name is filled.
				label.text = string.Empty;
				break;
			}
		}
		
		GameObject.Find("ItemInfoItemIcon").GetComponent<UISlicedSprite>().spriteName = Singleton<ItemMgr>.instance().GetItemIcon(GetItemID());
	}
	
	void CloseUI() {
		NGUITools.SetActive(gameObject, false);
	}
	
	void ReceiveChoice(string eventName, object[] args) {
		// The listener outlives this panel, so ignore results once it is destroyed.
		if(this == null) {
			return;
		}
		string strFunctionName = (string)args[0];
		//沒按下的話
		bool bCheck = (bool)args[1];
		if(bCheck == false) {
			return;
		}
		
		// Every choice dialog reports through the same event, so only the sell confirmation closes
		// this panel.
		if(strFunctionName != "SellItem") {
			return;
		}
		
		CloseUI();
	}
}
