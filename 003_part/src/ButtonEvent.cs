/*
 * When the object gets an OnClick message, raises the event named by EventName with no arguments.
 */
using UnityEngine;

public class ButtonEvent : MonoBehaviour {

    public string EventName;//事件名称

    void OnClick()
    {
        Singleton<EventSystemMgr>.instance().OnEvent(EventName, new object[] { });
    }
}
