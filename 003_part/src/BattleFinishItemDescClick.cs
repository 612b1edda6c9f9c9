/*
 * Clicking this object hides BattleFinishControl's item description UI.
 */
using UnityEngine;

public class BattleFinishItemDescClick : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

    void OnClick() {
        BattleFinishControl.instance.setItemDescUIVisible(false);
    }
}
