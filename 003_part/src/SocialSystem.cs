/*
 * Keeps a rotating window of up to 20 recommended FB friend IDs, plus an ID-to-name map, and
 * stores the ID list, the map and the window position in ClientSaveFile under three keys. The
 * private constructor reloads those records and, if any IDs exist, builds the first window at
 * once. CollectFBData changes memory only; the records are written back each time SetRecommandList
 * runs. The remaining members hold UI state: selection flags for the window, chosen indices with
 * open flags for the friend dialogs, and the current friend and verify lists.
 */
using System;
using System.Text;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class SocialSystem : Singleton<SocialSystem>
{
    // 推薦好友上限
    private const int m_iMaxRecommandFriend = 20;

	// 開窗用變數
    public int m_iChooseFriendIndex = 0;
    public bool m_FriendUIFlag = false;
    public int m_iChooseVerifyFriendIndex = 0;
    public bool m_FriendVerifyUIFlag = false;

    /// <summary>
    /// Filled only by SetRecommandList, which clears it and refills it with at most 20 IDs from
    /// m_listFBID.
    /// </summary>
    public List<string> m_listRecommandFriend = new List<string>();

    /// <summary>
    /// Maps an FB ID to a friend name; a later CollectFBData for the same ID overwrites the name.
    /// </summary>
    public Dictionary<string, string> m_dictFBFriendMap = new Dictionary<string, string>();
    /// <summary>
    /// Holds every known FB ID in first-seen order, and SetRecommandList reads its window from
    /// here.
    /// </summary>
    private List<string> m_listFBID = new List<string>();
    /// <summary>
    /// Gives the start position in m_listFBID of the next window; it is saved under
    /// m_strRecord_RecommandIndex.
    /// </summary>
    private int m_iLastRecommandIndex = 0;

    // 選擇FB朋友的表
    public bool[] m_SelectArray = new bool[SocialSystem.m_iMaxRecommandFriend];

    // 是否刷新List
    public bool m_RefreshListFlag = false;

    // 是否申請過FB推薦好友邀請
    private bool m_bHasAppliedRecommand = false;

    private SocialSystem()
    {
        ReadClientData();

        RegisterEvent();
    }

    // 讀取FB記錄(有存於clientsavefile)
    private void ReadClientData()
    {
        string strString = string.Empty;

        // 讀取FB姓名對應表
        if (ClientSaveFile.instance().HasKey(Const.m_strRecord_FBFriendMap))
        {
            strString = ClientSaveFile.instance().GetString(Const.m_strRecord_FBFriendMap);
            
            // MiniJSON returns a JSON object as Dictionary<string, object>, and each value is kept
            // as its string form.
            Dictionary<string, System.Object> dict = Json.Deserialize(strString) as Dictionary<string, System.Object>;
            foreach (string strFBID in dict.Keys)
            {
                m_dictFBFriendMap[strFBID] = dict[strFBID].ToString();
            }
        }
        // 讀取FB ID List
        if (ClientSaveFile.instance().HasKey(Const.m_strRecord_FBIDList))
        {
            strString = ClientSaveFile.instance().GetString(Const.m_strRecord_FBIDList);

            // A JSON array comes back as List<object>, and the foreach casts each element to
            // string.
            List<System.Object> list = Json.Deserialize(strString) as List<System.Object>;
            foreach (string strFBID in list)
            {
                m_listFBID.Add(strFBID);
            }
        }

        // 讀取推薦index
        if (ClientSaveFile.instance().HasKey(Const.m_strRecord_RecommandIndex))
        {
            m_iLastRecommandIndex = ClientSaveFile.instance().GetInt(Const.m_strRecord_RecommandIndex);
        }
        else
        {
            m_iLastRecommandIndex = 0;
            m_RefreshListFlag = true;
        }

        // 如果有ID資料，設定Recommand List
        if (m_listFBID.Count > 0)
        {
            // Building the window here also advances and saves the index, so each new instance
            // starts from the next window.
            SetRecommandList();
        }
    }

    ~SocialSystem()
    {
        m_dictFBFriendMap.Clear();
        m_listRecommandFriend.Clear();
        m_listFBID.Clear();
        listCurrentFriendData.Clear();
        listCurrentVerifyFriendData.Clear();
    }

    // 設定FB推薦好友名單 (最多20個)
    public void SetRecommandList()
    {
        m_listRecommandFriend.Clear();

        // The window holds 20 IDs, or the whole list when it is shorter, or 0 when it is empty, so
        // the modulo below never runs with a zero count.
        int iCount = System.Math.Min(m_iMaxRecommandFriend, m_listFBID.Count);

        for (int i = 0; i < iCount; i++)
        {
            // Indices wrap past the end: with 45 IDs and a start of 40, i = 0..19 reads IDs 40..44
            // and then 0..14.
            m_listRecommandFriend.Add(m_listFBID[(m_iLastRecommandIndex + i) % m_listFBID.Count]);    //clamp indx
        }

        m_RefreshListFlag = false;

        // The start resets to 0 and a refresh is flagged when there are fewer than 20 IDs or this
        // window wrapped. With 45 IDs, a start of 20 gives 40, but a start of 40 gives 60 > 45, so
        // the next start is 0.
        if (iCount < m_iMaxRecommandFriend || m_iLastRecommandIndex + iCount > m_listFBID.Count)
        {
            m_iLastRecommandIndex = 0;
            m_RefreshListFlag = true;
        }
        else
        {
            m_iLastRecommandIndex = m_iLastRecommandIndex + iCount;
        }

        // 記錄至Client
        ClientSaveFile.instance().SetInt(Const.m_strRecord_RecommandIndex, m_iLastRecommandIndex);
        // This is where CollectFBData changes reach ClientSaveFile.
        ClientSaveFile.instance().SetString(Const.m_strRecord_FBIDList, Json.Serialize(m_listFBID));
        ClientSaveFile.instance().SetString(Const.m_strRecord_FBFriendMap, Json.Serialize(m_dictFBFriendMap));
    }

    // 儲存FB記錄
    // 儲存姓名對應表
    // 儲存ID
    public void CollectFBData(string strFBID_, string strFriendName_)
    {
        m_dictFBFriendMap[strFBID_] = strFriendName_;

        // IndexOf is a linear scan that keeps the ID list free of repeats.
        if (m_listFBID.IndexOf(strFBID_) == -1)
        {
            m_listFBID.Add(strFBID_);
        }
    }

    // 全選清單內容
    public void ClearSelectLsit()
    {
        // Marks the first min(20, recommended count) slots true and the rest false; with 7
        // recommended IDs, slots 0–6 become true and 7–19 false.
        int _iMin = System.Math.Min(m_iMaxRecommandFriend, m_listRecommandFriend.Count);

        for (int i = 0; i < m_SelectArray.GetLength(0); i++)
        {
            if (i < _iMin)
            {
                m_SelectArray[i] = true;
            }
            else
            {
                m_SelectArray[i] = false;
            }
        }
    }

    public void RegisterEvent()
    {
    }


    // 選擇單一推薦橫幅
    public void ChooseFriendRecommand(int iIndex_)
    {
        // Only the upper bound is checked, so callers must also pass a non-negative index.
        if (iIndex_ < m_SelectArray.GetLength(0))
        {
            m_SelectArray[iIndex_] = !m_SelectArray[iIndex_];
        }
    }
	
	// 開啟好友對話框
	public void ChooseFriend(int iIndex_)
	{
		// Turns the 1-based argument into a 0-based index and raises the dialog flag.
		m_iChooseFriendIndex = iIndex_ - 1;
		m_FriendUIFlag = true;
	}
	// 開啟好友驗證對話框
	public void VerifyFriend(int iIndex_)
	{
		m_iChooseVerifyFriendIndex = iIndex_ - 1;
		m_FriendVerifyUIFlag = true;
	}
	
	public void setRecommanderFlag(bool bFlag_){
		m_bHasAppliedRecommand = bFlag_;
	}
	
	public bool getRecommanderFlag(){
		return m_bHasAppliedRecommand;
	}
	
	private List<FriendData> listCurrentFriendData = new List<FriendData>();
	private List<FriendData> listCurrentVerifyFriendData = new List<FriendData>();
	
	public void setCurrentFriendData(List<FriendData> listNewFriendData_){
		// Null or empty clears the held list in place, which also empties a list returned earlier
		// by the getter; otherwise the caller's list is kept by reference, not copied.
		if(listNewFriendData_ == null || listNewFriendData_.Count == 0){
			listCurrentFriendData.Clear();
		}else{
			listCurrentFriendData = listNewFriendData_;
		}
	}
	
	public List<FriendData> getCurrentFriendData(){
		return listCurrentFriendData;
	}
	
	/// <summary>
	/// Follows the same rules as setCurrentFriendData, applied to the verify list.
	/// </summary>
	public void setCurrentVerifyFriendData(List<FriendData> listNewFriendData_){
		if(listNewFriendData_ == null || listNewFriendData_.Count == 0){
			listCurrentVerifyFriendData.Clear();
		}else{
			listCurrentVerifyFriendData = listNewFriendData_;
		}
	}
	
	public List<FriendData> getCurrentVerifyFriendData(){
		return listCurrentVerifyFriendData;
	}
}
