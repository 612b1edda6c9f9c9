/*
 * Starts a capsule draw of HappyRotateType for RotateTime spins, first offering special tickets
 * from the backpack. OnClick builds a queue of the prioritized ticket IDs the player holds, and
 * GetSpecialTicketList picks one to offer. A confirmed choice sends the draw request with that
 * ticket and tells the parent to start rotating; a declined choice offers the next ticket. With no
 * ticket held, the draw is sent at once with ticket ID 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UseHappyRotate : MonoBehaviour {
	public string HappyRotateType = string.Empty;
	public int RotateTime = 1;

	Queue<int> TicketQueue = new Queue<int>();
	Dictionary<int, List<ulong>> TicketCountMap = new Dictionary<int, List<ulong>>();
	int EventChoiceResID = 0;
	// Use this for initialization
	void Start () {
		SetExchangeItemID();
		RegisterEvent();
	}

	void OnDestroy()
	{
		Singleton<EventSystemMgr>.instance().CancelEvent(EventChoiceResID);
	}

	void OnDisable()
	{
		TicketQueue.Clear();
		TicketCountMap.Clear();
	}

	public void RegisterEvent()
	{
		EventChoiceResID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res,ChkUseItemDone);
	}

	void SetExchangeItemID()
	{

	}

	public void ChkUseItemDone(string strEventName_, params object[] Args_)
	{
		string strwhom = (string)Args_[0];
		bool bIsOK = (bool)Args_[1];
		int TicketItemID = 0;
		if(!this.gameObject.activeInHierarchy)
		{
			return;
		}

		if(strwhom == "ChkUseRotateItem")
		{
			object[] param = (object[])Args_[2];
			// Only the button whose type and count match acts; param[2] to param[4] follow the
			// order in which AskPlayerUseTicket passes type, count and ticket ID.
			if(HappyRotateType != (string)param[2] || RotateTime != (int)param[3])
			{
				return;
			}

			if(!bIsOK)
			{
				// After a refusal the next queued ticket is offered; with none left, nothing is
				// sent.
				if(TicketQueue.Count > 0)
				{
					List<ulong> Items = GetSpecialTicketList(out TicketItemID);
					AskPlayerUseTicket(Items, TicketItemID);
				}
				return;
			}

			TicketItemID = (int)param[4];

			Singleton<PataponNetwork>.instance().Net_UseHappyRotate(HappyRotateType, RotateTime, TicketItemID);
			transform.parent.SendMessage("FunctionUpward", (object)"StartRotate");
		}
	}

	public void OnClick()
	{
		if(!this.gameObject.activeInHierarchy)
		{
			return;
		}

		// Collections are rebuilt on each click, and tickets with no items in the backpack are
		// left out.
		TicketQueue = new Queue<int>();
		TicketCountMap = new Dictionary<int, List<ulong>>();

		int TicketItemID = 0;
		List<int> PriorityTicketID = Singleton<RotateTicketMgr>.instance().GetSpaecialTicketList(HappyRotateType);
		foreach(int ticketid  in PriorityTicketID)
		{
			List<ulong> UIDItemList = Singleton<BackpackMgr>.instance().GetItemBackpackListByItemID(ticketid);
			if(UIDItemList.Count <= 0)
			{
				continue;
			}
			TicketQueue.Enqueue(ticketid);
			TicketCountMap.Add(ticketid, UIDItemList);
		}

		List<ulong> uIDItems = GetSpecialTicketList(out TicketItemID);
		AskPlayerUseTicket(uIDItems, TicketItemID);
	}

	List<ulong> GetSpecialTicketList(out int TicketItemID)
	{
		List<ulong> listItemUID = new List<ulong>();
		TicketItemID = 0;
		// Skips tickets with fewer than RotateTime items while others remain, but returns the last
		// one whatever its count. With A holding 1 and B holding 5 for 3 spins, A is skipped and B
		// returned. An empty queue gives an empty list and ID 0.
		while(TicketQueue.Count > 0)
		{
			TicketItemID = TicketQueue.Dequeue();
			listItemUID = TicketCountMap[TicketItemID];
			if(TicketQueue.Count > 0 && listItemUID.Count >= RotateTime)
			{
				break;
			}
		}
		return listItemUID;
	}

	void AskPlayerUseTicket(List<ulong> listItemUID, int TicketID)
	{
		string strMsg = string.Empty;
		if(listItemUID.Count > 0)
		{
			// 數量不足
			if(listItemUID.Count < RotateTime)
			{
				// Too few tickets only shows a message with the ticket name, the count held and
				// the count needed; no draw is sent.
				strMsg = string.Format(StringMap.instance().Get("Rotate_Use_Item_Not_Enough"),
				                                         Singleton<ItemMgr>.instance().GetItemName(TicketID), 
				                                         listItemUID.Count, RotateTime);
			}
			else
			{
				strMsg = string.Format(StringMap.instance().Get("Rotate_Use_Item") ,
				                                         Singleton<ItemMgr>.instance().GetItemName(TicketID), 
				                                         RotateTime);
				// The dialog is tagged ChkUseRotateItem, which is the tag ChkUseItemDone checks
				// for.
				Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, strMsg, "ChkUseRotateItem", HappyRotateType, RotateTime, TicketID);
				return;
			}
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, strMsg);
		}
		else
		{
			Singleton<PataponNetwork>.instance().Net_UseHappyRotate(HappyRotateType, RotateTime, 0);
			transform.parent.SendMessage("FunctionUpward", (object)"StartRotate");
		}
	}
}
