using UnityEngine;

public class BattleFinishOKBtn : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick() {

        // The display ad is hidden before the battle is left.
        TapjoyPlugin.HideDisplayAd();
        BattleInfoMgr.instance().leaveBattle("sc001", true);
    }
}
