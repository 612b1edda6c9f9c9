/*
 * Keeps the client's social state and fills it from web-service replies: the friend list, random
 * non-friend candidates, incoming friend requests, per-stage rankings and friends holding fastest
 * records. Public request methods call async methods on WebServices.Instance.mGameService. The
 * matching *Complete handlers, subscribed once in the constructor, parse the JSON reply and
 * rewrite the lists and dictionaries held in fields, so readers such as GetFriendList or
 * GetMaxOutPoseList only see data after a reply has arrived. Login-time loads run through
 * LoginProtocolMgr: GetFriendDataFromServer queues protocol IDs, and each handler reports its
 * protocol finished. Friend details arrive in two steps: the new friend-list reply queues IDs,
 * then detail requests go out one at a time, guarded by a waiting flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One shared instance, reached through Singleton&lt;FriendDataMgr&gt;. Some getters hand out the
/// stored list itself: GetFriendDataTop3BySpaceID, GetFriendDataSelfBySpaceID, and
/// GetFriendDataBySpaceID when the friend count is small. Others build a new list, so check which
/// one you use before mutating the result.
/// </summary>
public class FriendDataMgr : Singleton<FriendDataMgr>
{
	/// <summary>
	/// 月家朋友用資料
	/// </summary>
	private bool WaitingOtherInfo = false;
	/// <summary>
	/// Page length shared by GetFriendByIndex and GetAddFriendReqByIndex; page n covers indices n*8
	/// through n*8+7.
	/// </summary>
	private int PageSize_ = 8; // 一頁幾筆
	/// <summary>
	/// Confirmed friends. Either friend-list reply rebuilds this list wholesale; accept, delete,
	/// energy and detail replies update it in place. Lookups are linear scans by ID.
	/// </summary>
	private List<FriendData> FriendDataList_ = new List<FriendData>(); //朋友
	/// <summary>
	/// Stranger candidates, merged by ID from random-player replies, pruned of current friends by
	/// CheckTheNotFriendDataList, and trimmed after a successful send-request reply.
	/// </summary>
	private List<FriendData> NotFriendDataList_ = new List<FriendData>(); //不是朋友(尚未加)
	/// <summary>
	/// Players who asked to befriend the user; replaced on each fetch and shrunk as each request is
	/// answered.
	/// </summary>
	private List<FriendData> AddFriendReqList_ = new List<FriendData>(); //要求加好友
	/// <summary>
	/// Space ID to at most three ranking entries from the top-4 reply, because
	/// Friend_GetSpaceTop4Complete stops after the third element.
	/// </summary>
	private Dictionary<int, List<FriendData>> FriendStageData = new Dictionary<int, List<FriendData>>(); //玩家朋友的關卡排名資料
	/// <summary>
	/// Space ID to the self-ranking reply; GetSpaceDataFromServer treats a key present here as
	/// already loaded, for both stage requests.
	/// </summary>
	private Dictionary<int, List<FriendData>> SelfStageData = new Dictionary<int, List<FriendData>>(); //玩家關卡排名資料
	/// <summary>
	/// Player IDs the user has asked to befriend, always stored with value 0 by AddFriend; the
	/// NeedApplyFriendMap setter can replace the whole dictionary.
	/// </summary>
	private Dictionary<int, int> mNeedApplyFriendMap = new Dictionary<int, int>();
	/// <summary>
	/// Space ID to the account IDs from the max-out-pose reply; GetMaxOutPoseList filters these
	/// against current friends.
	/// </summary>
	private Dictionary<int, List<int>> MaxOutPose = new Dictionary<int, List<int>>(); //玩家朋友關卡最速紀錄
	/// <summary>
	/// While this is 0, a friend list that grew raises no friend new-tip, so the first load after
	/// construction never flags; later loads that add friends do.
	/// </summary>
	private int m_iGetFriendCounter = 0; //登入進來判斷有沒有友情值最高原創
	/// <summary>
	/// Friend IDs from the new friend-list reply that still need details;
	/// GetFriendDetailInfoByFriendID takes one per request.
	/// </summary>
	private Queue<int> NeedOtherDataQueue = new Queue<int>(); //等待取得詳細資料的朋友
	/// <summary>
	/// Parent stage ID to a list of IDs that GetParentStageList compares with friend IDs; replaced
	/// on each successful parent-stage reply.
	/// </summary>
	private Dictionary<int, List<int>> ParentStageDict = new Dictionary<int, List<int>>(); //父關卡對應的朋友
	private FriendDataMgr()
    {
        // The handlers are subscribed here, once per instance, before any request can be sent; a
        // reply that arrived with no subscriber would update nothing.
        RegisterWebService();
		m_iGetFriendCounter = 0;
    }

    //網路未尋找的不具朋友LIST
    private void CheckTheNotFriendDataList()
    {
		// Builds a new list instead of removing in place, so the index loop stays valid. It keeps
		// the order of the strangers whose ID is not a friend's, at a cost of strangers × friends
		// comparisons.
		List<FriendData> NewNotFriendDataList = new List<FriendData>();
		for(int i = 0; i < NotFriendDataList_.Count; i++)
		{
			bool IsSame = true;
			for(int j = 0; j < FriendDataList_.Count; j++)
			{
				if(NotFriendDataList_[i].ID == FriendDataList_[j].ID)
				{
					IsSame = false;
					break;
				}
			}
			if(IsSame == true)
			{
				NewNotFriendDataList.Add(NotFriendDataList_[i]);
			}
		}
		NotFriendDataList_ = NewNotFriendDataList;
	}

	/// <summary>
	/// 聯結遊戲伺服器取得相關好友人物資訊
	/// </summary>
	public void GetFriendDataFromServer()
	{
		//排進 接收&發送清單
		//取得最高紀錄
		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_Friend_GetMaxOutPoseFromServer);
		//取得友人資訊
		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_GetFriendListFromServer_New);
		//取得非好友資訊
		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_GetOtherPlayerFromServer);
		//取得要求加好友資訊
		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_GetAddFriendReqFromServer);
		//向Server一鍵領取砝釘首抽碎片
		Singleton<FriendDataMgr>.instance().Player_GetGameTowerGiftFromServer();

		//友情值最高排行榜用 紀錄哪個關卡的數據有哪些是友人
		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_Friend_GetParentStage);

		//UnitTest
		Friend_UnitTest();
	}
	/// <summary>
	/// 清除友人相關資料
	/// </summary>
	public void ClearFriendData()
	{
		// Clears the three lists, the used-time info and the apply map. Stage caches, MaxOutPose,
		// NeedOtherDataQueue, WaitingOtherInfo and m_iGetFriendCounter are left as they are. With
		// the counter already above 0, the next load that refills the list raises the friend tip.
		FriendDataList_.Clear();
		NotFriendDataList_.Clear();
		AddFriendReqList_.Clear();
		Singleton<FriendUsedTimeMgr>.instance().ClearFriendInfo();
		this.mNeedApplyFriendMap.Clear();
		//episode rank 
		ParentStageDict.Clear();
	}

	private void LogFriendData()
	{
	}

	private bool IsToday()
	{
		// Formats the local date as yyyyMMdd and compares it as a string with the stamp that
		// SendEnergyToFriend writes; with no stamp saved it returns false and resets nothing.
		string strToday = string.Format("{0:yyyyMMdd}", System.DateTime.Now);
		if (ClientSaveFile.instance().HasKey(Const.m_strSendFriendValueTimeStamp) == true)
		{
			string strTimeStamp = ClientSaveFile.instance().GetString(Const.m_strSendFriendValueTimeStamp);
			bool bResult = (strToday == strTimeStamp);
			// A stamp from another day means the day has turned, so every friend's IsSendEnergy
			// flag is cleared before false is returned; this side effect is what lets sending
			// resume each day.
			if (!bResult)
			{
				ResetFriendValueFlag();
			}
			return bResult;
		}
		return false;
	}

	private void ResetFriendValueFlag()
	{
		// Only confirmed friends carry the flag; strangers and request entries are not touched.
		foreach(FriendData iter in FriendDataList_)
		{
			iter.IsSendEnergy = false;
		}
	}

	//UnitTest
	private void Friend_UnitTest()
	{
	}

	//取ID 的友人資料
	public FriendData GetFriendDataByFriendID(int iFriendID_)
	{
		// Returns the first friend with a matching ID, or null when the ID is not a current
		// friend; SendEnergyToFriend relies on that null.
		foreach(FriendData iter in FriendDataList_)
		{
			if (iter.ID == iFriendID_)
			{
				return iter;
			}
		}
		return null;
	}

	//取得 朋友的數量
	public int GetFriendCount()
	{
		return FriendDataList_.Count;
	}
	
	//設定朋友已使用
	public void SetFriendUsed(int ID)
	{
		// Forwards to FriendUsedTimeMgr only when the ID belongs to a current friend; any other ID
		// is ignored.
		for( int i = 0; i < FriendDataList_.Count; i++ )
		{
			if( FriendDataList_[i].ID == ID )
			{
				Singleton<FriendUsedTimeMgr>.instance().SetUseFriend(ID);
				break;
			}
		}
	}
	
	//取得朋友的清單
	public List<FriendData> GetFriendList()
	{
		//排除已加好友的
		CheckTheNotFriendDataList();
		
		// Each call builds a new list, so callers can reorder it without touching FriendDataList_,
		// though the FriendData objects inside are shared.
		List<FriendData> m_Friend = new List<FriendData>();
		
		List<int> AleadyChooseIndex = new List<int>();
		//先決定 最少有多少個(以目前朋友清單的1/4為固定數量)
		AleadyChooseIndex = new List<int>();
		// Only friends that FriendUsedTimeMgr reports as usable can be drawn; friends still on
		// cooldown are skipped.
		List<FriendData> tFriendDataList_ = new List<FriendData>();
		for( int i = 0; i < FriendDataList_.Count; i++ )
		{
			if( Singleton<FriendUsedTimeMgr>.instance().GetFriendCanUse(FriendDataList_[i].ID) )
			{
				tFriendDataList_.Add(FriendDataList_[i]);
			}
		}
		
		// The quota is a quarter of all friends rounded up, capped by the usable count. Example:
		// 31 friends give 31/4f = 7.75, rounded to 8; if only 5 are usable, MinCount becomes 5 and
		// all five are taken.
		int MinCount = System.Convert.ToInt32(Math.Ceiling(FriendDataList_.Count/4f));		//先取天井 比如 31人 => 31/4 = 8
		MinCount = Math.Min(MinCount,tFriendDataList_.Count);
		
		//少於目前 好友 數量
		if(tFriendDataList_.Count <= MinCount)
		{
			// Reached when usable friends are no more than the quota, including the empty case
			// where MinCount is 0 and nothing is added.
			for( int i = 0; i < tFriendDataList_.Count; i ++ )
			{
				m_Friend.Add(tFriendDataList_[i]);
			}
		}
		else
		{
			// Rejection sampling of distinct indices; it ends because MinCount is less than the
			// usable count in this branch, though repeats cost extra draws.
			while( AleadyChooseIndex.Count < MinCount )
			{
				int Select = UnityEngine.Random.Range(0,tFriendDataList_.Count);
				if(AleadyChooseIndex.Contains(Select))
				{
					continue;
				}
				AleadyChooseIndex.Add(Select);
				m_Friend.Add(tFriendDataList_[Select]);
			}
		}
		
		//熟悉陌生人 得比例 取 
		//好友數量 < 4  取 6 - friend.count 
		//好友數量 >=4  取 2 個 
		int GetCount = 2;
		// Fewer than 4 friends picked raises the stranger count to fill six slots. Example: 1
		// friend picked gives 6 - 1 = 5 strangers; 4 or more picked gives 2.
		if(m_Friend.Count < 4)
		{
			GetCount = 6 - m_Friend.Count;
		}
		// With too few candidates every stranger is taken, and with none this loop adds nothing.
		if(NotFriendDataList_.Count <= GetCount)
		{
			for( int i = 0; i < NotFriendDataList_.Count; i ++)
			{
				// Insert at 0 puts strangers ahead of friends in the returned list, in reverse
				// order of the candidate list.
				m_Friend.Insert(0,NotFriendDataList_[i]);
			}
		}
		else
		{
			// Collects distinct random indices first, so no stranger appears twice.
			List<int> SelectList = new List<int>();
			while(true)
			{
				if(SelectList.Count >= GetCount)
				{
					break;
				}	
				// Random.Range with int bounds excludes the upper bound, so Select is always a
				// valid index.
				int Select = UnityEngine.Random.Range(0,NotFriendDataList_.Count);
				if(SelectList.Contains(Select))
				{
					continue;
				}
				SelectList.Add(Select);				
			}
			
			// Each insert at 0 pushes earlier picks back, so strangers end up in reverse order of
			// selection.
			for( int i = 0; i < SelectList.Count; i ++)
			{
				m_Friend.Insert(0,NotFriendDataList_[SelectList[i]]);
			}
		}

		// if NotFriendDataList less then 10 ,refresh
		if (NotFriendDataList_.Count <= 10) {
			// Asks for more candidates when 10 or fewer remain; the reply merges in later, so this
			// call's result does not include them.
			GetOtherPlayerFromServer();
		}

		Debug.Log("[GetFriendList]"+Json.Serialize(m_Friend));

		return m_Friend;
	}

	// 每頁有幾筆
	public List<FriendData> GetFriendByIndex(int PageIndex = 0)
	{
		List<FriendData> m_Friend = new List<FriendData>();
		// Example: PageIndex 1 covers indices 8 to 15; with 10 friends it returns entries 8 and 9,
		// and a page past the end returns an empty list. A negative page index reaches a negative
		// list index, which throws.
		for (int i = PageIndex * PageSize_; i < (PageIndex * PageSize_) + PageSize_; i++)
		{
			if (i >= FriendDataList_.Count)
			{
				break;
			}
			m_Friend.Add(FriendDataList_[i]);
		}
		
		return m_Friend;
	}
	
	// 每頁有幾筆
	public List<FriendData> GetAddFriendReqByIndex(int Page = 0)
	{
		List<FriendData> m_Friend = new List<FriendData>();
		// Same paging as GetFriendByIndex, applied to incoming requests.
		for (int i = Page * PageSize_; i < (Page * PageSize_) + PageSize_; i++)
		{
			if (i >= AddFriendReqList_.Count)
			{
				break;
			}
			m_Friend.Add(AddFriendReqList_[i]);
		}
		
		return m_Friend;
	}

	// 取得加友人清單數量
	public int GetAddFriendCount()
	{
		return AddFriendReqList_.Count;
	}

	// 取得加友人資訊
	private FriendData AddFriendDataFromServer(int ID, string Name, bool IsFriend)
	{
		// Sets only the ID, name and friend state; every caller fills pet, level, icon and PK
		// fields afterwards when the reply carries them.
		FriendData fd = new FriendData();
		
		fd.FriendState = IsFriend;
		fd.ID = ID;
		fd.FriendName = Name;
		
		return fd;
	}

	//取得關卡 最快紀錄者 (Return)
	public List<FriendData> GetMaxOutPoseList(int SpaceID)
	{  
		// A space with no entry, including one asked for before the max-out-pose reply arrives,
		// yields an empty list.
		List<FriendData> LoseFriendMax = new List<FriendData>();

		if (!MaxOutPose.ContainsKey(SpaceID))
		{
			return LoseFriendMax;
		}

		for (int i = 0; i < FriendDataList_.Count; i++)
		{
			// The result follows friend-list order, and IDs in the record that are not current
			// friends are dropped.
			if (MaxOutPose[SpaceID].Contains(FriendDataList_[i].ID))
			{
				LoseFriendMax.Add(FriendDataList_[i]);
			}
		}

		return LoseFriendMax;
	}

	void OnFriendValueFlag(int iToAccountID_)
	{
		// There is no break, so every entry with this ID is flagged; the flag makes
		// SendEnergyToFriend refuse locally until IsToday sees a new day.
		for (int i = 0; i < FriendDataList_.Count; i++ )
		{
			if (FriendDataList_[i].ID == iToAccountID_)
			{
				FriendDataList_[i].IsSendEnergy = true;
			}
		}
	}

	public void GetSpaceDataFromServer(List<int> SpaceIDList)
	{
		// Each uncached space sends both the self and the top-4 request. The cache fills only when
		// the self reply arrives, so calling again before then sends the same requests again.
		foreach(int id in SpaceIDList)
		{
			if(SelfStageData.ContainsKey(id))
			{
				continue;
			}
			Friend_GetSpaceSelfBySpaceID(id); //這關的排名資料
			Friend_GetSpaceTop4BySpaceID(id);//關卡前4朋友
		}
	}

	//關卡隨機不重複三個好友 -> Rank
	public List<FriendData> GetFriendDataBySpaceID(int SpaceID = 0)
	{
		List<FriendData> Friends = new List<FriendData>();
		// Integer Random.Range excludes the maximum, so between 1 and 3 friends are wanted.
		int RandNum = UnityEngine.Random.Range(1,4);

		while(true)
		{
			// Checked on every pass. When friends are no more than RandNum, the stored
			// FriendDataList_ itself is returned, not a copy. Example: 2 friends with RandNum 3
			// return the live list of both.
			if(FriendDataList_.Count <= RandNum)
			{
				return FriendDataList_;
			}

			if(Friends.Count == RandNum)
			{
				break;
			}

			// Picks by random index and rejects friends already chosen, compared by reference,
			// until RandNum distinct friends are held.
			int RandIndex = UnityEngine.Random.Range(0,FriendDataList_.Count);
			if(!Friends.Contains(FriendDataList_[RandIndex]))
			{
				Friends.Add(FriendDataList_[RandIndex]);
			}
		}

		return Friends;
	}

	//取得關卡朋友前三名
	public List<FriendData> GetFriendDataTop3BySpaceID(int SpaceID  = 0)
	{
		// Returns the cached list instance, filled by Friend_GetSpaceTop4Complete, or a new empty
		// list if that space was never loaded.
		if( FriendStageData.ContainsKey(SpaceID) )
		{
			return FriendStageData[SpaceID];
		}

		return new List<FriendData>();
	}

	//取得自己關卡資料
	public List<FriendData> GetFriendDataSelfBySpaceID(int SpaceID = 0)
	{
		// Returns the cached self-ranking list instance, or a new empty list when
		// Friend_GetSpaceSelfComplete has not stored this space.
		if( SelfStageData.ContainsKey(SpaceID) )
		{
			return SelfStageData[SpaceID];
		}

		return new List<FriendData>();
	}

	//取得該 父關卡的朋友
	public List<FriendData> GetParentStageList(int ParentStageID)
	{
		// An unknown parent stage yields an empty list.
		List<FriendData> retStageList = new List<FriendData>();
		if(ParentStageDict.ContainsKey(ParentStageID) == false)
			return retStageList;

		// Output follows the stored ID order; each ID maps to its first matching friend, and IDs
		// matching no current friend are skipped.
		foreach(int id in ParentStageDict[ParentStageID])
		{
			foreach(FriendData mData in FriendDataList_)
			{
				if(mData.ID == id)
				{
					retStageList.Add(mData);
					break;
				}
			}
		}

		return retStageList;
	}

	// 朋友 FriendPKCore 圖一 列表
	public List<PKData> GetFriendPKRankList()
	{
		// Friends with a PKScore of 0 or less are left out of the ranking.
		List<PKData> ListPKData = new List<PKData>();
		foreach (var item in FriendDataList_) 
		{
			if (item.PKScore>0) 
			{
				ListPKData.Add(new PKData(item));
			}
		}

		// The user's own entry is built from PlayerInfo and PKDataMgr, so it appears even with no
		// ranked friends.
		PKData pkself = new PKData();
		pkself.AccountID = Singleton<PlayerInfo>.instance().AccountID;
		pkself.PlayerName = Singleton<PlayerInfo>.instance().PlayerName;
		pkself.PlayerLv = Singleton<PlayerInfo>.instance().PlayerLevel;
		pkself.PlayerRank = Singleton<PKDataMgr>.instance().LastRoundRank; 
		pkself.PlayerIcon = Singleton<PKDataMgr>.instance().SelfIcon;
		pkself.PlayerScore = Singleton<PKDataMgr>.instance().PKScore;
		pkself.IsWin = false;
		pkself.RevengeSuccess = false;

		int index = 0; //隊伍id
		// Team 0's LeaderIndex is a position in PetIndexList, and the value at that position is
		// the UID looked up in PetDict. An empty team list or a UID missing from PetDict throws
		// here.
		int pet_index = PetTeamManager.instance.TeamList[index].LeaderIndex;
		int petUID = PetTeamManager.instance.TeamList[index].PetIndexList[pet_index];
		
		PetData petData = PetTeamManager.instance.PetDict[petUID];
		pkself.LeaderPetID = petData.ID;
		pkself.LeaderPetLV = petData.LV;
		ListPKData.Add(pkself);
		// Ordering comes entirely from FriendScoreCompare, applied after the self entry is added
		// so the user is ranked among friends.
		ListPKData.Sort(new FriendScoreCompare());

		return ListPKData;
	}

	public void ChkFriandDataWaitingQueue()
	{
		// Nothing is pushed when no ID is waiting or a detail request is in flight.
		// WaitingOtherInfo is set only when GetFriendDetailInfoByFriendID sends, so calls made
		// before that push the protocol again.
		if (NeedOtherDataQueue.Count == 0) {
			return;
		}

		if (WaitingOtherInfo == true) {
			return;
		}

		Singleton<LoginProtocolMgr>.instance().PushProtocal(Const.Login_GetFriendDetailInfo);
	}

    #region Web Function
    private void RegisterWebService()
	{
		// Each CompleteCallback receives the error code, the raw reply and the userState given to
		// the async call, which is how IDs such as the space or friend ID come back to the
		// handlers.
		WebServices.Instance.mGameService.Friend_SynClientFriendValueCompletedEX += new GameService.CompleteCallback(Friend_SynClientFriendValueComplete);
		WebServices.Instance.mGameService.Friend_GetFriendInfoCompletedEX += new GameService.CompleteCallback(Friend_GetFriendInfoComplete);
		WebServices.Instance.mGameService.Friend_GetRandomPlayerCompletedEX += new GameService.CompleteCallback(Friend_GetRandomPlayerComplete);
		WebServices.Instance.mGameService.Friend_GetAllAddFriendReqCompletedEX += new GameService.CompleteCallback(Friend_GetAllAddFriendReqComplete);
		WebServices.Instance.mGameService.Friend_SendAddFriendResultCompletedEX += new GameService.CompleteCallback(Friend_SendAddFriendResultComplete);
		WebServices.Instance.mGameService.Friend_SendAddFriendReqCompletedEX += new GameService.CompleteCallback(Friend_SendAddFriendReqComplete);
		WebServices.Instance.mGameService.Friend_DeleteFriendCompletedEX += new GameService.CompleteCallback(Friend_DeleteFriendComplete);
		WebServices.Instance.mGameService.Friend_NeedEnergyCompletedEX += new GameService.CompleteCallback(Friend_NeedEnergyComplete);
		WebServices.Instance.mGameService.Friend_GiveEnergyCompletedEX += new GameService.CompleteCallback(Friend_GiveEnergyComplete);
		WebServices.Instance.mGameService.FB_UpdateInstallPushCompletedEX += FB_UpdateInstallPushComplete;
		WebServices.Instance.mGameService.FB_QueryInstallPushCompletedEX += FB_QueryInstallPushComplete;
		WebServices.Instance.mGameService.Friend_GetSpaceSelfCompletedEX += Friend_GetSpaceSelfComplete;
		WebServices.Instance.mGameService.Friend_GetSpaceTop4CompletedEX += Friend_GetSpaceTop4Complete;
		WebServices.Instance.mGameService.Friend_FBPOEnergyCompletedEX += Friend_FBPOEnergyComplete;
		WebServices.Instance.mGameService.Friend_FBPOFriendValueCompletedEX += Friend_FBPOFriendValueComplete;
		WebServices.Instance.mGameService.Friend_GetMaxOutPoseCompletedEX += Friend_GetMaxOutPoseComplete;
		WebServices.Instance.mGameService.Player_GetGameTowerGiftCompletedEX += Player_GetGameTowerGiftComplete;
		WebServices.Instance.mGameService.Friend_AddRecommanderCompletedEX += Friend_AddRecommanderComplete;
		WebServices.Instance.mGameService.Friend_GetParentStageCompletedEX += Friend_GetParentStageComplete;
		WebServices.Instance.mGameService.Friend_GetFriendInfo_NewCompletedEX += Friend_GetFriendInfo_NewComplete;
		WebServices.Instance.mGameService.Friend_GetDetailInfoCompletedEX += Friend_GetDetailInfoComplete;
	}

	public System.Collections.Generic.Dictionary<int,int> NeedApplyFriendMap
	{
		get
		{
			return this.mNeedApplyFriendMap;
		}
		set
		{
			this.mNeedApplyFriendMap = value;
		}
	}

	public int MaxFriendNumber
	{
		get
		{
			// Base size from the config key "StartFriendSize" plus the player's extra FriendSize;
			// int.Parse throws if the config value is not an integer.
			return int.Parse(Config.instance().Get("StartFriendSize")) + Singleton<PlayerInfo>.instance().FriendSize;
		}
	}
	/// <summary>
	/// //友情值計算 (寫回ServerDB)
	/// </summary>
	public void Net_SynFriendValue()
	{
		// The reply goes to Friend_SynClientFriendValueComplete, which overwrites
		// PlayerInfo.FriendValue on success.
		WebServices.Instance.mGameService.Friend_SynClientFriendValueAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}

	/// <summary>
	/// 友情值計算 (寫回ServerDB) -> Back
	/// </summary>
	private void Friend_SynClientFriendValueComplete(int errorCode, object result, object userState)
	{
		// Reported before any parsing, so LoginProtocolMgr moves on even when the reply is
		// rejected below.
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Net_SynFriendValue);
		
		UnityEngine.Debug.Log("[Friend_SynClientFriendValueComplete] finish ");
		
		// Two layers: Result must be 0, then strResultContent_ is itself JSON text holding
		// TotalFriendValue. Each failed step logs a critical entry and leaves FriendValue
		// unchanged.
		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		int errResult = Convert.ToInt32(jsonResult["Result"].ToString());
		if (errResult != 0)
		{
			Singleton<DebugLogger>.instance().WriteLog("Avatar", LogPriority.CRITICAL, string.Format("友情值同步錯誤 Error Code :{0}", errResult));
			return;
		}
		if (!jsonResult.ContainsKey("strResultContent_"))
		{
			Singleton<DebugLogger>.instance().WriteLog("Avatar", LogPriority.CRITICAL, string.Format("Key Not Found :{0}", Json.Serialize(jsonResult)));
			return; 
		}
		Dictionary<string, object> jsonContent = Json.Deserialize(jsonResult["strResultContent_"].ToString()) as Dictionary<string, object>;
		int totalValue = 0;
		// TryParse guards the number, so a non-numeric value logs instead of throwing.
		if (!jsonContent.ContainsKey("TotalFriendValue") || !Int32.TryParse(jsonContent["TotalFriendValue"].ToString(), out totalValue))
		{
			Singleton<DebugLogger>.instance().WriteLog("Avatar", LogPriority.CRITICAL, string.Format("友情值轉換錯誤 Value :{0}", Json.Serialize(jsonContent)));
			return;
		}
		//更新玩家資料區域內的值。
		Singleton<PlayerInfo>.instance().FriendValue = totalValue;
	}
	
	/// <summary>
	/// 取得友人名稱、隊長id 及等級
	/// </summary>
	public void GetFriendListFromServer()
	{
		// Handled by Friend_GetFriendInfoComplete, which rebuilds the whole friend list with pet,
		// equipment and PK data inline.
		WebServices.Instance.mGameService.Friend_GetFriendInfoAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}
	
	/// <summary>
	/// 取得友人名稱、隊長id 及等級 -> back
	/// </summary>
	private void Friend_GetFriendInfoComplete(int errorCode, object result, object userState)
	{
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_GetFriendListFromServer);

		// The old count is kept for the new-tip comparison after the rebuild.
		int BeforecNum_ = FriendDataList_.Count;

		// Cleared before the Result check, so a failed reply leaves the friend list empty.
		FriendDataList_.Clear();
		
		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		int errResult = Convert.ToInt32(jsonResult["Result"]);
		if (errResult != 0) return;
		
		Debug.Log("[Friend_GetFriendInfoComplete] Finish");
		
		// Data arrives as JSON text and is parsed a second time into a list of friend objects.
		List<object> jsonContent = Json.Deserialize(jsonResult["Data"].ToString()) as List<object>;
		
		for (int i = 0; i < jsonContent.Count; i++)
		{
			Dictionary<string, object> jsonFriend = jsonContent[i] as Dictionary<string, object>;
			int iFriendID = Convert.ToInt32(jsonFriend["ID"].ToString());
			string strFriendName = jsonFriend["Name"].ToString();
						
			FriendData fd = AddFriendDataFromServer(iFriendID, strFriendName, true);

			if (jsonFriend.ContainsKey("SendDate"))
			{
				string strDate = jsonFriend["SendDate"].ToString();
			}
			
			// Skill1 to Skill4 are cast to PetAttr into PetElement slots 0 to 3, so PetElement
			// must have at least four slots.
			if (jsonFriend.ContainsKey("PetInfo"))
			{
				Dictionary<string, object> jsonPetInfo = jsonFriend["PetInfo"] as Dictionary<string, object>;
				fd.PetID = Convert.ToInt32(jsonPetInfo["PetID"].ToString());
				fd.PetLV = Convert.ToInt32(jsonPetInfo["Level"].ToString());
				fd.PetElement[0] = (PetAttr)Convert.ToInt32(jsonPetInfo["Skill1"].ToString());
				fd.PetElement[1] = (PetAttr)Convert.ToInt32(jsonPetInfo["Skill2"].ToString());
				fd.PetElement[2] = (PetAttr)Convert.ToInt32(jsonPetInfo["Skill3"].ToString());
				fd.PetElement[3] = (PetAttr)Convert.ToInt32(jsonPetInfo["Skill4"].ToString());

				//隊長的裝備
				int DBID = Convert.ToInt32(jsonPetInfo["Equip1"].ToString());
				// An Equip1 of 0 means no item in that slot, and ItemUID0 keeps its default.
				if (DBID != 0)
				{
					// The parsed Equip1Info dictionary itself becomes the item record: ID and
					// ItemID are overwritten, and the strength fields come from a second parse of
					// the same text. nStrengthLV is stored as StrengthLV before ItemDataMgr
					// receives the item.
					int ItemID_ = Convert.ToInt32(jsonPetInfo["Equip1ItemID"].ToString());
					fd.ItemUID0 = Singleton<ItemDataMgr>.instance().GetItemUID( DBID, ItemID_ );
					Dictionary<string, object> jsonEquipInfo_ = Json.Deserialize(jsonPetInfo["Equip1Info"].ToString()) as Dictionary<string, object>;
					Dictionary<string, object> dicCItemData_ = jsonEquipInfo_;
					dicCItemData_["ID"] = DBID;
					dicCItemData_["ItemID"] = ItemID_;
					Dictionary<string, object> sEquipData = Json.Deserialize(jsonPetInfo["Equip1Info"].ToString()) as Dictionary<string, object>;
					dicCItemData_["StrengthValue1"] = Convert.ToInt32(sEquipData["StrengthValue1"]);
					dicCItemData_["StrengthValue2"] = Convert.ToInt32(sEquipData["StrengthValue2"]);
					dicCItemData_["StrengthLV"] = Convert.ToInt32(sEquipData["nStrengthLV"]);
					dicCItemData_["AdditionValue"] = sEquipData["AdditionValue"];
					Singleton<ItemDataMgr>.instance().UpdateItemData(new CItemData(dicCItemData_));
				}

				//隊長的裝備
				int DBID2 = Convert.ToInt32(jsonPetInfo["Equip2"].ToString());
				// Second equipment slot, handled like the first but stored in ItemUID1.
				if (DBID2 != 0)
				{
					int ItemID_2 = Convert.ToInt32(jsonPetInfo["Equip2ItemID"].ToString());
					fd.ItemUID1 = Singleton<ItemDataMgr>.instance().GetItemUID( DBID2, ItemID_2 );
					Dictionary<string, object> jsonEquipInfo_ = Json.Deserialize(jsonPetInfo["Equip2Info"].ToString()) as Dictionary<string, object>;
					Dictionary<string, object> dicCItemData_ = jsonEquipInfo_;
					dicCItemData_["ID"] = DBID2;
					dicCItemData_["ItemID"] = ItemID_2;
					Dictionary<string, object> sEquipData = Json.Deserialize(jsonPetInfo["Equip2Info"].ToString()) as Dictionary<string, object>;
					dicCItemData_["StrengthValue1"] = Convert.ToInt32(sEquipData["StrengthValue1"]);
					dicCItemData_["StrengthValue2"] = Convert.ToInt32(sEquipData["StrengthValue2"]);
					dicCItemData_["StrengthLV"] = Convert.ToInt32(sEquipData["nStrengthLV"]);
					dicCItemData_["AdditionValue"] = sEquipData["AdditionValue"];
					Singleton<ItemDataMgr>.instance().UpdateItemData(new CItemData(dicCItemData_));
				}
			}
			
			if (jsonFriend.ContainsKey("PlayerLV"))
			{
				fd.PlayerLV = Convert.ToInt32(jsonFriend["PlayerLV"].ToString());
			}

			// LastTime is converted only when non-empty, so blank times keep FriendTime's default.
			if (jsonFriend.ContainsKey("LastTime") && jsonFriend["LastTime"].ToString().Length > 0)
			{
				fd.FriendTime = Convert.ToDateTime(jsonFriend["LastTime"]);
			}
			if (jsonFriend.ContainsKey("URL"))
			{
				string L_Facebook_url = jsonFriend["URL"] as string; 
				fd.IconURL = L_Facebook_url;
			}

			// GTInfo is JSON text; when it parses, its image URL replaces the URL read above and
			// its SNS ID fills FacebookUID.
			if (jsonFriend.ContainsKey("GTInfo"))
			{
				Dictionary<string, object> GTInfo = Json.Deserialize(jsonFriend["GTInfo"].ToString()) as Dictionary<string, object>;
				if(GTInfo != null)
				{
					fd.IconURL = GTInfo["szImageURL"].ToString();
					fd.FacebookUID = GTInfo["szSnsID"].ToString();
				}
			}

			// Defaults first, so a reply missing either PK key leaves the friend unranked.
			fd.PKScore = 0;
			fd.PKRank = ePKRank.NoJoin;
			if (jsonFriend.ContainsKey("PKScore") && jsonFriend.ContainsKey("PKRank"))
			{
				fd.PKScore = Convert.ToInt32(jsonFriend["PKScore"]);
				int PKRank_ = Convert.ToInt32(jsonFriend["PKRank"]);
				// Only ranks 1 to 9 map to ePKRank; any other number leaves NoJoin.
				if (PKRank_ >= 1 && PKRank_ <= 9)
				{
					fd.PKRank = (ePKRank)PKRank_;
				}
			}

			FriendDataList_.Add(fd);
        }
		// 當原有跟目前朋友不相符 則 出現小圖示
		if (BeforecNum_ < FriendDataList_.Count)
		{
			// The tip needs both a larger list and a counter above 0; the counter rises only when
			// the list grew. Example: 0 to 5 friends on the first load gives no tip and counter 1,
			// then 5 to 6 sets the tip.
			if (m_iGetFriendCounter != 0)
				Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.Friend, true);
			m_iGetFriendCounter++;
		}
    }
	
	/// <summary>
	/// 隨機取得8位非好友
	/// </summary>
	public void GetOtherPlayerFromServer()
	{
		// The reply is merged into NotFriendDataList_ by Friend_GetRandomPlayerComplete; nothing
		// is cleared first.
		WebServices.Instance.mGameService.Friend_GetRandomPlayerAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}
	
	/// <summary>
	/// 隨機取得8位非好友 -> Back
	/// </summary>
	private void Friend_GetRandomPlayerComplete(int errorCode, object result, object userState)
	{
		// Reported before the error check, so the login sequence continues even on failure.
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_GetOtherPlayerFromServer);

		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;

		// CheckServerError returning true means the reply is an error and the stranger list is
		// left as it was.
		if (NetworkCompleteFunction.Instance.CheckServerError (jsonResult,	string.Empty))
			return;
		
		Debug.Log("[Friend_GetRandomPlayerComplete] Finish");
		
		// Each entry is parsed the same way as in the old friend-list handler, but FriendState is
		// false and no PK fields are read.
		List<object> jsonContent = Json.Deserialize(jsonResult["Data"].ToString()) as List<object>;
		
		for (int i = 0; i < jsonContent.Count; i++)
		{
			Dictionary<string, object> jsonFriend = jsonContent[i] as Dictionary<string, object>;
			int iFriendID = Convert.ToInt32(jsonFriend["ID"].ToString());
			string strFriendName = jsonFriend["Name"].ToString();
			
			FriendData fd = AddFriendDataFromServer(iFriendID, strFriendName, false);			
						
			if (jsonFriend.ContainsKey("PetInfo"))
			{
				Dictionary<string, object> jsonPetInfo = jsonFriend["PetInfo"] as Dictionary<string, object>;
				fd.PetID = Convert.ToInt32(jsonPetInfo["PetID"].ToString());
				fd.PetLV = Convert.ToInt32(jsonPetInfo["Level"].ToString());
				fd.PetElement[0] = (PetAttr)Convert.ToInt32(jsonPetInfo["Skill1"].ToString());
				fd.PetElement[1] = (PetAttr)Convert.ToInt32(jsonPetInfo["Skill2"].ToString());
				fd.PetElement[2] = (PetAttr)Convert.ToInt32(jsonPetInfo["Skill3"].ToString());
				fd.PetElement[3] = (PetAttr)Convert.ToInt32(jsonPetInfo["Skill4"].ToString());
				
				//隊長的裝備
				int DBID = Convert.ToInt32(jsonPetInfo["Equip1"].ToString());
				if (DBID != 0)
				{
					int ItemID_ = Convert.ToInt32(jsonPetInfo["Equip1ItemID"].ToString());
					fd.ItemUID0 = Singleton<ItemDataMgr>.instance().GetItemUID( DBID, ItemID_ );
					Dictionary<string, object> jsonEquipInfo_ = Json.Deserialize(jsonPetInfo["Equip1Info"].ToString()) as Dictionary<string, object>;
					Dictionary<string, object> dicCItemData_ = jsonEquipInfo_;
					dicCItemData_["ID"] = DBID;
					dicCItemData_["ItemID"] = ItemID_;
					Dictionary<string, object> sEquipData = Json.Deserialize(jsonPetInfo["Equip1Info"].ToString()) as Dictionary<string, object>;
					dicCItemData_["StrengthValue1"] = Convert.ToInt32(sEquipData["StrengthValue1"]);
					dicCItemData_["StrengthValue2"] = Convert.ToInt32(sEquipData["StrengthValue2"]);
					dicCItemData_["StrengthLV"] = Convert.ToInt32(sEquipData["nStrengthLV"]);
					dicCItemData_["AdditionValue"] = sEquipData["AdditionValue"];
					Singleton<ItemDataMgr>.instance().UpdateItemData(new CItemData(dicCItemData_));
				}

				//隊長的裝備
				int DBID2 = Convert.ToInt32(jsonPetInfo["Equip2"].ToString());
				if (DBID2 != 0)
				{
					int ItemID_2 = Convert.ToInt32(jsonPetInfo["Equip2ItemID"].ToString());
					fd.ItemUID1 = Singleton<ItemDataMgr>.instance().GetItemUID( DBID2, ItemID_2 );
					Dictionary<string, object> jsonEquipInfo_ = Json.Deserialize(jsonPetInfo["Equip2Info"].ToString()) as Dictionary<string, object>;
					Dictionary<string, object> dicCItemData_ = jsonEquipInfo_;
					dicCItemData_["ID"] = DBID2;
					dicCItemData_["ItemID"] = ItemID_2;
					Dictionary<string, object> sEquipData = Json.Deserialize(jsonPetInfo["Equip2Info"].ToString()) as Dictionary<string, object>;
					dicCItemData_["StrengthValue1"] = Convert.ToInt32(sEquipData["StrengthValue1"]);
					dicCItemData_["StrengthValue2"] = Convert.ToInt32(sEquipData["StrengthValue2"]);
					dicCItemData_["StrengthLV"] = Convert.ToInt32(sEquipData["nStrengthLV"]);
					dicCItemData_["AdditionValue"] = sEquipData["AdditionValue"];
					Singleton<ItemDataMgr>.instance().UpdateItemData(new CItemData(dicCItemData_));
				}
			}
			
			if (jsonFriend.ContainsKey("PlayerLV"))
			{
				fd.PlayerLV = Convert.ToInt32(jsonFriend["PlayerLV"].ToString());
			}
			if (jsonFriend.ContainsKey("LastTime") && jsonFriend["LastTime"].ToString().Length > 0)
			{
				fd.FriendTime = Convert.ToDateTime(jsonFriend["LastTime"]);
			}
			if (jsonFriend.ContainsKey("URL"))
			{
				string L_Facebook_url = jsonFriend["URL"] as string; 
				fd.IconURL = L_Facebook_url;
			}

			if (jsonFriend.ContainsKey("GTInfo"))
			{
				Dictionary<string, object> GTInfo = Json.Deserialize(jsonFriend["GTInfo"].ToString()) as Dictionary<string, object>;
				if(GTInfo != null)
				{
					fd.IconURL = GTInfo["szImageURL"].ToString();
					fd.FacebookUID = GTInfo["szSnsID"].ToString();
				}
			}

			//尋找此筆 不是朋友的用戶資料 是否已在List裡面
			bool bFindIt = false;
			// A player already listed is replaced by the fresh record, keeping its position; new
			// players are appended, and earlier candidates are never dropped here.
			for(int j = 0; j < NotFriendDataList_.Count; j++)
			{
				if (NotFriendDataList_[j].ID == iFriendID)
				{
					bFindIt = true;
					NotFriendDataList_[j] = fd;
					break;
				}
			}
			if (!bFindIt)
			{
				NotFriendDataList_.Add(fd);
			}
        }
    }

	/// <summary>
	/// 取得要加我為朋友的清單
	/// </summary>
	public void GetAddFriendReqFromServer()
	{
		// Handled by Friend_GetAllAddFriendReqComplete, which replaces the request list and
		// updates the request new-tip.
		WebServices.Instance.mGameService.Friend_GetAllAddFriendReqAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}
	/// <summary>
	/// 取得要加我為朋友的清單 -> Back
	/// </summary>
	private void Friend_GetAllAddFriendReqComplete(int errorCode, object result, object userState)
	{
		// Reported before parsing, so a bad reply cannot stall the login sequence.
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_GetAddFriendReqFromServer);
		
		// Cleared before the Result check, so a failed reply leaves no pending requests.
		AddFriendReqList_.Clear();
		
		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		int errResult = Convert.ToInt32(jsonResult["Result"]);
		if (errResult != 0) return;
		
		Debug.Log("[Friend_GetAllAddFriendReqComplete] Finish");
		
		List<object> jsonContent = Json.Deserialize(jsonResult["Data"].ToString()) as List<object>;
		
		for (int i = 0; i < jsonContent.Count; i++)
		{
			Dictionary<string, object> jsonFriend = jsonContent[i] as Dictionary<string, object>;
			int iFriendID = Convert.ToInt32(jsonFriend["ID"].ToString());
			string strFriendName = jsonFriend["Name"].ToString();
			
			FriendData fd = AddFriendDataFromServer(iFriendID, strFriendName, false);

			if (jsonFriend.ContainsKey("PlayerLV"))
			{
				fd.PlayerLV = Convert.ToInt32(jsonFriend["PlayerLV"].ToString());
			}
			if (jsonFriend.ContainsKey("LastTime") && jsonFriend["LastTime"].ToString().Length > 0)
			{
				fd.FriendTime = Convert.ToDateTime(jsonFriend["LastTime"]);
			}

			if (jsonFriend.ContainsKey("PetInfo"))
			{
				Dictionary<string, object> jsonPetInfo = jsonFriend["PetInfo"] as Dictionary<string, object>;
				fd.PetID = Convert.ToInt32(jsonPetInfo["PetID"].ToString());
				fd.PetLV = Convert.ToInt32(jsonPetInfo["Level"].ToString());
				fd.PetElement[0] = (PetAttr)Convert.ToInt32(jsonPetInfo["Skill1"].ToString());
				fd.PetElement[1] = (PetAttr)Convert.ToInt32(jsonPetInfo["Skill2"].ToString());
				fd.PetElement[2] = (PetAttr)Convert.ToInt32(jsonPetInfo["Skill3"].ToString());
				fd.PetElement[3] = (PetAttr)Convert.ToInt32(jsonPetInfo["Skill4"].ToString());
				
				//隊長的裝備
				int DBID = Convert.ToInt32(jsonPetInfo["Equip1"].ToString());
				if (DBID != 0)
				{
					int ItemID_ = Convert.ToInt32(jsonPetInfo["Equip1ItemID"].ToString());
					fd.ItemUID0 = Singleton<ItemDataMgr>.instance().GetItemUID( DBID, ItemID_ );
					Dictionary<string, object> jsonEquipInfo_ = Json.Deserialize(jsonPetInfo["Equip1Info"].ToString()) as Dictionary<string, object>;
					Dictionary<string, object> dicCItemData_ = jsonEquipInfo_;
					dicCItemData_["ID"] = DBID;
					dicCItemData_["ItemID"] = ItemID_;
					Dictionary<string, object> sEquipData = Json.Deserialize(jsonPetInfo["Equip1Info"].ToString()) as Dictionary<string, object>;
					dicCItemData_["StrengthValue1"] = Convert.ToInt32(sEquipData["StrengthValue1"]);
					dicCItemData_["StrengthValue2"] = Convert.ToInt32(sEquipData["StrengthValue2"]);
					dicCItemData_["StrengthLV"] = Convert.ToInt32(sEquipData["nStrengthLV"]);
					dicCItemData_["AdditionValue"] = sEquipData["AdditionValue"];
					Singleton<ItemDataMgr>.instance().UpdateItemData(new CItemData(dicCItemData_));
				}
				
				//隊長的裝備
				int DBID2 = Convert.ToInt32(jsonPetInfo["Equip2"].ToString());
				if (DBID2 != 0)
				{
					int ItemID_2 = Convert.ToInt32(jsonPetInfo["Equip2ItemID"].ToString());
					fd.ItemUID1 = Singleton<ItemDataMgr>.instance().GetItemUID( DBID2, ItemID_2 );
					Dictionary<string, object> jsonEquipInfo_ = Json.Deserialize(jsonPetInfo["Equip2Info"].ToString()) as Dictionary<string, object>;
					Dictionary<string, object> dicCItemData_ = jsonEquipInfo_;
					dicCItemData_["ID"] = DBID2;
					dicCItemData_["ItemID"] = ItemID_2;
					Dictionary<string, object> sEquipData = Json.Deserialize(jsonPetInfo["Equip2Info"].ToString()) as Dictionary<string, object>;
					dicCItemData_["StrengthValue1"] = Convert.ToInt32(sEquipData["StrengthValue1"]);
					dicCItemData_["StrengthValue2"] = Convert.ToInt32(sEquipData["StrengthValue2"]);
					dicCItemData_["StrengthLV"] = Convert.ToInt32(sEquipData["nStrengthLV"]);
					dicCItemData_["AdditionValue"] = sEquipData["AdditionValue"];
					Singleton<ItemDataMgr>.instance().UpdateItemData(new CItemData(dicCItemData_));
				}
			}
			
			if (jsonFriend.ContainsKey("URL"))
			{
				string L_Facebook_url = jsonFriend["URL"] as string; 
				fd.IconURL = L_Facebook_url;
			}

			if (jsonFriend.ContainsKey("GTInfo"))
			{
				Dictionary<string, object> GTInfo = Json.Deserialize(jsonFriend["GTInfo"].ToString()) as Dictionary<string, object>;
				if(GTInfo != null)
				{
					fd.IconURL = GTInfo["szImageURL"].ToString();
					fd.FacebookUID = GTInfo["szSnsID"].ToString();
				}
			}

			// 尋找此筆 要求加友人 的用戶資料 是否已在List裡面
			bool bFindIt = false;
			// A player listed twice in one reply keeps only the last record, in the slot of the
			// first.
			for(int j = 0; j < AddFriendReqList_.Count; j++)
			{
				if (AddFriendReqList_[j].ID == iFriendID)
				{
					bFindIt = true;
					AddFriendReqList_[j] = fd;
					break;
				}
			}
			
			if (!bFindIt)
      {
				AddFriendReqList_.Add(fd);
      }
        }

    // 好友邀請箱 :小圖示 若數量大於0 則顯示
	Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.FriendReq, AddFriendReqList_.Count > 0);
	}
	
	/// <summary>
	/// 同意或拒絕加我為好友
	/// </summary>
	/// <param name="ID">送出需求者ID</param>
	/// <param name="IsAgree">是否加我好友</param>
	public void AddFriendResult(int ID, int IsAgree)
	{				
		// The ID and choice travel as userState; the handler unboxes them with (int) casts, so
		// both must stay boxed ints in this order.
		List<object> userState = new List<object>();
		userState.Add(ID);
		userState.Add(IsAgree);
		
		// The reply goes to Friend_SendAddFriendResultComplete, which moves an accepted player
		// into the friend list.
		WebServices.Instance.mGameService.Friend_SendAddFriendResultAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, ID, IsAgree, userState);
	}
	/// <summary>
	/// 同意或拒絕加我為好友 -> Back
	/// </summary>
	private void Friend_SendAddFriendResultComplete(int errorCode, object result, object userState)
	{
		// No protocol is reported here, so this call is not part of the login sequence.
		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		int errResult = Convert.ToInt32(jsonResult["Result"]);
		if (errResult != 0) return;
		
		Debug.Log("[Friend_SendAddFriendResultComplete] Finish");
		
		
		// Index 0 is the requester ID and index 1 the choice, as packed by AddFriendResult.
		List<object> getValue = userState as List<object>;
		int ID = (int)getValue[0];
		int IsAgree = (int)getValue[1];
		
		for (int i = 0; i < AddFriendReqList_.Count; i++)
		{
			if (AddFriendReqList_[i].ID == ID)
			{
				// The request is removed whether it was accepted or declined, before the choice is
				// checked.
				FriendData fd = AddFriendReqList_[i];
				AddFriendReqList_.RemoveAt(i);
				
				if (IsAgree == 1)
				{
					fd.PKScore = 0;
					fd.PKRank = ePKRank.NoJoin;
					// The PK score and rank come from the top level of this reply, not from the
					// request entry; ranks outside 1 to 9 stay NoJoin.
					if (jsonResult.ContainsKey("PKScore") && jsonResult.ContainsKey("PKRank"))
					{
						fd.PKScore = Convert.ToInt32(jsonResult["PKScore"]);
						int PKRank_ = Convert.ToInt32(jsonResult["PKRank"]);
						if (PKRank_ >= 1 && PKRank_ <= 9)
						{
							fd.PKRank = (ePKRank)PKRank_;
						}
					}

					bool bFindIt_ = false;

					// An existing friend with this ID is replaced, otherwise the player is
					// appended, so the friend list holds no duplicate after accepting.
					for(int j = 0; j < FriendDataList_.Count; j++)
					{
						if (FriendDataList_[j].ID == ID )
						{
							bFindIt_ = true;
							FriendDataList_[j] = fd;
							break;
						}
					}
					if (!bFindIt_)
					{
						FriendDataList_.Add(fd);
					}
					Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Accept_Friend")} );
				}
		
				// Choice 0 shows the decline message; values other than 0 and 1 remove the request
				// silently.
				if (IsAgree == 0)
					Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Deny_Friend")} );
				
				break;
			}
		}
		//好友邀請箱 :小圖示 若數量大於0 則顯示
		Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.FriendReq, AddFriendReqList_.Count > 0);
		// Raised after every successful reply, even when the ID was no longer in the request list.
		Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_CallBack_UpdateUI, new object[]{"VerifyFriendListEnable"} );
	}
	
	/// <summary>
	/// 我要加此玩家為好友
	/// </summary>
	/// <param name="ID">被加ID.</param>
	public void AddFriend( int ID )
	{
		//添加不是朋友的ID
		mNeedApplyFriendMap[ID] = 0;

		//如果對方已加我為朋友 則
		bool IsSomeOneHasAddMe = false;
		// Looks for a pending request from the same player before sending one.
		foreach(FriendData fd in AddFriendReqList_)
		{
			if(fd.ID == ID)
			{
				IsSomeOneHasAddMe = true;
				break;
			}
		}

		if(IsSomeOneHasAddMe == true)
		{
			// If that player already asked, their request is accepted instead, which adds them as
			// a friend directly; the map entry above is set either way.
			AddFriendResult(ID,1);
		}
		else
		{
			// The final ID argument is the userState that Friend_SendAddFriendReqComplete casts
			// back to int.
			WebServices.Instance.mGameService.Friend_SendAddFriendReqAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, ID, ID);
		}
	}
	/// <summary>
	/// 我要加此玩家為好友 -> back
	/// </summary>
	private void Friend_SendAddFriendReqComplete(int errorCode, object result, object userState)
	{
		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		int errResult = Convert.ToInt32(jsonResult["Result"]);

		// Known refusals -2, -3, -4 and -6 each show their own message; any other non-zero result
		// returns silently.
		if(errResult == -2)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Has_Applied")} );
		}
		else if(errResult == -3)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Friend_Applied")} );
		}
		else if(errResult == -4)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Friend_AllReady")} );
		}
		else if(errResult == -6)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Friend_ReqFull")} );
		}
		// 0: 成功
		if(errResult != 0)
			return;
		
		Debug.Log("[Friend_SendAddFriendReqComplete] Finish");
		
		// The ID is the userState passed by AddFriend.
		int ID = (int)userState;
		
		//刪除 非朋友 清單
		if (NotFriendDataList_.Count > 2)
		{
			// Runs only when more than two candidates remain, so with one or two strangers the
			// requested player stays listed.
			for (int i=0; i < NotFriendDataList_.Count; i++)
			{
				if (NotFriendDataList_[i].ID == ID )
				{
					NotFriendDataList_.RemoveAt(i);
					break;
				}
			}
		}
	
		Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Apply_Friend")} );
	}
	
	/// <summary>
	/// 刪除我的好友
	/// </summary>
	/// <param name="ID">好友ID.</param>
	public void DeleteFriend( int ID )
	{
		// The ID doubles as userState so the handler knows which friend to remove locally.
		WebServices.Instance.mGameService.Friend_DeleteFriendAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, ID, ID);
	}
	/// <summary>
	/// 刪除我的好友 -> Back
	/// </summary>
	private void Friend_DeleteFriendComplete(int errorCode, object result, object userState)
	{
		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		int errResult = Convert.ToInt32(jsonResult["Result"]);
		if (errResult != 0) return;
		
		Debug.Log("[Friend_DeleteFriendComplete] Finish");
		
		// Only the first entry with that ID is removed, and only after the server returned 0.
		int ID = (int)userState;
		for (int i = 0; i < FriendDataList_.Count; i++)
		{
			if (FriendDataList_[i].ID == ID)
			{
				FriendDataList_.RemoveAt(i);
				break;
			}
		}
		
		Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Delete_Friend")} );
		
		// The UI update event follows the message so open friend screens can refresh.
		Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_CallBack_UpdateUI, new object[]{"FriendListEnable"} );
	}

	#region ************** 友情值 **************
	/// <summary>
	/// 跟朋友要心
	/// </summary>
	/// <param name="ID">被送心ID</param>
	public void NeedEnergyFromFriend( int ID )
	{
		// Handled by Friend_NeedEnergyComplete, which only shows messages and changes no local
		// list.
		WebServices.Instance.mGameService.Friend_NeedEnergyAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, ID, ID);
	}
	/// <summary>
	/// 跟朋友要心 -> Back
	/// </summary>
	private void Friend_NeedEnergyComplete(int errorCode, object result, object userState)
	{
		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		// -101 and -2 have messages of their own; any other non-zero result returns silently.
		int errResult = Convert.ToInt32(jsonResult["Result"].ToString());
		//無法跟自己要
		if (errResult == -101)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Get_FriendValue_Self")} );
			return;
		}
		//今日已從此朋友處得到好友點數
		if (errResult == -2)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Got_FriendValue_AllReady")} );
			return;
		}
		if (errResult != 0)
			return;
		
		Debug.Log("[Friend_NeedEnergyComplete] Finish");
		// 來源, 目標
		int iFrom = Convert.ToInt32(jsonResult["From"].ToString());
		// On success the reply must carry From and TO, because the dictionary indexer throws when
		// either is missing.
		int iTo = Convert.ToInt32(jsonResult["TO"].ToString());
		Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Get_FriendValue")} );
	}
		
	/// <summary>
	/// 跟朋友送心
	/// </summary>
	/// <param name="ID">被送心ID</param>
	public void SendEnergyToFriend( int ID, FriendValueSource eSource )
	{
		// Refused locally only when the ID is a friend, its flag is set, and IsToday is true.
		// IsToday runs only when the flag is set, so a flagged friend on a new day resets every
		// flag and the request still goes out.
		FriendData fd = GetFriendDataByFriendID(ID);
		if (fd != null && fd.IsSendEnergy && IsToday())
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Sent_FriendValue_AllReady")} );
			return;
		}
		// The source enum travels as an int, and the ID is the userState.
		WebServices.Instance.mGameService.Friend_GiveEnergyAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, ID, (int)eSource, ID);
		// The stamp is written as soon as the request is sent, before the reply, so IsToday
		// compares against the day of the last attempt.
		ClientSaveFile.instance().SetString(Const.m_strSendFriendValueTimeStamp, string.Format("{0:yyyyMMdd}",System.DateTime.Now));
		// The invite goes out only when the friend is known and has a non-empty FacebookUID.
		if(fd != null && fd.FacebookUID != string.Empty)
		{
			FaceBookMgr.instance().FBInvite(new List<string>() { fd.FacebookUID }, "「唯舞獨尊」2013年全新力作【驅魔師】，將用嶄新玩法征服你的遊戲魂魂魂魂！", "唯舞獨尊驅魔師");
		}
	}
	/// <summary>
	/// 跟朋友送心 -> Back
	/// </summary>
	private void Friend_GiveEnergyComplete(int errorCode, object result, object userState)
	{
		// -101 and -2 are handled before the generic failure check.
		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		int errResult = Convert.ToInt32(jsonResult["Result"].ToString());
		int iFrom = 0;
		int iTo = 0;
		if (errResult == -101)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Send_FriendValue_Self")} );
			return;
		}
		//同朋友同日只能送 接收方要求的次數
		if (errResult == -2)
		{
			// -2 means this friend already received energy, so the friend is still flagged; the
			// next local check then refuses without a server call.
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Sent_FriendValue_AllReady")} );
			if (jsonResult.ContainsKey("TO"))
			{
				iTo = Convert.ToInt32(jsonResult["TO"].ToString());
				OnFriendValueFlag(iTo);
			}
			return;
		}
		if (errResult != 0)
			return;

		Debug.Log("[Friend_GiveEnergyComplete] Finish");

		// 來源, 目標
		iFrom = Convert.ToInt32(jsonResult["From"].ToString());
		iTo = Convert.ToInt32(jsonResult["TO"].ToString());
		// Success flags the receiving friend so repeated sends the same day are refused locally.
		OnFriendValueFlag(iTo);

		// 成功才會
		if (errResult == 0)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Send_FriendValue")} );
		}

	}
	#endregion

	#region My App Push
	/// <summary>
	/// 聯結遊戲平台m 詢問使用者是否有安裝
	/// </summary>
	public void Net_QueryIntallPush( List<string> listFBIDList)
	{
		// Serializes the ID list as a JSON array and sends it through FB_UpdateInstallPush, whose
		// reply goes to FB_UpdateInstallPushComplete.
		WebServices.Instance.mGameService.FB_UpdateInstallPushAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, Json.Serialize(listFBIDList), null);
	}
	/// <summary>
	/// 聯結遊戲平台m 詢問使用者是否有安裝 -> back
	/// </summary>
	private void FB_UpdateInstallPushComplete(int errorCode, object result, object userState)
	{
		// On success IsInstallPush is incremented and an energy sync is requested, not overwritten
		// as in the query reply.
		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		int errResult = Convert.ToInt32(jsonResult["Result"]);
		if (errResult != 0)
			return;
		//主要Player遊戲內獲得鑽石
        Singleton<PlayerInfo>.instance().IsInstallPush++;
        // The sync is requested through an event carrying Net_SyncServerEnergy.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, new object[] {Const.Net_SyncServerEnergy});
	}
	
	/// <summary>
	/// 聯結遊戲平台m 詢問使用者是否有安裝
	/// </summary>
	public void Net_QueryIntallPush()
	{
		// This overload calls FB_QueryInstallPush, whose handler sets IsInstallPush from the
		// server.
		WebServices.Instance.mGameService.FB_QueryInstallPushAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}
	/// <summary>
	/// 聯結遊戲平台m 詢問使用者是否有安裝 -> back
	/// </summary>
	private void FB_QueryInstallPushComplete(int errorCode, object result, object userState)
	{
		// Reported before parsing so the login sequence moves on even on error.
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_Net_QueryIntallPush);

		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		int errResult = Convert.ToInt32(jsonResult["Result"]);
		if (errResult != 0)
			return;

		// DBResult is JSON text; its nOut value replaces IsInstallPush outright.
		Dictionary<string, object> jsonContent = Json.Deserialize(jsonResult["DBResult"].ToString()) as Dictionary<string, object>;
		int iType = Convert.ToInt32(jsonContent["nOut"].ToString());
		Singleton<PlayerInfo>.instance().IsInstallPush = iType;
	}
	#endregion
	#region Friend Stage Data

	public void Friend_GetSpaceSelfBySpaceID(int SpaceID)
	{
		// The space ID is also the userState so the reply can be stored under the right key.
		WebServices.Instance.mGameService.Friend_GetSpaceSelfAsyncEX(WebServices.Instance.sessionKey,WebServices.Instance.OTP , SpaceID , SpaceID);
	}

	private void Friend_GetSpaceSelfComplete(int errorCode, object result, object userState)
	{
		FriendData dataTemp;
		List<FriendData> csList = new List<FriendData>();
		// The userState must be the boxed int space ID sent by Friend_GetSpaceSelfBySpaceID.
		int spaceid = (int)userState;

		// This reply is a bare JSON array with no Result wrapper; each element is cast to a
		// dictionary, which throws for any other shape.
		List<object> tResult = Json.Deserialize(result.ToString()) as List<object>;
		foreach (Dictionary<string,object> data in tResult )
		{
			dataTemp = new FriendData();
			dataTemp.ID = Convert.ToInt32(data["ID"]);
			dataTemp.FriendName = data["Name"].ToString();
			dataTemp.StageScore = Convert.ToInt32(data["Score"]);
			dataTemp.IconURL = data["URL"].ToString();
			dataTemp.Friend_Rank = Convert.ToInt32(data["Rank"].ToString());
			// Unlike the friend-list handlers, GTInfo is read without a ContainsKey check, so
			// every entry must carry it.
			Dictionary<string, object> GTInfo = Json.Deserialize(data["GTInfo"].ToString()) as Dictionary<string, object>;
			if(GTInfo != null)
			{
				dataTemp.IconURL = GTInfo["szImageURL"].ToString();
				dataTemp.FacebookUID = GTInfo["szSnsID"].ToString();
			}

			dataTemp.IsSendEnergy = false;
			csList.Add(dataTemp);
		}
		// Overwrites any earlier result for the space; this key is also the cache test in
		// GetSpaceDataFromServer.
		this.SelfStageData[spaceid] = csList;
	}

	public void Friend_GetSpaceTop4BySpaceID(int SpaceID)
	{
		// Reply handled by Friend_GetSpaceTop4Complete, keyed by the space ID passed as userState.
		WebServices.Instance.mGameService.Friend_GetSpaceTop4AsyncEX(WebServices.Instance.sessionKey,WebServices.Instance.OTP , SpaceID , SpaceID);
	}

	private void Friend_GetSpaceTop4Complete(int errorCode, object result, object userState)
	{
		FriendData dataTemp;
		List<FriendData> csList = new List<FriendData>();
		int spaceid = (int)userState;

		List<object> tResult = Json.Deserialize(result.ToString()) as List<object>;
		// Counts elements in reply order and stops after the third, so a fourth entry is never
		// stored.
		int i = 0;
		foreach (Dictionary<string,object> data in tResult )
		{
			i ++;
			if(i > 3)
				break;
			
			dataTemp = new FriendData();
			dataTemp.ID = Convert.ToInt32(data["ID"]);
			dataTemp.FriendName = data["Name"].ToString();
			dataTemp.StageScore = Convert.ToInt32(data["Score"]);
			dataTemp.IconURL = data["URL"].ToString();
			dataTemp.Friend_Rank = Convert.ToInt32(data["Rank"].ToString());
			Dictionary<string, object> GTInfo = Json.Deserialize(data["GTInfo"].ToString()) as Dictionary<string, object>;
			if(GTInfo != null)
			{
				dataTemp.IconURL = GTInfo["szImageURL"].ToString();
				dataTemp.FacebookUID = GTInfo["szSnsID"].ToString();
			}
			dataTemp.IsSendEnergy = false;
			csList.Add(dataTemp);
		}
		// The capped list replaces any earlier one for this space.
		this.FriendStageData[spaceid] = csList;
	}
	#endregion

	public void FB_POEnergyToServer()
	{
		WebServices.Instance.mGameService.Friend_FBPOEnergyAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}
	
	private void Friend_FBPOEnergyComplete(int errorCode, object result, object userState)
	{
		Debug.Log("[Friend_FBPOEnergyComplete] Finish");
		
		// After the server call the client asks for an energy sync through the same event used by
		// the install-push reply.
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, new object[] {Const.Net_SyncServerEnergy});
	}
	
	public void FB_POFriendValueToServer()
	{
		// Reply only logged; no local state changes.
		WebServices.Instance.mGameService.Friend_FBPOFriendValueAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}
	
	private void Friend_FBPOFriendValueComplete(int errorCode, object result, object userState)
	{
		Debug.Log("[Friend_FBPOFriendValueComplete] Finish");
	}

	//取得最速紀錄的朋友
	public void Friend_GetMaxOutPoseFromServer()
	{
		// Reply handled by Friend_GetMaxOutPoseComplete, which rebuilds MaxOutPose.
		WebServices.Instance.mGameService.Friend_GetMaxOutPoseAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}

	private void Friend_GetMaxOutPoseComplete(int errorCode, object result, object userState)
	{
		// Reported first so the login sequence moves on whatever the reply holds.
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_Friend_GetMaxOutPoseFromServer);

		Debug.Log("[Friend_GetMaxOutPoseComplete] Finish");
		Debug.Log(result.ToString());

		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		int Result = Convert.ToInt32(jsonResult["Result"].ToString());

		if(Result != 0)
		{
			Debug.Log("[Friend_GetMaxOutPoseComplete Error] " + Result.ToString());
			return;
		}

		// Cleared only after Result is 0, so a failed reply keeps the old records, while a null
		// Info afterwards leaves the map empty.
		MaxOutPose.Clear();

		Dictionary<string, object> jsonContent = Json.Deserialize(jsonResult["Info"].ToString()) as Dictionary<string, object>;
		if(jsonContent == null)
		{
			Debug.Log("[Friend_GetMaxOutPoseComplete NULL]");
			return;
		}

		foreach (KeyValuePair<string, object> data in jsonContent)
		{
			// Each key is a space ID written as a string, and each value is a list of account IDs.
			List<object> Victims = jsonContent[data.Key] as List<object>;
			List<int> VictimsInt = new List<int>();
			foreach(object victim in Victims)
			{
				VictimsInt.Add(Convert.ToInt32(victim.ToString()));
			}

			// A key with the same number replaces the earlier entry.
			int key = Convert.ToInt32(data.Key.ToString());
			MaxOutPose[key] = VictimsInt;
		}
	}

	//取得AVATAR首抽礼的砸蛋碎片 -> Call At Login Server
	public void Player_GetGameTowerGiftFromServer()
	{
		// GetFriendDataFromServer calls this directly instead of queueing it, yet its handler
		// still reports the protocol finished.
		WebServices.Instance.mGameService.Player_GetGameTowerGiftAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}
	private void Player_GetGameTowerGiftComplete(int errorCode, object result, object userState)
	{
		// Only reports and logs; the reply content is not read.
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_Player_GetGameTowerGiftFromServer);
		Debug.Log("[Player_GetGameTowerGiftComplete] Finish");
	}

	#region Friend Recommand

	public void Friend_AddRecommanderFromServer(int iAccountID)
	{
		// The account ID is sent as given; no local list changes on reply.
		WebServices.Instance.mGameService.Friend_AddRecommanderAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, iAccountID, null);
	}

	private void Friend_AddRecommanderComplete(int errorCode, object result, object userState)
	{
		Debug.Log("[Friend_AddRecommanderComplete] Finish");
		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		// -99 and -1 each show their own refusal; every other result, zero or not, shows the
		// success message.
		int iResult = Convert.ToInt32(jsonResult["Result"].ToString());

		//Add This Character Has Recommanded
		if(iResult == -99)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Apply_Recommanded_AllReady")} );
		}
		//Can't Add Self
		else if(iResult == -1)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Apply_Recommand_Self")} );
		}
		else
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[]{StringMap.instance().Get("Social_Apply_Recommander_Success")} );
		}


	}
	#endregion

	#region Episode Rank

	//取父關卡的朋友
	public void Friend_GetParentStage()
	{
		// Reply handled by Friend_GetParentStageComplete, which rebuilds ParentStageDict and
		// raises the stage-data event.
		WebServices.Instance.mGameService.Friend_GetParentStageAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}

	private void Friend_GetParentStageComplete(int errorCode, object result, object userState)
	{
		// Reported before any check, so the login sequence continues on failure.
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_Friend_GetParentStage);

		Dictionary<string,object> res = Json.Deserialize(result.ToString()) as Dictionary<string,object>;
		int iResult = 0;
		// A reply without Result logs a warning and is then treated as Result 0.
		if(res.ContainsKey("Result"))
		{
			iResult = Convert.ToInt32(res["Result"]);
		}
		else
		{
			Singleton<DebugLogger>.instance().WriteLog("Friend", LogPriority.WARNING, "Resturn Data Cannot Find Key Result");				
		}
		if(iResult != 0)
			return;

		if(!res.ContainsKey("ParentStageInfo"))
		{
			Singleton<DebugLogger>.instance().WriteLog("Friend", LogPriority.WARNING, "Resturn Data Cannot Find Key ParentStageInfo");
			return;
		}

		// Replaced only after both checks pass; a failed reply keeps the previous mapping.
		ParentStageDict = new Dictionary<int, List<int>>();

		int ChildStageID = 0;
		int ParentStageID = 0;
		List<object> FriendList = new List<object>();
		// ParentStageInfo must be a dictionary, or this cast throws.
		foreach(KeyValuePair<string,object> ParentStageInfo in (Dictionary<string,object>)res["ParentStageInfo"])
		{
			ChildStageID = Convert.ToInt32(ParentStageInfo.Key);
			// Values that are not lists are skipped.
			FriendList = ParentStageInfo.Value as List<object>;
			if(FriendList == null)
			{
				continue;
			}
			foreach(object ParentStage in FriendList)
			{
				// Each listed number becomes a key collecting the outer keys under it. Example:
				// {"7":[100,101]} gives 100 → [7] and 101 → [7]; an outer key can sit under
				// several numbers.
				ParentStageID = Convert.ToInt32(ParentStage);
				//没有这个父关卡 设置过
				if(!ParentStageDict.ContainsKey(ParentStageID))
				{
					ParentStageDict.Add(ParentStageID,new List<int>());
				}

				ParentStageDict[ParentStageID].Add(ChildStageID);
			}
		}
		// Raised only after a full rebuild, so listeners can read GetParentStageList at once.
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Get_Friend_Stage_Data,new object[]{});
	}

	public void GetFriendListFromServer_New()
	{
		// Reply handled by Friend_GetFriendInfo_NewComplete, which stores ID and name only and
		// queues the rest.
		WebServices.Instance.mGameService.Friend_GetFriendInfo_NewAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}
	
	private void Friend_GetFriendInfo_NewComplete(int errorCode, object result, object userState)
	{
		// Reported first so the login sequence continues even on error.
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_GetFriendListFromServer_New);
		Dictionary<string, object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		
		if (NetworkCompleteFunction.Instance.CheckServerError (jsonResult,	string.Empty))
			return;
		
		// A reply without Data leaves the current friends intact, unlike the older handler, which
		// clears first.
		if(!jsonResult.ContainsKey("Data"))
		{
			return;
		}
		
		// The old count is kept for the new-tip check after the rebuild.
		int BeforecNum_ = FriendDataList_.Count;
		
		FriendDataList_.Clear();
		
		FriendData fd;
		// Here Data is already a parsed list, not JSON text, and each entry must be a dictionary.
		List<object> jsonContent = jsonResult["Data"] as List<object>;
		foreach(object FriendRaw in jsonContent)
		{
			Dictionary<string, object> jsonFriend = (Dictionary<string, object>)FriendRaw;
			// Only ID and name are known at this point; level, pet, icon and PK data arrive
			// through the detail reply.
			fd = AddFriendDataFromServer(Convert.ToInt32(jsonFriend["ID"]),jsonFriend["Name"].ToString(), true);
			FriendDataList_.Add(fd);
			// The queue is not cleared first, so a second reply queues the same IDs again.
			NeedOtherDataQueue.Enqueue(fd.ID);
		}
		
		// The counter rises on every successful reply with Data, not only on growth, so only the
		// first reply after construction can never set the tip.
		if (BeforecNum_ < FriendDataList_.Count && m_iGetFriendCounter != 0)
			Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.Friend, true);
		m_iGetFriendCounter++;
	}

	//等待List STACK 直到 List END
	public void GetFriendDetailInfoByFriendID()
	{
		// Set before sending so ChkFriandDataWaitingQueue will not push another detail protocol
		// meanwhile. The queue must not be empty here, since Queue.Dequeue throws on an empty
		// queue.
		WaitingOtherInfo = true;
		int Id = NeedOtherDataQueue.Dequeue();
		Dictionary<string, object> PostData = new Dictionary<string, object>();
		PostData.Add("MyFriendID",Id);
		// The dequeued ID travels both in the posted JSON as MyFriendID and as the userState.
		WebServices.Instance.mGameService.Friend_GetDetailInfoAsyncEX(WebServices.Instance.sessionKey,WebServices.Instance.OTP, Json.Serialize(PostData),Id);
	}

	private void Friend_GetDetailInfoComplete(int errorCode, object result, object userState)
	{
		// Reported and unflagged before any check, so even a failed reply lets the next queued ID
		// be requested.
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_GetFriendDetailInfo);
		WaitingOtherInfo = false;
		Dictionary<string,object> jsonResult = Json.Deserialize(result.ToString()) as Dictionary<string,object>;
		if (NetworkCompleteFunction.Instance.CheckServerError (jsonResult,	string.Empty))
			return;

		Dictionary<string, object> jsonContent;
		FriendData targetFriend;
		// A friend removed since the request, or a reply without FriendData, is dropped without
		// changes.
		if(!CheckDataCorrect((int)userState, jsonResult, out jsonContent, out targetFriend))
			return;
		
		// PlayerLV, LastTime, PKScore, PKRank, URL, GTInfo and PetInfo are all read without
		// ContainsKey, so each must be present.
		targetFriend.PlayerLV = Convert.ToInt32(jsonContent["PlayerLV"]);
		string  strTime = jsonContent["LastTime"].ToString();
		// An empty LastTime keeps the previous FriendTime.
		if (strTime != string.Empty)
		{
			targetFriend.FriendTime =  Convert.ToDateTime(strTime);
		}
		targetFriend.PKScore = Convert.ToInt32(jsonContent["PKScore"]);
		
		// Reset before mapping, so ranks outside 1 to 9 leave NoJoin.
		targetFriend.PKRank = ePKRank.NoJoin;
		int PKRank_ = Convert.ToInt32(jsonContent["PKRank"]);
		if (PKRank_ >= 1 && PKRank_ <= 9)
		{
			targetFriend.PKRank = (ePKRank)PKRank_;
		}
		
		targetFriend.IconURL = jsonContent["URL"].ToString();
		// Here GTInfo is already a dictionary rather than JSON text; when present it replaces the
		// URL and fills FacebookUID.
		Dictionary<string, object> GTInfo = jsonContent["GTInfo"] as Dictionary<string, object>;
		if(GTInfo != null)
		{
			targetFriend.IconURL = GTInfo["szImageURL"].ToString();
			targetFriend.FacebookUID = GTInfo["szSnsID"].ToString();
		}
		
		//隊長
		Dictionary<string, object> jsonPet = jsonContent["PetInfo"] as Dictionary<string, object>;
		// Pet data is applied only when PetInfo is a non-empty dictionary.
		if(jsonPet != null && jsonPet.Count > 0)
		{
			targetFriend.PetID = Convert.ToInt32(jsonPet["PetID"].ToString());
			targetFriend.PetLV = Convert.ToInt32(jsonPet["Level"].ToString());
			targetFriend.PetElement[0] = (PetAttr)Convert.ToInt32(jsonPet["Skill1"].ToString());
			targetFriend.PetElement[1] = (PetAttr)Convert.ToInt32(jsonPet["Skill2"].ToString());
			targetFriend.PetElement[2] = (PetAttr)Convert.ToInt32(jsonPet["Skill3"].ToString());
			targetFriend.PetElement[3] = (PetAttr)Convert.ToInt32(jsonPet["Skill4"].ToString());
			
			//隊長的裝備
			int DBID = Convert.ToInt32(jsonPet["Equip1"]);
			// Reused for the second slot; set only when that slot holds an item.
			int ItemID_ = 0;
			// An Equip1 of 0 leaves ItemUID0 and the item cache untouched.
			if (DBID != 0)
			{
				ItemID_ = Convert.ToInt32(jsonPet["Equip1ItemID"]);
				targetFriend.ItemUID0 = Singleton<ItemDataMgr>.instance().GetItemUID( DBID, ItemID_ );
				Dictionary<string, object> jsonEquipInfo_ = Json.Deserialize(jsonPet["Equip1Info"].ToString()) as Dictionary<string, object>;
				// Equip1Info is JSON text; SetEquipInfo copes with a null parse by storing ID and
				// ItemID only.
				SetEquipInfo(jsonEquipInfo_,DBID,ItemID_);
			}
			
			//隊長的裝備
			DBID = Convert.ToInt32(jsonPet["Equip2"]);
			// Second slot, stored in ItemUID1, with the same null handling.
			if (DBID != 0)
			{
				ItemID_ = Convert.ToInt32(jsonPet["Equip2ItemID"]);
				targetFriend.ItemUID1 = Singleton<ItemDataMgr>.instance().GetItemUID( DBID, ItemID_ );
				Dictionary<string, object> jsonEquipInfo_ = Json.Deserialize(jsonPet["Equip2Info"].ToString()) as Dictionary<string, object>;
				SetEquipInfo(jsonEquipInfo_,DBID,ItemID_);
			}
		}
	}

	/// <summary>
	/// 检查取得的数据是不是有错误资讯
	/// </summary>
	/// <returns><c>true</c>, if data correct was checked, <c>false</c> otherwise.</returns>
	private bool CheckDataCorrect(int TargetFriendID,Dictionary<string,object> SrcData, out Dictionary<string,object> ServerFriendData,out FriendData TargetFriendData)
	{
		// Both outputs start null, so every false return leaves them null.
		TargetFriendData = null;
		ServerFriendData = null;
		//Chk Data Correct
		foreach(FriendData friend in FriendDataList_)
		{
			if (friend.ID == TargetFriendID)
			{
				TargetFriendData = friend;
				break;
			}
		}
		// The target must still be a current friend.
		if (TargetFriendData == null) return false;
		
		if (SrcData.ContainsKey("FriendData"))
		{
			ServerFriendData = SrcData["FriendData"] as Dictionary<string, object>;
		}
		// FriendData must be a dictionary inside the reply; anything else fails the check.
		if (ServerFriendData == null) return false;
		return true;
	}

	/// <summary>
	/// Sets the equip info into ItemCache
	/// </summary>
	/// <param name="ScrData">Data From Server include "StrengthValue1,StrengthValue2,nStrengthLV,AdditionValue"</param>
	/// <param name="DBID">DBID</param>
	/// <param name="ItemID">Item I.</param>
	private void SetEquipInfo(Dictionary<string,object> ScrData, int DBID, int ItemID)
	{
		// Builds a new record instead of reusing the server dictionary, so only ID, ItemID and the
		// strength fields reach ItemDataMgr; nStrengthLV is stored as StrengthLV.
		Dictionary<string, object> dicCItemData_ = new Dictionary<string, object>();
		
		dicCItemData_["ID"] = DBID;
		dicCItemData_["ItemID"] = ItemID;
		// With no equipment info the item still gets cached with just its ID and ItemID.
		if(ScrData != null)
		{
			dicCItemData_["StrengthValue1"] = Convert.ToInt32(ScrData["StrengthValue1"]);
			dicCItemData_["StrengthValue2"] = Convert.ToInt32(ScrData["StrengthValue2"]);
			dicCItemData_["StrengthLV"] = Convert.ToInt32(ScrData["nStrengthLV"]);
			dicCItemData_["AdditionValue"] = ScrData["AdditionValue"];
		}
		Singleton<ItemDataMgr>.instance().UpdateItemData(new CItemData(dicCItemData_));
	}
	#endregion
	#endregion
}
