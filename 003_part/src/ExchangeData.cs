/*
 * Holds one exchange entry parsed from table text: the item it yields, the items and money it
 * costs, an optional date window, optional weekly hour slots and a limit number. SimpleItemInfo
 * and CycleWeekData each parse one semicolon-separated piece. InTime combines the date window, the
 * weekly slots and the local clock to decide whether the entry is open now and until when.
 * GetEndTimePoint and HasTimeLimit build on that for display and listing. A default DateTime value
 * in OpenTime or EndTime means that bound was not set.
 */
using System.Collections.Generic;
//--------------------------
// Class 單項物品資訊
//--------------------------
public class SimpleItemInfo
{
    public int ItemID;
    public int NeedNumber;

    //-- 建構式
    public SimpleItemInfo()
    {
    }

    //-- 建構式
    public SimpleItemInfo(int InputItemID, int InpitNumber)
    {
        ItemID = InputItemID;
        NeedNumber = InpitNumber;
    }
    
    //-- 設定物品(ID;Number)
    public void SetItemInfo( string SrcString )
    {
        // Empty text leaves both fields unchanged, which is 0 on a new object. Text that is not a
        // number throws in Convert.ToInt32.
        if(SrcString == string.Empty)
        {
            return;
        }

        string[] values = SrcString.Split(';');
        ItemID = System.Convert.ToInt32( values[0] );
        // The count is optional: "1001;3" gives item 1001 with count 3, while "1001" gives count
        // 1.
        NeedNumber = 1;
        if( values.GetLength(0) >= 2 )
        {
            NeedNumber = System.Convert.ToInt32( values[1] );
        }
    }
    
    public override string ToString()
    {
        Dictionary<string,object> JsonData = new Dictionary<string, object>();
        JsonData.Add("ItemID", ItemID);
        JsonData.Add("NeedNumber", NeedNumber);
        return Json.Serialize(JsonData);
    }
}
//--------------------------
// Class 循環週期資訊
//--------------------------
public class CycleWeekData
{
    public System.DayOfWeek WeekDay;
    public int OpenHour;
    public int EndHour;

    //--------------------------
    // Method 設定
    //--------------------------
    public void SetCycleWeekData( string SrcString )
    {
        string[] values = SrcString.Split(';');

        // The day name is matched without regard to case, and an unknown name leaves WeekDay as it
        // was, which is Sunday on a new object. "Friday;18;22" gives Friday, open 18, end 22.
        // Fewer than three parts throw on the index.
        switch( values[0].ToLower() )
        {
            case "monday":
                WeekDay = System.DayOfWeek.Monday;
                break;
            case "tuesday":
                WeekDay = System.DayOfWeek.Tuesday;
                break;
            case "wednesday":
                WeekDay = System.DayOfWeek.Wednesday;
                break;
            case "thursday":
                WeekDay = System.DayOfWeek.Thursday;
                break;
            case "friday":
                WeekDay = System.DayOfWeek.Friday;
                break;
            case "saturday":
                WeekDay = System.DayOfWeek.Saturday;
                break;
            case "sunday":
                WeekDay = System.DayOfWeek.Sunday;
                break;
        }
        OpenHour = System.Convert.ToInt32( values[1] );
        EndHour = System.Convert.ToInt32( values[2] );
    }

    //--------------------------
    // Method 取得字串
    //--------------------------
    public override string ToString()
    {
        Dictionary<string,object> JsonData = new Dictionary<string, object>();
        JsonData.Add("WeekDay", WeekDay);
        JsonData.Add("OpenHour", OpenHour);
        JsonData.Add("EndHour", EndHour);
        return Json.Serialize(JsonData);
    }

}
//--------------------------
// Class 單項交換資訊
//--------------------------
public class ExchangeData
{
    //-- 描述資訊
    public string Description = string.Empty;
    
    //-- 目標物品
    public SimpleItemInfo TargetItemInfo = new SimpleItemInfo();
    
    //-- 所需物品
    public List<SimpleItemInfo> NeedItemList = new List<SimpleItemInfo>();
    
    //-- 所需金幣數
    public int NeedMoney;
    
    //-- 開啟時間 (因為週循環)
    public System.DateTime OpenTime = new System.DateTime();
    
