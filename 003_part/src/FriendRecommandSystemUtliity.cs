/*
 * Friend-related client helpers: a button handler that re-requests the friend list and pending
 * add-friend requests, a singleton that stores per-account friend use times and applies a
 * four-hour reuse cooldown, and a panel that shows recommended Facebook friends and sends invites.
 * FriendUsedTimeMgr loads its JSON map from ClientSaveFile once, until ClearFriendInfo resets the
 * flag, and rewrites the whole map on every SetUseFriend. RecommandUIMgr reads the recommendation
 * list, the name map and the selection flags from the SocialSystem singleton, and keeps slot i of
 * RecommandPicList in step with entry i of those lists. It redraws on enable and on two registered
 * events, and ClickFBPush sends the selected IDs, then rebuilds the list and redraws.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class FriendRefresh : MonoBehaviour {

	void OnClick()
	{
		Singleton<FriendDataMgr>.instance().GetFriendListFromServer_New();
		Singleton<FriendDataMgr>.instance().GetAddFriendReqFromServer();
	}
}

public class FriendUsedTimeMgr : Singleton<FriendUsedTimeMgr>
{
	/// <summary>
	/// Guards ReadClientFriendUsedData so the save file is parsed at most once until
	/// ClearFriendInfo sets it back to false.
	/// </summary>
	bool HasReadFile = false;
	/// <summary>
	/// Maps friend ID to last-use time text; persisted as JSON under a key formatted with the
	/// current AccountID.
	/// </summary>
	Dictionary<int, string> FriendTimeStamp = new Dictionary<int, string>();
	/// <summary>
	/// Loading at construction ties the cached map to whichever AccountID PlayerInfo holds when the
	/// singleton is first requested.
	/// </summary>
	private FriendUsedTimeMgr()
	{
		HasReadFile = false;
		ReadClientFriendUsedData();
	}
	
	/// <summary>
	/// Empties the cache without touching the save file; the next ReadClientFriendUsedData call
	/// loads it again.
	/// </summary>
	public void ClearFriendInfo()
	{
		FriendTimeStamp.Clear();
		HasReadFile = false;
	}
	
	public void ReadClientFriendUsedData()
	{
		if (HasReadFile)		return;
		HasReadFile = true;

		FriendTimeStamp.Clear();

		// With no saved entry for this account the map stays empty, so every friend counts as
		// usable.
		if (!ClientSaveFile.instance().HasKey(string.Format(Const.m_strFriendUsedTimeStamp,
		                                                    Singleton<PlayerInfo>.instance().AccountID))) 		return;

		string FriendData = ClientSaveFile.instance().GetString(string.Format(Const.m_strFriendUsedTimeStamp,
		                                                                      Singleton<PlayerInfo>.instance().AccountID));
		if (FriendData == string.Empty)			return;
		
		Dictionary<string, object> dictFriendUsedTime = Json.Deserialize(FriendData) as Dictionary<string, object>;
		if (dictFriendUsedTime == null)					return;
		
		int iFriendID = 0;
		string strTimeStamp = null;

		foreach(string key in dictFriendUsedTime.Keys)
		{
			iFriendID = 0;
			// Keys that are not integers and values that are not strings are skipped instead of
			// stopping the whole load.
			if (!int.TryParse(key, out iFriendID))			continue;

			strTimeStamp = dictFriendUsedTime[key] as string;
			if (strTimeStamp == null)			continue;

			FriendTimeStamp.Add(iFriendID, strTimeStamp);
		}
	}
	
	public void SetUseFriend(int ID)
	{
		// The full map is serialized and saved on each use, so the save file mirrors the in-memory
		// map after every call.
		if (!FriendTimeStamp.ContainsKey(ID))
		{
			FriendTimeStamp.Add(ID, string.Empty);
		}
		// Time is kept to the minute with no seconds, so a use at 10:00:45 is measured by
		// GetFriendCanUse from 10:00.
		FriendTimeStamp[ID] = string.Format("{0:yyyy/MM/dd HH:m}", System.DateTime.Now);
		ClientSaveFile.instance().SetString(string.Format(Const.m_strFriendUsedTimeStamp, 
		                                                  Singleton<PlayerInfo>.instance().AccountID), 
		                                    Json.Serialize(FriendTimeStamp));
	}
	
	//消耗過朋友後，4小時朋友可以再次被消耗
	public bool GetFriendCanUse(int ID)
	{
		if (!FriendTimeStamp.ContainsKey(ID))		return true;
		
		System.DateTime LastTime;
		// Text that cannot be parsed is logged and treated as expired, so a bad entry never blocks
		// a friend.
		if (!System.DateTime.TryParse(FriendTimeStamp[ID], out LastTime))
		{
			Singleton<DebugLogger>.instance().WriteLog("[Friend]", LogPriority.WARNING,
			                                           string.Format("DateTime Format Convert Error : {0}", FriendTimeStamp[ID]));
			return true;
		}
		
		// Example: last use at 10:00 gives false at 13:59 and at exactly 14:00, and true from just
		// after 14:00.
		if (LastTime.AddHours(4) < System.DateTime.Now)
		{
			return true;
		}
		
		return false;
	}
}

public class RecommandUIMgr : MonoBehaviour {

	public UILabel LabelDesc = null;
	public UILabel LabelEnergySum = null;
	public UILabel LabelNextPushTime = null;
	public GameObject PushButton = null;
	public GameObject[] RecommandPicList = null;
	/// <summary>
	/// Total from the last RecountRewardEnergy; ClickFBPush reuses it for its confirmation message
	/// instead of recounting.
	/// </summary>
	int iTotalEnergy = 0;
	void Start () {
		if (LabelDesc != null)
		{
			// Fills the description with the configured energy per friend and the push frequency.
			LabelDesc.text = TxtColorMgr.TxTColorMap(string.Format(StringMap.instance().Get("Social_Recommander_FBMsg1"), 
			                                                       Config.instance().Get("PushFriendsEnergy"),Config.instance().Get("PushFriendsFrequency")));
		}
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_RecountPushEnergy, EventRecountEnergy);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Update_FBRecommendUI, UpdateUI);
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnEnable()
	{
		SetRecommandPic();
		RecountRewardEnergy();
	}

	void OnDisable()
	{
		ReleaseRecommandPic();
	}

	void OnDestroy()
	{
		ReleaseRecommandPic();
		LabelDesc = null;
		LabelEnergySum = null;
		RecommandPicList = null;
		LabelNextPushTime = null;
		PushButton = null;
	}

	void UpdateUI(string eventName, params object[] args)
	{
		// Skips redrawing while hidden; OnEnable redraws when the panel is shown again.
		if (this == null || gameObject == null || ! gameObject.activeInHierarchy)	return;

		SetRecommandPic();
		RecountRewardEnergy();
	}

	void EventRecountEnergy(string eventName, params object[] args)
	{
		RecountRewardEnergy();
	}

	List<string> GetQueryFBFriend()
	{
		return Singleton<SocialSystem>.instance().m_listRecommandFriend;
	}

	void SetRecommandPic()
	{
		Singleton<SocialSystem>.instance().ClearSelectLsit();

		// All slots are hidden first so slots past the current list stay hidden; the list must not
		// be longer than RecommandPicList or the indexing below fails.
		for(int i = 0; i < RecommandPicList.Length; i++)
		{
			RecommandPicList[i].SetActive(false);
		}

		for(int i = 0; i < GetQueryFBFriend().Count; i++)
		{
			RecommandPicList[i].SetActive(true);
			//Pic
			UITexture PicUI = RecommandPicList[i].GetComponentInChildren<UITexture>();
			string strFBID = GetQueryFBFriend()[i];
			SetFriendPic(PicUI, strFBID);
			UILabel[] CancelLabels = RecommandPicList[i].GetComponentsInChildren<UILabel>();
			foreach (UILabel CLabel in CancelLabels)
			{
				if (CLabel.name == "Label_Name")
				{
					// The name is looked up by Facebook ID, so each recommended ID needs an entry
					// in m_dictFBFriendMap.
					CLabel.text = Singleton<SocialSystem>.instance().m_dictFBFriendMap[strFBID];
				}
			}
		}
	}

	/// <summary>
	/// Drops texture references on disable and destroy; SetRecommandPic loads them again on enable.
	/// </summary>
	void ReleaseRecommandPic()
	{
		for(int i = 0; i < RecommandPicList.Length; i++)
		{
			UITexture PicUI = RecommandPicList[i].GetComponentInChildren<UITexture>();
			if (PicUI == null)		continue;
			PicUI.mainTexture = null;
		}
	}

	public void SetFriendPic(UITexture GoalPic_, string strFBID_)
	{
		// The default icon shows at once; a download replaces it only if the formatted address
		// contains "http".
		GoalPic_.mainTexture = SocialUIMgr.FBDefaultIcon.mainTexture;
		string strPath = string.Format(Const.m_strFacebookFacePicURL, strFBID_);
		if (strPath.IndexOf("http") >= 0)
		{
			List<string> PathList = new List<string>();
			PathList.Add(strPath);
			// The target UITexture travels as userState and comes back to DownloadIconCompleted.
			DownloadMgr.instance().DownloadRes(PathList, DownloadIconCompleted, GoalPic_, false, true, false);
		}
	}
	
	public void DownloadIconCompleted(Dictionary<string, object> successPath,  List<string> failedPath, object userState)
	{
		UITexture GoalPic_ = userState as UITexture;
		if (GoalPic_ == null)		return;
		// With several successes the last one wins; a value that is not a Texture2D sets the
		// texture to null.
		foreach (object BundleData in successPath.Values)
		{
			GoalPic_.mainTexture = BundleData as Texture2D;
		}
	}

	public void RecountRewardEnergy()
	{
		if (LabelEnergySum == null)		return;

		int RealSelectCnt = 0;
		// m_SelectArray is read in step with the slots: selected slots go to full alpha, others to
		// half alpha with a cancel caption, and both helpers leave hidden slots alone.
		for(int i = 0; i < Singleton<SocialSystem>.instance().m_SelectArray.GetLength(0); i++)
		{
			if (Singleton<SocialSystem>.instance().m_SelectArray[i])
			{
				ResetAlpha(i);
				RealSelectCnt ++;
			}
			else
			{
				SetHalfAlpha(i);
			}
		}
		iTotalEnergy = 0;
		// Energy is counted only while IsInstallPush is below 2; example: 3 selected with
		// PushFriendsEnergy 5 gives 15, otherwise 0.
		if (Singleton<PlayerInfo>.instance().IsInstallPush < 2)
		{
			iTotalEnergy = RealSelectCnt * int.Parse(Config.instance().Get("PushFriendsEnergy"));
		}

		LabelEnergySum.text = TxtColorMgr.TxTColorMap(string.Format(StringMap.instance().Get("Social_Recommander_FBMsg2"), iTotalEnergy));
	}

	void SetHalfAlpha(int iIndex_)
	{
		if (!RecommandPicList[iIndex_].activeSelf)		return;
		
		RecommandPicList[iIndex_].GetComponentInChildren<UITexture>().alpha = 0.5f;
		UILabel[] CancelLabels = RecommandPicList[iIndex_].GetComponentsInChildren<UILabel>();
		
		foreach (UILabel CLabel in CancelLabels)
		{
			if (CLabel.name == "Label_Cancel")
			{
				CLabel.text = "不進行\n推薦";
			}
		}
	}

	void ResetAlpha(int iIndex_)
	{
		if (!RecommandPicList[iIndex_].activeSelf)		return;

		RecommandPicList[iIndex_].GetComponentInChildren<UITexture>().alpha = 1.0f;
		UILabel[] CancelLabels = RecommandPicList[iIndex_].GetComponentsInChildren<UILabel>();
		
		foreach (UILabel CLabel in CancelLabels)
		{
			if (CLabel.name == "Label_Cancel")
			{
				CLabel.text = string.Empty;
			}
		}
	}

	public void ClickFBPush()
	{
		List<string> selectFBID = new List<string>();
		for(int i = 0; i < Singleton<SocialSystem>.instance().m_SelectArray.GetLength(0); i++)
		{
			if (Singleton<SocialSystem>.instance().m_SelectArray[i])
			{
				selectFBID.Add(GetQueryFBFriend()[i]);
			}
		}

		// Nothing is sent and no invite goes out when no friend is selected.
		if (selectFBID.Count == 0)		return;

		Singleton<FriendDataMgr>.instance().Net_QueryIntallPush(selectFBID);

		string PushText = StringMap.instance().Get("Social_Invite_FBFriend");
		// Uses the value from the last recount; zero leaves out the energy line.
		if (iTotalEnergy > 0)
		{
			PushText += string.Format(StringMap.instance().Get("Social_Invite_GetEnergy"), iTotalEnergy);
		}
		Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, PushText);
		
		FaceBookMgr.instance().FBInvite(selectFBID, "唯舞獨尊驅魔師 好好玩啊！\n現在就進入遊戲，並且將我設為推薦人，即可獲得「免費轉蛋乙次」喔！",
		                                "唯舞獨尊驅魔師");
		// A new Facebook friend query is sent only when SocialSystem sets m_RefreshListFlag.
		if (Singleton<SocialSystem>.instance().m_RefreshListFlag)
		{
			FaceBookMgr.instance().SendQueryFBFriend();
		}
		Singleton<SocialSystem>.instance().SetRecommandList();
		// OnEnable is called directly to redraw the slots and the energy total for the rebuilt
		// list.
		OnEnable();
	}
}
