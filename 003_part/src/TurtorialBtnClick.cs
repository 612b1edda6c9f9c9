/*
 * A click rebuilds the tutorial UI through PlayerAvatarObj and hides the tutorial direction
 * prompt.
 */
using UnityEngine;

public class TurtorialBtnClick : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}

	void OnClick()
    {
        PlayerAvatarObj.instance.createTurtorialUI(true, true);
        BattleUIObj.mInstance.TurtorialDirect.SetActive(false);
    }
    
}