    //-- 結束時間(因為週循環)
    public System.DateTime EndTime = new System.DateTime();
    //-- 循環時間表
    public List<CycleWeekData> CycleTimeList = new List<CycleWeekData>();
    
    //-- 單一封包交換額度上限
    public int LimitNumber;
    
    //--------------------------
    // Method 重載字串輸出
    //--------------------------
    public override string ToString()
    {
        Dictionary<string,object> JsonData = new Dictionary<string, object>();
        JsonData.Add("Description", Description);
        JsonData.Add("TargetItemInfo", TargetItemInfo);
        JsonData.Add("NeedItemList", NeedItemList);
        JsonData.Add("NeedMoney", NeedMoney);
        JsonData.Add("OpenTime", OpenTime);
        JsonData.Add("EndTime", EndTime);
        JsonData.Add("CycleTimeList", CycleTimeList);
        JsonData.Add("LimitNumber", LimitNumber);
        return Json.Serialize(JsonData);
    }

    //--------------------------
    // Method 是否在交換時間內
    //--------------------------
    public bool InTime()
    {
        System.DateTime EndTimePoint;
        // Wrapper for callers that need only the open or closed answer.
        return InTime(out EndTimePoint);
    }

    //需求:期限一到即停止使用，不進行運送。
    //需求:當要結束時，務必取消要送出的物品，停止倒數
    //需求:購買開放時，也立即擺放，無需等待。
    //-- 判斷是否在可交換時限中
    public bool InTime( out System.DateTime EndTimePoint )
    {
        EndTimePoint = new System.DateTime();
        // 沒時間限制-> 一直能用
         if( OpenTime == new System.DateTime() || EndTime == new System.DateTime() )
         {
             // An unset start or end alone makes the entry always open, skips the weekly slots and
             // reports a fixed far-future end.
             EndTimePoint = System.Convert.ToDateTime("2050/12/31 23:59:59");
             return true;
         }
    
        // 取得現在時間
        System.DateTime TimePoint = System.DateTime.Now;

        // 有時間限制-> 起迄時間限制
        if( TimePoint < OpenTime || TimePoint > EndTime )
        {
            // Reached when local time is before OpenTime or after EndTime; the bounds themselves
            // still count as open.
            return false;
        }

        // 沒有循環時間-> 在時間內
        if( CycleTimeList.Count == 0 )
        {
            // With no weekly slots the whole window is open and its end is EndTime.
            EndTimePoint = EndTime;
            return true;
        }
        else 
        {
            foreach( CycleWeekData CycleTime in CycleTimeList )
            {
                // The open hour is included and the end hour excluded: for open 18 and end 22 hours 18 to 21 match, so
                // 18:30 is accepted.
                if( TimePoint.DayOfWeek == CycleTime.WeekDay &&
                    TimePoint.Hour >= CycleTime.OpenHour &&
                    TimePoint.Hour < CycleTime.EndHour)
                {
                    System.DateTime Today = System.DateTime.Today;
                    // The end point is midnight today plus the slot's end hour, so end 22 gives
                    // today at 22:00. The first matching slot wins.
                    EndTimePoint = Today.AddHours(CycleTime.EndHour);

                    return true;

                }
            }

            // A time inside the window but outside every slot for today counts as closed.
            return false;
        }
    }

    //-- 取得最末的截止時間(印出用)
    public string GetEndTimePoint()
    {
        System.DateTime EndTimePoint;
        if( InTime(out EndTimePoint) )
        {
            // The hour uses H, so nine o'clock prints as 9 with no leading zero. A closed entry
            // returns an empty string instead.
            return string.Format("{0:yyyy/MM/dd H}時 截止",EndTimePoint);
        }

        return string.Empty;
    }
    
    //--------------------------
    // Method 是否這有時間限制
    //--------------------------
    public bool HasTimeLimit()
    {
        // Only an entry with both times unset and no weekly slots counts as unlimited; setting
        // either time or any slot makes it time-limited.
        if( OpenTime == new System.DateTime() && EndTime == new System.DateTime() && CycleTimeList.Count == 0 )
        {
            return false;
        }
        return true;
    }

}
