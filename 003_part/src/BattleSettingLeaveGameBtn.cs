/*
 * The leave button opens the leave confirmation and hides the settings panel. In the scenes
 * NewPlayer, NS01_00 and NS01_01 it shows a message instead.
 */
using UnityEngine;

public class BattleSettingLeaveGameBtn : MonoBehaviour {
    public GameObject BattleSettingUI;

	// Use this for initialization
	void Start () {
	
	}

    void OnDestroy() {
        BattleSettingUI = null;
    }
    /// <summary>
    /// While the battle is won, the settings panel is hidden every frame.
    /// </summary>
    void Update() {
        if (BattleInfoMgr.instance().IsWin == 1) {
            BattleSettingUI.SetActive(false);
        }
    }

    void OnClick() {
        if(ProcessingInfo.instance.SceneName == "NewPlayer"
            || ProcessingInfo.instance.SceneName == "NS01_00"
            || ProcessingInfo.instance.SceneName == "NS01_01") {
            Debug.Log("can not leaveBattle!!!");
            Singleton<MessageUIMgr>.instance().OpenMessage(string.Empty, "新手階段不能離開關卡", string.Empty);
            return;
        }

        BattleSettingLeaveControl.instance.setVisible(true);
        BattleSettingUI.SetActive(false);
    }
}
