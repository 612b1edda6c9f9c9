/*
 * Shows a centred label for half a second whenever Event_Center_Msg fires, using the first
 * argument as text or Const.Default_Center_Msg without arguments. A message arriving while the
 * label is shown replaces the text but does not restart the timer.
 */
using UnityEngine;

public class CenterMsgMgr : MonoBehaviour 
{
	public UILabel CenterLable;
	
	public void Awake()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Center_Msg, CenterMsg);
			
	}
    // Use this for initialization
    void Start()
    {
        Disable();
    }
    void Enable()
    {
        if (CenterLable.gameObject.active) return;
        NGUITools.SetActive(CenterLable.gameObject, true);
        Invoke("Disable", 0.5f);
    }
    void Disable()
    {
        NGUITools.SetActive(CenterLable.gameObject, false);
    }
    void SetText(string textstring)
    {
        CenterLable.text = textstring;
    }
	public void CenterMsg(string eventName, params object[] args)
	{
     	string str = string.Empty;
    	if (args.Length == 0)
    		str = Const.Default_Center_Msg;
    	else
    		str = (string) args[0];
		
		SetText(str);
		Enable();
	}	
}
