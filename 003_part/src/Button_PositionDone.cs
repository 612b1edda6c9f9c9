/*
 * Confirms team positions and starts the game through the parent's PositionPage. It first runs the
 * same two OverCost checks as the game-start button, each showing its own message.
 */
using UnityEngine;

public class Button_PositionDone : MonoBehaviour {
    private bool StartGame = false;

    void Awake() {
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Game_Start_Reset, GameStartReset);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Network_Error, GameStartReset);
    }
	void OnClick () {
        if (StartGame)
            return;

        if (PetTeamManager.instance.OverCost(0)) {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Pet_Control_Not_Enough2"));
            return;
        } else if (PetTeamManager.instance.OverCost(ProcessingInfo.instance.CostLimit)) {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Pet_Control_Not_Enough3"));
            return;
        }

        // Set before GameStart, so repeat clicks are ignored until a game-start reset or network
        // error event clears it.
        StartGame = true;
        transform.parent.GetComponent<PositionPage>().GameStart();
	}

    void GameStartReset(string EventName, object[] args) {
        StartGame = false;
    }
}
