/*
 * A click raises the UI click event with this object's EventName as its argument.
 */
using UnityEngine;

public class ClickEvent : MonoBehaviour {
    public string EventName;

    private void OnClick()
    {
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_UI_Click_Event,EventName); 
    }
}
