/*
 * Builds the list of broadcast texts due around the current time from two static tables loaded in
 * Start. Each row whose time string passes isBroadcast contributes its text. isBroadcast accepts a
 * window from the :50 minute of the hour before a scheduled hour to ten minutes past it. That
 * window is measured on the clock set one hour ahead by GetNowTime.
 */
using UnityEngine;

using System;

using System.Collections.Generic;

public class BroadcastMgr : MonoBehaviour {
	StaticTable ActivityTable;
	StaticTable ActivityItem;
	// Use this for initialization
	void Start () {
		ActivityTable = new StaticTable("Activity_Stage");
		
		ActivityItem = new StaticTable("Activity");
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public List<string> GetListString()
	{
		List<string> strList = new List<string>();
		
		// Stage rows need both a non-empty Stage_Tips and a non-zero Stage_List; Activity rows
		// need only non-empty Activity_Words.
		foreach (int id in ActivityTable.GetRowKeys())
		{
			string Stage_Tips = ActivityTable.ReadField_AsString("Stage_Tips", id); // 活动通知的文本
			
			if(Stage_Tips == string.Empty)
				continue;
			
			int List = ActivityTable.ReadField_AsInt("Stage_List", id);// 广播的优先级
			
			if(List == 0)
				continue;
			
			string Activity_Stage_Open_Time = ActivityTable.ReadField_AsString("Activity_Stage_Open_Time", id);// 通知活动开启时间
			
			
			
			if(isBroadcast(Activity_Stage_Open_Time))strList.Add(Stage_Tips);
			
		}
		
		foreach(int id in ActivityItem.GetRowKeys())
		{
			string Activity_Words = ActivityItem.ReadField_AsString("Activity_Words", id); // 编辑器广播文字
			
			if(Activity_Words == string.Empty)
				continue;
		
			
			string Activity_wake = ActivityItem.ReadField_AsString("Activity_wake", id); // 广播喊话时间，从活动开启提前执行时间
			
			if(isBroadcast(Activity_wake))strList.Add(Activity_Words);
		}
		
		return strList;
	}
	
	DateTime GetNowTime()
	{
		// All checks use this shifted time, so a schedule at hour 20 matches real times from 18:50
		// to 19:10.
		DateTime now = DateTime.Now.AddHours(1);
		
		return now;
	}
	
	bool isBroadcast(string timeString)
	{
		bool isbr = false;
		
		DateTime now = GetNowTime();
			              
		int nowhour = now.Hour;
			                
		int nowminute = now.Minute;
		
		// Weekly format is text containing "Week", then '|', then ';'-separated entries of "Day"
		// or "Day:Hour". Day names are in English as DayOfWeek.ToString gives them, and only the
		// part after the first '|' is read.
		if(timeString.IndexOf("Week") != -1)
		{
			string[] subtop = timeString.Split('|');// 分割出Week
			
			if(subtop.Length < 2)
				return false;
			
			string nowDay = now.DayOfWeek.ToString(); // 获取当天的英文
			
			string subday = subtop[1];// 分割出day
			
			string[] days = subday.Split(';');
			
			int i = 0;
			
			foreach(string day in days)
			{
				string[] dayhour = day.Split(':');
				
				
				if(dayhour[0] == nowDay)
				{
					// A day alone means midnight: it matches 00:00 to 00:10 of that day, and the
					// branch below also matches 23:50 to 23:59 of the day before.
					if(dayhour.Length > 1)
					{
						int hour = Convert.ToInt16(dayhour[1]);
						// Example with hour 20: true from 20:00 to 20:10, and also from 19:50 to
						// 19:59, since at 19:50 nowhour+1 is 20; only the first branch
						// catches times after the hour.
						if(nowhour == hour && nowminute <= 10)
						{
							isbr = true;
							break;
						}
						else if(nowhour+1 == hour && nowminute >= 50)
						{
							isbr = true;
							break;
						}
					}
					else if(nowhour == 0 && nowminute <= 10)
					{
						isbr = true;
						break;
					}
				}else if(Yesterday(dayhour[0]) == nowDay && dayhour.Length == 1 && nowhour == 23 && nowminute >= 50)
				{
					isbr = true;
					break;
				}
				
				
				
				
			}
			
		}
		else
		{
			// Date format is '|'-separated "date:hour" entries; since ':' splits the entry, the
			// date holds no time and Convert.ToDateTime gives its midnight.
			string[] times = timeString.Split('|');
			
			for(int i = 0; i < times.Length; i ++)
			{
				string[] hourminute = times[i].Split(':');
				DateTime ot = Convert.ToDateTime(hourminute[0]);
				System.TimeSpan t3=  now.Subtract(ot);// 当前时间与设置时间的差
				
    			double day1=Math.Floor(t3.TotalDays);
				
				// day1 is 0 during the date itself and -1 during the day before, which only the
				// hour-0 branch below uses.
				if(day1 == 0)
				{
					if(nowhour == Convert.ToInt16(hourminute[1]) && nowminute <= 10)
					{
						isbr = true;
						break;
					}
					else if(nowhour+1 == Convert.ToInt16(hourminute[1]) && nowminute >= 50)
					{
						isbr = true;
						break;
					}
				}
				else if(Convert.ToInt16(hourminute[1]) == 0 && day1 + 1 == 0 && nowhour == 23 && nowminute >= 50)
				{
					isbr = true;
					break;
				}
				
				
				
			}
		}
		
		return isbr;
	}
	
	string Yesterday(string today)
	{
		string yesterday = today;
		switch(today)
		{
			case "Monday":
				yesterday = "Sunday";
				break;
			case "Tuesday":	
				yesterday = "Monday";
				break;
			case "Wednesday":
				yesterday = "Tuesday";
				break;
			case "Thursday":
				yesterday = "Wednesday";
				break;
			case "Friday":
				yesterday = "Thursday";
				break;
			case "Saturday":
				yesterday = "Friday";
				break;
			case "Sunday":
				yesterday = "Saturday";
				break;
		}
		
		return yesterday;
	}
			
	
	void OnDestroy()
	{
		ActivityTable = null;
	}
	
	void test()
	{
		List<string> list = GetListString();
		for(int i = 0; i < list.Count; i ++)
		{
			Debug.Log("test: " + list[i]);
		}
	}
}
