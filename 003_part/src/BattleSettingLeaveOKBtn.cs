using UnityEngine;

public class BattleSettingLeaveOKBtn : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// Confirms leaving; the false argument is the same one the defeat buttons use.
    /// </summary>
    void OnClick() {
        BattleInfoMgr.instance().leaveBattle("sc001",false);
    }
}
