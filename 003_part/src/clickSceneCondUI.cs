/*
 * A click forwards to StartUIControl's clickSceneCondUI.
 */
using UnityEngine;

public class clickSceneCondUI : MonoBehaviour {
    void Start(){
    }
    void OnClick() {
        StartUIControl.instance.clickSceneCondUI();
    }
}
