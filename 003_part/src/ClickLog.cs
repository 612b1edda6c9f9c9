/*
 * On click, reports Log through BugReport unless Log is empty.
 */
using UnityEngine;

public class ClickLog : MonoBehaviour
{
    public string Log = string.Empty;

    void OnClick()
    {
        if (Log != string.Empty)
        {
            Singleton<BugReport>.instance().GM_ReportAnalyzeLog(Log);
        }
    }
}
