/*
 * Toggles the in-battle settings panel and keeps the game paused through GameStateController while
 * the panel is open.
 */
using UnityEngine;

public class BattleSettingBtn : MonoBehaviour {
    public GameObject BattleSettingUI;
    /// <summary>
    /// Panel state that setVisible, OnClick and OnApplicationFocus all push to the pause control.
    /// </summary>
    private bool IsOpen = false;
    private bool firstFlag = true;

    public static BattleSettingBtn instance;

    void OnDestroy() {
        BattleSettingUI = null;
    }

    void Awake() {
        instance = this;
    }

	// Use this for initialization
	void Start () {
        BattleSettingUI.SetActive(IsOpen);
	}

    public void setVisible(bool IsVisible) {
        IsOpen = IsVisible;
        BattleSettingUI.SetActive(IsOpen);
        GameStateController.ControlGameStatePause(IsOpen);
    }

    void OnClick() {
        if (BattleInfoMgr.instance().IsWin == 1) {
            return;
        }
        IsOpen = !IsOpen;
        BattleSettingUI.SetActive(IsOpen);
        // Adds BattleSettingNotifyBtn to the NotifyOpenBtn object on the first opening only.
        if(firstFlag && IsOpen) {
            GameObject.Find("NotifyOpenBtn").AddComponent<BattleSettingNotifyBtn>();
            firstFlag = false;
        }

        GameStateController.ControlGameStatePause(IsOpen);
    }

    /// <summary>
    /// Reapplies the pause state whenever focus changes, so the game stays paused while the panel
    /// is open.
    /// </summary>
    void OnApplicationFocus(bool pauseStatus) {
        GameStateController.ControlGameStatePause(IsOpen);
    }
}
