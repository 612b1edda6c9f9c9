/*
 * Shows the player's arena summary: rank percentage, score, lifetime wins and losses, and a row of
 * star sprites for PK points. Awake subscribes to the PK data ready event and asks the PK data
 * manager to fetch from the server. The event handler finds its child widgets the first time it
 * runs and then fills them. Update polls the manager every frame and redraws the stars only when
 * the point count differs from the cached StarNum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Arena_Page : MonoBehaviour
{
	private UILabel Score;
	private UILabel WinNum;
	private UILabel LoseNum;
	private UILabel RankingText;
	private UISprite Ranking;
	private List<UISprite> StarList;

	private int StarNum = 5;
	/// <summary>
	/// Handle returned by RegisterEvent, kept so that OnDestroy can cancel this subscription.
	/// </summary>
	private int EventPKDataReadyID = 0;

	void OnDestroy()
	{
		Singleton<EventSystemMgr>.instance().CancelEvent(EventPKDataReadyID);
		Ranking = null;
		Score = null;
		WinNum = null;
		LoseNum = null;
		RankingText = null;
		if (StarList != null)
		{
			for (int i = 0; i < StarList.Count; i++)
			{
				StarList[i] = null;
			}
			StarList = null;
		}
	}
	
	void Awake()
	{
		Debug.Log("~~~~~~~~~~~~~~~~~~");
		EventPKDataReadyID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_PKData_Ready, this.UpdateDataEvent);
		Singleton<PKDataMgr>.instance().GetDataFromServer();
	}

	void OnEnable()
	{
		Queue<eBulletinType> Queue = new Queue<eBulletinType>();
		Queue.Enqueue(eBulletinType.Arena);
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Show_GMMsg, Queue);
	}

	void UpdateDataEvent(string eventName, params object[] args)
	{
		if (Ranking == null)
			Ranking = transform.FindChild("PlayerRanking").GetComponent<UISprite>();
		if (RankingText == null)
			RankingText = transform.FindChild("PlayerRankingText").GetComponent<UILabel>();
		if (Score == null)
			Score = transform.FindChild("Label_PlayerScore").GetComponent<UILabel>();
		if (WinNum == null)
			WinNum = transform.FindChild("Label_WinNum").GetComponent<UILabel>();
		if (LoseNum == null)
			LoseNum = transform.FindChild("Label_LoseNum").GetComponent<UILabel>();
		if (StarList == null)
		{
			// The star sprites are named Star0, Star1 and so on, and their count comes from the
			// config key AreanStarNum. A value of 5 looks up Star0 to Star4.
			int StarCount = int.Parse(Config.instance().Get("AreanStarNum"));
			StarList = new List<UISprite>(StarCount);
			for (int i = 0; i < StarCount; i++)
			{
				StarList.Add(transform.FindChild("Star" + i.ToString()).GetComponent<UISprite>());
			}
		}
		// {0:f0} prints the percentage with no decimals, so 12.6 shows as 13%.
		RankingText.text = string.Format("{0:f0}%", Singleton<PKDataMgr>.instance().OrderPercentage);
		Score.text = Singleton<PKDataMgr>.instance().PKScore.ToString();
		WinNum.text = Singleton<PKDataMgr>.instance().GetBattleCountData(eCoutCycle.Life, eBattleCountType.WinnerCount).ToString();
		LoseNum.text = Singleton<PKDataMgr>.instance().GetBattleCountData(eCoutCycle.Life, eBattleCountType.LoseCount).ToString();
		for (int i = 0; i < Singleton<PKDataMgr>.instance().MAX_PKPOINT; i++)
			StarList[i].enabled = i < Singleton<PKDataMgr>.instance().PKPoint;
	}
	void Update()
	{
		bool EventHappend = false;
		Singleton<PKDataMgr>.instance().GetPKPoint_LeftRecoverTime(out EventHappend);
		// Nothing is redrawn here until the first data event has built StarList. StarNum starts at
		// 5, so with exactly 5 points this branch is skipped.
		if (StarNum != Singleton<PKDataMgr>.instance().PKPoint)
			if (StarList != null)
			{
				for (int i = 0; i < Singleton<PKDataMgr>.instance().MAX_PKPOINT; i++)
				{
					StarList[i].enabled = i < Singleton<PKDataMgr>.instance().PKPoint;
				}
				StarNum = Singleton<PKDataMgr>.instance().PKPoint;
			}
	}
}
