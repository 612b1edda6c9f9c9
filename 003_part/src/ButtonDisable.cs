/*
 * At Start, registers this button with the event system under GroupID. A click raises the group
 * event for this button, and focus or lost focus fades its alpha to 1.0 or 0.4 over 0.1 seconds.
 */
using UnityEngine;

public class ButtonDisable : MonoBehaviour {

    private string TempNormal = string.Empty;
    private string TempHover = string.Empty;
    public int GroupID = 0;
    public bool DisableMsg = true;
	void Start () {
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Disable_Button_Register, this.gameObject, GroupID);
	}
	
	void OnClick () 
    {
       
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Disable_Button_Group, this.gameObject, GroupID); 
	   
	}

    public void OnFocusButton()
    {
        TweenAlpha.Begin(this.gameObject, 0.1f, 1.0f);

    }

    public void OnLoseFocusButton()
    {
        TweenAlpha.Begin(this.gameObject, 0.1f, 0.4f);
    }
}
