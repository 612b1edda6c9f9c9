/*
 * Settings button that toggles a panel of two checkboxes and a BPM field; the game pauses while
 * the panel is shown and resumes when it is hidden, and Start applies the hidden state.
 */
using UnityEngine;

public class SettingBtnControl : MonoBehaviour
{
    public UICheckbox SparkingCheck;
    public UICheckbox BarMoveCheck;
    public UIInput BPM_Edit;
    private bool UIVisible;

	// Use this for initialization
	void Start () 
    {
        UIVisible = false;
        SetUIVisible();
	}

    private void SetUIVisible()
    {
        GameStateController.ControlGameStatePause(UIVisible);
        SparkingCheck.gameObject.SetActive(UIVisible);
        BarMoveCheck.gameObject.SetActive(UIVisible);
        BPM_Edit.gameObject.SetActive(UIVisible);
    }
	// Update is called once per frame
	void Update () { }

    void OnClick()
    {
        UIVisible = !UIVisible;
        SetUIVisible();
    }
}
