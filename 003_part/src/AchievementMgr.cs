/*
 * Loads the achievement table into rows keyed by row id when the singleton is built, and builds a
 * reverse index from the pet table's server book id to the pet row key. Each row maps a column
 * name to a string or int value. Every public method only reads the state built in the
 * constructor.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementMgr : Singleton<AchievementMgr>
{
    /// <summary>
    /// Row id to column map. Action, Compare and ShowMsg hold strings and every other column holds
    /// an int, so readers must cast to match.
    /// </summary>
    private Dictionary<int, Dictionary<string, object>> AchievementData;
    /// <summary>
    /// Maps a Book_ID_Server value to a pet row key; it is filled at the end of LoadTable.
    /// </summary>
    private Dictionary<int, int> AntiBookIDInfo = new Dictionary<int, int>();
    
    #region Init

    private AchievementMgr()
    {
        LoadTable();
    }
    
    //從CSV讀取資料
    private void LoadTable()
	{
        AchievementData = new Dictionary<int, Dictionary<string, object>>();
        StaticTable Tab = new StaticTable( DiffMgr.instance().GetTxtFilename("Attainment") );
        int[] keys = Tab.GetRowKeys();
        foreach( int key in keys)
        {
            Dictionary<string, object> temp = new Dictionary<string, object>();

            string Action = Tab.ReadField_AsString("Action", key);
            temp["Action"] = Action;

            int Value = Tab.ReadField_AsInt("Value", key);
            temp["Value"] = Value;

            int MaxTime = Tab.ReadField_AsInt("MaxTime", key);
            temp["MaxTime"] = MaxTime;
            
            int ClearDate = Tab.ReadField_AsInt("ClearDate", key);
            temp["ClearDate"] = ClearDate;
            
            int Award = Tab.ReadField_AsInt("Award", key);
            temp["Award"] = Award;
            
            int ApearUI = Tab.ReadField_AsInt("ApearUI", key);
            temp["ApearUI"] = ApearUI;
            
            int Number = Tab.ReadField_AsInt("Number", key);
            temp["Number"] = Number;
            
            string Compare = Tab.ReadField_AsString("Compare", key);
            temp["Compare"] = Compare;

            string ShowMsg = Tab.ReadField_AsString("ShowMsg", key);
            temp["ShowMsg"] = ShowMsg;

            AchievementData[key] = temp;
        }

        //-- 逆向讀取圖鑑
        AntiBookIDInfo.Clear();
        // If two pet rows share a Book_ID_Server, the row read later overwrites the earlier one in
        // this index.
        Tab = new StaticTable( DiffMgr.instance().GetTxtFilename("Pet") );
        keys = Tab.GetRowKeys();
        int ServerID = 0;
        foreach( int key in keys)
        {
            ServerID = Tab.ReadField_AsInt("Book_ID_Server", key);
            AntiBookIDInfo[ServerID] = key;
        }
	}
    #endregion

    //取得資料
    public Dictionary<int, Dictionary<string, object>> GetAllAchievement()
    {
        // Returns the live table, not a copy.
        return AchievementData ;
    }
    
    //取得單項資料
    public Dictionary<string, object> GetGroupAchievementByID(int AchievementID)
    {
        if (!AchievementData.ContainsKey(AchievementID))
        {
            return null ;
        }
        else
        {
            return AchievementData[AchievementID] ;
        }
    }
    
    //取得群組成就
    public Dictionary<int, Dictionary<string, object>> GetGroupAchievement(int GroupID)
    {
        Dictionary<int, Dictionary<string, object>> Info = new Dictionary<int, Dictionary<string, object>>();

        List<int> AchievementKeys = new List<int>( AchievementData.Keys);
        // GroupID 2 gives the bounds 2000 and 3000. Both ends pass the two checks below, so keys
        // 2000 through 3000 are returned.
        int LargeThanKey = (GroupID+1) * 1000;
        int SmallThanKey = (GroupID) * 1000;
        foreach( int key in AchievementKeys )
        {
            if(key > LargeThanKey )
            {
                continue ;
            }

            if(key < SmallThanKey )
            {
                continue;
            }

            // The returned dictionary is new, but its rows are the same objects held in
            // AchievementData, so changing one changes the loaded table.
            Info[key] = AchievementData[key];
        }
        return Info ;
    }
    
    //-- 逆向查詢
    public int GetPetIDByBokID( int BookID )
    {
        // An unknown book id yields 0 instead of throwing.
        if(!AntiBookIDInfo.ContainsKey(BookID))
        {
            return 0;
        }

        return AntiBookIDInfo[BookID];
    }

}
