/*
 * Holds the player's achievement records from server data and counts how many gifts are waiting in
 * three categories: total, daily and two-week. SetPlayerAchieveData first resets everything. It
 * then runs each of three optional award lists through AnalysisAchieveData, which fills the shared
 * ID-to-AchieveData dictionary and raises new-tip flags, and finally fires the
 * achievement-complete event. Every lookup goes through IsReached, so an ID missing from the
 * dictionary reads as neither reached nor received. SetGiftReceived stamps a receive time and
 * lowers the counter for the achievement's ClearDate category.
 */
using System;
using System.Collections.Generic;

public class PlayerAchieveData : Singleton<PlayerAchieveData>
{
    /// <summary>
    /// Keyed by achievement ID and shared by all three server lists. When an ID repeats, the first
    /// record parsed is kept.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, AchieveData> ReachAchievement = new Dictionary<int, AchieveData>();

    /// <summary>
    /// Count of AwardList entries with an empty Get value from the last load. It drops by one per
    /// gift received and never goes below zero.
    /// </summary>
    public int CanTakeGift = 0;

    /// <summary>
    /// Same as CanTakeGift, but for D_AwardList and Daily achievements.
    /// </summary>
    public int D_CanTakeGift = 0;

    /// <summary>
    /// Same as CanTakeGift, but for TW_AwardList and TwoWeek achievements.
    /// </summary>
    public int TW_CanTakeGift = 0;

    private PlayerAchieveData()
    {
    }

    public void ClearAchieveData()
    {
        ReachAchievement.Clear();
    }

    public void SetPlayerAchieveData(Dictionary<string, object> ServerData)
    {
        // Everything is reset first. A list absent from ServerData then leaves its counter at
        // zero, and a tip flag is on only if this load sets it again.
        ReachAchievement.Clear();
        CanTakeGift = 0;
        D_CanTakeGift = 0;
        TW_CanTakeGift = 0;
        Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.AchieveApear2, false);
        Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.AchieveApear3, false);
        if (ServerData.ContainsKey("AwardList"))
        {
            // The as cast yields null for a value of another type, and AnalysisAchieveData returns
            // 0 for null.
            this.CanTakeGift = this.AnalysisAchieveData(ServerData["AwardList"] as List<object>);
        }
        if (ServerData.ContainsKey("D_AwardList"))
        {
            this.D_CanTakeGift = this.AnalysisAchieveData(ServerData["D_AwardList"] as List<object>);
        }
        if (ServerData.ContainsKey("TW_AwardList"))
        {
            this.TW_CanTakeGift = this.AnalysisAchieveData(ServerData["TW_AwardList"] as List<object>);
        }
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_GetAchievementComplete, new object[0]);
    }

    /// <summary>
    /// Returns how many entries have an empty Get string. Each entry must be a dictionary with
    /// Award, Number, ID and Get keys; a missing key or a non-dictionary entry throws. Example:
    /// three entries whose Get values are empty, non-empty and empty return 2.
    /// </summary>
    private int AnalysisAchieveData(List<object> ScrAchieveDataList)
    {
        if (ScrAchieveDataList == null)
        {
            return 0;
        }

        int num = 0;
        Dictionary<string, object> Achievement;
        foreach (object dictionary2 in ScrAchieveDataList)
        {
            Dictionary<string, object> InData = dictionary2 as Dictionary<string, object>;
            int num2 = Convert.ToInt32(InData["Award"]);
            int Number = Convert.ToInt32(InData["Number"]);
            int ach_ID = Convert.ToInt32(InData["ID"]);
            string Get = InData["Get"].ToString();
            if (Get == string.Empty)
            {
                num++;
                Achievement = Singleton<AchievementMgr>.instance().GetGroupAchievementByID(ach_ID);
                if (Achievement != null)
                {
                    // An ApearUI value of 2 or 3 turns on the matching new-tip flag. Any other
                    // value leaves both flags as they are.
                    int num5 = Convert.ToInt32(Achievement["ApearUI"]);
                    if (num5 == 2)
                    {
                        Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.AchieveApear2, true);
                    }
                    else if (num5 == 3)
                    {
                        Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.AchieveApear3, true);
                    }
                }
            }
            // A repeated ID keeps its first record, but the count above still includes the repeat.
            if (!this.ReachAchievement.ContainsKey(ach_ID))
            {
                this.ReachAchievement.Add(ach_ID, new AchieveData(ach_ID, num2, Number, Get));
            }
        }

        return num;
    }

    public bool IsReached(int AchieveID)
    {
        return this.ReachAchievement.ContainsKey(AchieveID);
    }

    /// <summary>
    /// Returns null for an ID not in the dictionary.
    /// </summary>
    public AchieveData GetAchieveData(int AchieveID)
    {
        if (!this.IsReached(AchieveID))
        {
            return null;
        }
        return this.ReachAchievement[AchieveID];
    }

    /// <summary>
    /// Does nothing for an unknown ID. Otherwise it writes the current local time into the stored
    /// record's ReceiveTime, then lowers the counter for its category, clamped at zero. The Unknown
    /// category changes no counter.
    /// </summary>
    public void SetGiftReceived(int AchieveID)
    {
        if (!this.IsReached(AchieveID))
        {
            return;
        }
        AchieveData data = this.ReachAchievement[AchieveID];
        data.ReceiveTime = string.Format("{0:yyyy/MM/dd H:m:ss}", DateTime.Now);
        AchieveType achieveTypeByAchieveID = this.GetAchieveTypeByAchieveID(AchieveID);
        switch (achieveTypeByAchieveID)
        {
            case AchieveType.Daily:
                this.D_CanTakeGift = Math.Max(0, this.D_CanTakeGift - 1);
                break;

            case AchieveType.Total:
                this.CanTakeGift = Math.Max(0, this.CanTakeGift - 1);
                break;

            case AchieveType.TwoWeek:
                this.TW_CanTakeGift = Math.Max(0, this.TW_CanTakeGift - 1);
                break;
        }
    }

    public bool IsReceived(int AchieveID)
    {
        if (!this.IsReached(AchieveID))
        {
            return false;
        }
        AchieveData data = this.ReachAchievement[AchieveID];
        return data.IsReceived();
    }

    /// <summary>
    /// Maps the local ClearDate field: 0 is Total, 1 is Daily and 2 is TwoWeek. Any other value, or
    /// no local record, gives Unknown.
    /// </summary>
    private AchieveType GetAchieveTypeByAchieveID(int AchieveID)
    {
        AchieveType unknown = AchieveType.Unknown;
        Dictionary<string, object> LocalAchTempInfo = Singleton<AchievementMgr>.instance().GetGroupAchievementByID(AchieveID);
        if (LocalAchTempInfo == null)
        {
            return unknown;
        }
        int num = Convert.ToInt32(LocalAchTempInfo["ClearDate"]);
        switch (num)
        {
            case 0:
                unknown = AchieveType.Total;
                break;

            case 1:
                unknown = AchieveType.Daily;
                break;

            case 2:
                unknown = AchieveType.TwoWeek;
                break;

            default:
                unknown = AchieveType.Unknown;
                break;
        }
        return unknown;
    }
}
