/*
 * Holds the leave-confirmation panel, which is hidden at Start and shown or hidden by other
 * scripts through the static instance and setVisible.
 */
using UnityEngine;

public class BattleSettingLeaveControl : MonoBehaviour {
    public static BattleSettingLeaveControl instance;

    public GameObject MainUI;

    void Awake() {
        instance = this;
    }
    void OnDestroy() {
        MainUI = null;
    }

    // Use this for initialization
    void Start() {
        MainUI.SetActive(false);
    }

    public void setVisible(bool IsVisible) {
        MainUI.SetActive(IsVisible);
    }
}
