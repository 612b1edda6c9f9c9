/*
 * On click, queues the event named in EventName with no arguments, unless the name is empty.
 */
using System;
using UnityEngine;

public class SendEvent : MonoBehaviour {
    public String EventName = string.Empty;

    void OnClick()
    {
        if (EventName == string.Empty)
            return;

        Singleton<EventSystemMgr>.instance().OnEvent(EventName, new object[0]);
    }
}
