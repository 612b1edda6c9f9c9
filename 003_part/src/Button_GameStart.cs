/*
 * Starts a battle from the team screen after cost checks. It clears the used team ID, cleans the
 * pet list and calls TreasureNPCMgr.CallSetGameStartInfo(true). StartGame blocks repeat clicks
 * until a game-start reset or network error event clears it.
 */
using UnityEngine;

public class Button_GameStart : MonoBehaviour {
    private bool StartGame = false;
    public GameObject TeamPositionPage;

    void Awake() {
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Game_Start_Reset, GameStartReset);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Network_Error, GameStartReset);
    }
    void OnClick()
    {
        if (StartGame)
            return;

        string StringTemp = string.Empty;
        // The OverCost(0) check runs first, so its message takes priority over the CostLimit one.
        if (PetTeamManager.instance.OverCost(0)) {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Pet_Control_Not_Enough2"));
            return;
        } else if (PetTeamManager.instance.OverCost(ProcessingInfo.instance.CostLimit)) {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Pet_Control_Not_Enough3"));            
            return;
        }

        PetTeamManager.instance.SetUsedTeamID(-1, false);
        StartGame = true;
        PetTeamManager.instance.cleanPetList();

        TreasureNPCMgr.instance.CallSetGameStartInfo(true);
    }

    void GameStartReset(string EventName, object[] args) {
        StartGame = false;
    }
}
