/*
 * Caches how many times each exchange can still be done, from a full server snapshot or single
 * updates. It also records when the snapshot was taken, so callers can tell whether it is from the
 * current hour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerExchangeData : Singleton<PlayerExchangeData>
{
	Dictionary<int,int> RestExchangeTime = new Dictionary<int, int>();
	
	DateTime UpdateDataTimeStamp = new DateTime();
	
	private PlayerExchangeData(){}
	
	public void ClearExchangeData()
	{
		RestExchangeTime.Clear();
		UpdateDataTimeStamp = new DateTime();
	}
	
	public void UpdateRestExchangeData(Dictionary<string, System.Object> ServerData)
	{
		if(ServerData == null)
		{
			return;
		}
		RestExchangeTime.Clear();
		
		UpdateDataTimeStamp = DateTime.Now;
		
		foreach( KeyValuePair<string,object> Detail in ServerData)
		{
			int RecipeID = Convert.ToInt32(Detail.Key);
			int RestTime = Convert.ToInt32(Detail.Value);
			
			RestExchangeTime[RecipeID] = RestTime;
		}
	}
	
	public void UpdateRestExchangeData(int ExchangeID,int RestTime)
	{
		RestExchangeTime[ExchangeID] = RestTime;
	}
	
	/// <summary>
	/// An unknown exchange gives 0, and a negative LimitNumber gives -1 whatever the cache holds.
	/// An exchange missing from the cache gives its full LimitNumber.
	/// </summary>
	public int GetRestExchangeTime(int ExchangeID)
	{
		ExchangeData ExchangeData_ = ExchangeMgr.instance().GetExchangeData(ExchangeID);
		
		if(ExchangeData_ == null)
		{
			return 0;
		}
		
		if(ExchangeData_.LimitNumber <0)
		{
			return -1;
		}
		
		if(RestExchangeTime.ContainsKey(ExchangeID))
		{
			return RestExchangeTime[ExchangeID];
		}
		
		return ExchangeData_.LimitNumber;
	}
	
	public bool ChkTimeStamp()
	{
		// A default DateTime means no snapshot since start or the last clear. Otherwise the local
		// date and hour must match: stamped at 14:05, a check at 14:59 is true and one at 15:00 is
		// false.
		if(UpdateDataTimeStamp == new DateTime())
		{
			return false;
		}
		
		string strCheckPoint = "{0:yyyy/MM/dd H}";
		
		return string.Format(strCheckPoint,DateTime.Now) == string.Format(strCheckPoint,UpdateDataTimeStamp);
	}
}
