/*
 * A click sends this button's IsOK choice to BattleInfoMgr.AddFriendChoice.
 */
using UnityEngine;

public class clickAddfriend : MonoBehaviour {
    public bool IsOK;
    void Start(){
    }
    void OnClick() {
        BattleInfoMgr.instance().AddFriendChoice(IsOK);
    }
}
