using UnityEngine;

public class BugReportUI : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Sends at most one queued log per frame, which spreads the requests out over time.
        string strLog = Singleton<BugReport>.instance().GetBugReportMsg();
        if(strLog != string.Empty)
            Singleton<BugReport>.instance().GM_ReportCriticalLogToServer(strLog);
    }
}
