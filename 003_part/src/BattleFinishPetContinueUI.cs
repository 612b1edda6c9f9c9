using UnityEngine;

public class BattleFinishPetContinueUI : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

    void OnClick() {
        // Passes the click on to BattleFinishControl.ContineUIOK.
        BattleFinishControl.instance.ContineUIOK();
    }
}
