/*
 * Reads the exchange table once, when the singleton is built, and keeps each row whose Open field
 * is nonzero as an ExchangeData keyed by row id. Each row's text columns are split and parsed into
 * item, money, date and weekly-slot fields. The listing methods sort ids into unlimited entries
 * and time-limited entries open now, and GetExchangeData returns one entry or null. Rows skipped
 * for Open 0 are unknown to every lookup.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExchangeMgr : Singleton<ExchangeMgr>
{
#region Init

	private ExchangeMgr()
	{
        //-- 載入table，設定資料
		LoadTable();
	}

    /// <summary>
    /// Static, so every instance shares it; LoadTable clears it before filling.
    /// </summary>
    private static Dictionary<int,ExchangeData> dictExchangeData = new Dictionary<int, ExchangeData>();
    
    //從CSV讀取資料
    private void LoadTable()
	{
        dictExchangeData.Clear();
        StaticTable Tab = new StaticTable( DiffMgr.instance().GetTxtFilename("Exchange") );//要使用客戶端檔名。
        int[] keys = Tab.GetRowKeys();
        string[] values;
        foreach( int key in keys)
        {
            //-- 有開放
            if( Tab.ReadField_AsInt("Open", key) == 0 )
            {
                continue;
            }

            dictExchangeData.Add(key, new ExchangeData());
            
            //description
            dictExchangeData[key].Description = Tab.ReadField_AsString("Exchange_Explain", key);
            
            dictExchangeData[key].TargetItemInfo = new SimpleItemInfo();
            // An empty Exchange_Finish leaves the target item at id 0 with count 0.
            dictExchangeData[key].TargetItemInfo.SetItemInfo( Tab.ReadField_AsString("Exchange_Finish", key) );

            //-- needitemlist
            string NeedList = Tab.ReadField_AsString("Exchange_Need", key);
            dictExchangeData[key].NeedItemList = new List<SimpleItemInfo>();
            if (NeedList != string.Empty)
            {
                // Entries are split by '|' and each is parsed as id;count, so "1001;2|1002" gives
                // item 1001 with count 2 and item 1002 with count 1.
                values = NeedList.Split('|');
                foreach( string str in values)
                {
                    SimpleItemInfo _tmpinfo = new SimpleItemInfo();
                    _tmpinfo.SetItemInfo(str);
                    dictExchangeData[key].NeedItemList.Add(_tmpinfo);
                }
            }
            
            //--NeedMoney    
            dictExchangeData[key].NeedMoney = Tab.ReadField_AsInt("Exchange_Money", key);
            
            //--OpenTime
            values = Tab.ReadField_AsString("Exchange_Open_Time", key).Split(':');
            // Date text followed by ":10" becomes that date at midnight plus 10 hours, and an
            // empty field leaves the time unset. The date text cannot carry a clock time, because
            // its colon would be read as this separator.
            if (values[0] != string.Empty)
            {
                dictExchangeData[key].OpenTime = System.Convert.ToDateTime(values[0]);
                if (values.GetLength(0) >= 2)
                {
                    dictExchangeData[key].OpenTime = dictExchangeData[key].OpenTime.AddHours(System.Convert.ToInt32(values[1]));
                }
            }

            //--EndTime
            values = Tab.ReadField_AsString("Exchange_End_Time", key).Split(':');
            // The end time is parsed the same way as the open time.
            if (values[0] != string.Empty)
            {
                dictExchangeData[key].EndTime = System.Convert.ToDateTime(values[0]);
                if (values.GetLength(0) >= 2)
                {
                    dictExchangeData[key].EndTime = dictExchangeData[key].EndTime.AddHours(System.Convert.ToInt32(values[1]));
                }
            }

            //--CYcleTime
            string CycleTime = Tab.ReadField_AsString("Exchange_Cycle_Time", key);
            dictExchangeData[key].CycleTimeList.Clear();
            if (CycleTime != string.Empty)
            {
                // Each '|' piece is one day;open;end slot, for example "saturday;10;14".
                values = CycleTime.Split('|');

                CycleWeekData cyclewkdata;
                foreach( string str in values)
                {
                    cyclewkdata = new CycleWeekData();
                    cyclewkdata.SetCycleWeekData(str);
                    dictExchangeData[key].CycleTimeList.Add(cyclewkdata);
                }
            }
            
            //--LimitNumber;
            dictExchangeData[key].LimitNumber = Tab.ReadField_AsInt("Exchange_number", key);
            
        }
	}
	#endregion

    #region 取得交換資料列表

    //-- 取得沒時限的交換
    public List<int> GetNormalExchange()
    {
        List<int> KeyList = new List<int>();
        // Keys come in dictionary enumeration order; neither list is sorted.
        foreach( KeyValuePair<int, ExchangeData> data in dictExchangeData)
        {
            if(!data.Value.HasTimeLimit())
            {
                KeyList.Add(data.Key);
            }
        }
        return KeyList;
    }
    //-- 取得有時限且在時間內的交換
    public List<int> GetTimeLimitExchange()
    {
        // Evaluated against the clock at call time, so the same call can return different ids
        // later.
        List<int> KeyList = new List<int>();
        foreach( KeyValuePair<int, ExchangeData> data in dictExchangeData)
        {
            if(data.Value.HasTimeLimit() && data.Value.InTime())
            {
                KeyList.Add(data.Key);
            }
        }
        return KeyList;
    }

    #endregion
    
    //取得交換資料
    public ExchangeData GetExchangeData(int ExchangeID)
    {
        // Unknown ids and rows skipped for Open 0 both give null.
        if (!dictExchangeData.ContainsKey(ExchangeID))
        {
            return null;
        }
        return dictExchangeData[ExchangeID] ;
    }
}
