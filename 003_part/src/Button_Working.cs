/*
 * Any click just raises a system message with the Pet_Not_Complete string.
 */
using UnityEngine;

public class Button_Working : MonoBehaviour {

	void OnClick () {
      Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,
                                                 new object[]{StringMap.instance().Get("Pet_Not_Complete")});
    }
}
