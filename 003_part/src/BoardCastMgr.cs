/*
 * Queues server broadcast messages and scheduled GM messages and hands them out one at a time to
 * the marquee UI. An ID poll sends the highest known ID. Its completion handler keeps only IDs not
 * yet stored and raises Event_Send_Server_Info with the matching list request and those IDs, and
 * the list handler stores the texts and raises the save event. BoardCast_GetMsg, polled by
 * BroadCastUIMgr, returns a due GM message first, otherwise it removes and returns the lowest
 * regular ID. A mutex guards both dictionaries between the list handlers and that reader.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Collections.Generic;

public class BoardCastMgr : Singleton<BoardCastMgr>
{
	/// <summary>
	/// Cap on how many regular messages ReadClientData restores from the save.
	/// </summary>
	public const int MaxSaveBroadCast = 100;
	
	/// <summary>
	/// Regular messages by server ID. An entry is removed once it is handed out, and this
	/// dictionary is what SaveClientData writes.
	/// </summary>
	Dictionary<int, string> dictBoardCast = new Dictionary<int, string>();
	/// <summary>
	/// GM messages by ID, each a map with Msg, LoopTime, StartTime, EndTime and NextTime, built by
	/// _GMMsgTranslate or read from the save.
	/// </summary>
	Dictionary<int, Dictionary<string, object>> dictBoardCastGM = new Dictionary<int, Dictionary<string, object>>();
	/// <summary>
	/// Held by BoardCast_GetMsg and both list handlers. Every early return releases it, because a
	/// Mutex stays owned until ReleaseMutex runs on the owning thread, and a WaitOne on any other
	/// thread would block.
	/// </summary>
	Mutex CriticalSection = new Mutex();
	/// <summary>
	/// Highest GM ID received so far, sent as the starting point of the GM ID poll. ReadClientData
	/// does not set it, so it stays 0 until a GM list response arrives.
	/// </summary>
	int GMBroadCastMaxID;
	/// <summary>
	/// ID of the GM message with the earliest NextTime, or 0 when none is known. It is recomputed
	/// by BoardCast_GetNextGMMsgID after each change.
	/// </summary>
	int NextGMMsgID;
	
	/// <summary>
	/// Attaches the web-service handlers, restores saved messages, and only then registers the save
	/// event.
	/// </summary>
	private BoardCastMgr()
	{
		RegisterWebService();
		
		ReadClientData();
		RegisterEvent();
		
	}

	void RegisterWebService()
	{
		WebServices.Instance.mGameService.BoardCast_GetMsgIDCompletedEX += BoardCast_GetMsgIDComplete; 
		WebServices.Instance.mGameService.BoardCast_GetMsgListByIDListCompletedEX += BoardCast_GetMsgListByIDListComplete;
		
		WebServices.Instance.mGameService.BoardCast_GetGMMsgIDCompletedEX += BoardCast_GetGMMsgIDComplete; 
		WebServices.Instance.mGameService.BoardCast_GetGMMsgListByIDListCompletedEX += BoardCast_GetGMMsgListByIDListComplete;
	}	
	
	public void RegisterEvent()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.SaveBroadCastClientData, SaveClientData);
	}	
	
	public string BoardCast_GetMsg()
	{
		CriticalSection.WaitOne();
		
		// GM messages take precedence, and any non-empty GM text is returned at once.
		string strGMMsg = BoardCast_GetGMMsg();
		if (strGMMsg != string.Empty)
		{
			CriticalSection.ReleaseMutex();
			return strGMMsg;	
		}
		
		// Works on a sorted copy of the keys, so the lowest ID is shown first and entries can be
		// removed from the dictionary inside the loop.
		List<int> BroadcastIDs = new List<int>(dictBoardCast.Keys);
		
		BroadcastIDs.Sort();
		
		for (int i = 0 ; i < BroadcastIDs.Count ; i ++)
		{
			// Empty texts are dropped without being returned.
			if (dictBoardCast[BroadcastIDs[i]] == string.Empty)
			{
				dictBoardCast.Remove(BroadcastIDs[i]);
				continue;
			}
			
			
			string strMsg= dictBoardCast[BroadcastIDs[i]];
			
			// The message is removed before it is returned, and the save event writes out the
			// shortened dictionary, so the message is not restored on the next start.
			dictBoardCast.Remove(BroadcastIDs[i]);
			Singleton<EventSystemMgr>.instance().OnEvent(Const.SaveBroadCastClientData);
			
			CriticalSection.ReleaseMutex();
			
			return strMsg;
	
		}
		
	
		CriticalSection.ReleaseMutex();
		return string.Empty;
	}
	
	public string BoardCast_GetGMMsg()
	{
		// When the cached ID has no entry (it was removed, or it is 0), the code picks a new one
		// and shows nothing on this call; the message appears on a later poll.
		if (!dictBoardCastGM.ContainsKey(NextGMMsgID))
		{
			NextGMMsgID = BoardCast_GetNextGMMsgID();
		
			return string.Empty;
		}
		
		
		DateTime Today = DateTime.Now;
		DateTime End = Convert.ToDateTime(dictBoardCastGM[NextGMMsgID]["EndTime"]);
		// Expired messages are discarded whether or not they were ever shown.
		if (End < Today)
		{
			dictBoardCastGM.Remove(NextGMMsgID);
			NextGMMsgID = BoardCast_GetNextGMMsgID();
			return string.Empty;	
		}
		
		DateTime NextDateTime = Convert.ToDateTime(dictBoardCastGM[NextGMMsgID]["NextTime"]);
		// Not due yet.
		if (NextDateTime > Today)
		{
			return string.Empty;
		}
		
		int iLoopTime = Convert.ToInt32 (dictBoardCastGM[NextGMMsgID]["LoopTime"]);
		string strMsg = dictBoardCastGM[NextGMMsgID]["Msg"].ToString();
		// A LoopTime of 0 or less means the message is shown once. Otherwise the next showing is
		// counted from the previous due time, not from now: NextTime 10:00 with LoopTime 30
		// becomes 10:30 even if the message is shown at 10:05.
		if (iLoopTime <= 0)
		{
			dictBoardCastGM.Remove(NextGMMsgID);	
		} else{
			dictBoardCastGM[NextGMMsgID]["NextTime"] = NextDateTime.AddMinutes(iLoopTime);	
		}
		
		NextGMMsgID = BoardCast_GetNextGMMsgID();
		return strMsg;
	}
	
	int BoardCast_GetNextGMMsgID()
	{
		// 0 is returned when no unexpired message remains. default(DateTime) marks that no
		// candidate has been seen yet.
		int Result = 0;
		DateTime NextTime = new DateTime();
		
		List<int> BroadcastIDs = new List<int>(dictBoardCastGM.Keys);
		
		BroadcastIDs.Sort();
		
		// Iterates a copy so expired entries can be removed as it goes. Because IDs are ascending
		// and the comparison below is strict, a tie on NextTime goes to the lowest ID.
		foreach (var ID in BroadcastIDs)
		{
			DateTime End = Convert.ToDateTime(dictBoardCastGM[ID]["EndTime"]);
			DateTime Today =DateTime.Now; 
			if (End < Today)
			{
				dictBoardCastGM.Remove(ID);
				continue;	
			}
			
			DateTime CheckNextTime = Convert.ToDateTime(dictBoardCastGM[ID]["NextTime"]);
			if (NextTime == new DateTime())
			{
				NextTime = CheckNextTime;
				Result = ID;
				continue;
			}
			
			if (NextTime > CheckNextTime){
				NextTime = CheckNextTime;
				Result = ID;
			}
		}

		return Result;
	}
	
	/// <summary>
	/// Converts a server GM entry into the stored form: a colour-mapped Msg, LoopTime and times
	/// parsed, and a computed first NextTime.
	/// </summary>
	Dictionary<string, object> _GMMsgTranslate(Dictionary<string, object>dictInfo)
	{
		Dictionary<string, object> result = new Dictionary<string, object>();
		
		result["Msg"] = TxtColorMgr.TxTColorMap(dictInfo["Msg"].ToString());
		
		int iLoopTime = Convert.ToInt32 (dictInfo["LoopTime"].ToString());
		result["LoopTime"] = iLoopTime;	
		
		DateTime StartTime = Convert.ToDateTime (dictInfo["StartTime"].ToString());
		result["StartTime"] = StartTime;
		
		DateTime EndTime = Convert.ToDateTime (dictInfo["EndTime"].ToString());
		result["EndTime"] = EndTime;
		
		// Once started and looping, NextTime is the next LoopTime boundary counted from StartTime.
		// For example, start 10:00, now 10:50 and loop 30 give 50 % 30 = 20, so NextTime is now +
		// 10 = 11:00. Convert.ToInt32 rounds the minutes, and an exact multiple such as 60 yields
		// now + 30.
		if (DateTime.Now > StartTime && iLoopTime > 0)
		{
			int iMinutes = Convert.ToInt32( (DateTime.Now - StartTime).TotalMinutes);	
			result["NextTime"] = DateTime.Now.AddMinutes(iLoopTime - iMinutes % iLoopTime);
		} else {
			// If the message has not started yet or does not loop, the first showing is at
			// StartTime.
			result["NextTime"] = StartTime;
		}
		
		return result;
	}
	

	/// <summary>
	/// Writes only the regular message dictionary, as JSON, under BroadCastClientData.
	/// </summary>
	void SaveClientData(string EventName, params object[] Args)
	{
		ClientSaveFile.instance().SetString(Const.BroadCastClientData, Json.Serialize(dictBoardCast));
	}
	
	
	void ReadClientData()
	{
		if (!ClientSaveFile.instance().HasKey(Const.BroadCastClientData))
		{
			return ;	
		}
		
		string ClientDataString = ClientSaveFile.instance().GetString(Const.BroadCastClientData);
		if (ClientDataString == string.Empty)
			return;
		
		Dictionary<string, object>Data = Json.Deserialize(ClientDataString) as Dictionary<string, object>;
		if (Data == null)
			return;
		
		int id;
		
		List<string> BroadcastIDs = new List<string>(Data.Keys);
		
		// Keys are sorted as strings and then reversed before the cap is applied, so the order is
		// text order; for example "9" comes before "10".
		BroadcastIDs.Sort();
		BroadcastIDs.Reverse();
		dictBoardCast = new Dictionary<int, string>();
		int iCountMax = (BroadcastIDs.Count > MaxSaveBroadCast) ? MaxSaveBroadCast : BroadcastIDs.Count;
		for (int i = 0 ; i < iCountMax ; i ++)
		{
			if (!int.TryParse(BroadcastIDs[i],out id))
				continue;

			if (dictBoardCast.ContainsKey(id))
				continue;
			
			dictBoardCast.Add(id, Data[BroadcastIDs[i]].ToString());
		}
		
		// Reports to BugReport when the save held more than the cap. The memo gives the sizes
		// before and after and the first key of the rebuilt dictionary.
		if (BroadcastIDs.Count > MaxSaveBroadCast)
		{
			List<int> arrBroadcastIDs = new List<int>(dictBoardCast.Keys);
			string strMemo = string.Empty;
			strMemo = string.Format("ReadClientData initial size={0} after={1} list[0]={2}", BroadcastIDs.Count, arrBroadcastIDs.Count, arrBroadcastIDs[0]);
			BugReport.AddBugReportMsg(strMemo);
			
		}
		
		if (!ClientSaveFile.instance().HasKey(Const.BroadCastGMClientData))
		{
			return;
		}
		
		ClientDataString = ClientSaveFile.instance().GetString(Const.BroadCastGMClientData);
		if (ClientDataString == string.Empty)
			return;
		
		Data = Json.Deserialize(ClientDataString) as Dictionary<string, object>;
		if (Data == null)
			return;
		
		// GM entries are kept as read, with their times still as JSON values, and GetGMMsg
		// converts them with Convert on each use. Non-numeric keys and empty or non-map values are
		// skipped.
		foreach (var it in Data)
		{
			if (!int.TryParse(it.Key, out id))
				continue ;
			
			Dictionary<string, object> item = it.Value as Dictionary<string, object>;
			if (item == null)
				continue;
			
			if (item.Count == 0)
				continue;
			
			dictBoardCastGM.Add(id, item);
		}
	}	
	
	public void BoardCast_GetGMMsgID()
	{
		 // Asks for GM message IDs, passing GMBroadCastMaxID as the starting point.
		 WebServices.Instance.mGameService.BoardCast_GetGMMsgIDAsyncEX(WebServices.Instance.sessionKey, 
																      WebServices.Instance.OTP, 																	
																      GMBroadCastMaxID.ToString(),
																	  null);
	}
	
	void BoardCast_GetGMMsgIDComplete(int errorCode, object result, object userState)
	{
		// Reported as finished before the result is checked, so the protocol tracking is updated
		// on errors too.
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.BoardCast_GetGMMsgID);
		
		Dictionary<string, object> dict = Json.Deserialize( result.ToString()) as Dictionary<string, object>;
		if (NetworkCompleteFunction.Instance.CheckServerError(dict))
			return ;
		
		
		Singleton<PataponNetwork>.instance().DoActionString(dict);
		if (!dict.ContainsKey("IDList"))
			return ;
		
		// IDs already held are filtered out; for example, server [5,6,7] with 6 stored sends
		// "[5,7]". The event is raised even when the list ends up empty.
		List<object>IDList = Json.Deserialize(dict["IDList"].ToString()) as List<object>;
		List<int> sendIDList = new List<int>();
		for (int i = 0 ; i < IDList.Count ; i ++ )
		{
			int iID = Convert.ToInt32(IDList[i].ToString());
			if (!dictBoardCastGM.ContainsKey(iID))
				sendIDList.Add(iID);
		}
		
		string jsonID = Json.Serialize(sendIDList);
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.BoardCast_GetGMMsgListByIDList, jsonID);
	}
	
	public void BoardCast_GetMsgID()
	{
		List<int> BroadcastIDs = new List<int>(dictBoardCast.Keys);
		BroadcastIDs.Sort();

		// Highest stored regular ID, or 0 when none is stored.
		int iLastMsgID = 0;
		if (BroadcastIDs.Count > 0)
		{
			iLastMsgID = BroadcastIDs[BroadcastIDs.Count - 1];
		}
		
		WebServices.Instance.mGameService.BoardCast_GetMsgIDAsyncEX(WebServices.Instance.sessionKey, 
																	WebServices.Instance.OTP, 																	
																	iLastMsgID.ToString(),
																	null);
	}
	
	void BoardCast_GetMsgIDComplete(int errorCode, object result, object userState)
	{
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.BoardCast_GetMsgID);
		
		Dictionary<string, object> dict = Json.Deserialize( result.ToString()) as Dictionary<string, object>;
		 if (NetworkCompleteFunction.Instance.CheckServerError(dict))
			return ;
		
		Singleton<PataponNetwork>.instance().DoActionString(dict);
		if (!dict.ContainsKey("IDList"))
			return ;
		
		List<object>IDList = Json.Deserialize(dict["IDList"].ToString()) as List<object>;
		List<int> sendIDList = new List<int>();
		for (int i = 0 ; i < IDList.Count ; i ++ )
		{
			int iID = Convert.ToInt32(IDList[i].ToString());
			if (!dictBoardCast.ContainsKey(iID))
				sendIDList.Add(iID);
		}
		
		string jsonID = Json.Serialize(sendIDList);
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Send_Server_Info, Const.BoardCast_GetMsgListByIDList, jsonID);
	}
	
	public void BoardCast_GetGMMsgListByIDList(string jsonID)
	{
		 // Requests full GM entries for a JSON array of IDs, such as the one built in
		 // BoardCast_GetGMMsgIDComplete.
		 WebServices.Instance.mGameService.BoardCast_GetGMMsgListByIDListAsyncEX(WebServices.Instance.sessionKey, 
																      WebServices.Instance.OTP, 																	
																      jsonID,
																	  null);
	}
	
	void BoardCast_GetGMMsgListByIDListComplete(int errorCode, object result, object userState)
	{
		// Locks before writing dictBoardCastGM, which BoardCast_GetMsg reads under the same mutex.
		CriticalSection.WaitOne();
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.BoardCast_GetGMMsgListByIDList);
		
		Dictionary<string, object> dict = Json.Deserialize( result.ToString()) as Dictionary<string, object>;
		if (NetworkCompleteFunction.Instance.CheckServerError(dict))
		{
			CriticalSection.ReleaseMutex();	
			return ;
		}
		
		Singleton<PataponNetwork>.instance().DoActionString(dict);
		if (!dict.ContainsKey("Info"))
		{
			CriticalSection.ReleaseMutex();
			return ;
		}
		
		Dictionary<string, object> dictInfo = Json.Deserialize(dict["Info"].ToString()) as Dictionary<string, object>;
		foreach(var person in dictInfo)
		{
			int ID = Convert.ToInt32(person.Key);
			
			Dictionary<string, object> GMMsg = person.Value as Dictionary<string, object>;
			// An existing entry is replaced by the freshly translated one, which recomputes its
			// NextTime.
			dictBoardCastGM[ID] = _GMMsgTranslate(GMMsg);
			
			if (ID > GMBroadCastMaxID)
			{
				GMBroadCastMaxID = ID;
			}
			
		}
		
		// The save event writes dictBoardCast only, not the GM entries.
		Singleton<EventSystemMgr>.instance().OnEvent(Const.SaveBroadCastClientData);
		
		CriticalSection.ReleaseMutex();
	}
	
	public void BoardCast_GetMsgListByIDList(string jsonID)
	{
		 WebServices.Instance.mGameService.BoardCast_GetMsgListByIDListAsyncEX(WebServices.Instance.sessionKey, 
																      WebServices.Instance.OTP, 																	
																      jsonID,
																	  null);
	}
	
	void BoardCast_GetMsgListByIDListComplete(int errorCode, object result, object userState)
	{
		CriticalSection.WaitOne();
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.BoardCast_GetMsgListByIDList);
		
		Dictionary<string, object> dict = Json.Deserialize( result.ToString()) as Dictionary<string, object>;
		if (NetworkCompleteFunction.Instance.CheckServerError(dict))
		{
			CriticalSection.ReleaseMutex();	
			return ;
		}
		
		Singleton<PataponNetwork>.instance().DoActionString(dict);
		if (!dict.ContainsKey("Info"))
		{
			CriticalSection.ReleaseMutex();
			return ;
		}
		
		Dictionary<string, object> dictInfo = Json.Deserialize(dict["Info"].ToString()) as Dictionary<string, object>;
		foreach(var person in dictInfo)
		{
			int ID = Convert.ToInt32(person.Key);
			// Unlike the GM handler, this one keeps the stored text for IDs already held.
			if (dictBoardCast.ContainsKey(ID))
				continue;
			
			// Text is colour-mapped on arrival.
			dictBoardCast[ID] = TxtColorMgr.TxTColorMap(person.Value.ToString());
			
		}
		
		Singleton<EventSystemMgr>.instance().OnEvent(Const.SaveBroadCastClientData);
		
		CriticalSection.ReleaseMutex();
	}
}
