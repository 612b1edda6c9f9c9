/*
 * Submits the new character's sex and name once, then points ProcessingInfo at the "NewPlayer"
 * scene with SceneID 1 and Type 0. Clicked blocks repeat submissions until a game-start reset or
 * network error event clears it.
 */
using UnityEngine;

public class Button_CreateDone : MonoBehaviour {
    bool Clicked = false;
    void Awake() {
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Game_Start_Reset, GameStartReset);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Network_Error, GameStartReset);
    }

    void GameStartReset(string EventName, object[] args) {
        Clicked = false;
    }

    void OnClick()
    {
        if (Clicked)
            return;
        else
            Clicked = true;

        Singleton<PataponNetwork>.instance().Net_CreateRoleSetInfo(NewPlayerInfo.instance.PlayerSex, NewPlayerInfo.instance.PlayerName);
        Singleton<PlayerInfo>.instance().PlayerName = NewPlayerInfo.instance.PlayerName;
        
        ProcessingInfo.instance.SceneName = "NewPlayer";
        ProcessingInfo.instance.SceneID = 1;
        ProcessingInfo.instance.Type = 0;
    }
    
}
