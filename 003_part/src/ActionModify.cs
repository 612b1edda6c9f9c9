/*
 * Times named code sections. GetID appends an entry holding the name and start time under a mutex
 * and returns its list index. ReportResult later adds timestamped action steps to that entry, and
 * adds a bug report message when a step comes more than 700 ms after the start. Recording is on
 * only in environments 0 or 1 or for app id 33002; otherwise GetID returns -1 and ReportResult
 * ignores it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using muse;
using UnityEngine;

public class ActionModify : Singleton<ActionModify>
{
    private bool m_IsUse = false;
    private ActionModify()
    {
        int nEnv = muse.Muse.getEnvironment();
        if(nEnv == 0 || nEnv == 1)
        {
            m_IsUse = true;
            return;
        }

        
        int nID = int.Parse(muse.Muse.getAppId());
        if(nID == 33002)
        {
            m_IsUse = true;
        }
    }

    private System.Threading.Mutex mut = new System.Threading.Mutex();
    private List<Dictionary<string, string>> m_listInfo = new List<Dictionary<string, string>>();
    string GetNowTimeString()
    {
        return string.Format("{0:yyyy/M/d HH:mm:ss.fff}", DateTime.Now);
    }
    //진행 시간을 측정하고자 하는 부분에 시작과 끝에 호출.( ReportResult() 의 인자 값을 GetID()의 반환 값과 동일하게 한다.) 
    public int GetID(string strName)       
    {
        if(m_IsUse == false)
        {
            return -1;
        }
        
        // Ignored names also get -1, so ReportResult skips them.
        if (NetworkCompleteFunction.Instance.listIgnoreMethodName1001.Contains(strName) == true)
        {
            return -1;
        }

        mut.WaitOne();
        Dictionary<string, string> dictAction = new Dictionary<string, string>();
        dictAction["Name"] = strName;
        dictAction["StartTime"] = GetNowTimeString();

        m_listInfo.Add(dictAction);
        // Entries are never removed, so an index stays valid as an ID.
        int nIndex = m_listInfo.Count - 1;

        mut.ReleaseMutex();

        return nIndex;
    }

    //진행 시간을 측정하고자 하는 부분에 시작과 끝에 호출.( ReportResult() 의 인자 값을 GetID()의 반환 값과 동일하게 한다.) 
    public void ReportResult(int ID, string Action)
    {
        if (ID == -1)
        {
            return;
        }
        Dictionary<string, string> dictAction = m_listInfo[ID];

        //0~99
        for(int i=0; i<100; i++)
        {
            // Steps use keys "0" through "99", filling the first free one; any report after the
            // hundredth for an ID is dropped.
            if(dictAction.ContainsKey(i.ToString()) == true){
                continue;
            }

            dictAction[i.ToString()] = string.Format("{0};{1}", Action, GetNowTimeString());

            //가끔 튀는 시간에 처리 시간 측정
            DateTime startTime  = Convert.ToDateTime(dictAction["StartTime"]);
            // Example: start 10:00:00.000 and a step at 10:00:00.800 give 800, which exceeds 700
            // and is reported.
            double timeDifference = Convert.ToDouble((DateTime.Now - startTime).TotalMilliseconds.ToString());
            if (timeDifference > 700 )
            {
                string strMsg = string.Format("[dandan] [{0}] [{1}] [{2}] [{3}]", Singleton<PlayerInfo>.instance().AccountID, ID, dictAction["Name"], timeDifference);
                BugReport.AddBugReportMsg(strMsg);
            }

            break;
        }
    }

    public void Save()
    {
       // Nothing is saved; the call returns at once.
       return;
    }
    ~ActionModify()
    { 
    }
}
