/*
 * Acts as a tab button for the arena lists. A click stores its Arena_ListType globally, shows
 * OpenObj, tells that panel's grid to rebuild, hides the other three panels and the new marker,
 * and scrolls back to the top. The new marker follows NewTipMgr flags at startup and after every
 * achievement completion event.
 */
using UnityEngine;

public class Button_PKSwitch : MonoBehaviour
{
	public GameObject OpenObj;
	public GameObject CloseObj1;
	public GameObject CloseObj2;
	public GameObject CloseObj3;
	public GameObject NewObj;
	public string Arena_ListType;

	void OnDestroy()
	{
		OpenObj = null;
		CloseObj1 = null;
		CloseObj2 = null;
		CloseObj3 = null;
		NewObj = null;
	}
	void Awake()
	{
		// The Challenger tab sends itself a click at startup, which makes it the default list.
		if (Arena_ListType == "Challenger")
			GetComponent<ImageButtonDisable>().SendMessage("OnClick");
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_GetAchievementComplete, this.CheckNewEvent);
		CheckNew();
	}
	void OnClick()
	{
		ProcessingInfo.instance.Arena_ListType = Arena_ListType;
		OpenObj.SetActive(true);
		OpenObj.SetActive(true);
		// Arena_ListType is stored first because the grid reads it while rebuilding.
		OpenObj.transform.GetComponentInChildren<UIGrid>().SendMessage("UpdateData");
		CloseObj1.SetActive(false);
		CloseObj2.SetActive(false);
		CloseObj3.SetActive(false);
		if (NewObj != null)
			NewObj.SetActive(false);
		OpenObj.GetComponentInChildren<UIDraggablePanel>().verticalScrollBar.scrollValue = 0;
	}
	void CheckNewEvent(string eventName, params object[] args)
	{
		CheckNew();
	}
	void CheckNew()
	{
		if (Arena_ListType == "Everday" && NewObj != null)
			NewObj.SetActive(Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.AchieveApear2));
		else if (Arena_ListType == "Challenge" && NewObj != null)
			NewObj.SetActive(Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.AchieveApear3));
		else if (Arena_ListType == "Revenge" && Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.RevengeMail))
			NewObj.SetActive(true);
	}
}
