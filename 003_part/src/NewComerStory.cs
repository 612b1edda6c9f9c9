/*
 * Starts the new-player scene on click, after a delay, once per attempt.
 */
using UnityEngine;
using System.Collections;

public class NewComerStory : MonoBehaviour
{
    bool Next;
    public int Waiting;
    private bool Clicked;
	// Use this for initialization
	void Awake ()
	{
        StartCoroutine(Finish());
	    Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Game_Start_Reset, GameStartReset);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Network_Error, GameStartReset);
	}

    void GameStartReset(string EventName, params object[] args)
    {
        Clicked = false;
    }

    IEnumerator Finish()
    {
        // The collider is enabled only after Waiting seconds, so clicks before then do nothing.
        yield return new WaitForSeconds(Waiting);
        GetComponent<BoxCollider>().enabled = true;
    }
    void OnClick()
    {
        // Blocks repeat starts until a game-start reset or network error event clears Clicked,
        // allowing a retry.
        if (Clicked)
            return;
        
            ProcessingInfo.instance.SceneName = "NewPlayer";
            ProcessingInfo.instance.SceneID = 1;
            ProcessingInfo.instance.Type = 0;
        TreasureNPCMgr.instance.CallSetGameStartInfo(true);
	    Clicked = true;
        Singleton<BugReport>.instance().GM_ReportAnalyzeLog("NewPlayer:Step:9 New Player Story Click", new Vector3(0f, 0f, 0f));
    }
}
