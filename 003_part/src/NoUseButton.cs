/*
 * Hides its parent, and with it itself, as soon as it is enabled, and answers a click with a fixed
 * not-available message.
 */
using UnityEngine;

public class NoUseButton : MonoBehaviour {
	void OnEnable () 
	{
		this.gameObject.transform.parent.gameObject.SetActive(false);
		
		DebugLogger.instance().WriteLog("NoUseButton", LogPriority.INFO,string.Format("Close Parent : {0}",this.gameObject.transform.parent.name));
	}

	void OnClick(){
		EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, "尚未開放該功能");
	}	
}
