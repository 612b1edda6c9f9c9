/*
 * Shows GM bulletins one at a time from a queue of bulletin types passed in by an event, moving on
 * when "NextBulletin" is clicked and stopping on a close event. Each type has a BulletinData in
 * PlayerInfo.dictTittleMap with its title and the time it was last shown, and a type shown within
 * the configured BulletinTimeStamp seconds is skipped. GetNextType dequeues past types with no
 * message text, SetGMMessage applies the cooldown and builds the text, and SetUIInfo fills the
 * labels and resizes the scroll collider. Picture bulletins instead open PictureBulletinUI with
 * the ';'-separated parts of message 99.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletinData
{
	public System.DateTime TimeStamp; //看上次播放訊息的時間
	public string Tittle = string.Empty; //公佈欄標題

	public BulletinData(string NewTittle)
	{
		Tittle = NewTittle;
		TimeStamp = new System.DateTime();
	}

	public bool ChkTimeStamp()
	{
		//首次開啟，尚未播放過
		if (TimeStamp == default(System.DateTime))		return true;

		// Elapsed seconds are rounded to int; example: with BulletinTimeStamp 300, a bulletin
		// shown 120 s ago returns false and one shown 301 s ago returns true.
		if (System.Convert.ToInt32((System.DateTime.Now - TimeStamp).TotalSeconds) < System.Convert.ToInt32(Config.instance().Get("BulletinTimeStamp")))
		{
			return false;
		}
		
		return true;
	}
}

public class GMBulletinAnyTime : MonoBehaviour {

	public GameObject GM_Message = null;		//公佈欄訊息內容
	public GameObject GM_Message_Parent = null;		//公佈欄父物件 用來調整中間欄空間
	public GameObject GM_MessageObj = null;

	private UILabel GM_MessageLabel = null;		//內部內容
	private UILabel GM_TittleLabel = null;			//內部標題

	//GM公佈接受訊息方式:依照公告種類與時間間隔分類
	private Queue<eBulletinType> GmMessageQueue = null;

	private BoxCollider LabelCollider = null;

	public GameObject ScrollBar = null;

	public GameObject PictureBulletinUI = null;
	
	void Awake()
	{
		// GM_Message, GM_Message_Parent and GM_MessageObj must be assigned and a Label_Title child
		// must exist, or Awake throws before registering events.
		GM_MessageLabel = GM_Message.GetComponent<UILabel>();

    	GM_MessageLabel.lineWidth = 680;
		LabelCollider = GM_Message_Parent.GetComponent<BoxCollider>();
		GM_TittleLabel = GM_MessageObj.transform.FindChild("Label_Title").GetComponent<UILabel>();

		RegisterEvent();
		SetTittleMap();
	}

	public void RegisterEvent()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Show_GMMsg, ReceiveGMMessage);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_UI_Click_Event, NextBulletin);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Close_GMBullitin, CloseBulletin);
	}

	void SetTittleMap()
	{
		// Clearing first prevents duplicate keys when Awake runs again, but it also resets every
		// type's last-shown time, so all cooldowns start over.
		Singleton<PlayerInfo>.instance().dictTittleMap.Clear();
		foreach (eBulletinType EachType in System.Enum.GetValues(typeof(eBulletinType)))
		{
			Singleton<PlayerInfo>.instance().dictTittleMap.Add(EachType, 
			                                                   new BulletinData(StringMap.instance().Get("Default_Bulletin_Tittle")));
		}
		// The four rotation types share one title; every other type keeps the default title.
		Singleton<PlayerInfo>.instance().dictTittleMap[eBulletinType.ActiveGMMessage].Tittle = StringMap.instance().Get("Rotate_Message_Tittle");
		Singleton<PlayerInfo>.instance().dictTittleMap[eBulletinType.PetRotate].Tittle = StringMap.instance().Get("Rotate_Message_Tittle");
		Singleton<PlayerInfo>.instance().dictTittleMap[eBulletinType.EquipRotate].Tittle = StringMap.instance().Get("Rotate_Message_Tittle");
		Singleton<PlayerInfo>.instance().dictTittleMap[eBulletinType.FriendRotate].Tittle = StringMap.instance().Get("Rotate_Message_Tittle");
	}

	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable()
	{
	}
	
	void ReceiveGMMessage(string eventName, params object[] args)
	{
		// The queue is held by reference, and later clicks keep dequeuing from that same object.
		GmMessageQueue = args[0] as Queue<eBulletinType>;
		if (GmMessageQueue == null)		return;
		
		eBulletinType Bulletin = GetNextType();
		if (Bulletin != eBulletinType.Unknown)
		{
			SetGMMessage(Bulletin);
		}
	}

	void NextBulletin(string eventName, params object[] args)
	{
		string ClickObj = (string)args[0];
		// The click event is raised for many UI elements; only the NextBulletin button advances.
		if (ClickObj != "NextBulletin")			return;

		if (GmMessageQueue == null)		return;
		
		eBulletinType Bulletin = GetNextType();
		if (Bulletin != eBulletinType.Unknown)
		{
			SetGMMessage(Bulletin);
		}
	}

	void CloseBulletin(string eventName, params object[] args)
	{
		if (GmMessageQueue != null && GmMessageQueue.Count > 0)
		{
			// Emptying the queue means later NextBulletin clicks show nothing until a new queue
			// arrives.
			GmMessageQueue.Clear();
		}
		if (GM_MessageObj != null)
			GM_MessageObj.SetActive(false);
	}

	/// <summary>
	/// 根據各種Bulletin type填入
	/// </summary>
	void SetGMMessage(eBulletinType BulletinType)
	{
		if (GM_MessageLabel == null)		return;
		
		// A type still on cooldown has already been dequeued, so it is dropped and nothing shows
		// until the next click.
		if (!Singleton<PlayerInfo>.instance().dictTittleMap.ContainsKey(BulletinType) ||
		    !Singleton<PlayerInfo>.instance().dictTittleMap[BulletinType].ChkTimeStamp())		return;
		
		//圖片用的是hyperlink的方式 所以特別單獨拿出來做
		if (BulletinType == eBulletinType.PicBulletin)
		{
			OpenHyperBulletin();
			// The cooldown starts even when OpenHyperBulletin returns early for lack of a picture
			// address or UI.
			Singleton<PlayerInfo>.instance().dictTittleMap[BulletinType].TimeStamp = System.DateTime.Now;
			return;
		}
		
		string GMMsg = Singleton<PlayerInfo>.instance().GetGMMsg((int)BulletinType);
		// Type 0 also appends, after a newline, every message whose ID is above 100.
		if ((int)BulletinType == 0)
		{
			GMMsg += "\n";
			foreach(int SysBulletinID in Singleton<PlayerInfo>.instance().dictGMMessage.Keys)
			{
				if (SysBulletinID <= 100)		continue;
				GMMsg += Singleton<PlayerInfo>.instance().GetGMMsg(SysBulletinID);
			}
		}
		
		if (GMMsg == string.Empty)			return;

		SetUIInfo(BulletinType, GMMsg);
	}

	void SetUIInfo(eBulletinType BulletinType, string strGMMessage)
	{
		GM_MessageObj.SetActive(true);
		GM_TittleLabel.text = Singleton<PlayerInfo>.instance().dictTittleMap[BulletinType].Tittle;
		// Each new bulletin scrolls back to the top.
		ScrollBar.GetComponent<UIScrollBar>().scrollValue = 0;

		Singleton<PlayerInfo>.instance().dictTittleMap[BulletinType].TimeStamp = System.DateTime.Now;
		GM_MessageLabel.text = "\n" + strGMMessage;
		
		// This is a rough line count: it splits on literal "\n" sequences, and separately on
		// real newlines, then adds both counts. The collider grows 50 units per counted line and
		// its center moves down 10 per line.
		int iLine = strGMMessage.Split(new string[]{"\\n"}, System.StringSplitOptions.None).GetLength(0) + strGMMessage.Split('\n').GetLength(0);
		// Example: "A\nB" with one real newline counts 1 + 2 = 3 lines, giving a center y of -30
		// and a size y of 150.
		LabelCollider.center = new Vector3(LabelCollider.center.x, -iLine * 10, LabelCollider.center.z);
		LabelCollider.size = new Vector3(LabelCollider.size.x, iLine * 50, LabelCollider.size.z);
	}

	void OnDestroy()
	{
		GM_Message = null;
		GM_MessageLabel = null;
		GM_TittleLabel = null;
		GM_Message_Parent = null;
		GM_MessageObj = null;
		LabelCollider = null;
		ScrollBar = null;
		PictureBulletinUI = null;
	}

	void OpenHyperBulletin()
	{
		string picUrl = string.Empty;
		string strUrl = string.Empty;
		if (Singleton<PlayerInfo>.instance().dictGMMessage.ContainsKey(99))
		{
			// Only the first entry of message 99 is used; example: "a.png;b" gives picUrl "a.png"
			// and strUrl "b", and with no ';' strUrl stays empty.
			string[] ResultStr = Singleton<PlayerInfo>.instance().dictGMMessage[99][0].Split(';');
			picUrl = ResultStr[0];
			if (ResultStr.GetLength(0) >= 2)
			{
				strUrl = ResultStr[1];
			}
		}

		if (picUrl == string.Empty)		return;
		if (PictureBulletinUI == null)		return;
		
		PictureBulletinUI.SetActive(true);
		// Both values go to SetIconInfo on PictureBulletinUI as a single object array.
		PictureBulletinUI.SendMessage("SetIconInfo", new object[]{picUrl, strUrl});
	}

	eBulletinType GetNextType()
	{
		eBulletinType NextBulletinType = eBulletinType.Unknown;
		// Loops until it dequeues a type with non-empty text; an empty queue gives Unknown, which
		// callers treat as nothing to show.
		do
		{
			if (GmMessageQueue.Count <= 0)
			{
				NextBulletinType = eBulletinType.Unknown;
				break;
			}
			NextBulletinType = GmMessageQueue.Dequeue();
		}while(Singleton<PlayerInfo>.instance().GetGMMsg((int)NextBulletinType) == string.Empty);

		return NextBulletinType;
	}
}
