/*
 * Cancels leaving by hiding the leave confirmation and closing the settings panel, which also
 * unpauses the game.
 */
using UnityEngine;

public class BattleSettingLeaveCancelBtn : MonoBehaviour {
    public GameObject BattleSettingUI;
    public GameObject BattleLeaveOKUI;

    void OnDestroy() {
        BattleSettingUI = null;
        BattleLeaveOKUI = null;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Once the battle is won, this runs every frame and keeps both panels shut.
        if(BattleInfoMgr.instance().IsWin == 1) {
            OnClick();
        }
	}

    void OnClick() {
        BattleLeaveOKUI.SetActive(false);
        BattleSettingBtn.instance.setVisible(false);
    }
}
