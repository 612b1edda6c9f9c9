/*
 * Sends its Log text, when non-empty, to BugReport on Awake.
 */
using UnityEngine;


public class AwakeLog : MonoBehaviour {
	public string Log = string.Empty;
	void Awake(){
		if (Log != string.Empty)
			Singleton<BugReport>.instance().GM_ReportAnalyzeLog(Log);
	}
}
