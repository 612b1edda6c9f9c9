using UnityEngine;

public class SetTittleToolTip : MonoBehaviour 
{
	public UILabel ToolTipLabel;
	public bool ForEnergyBall = true;
	
	void Awake()
	{
		// Registers while the object is still active, then hides it, so later events can show it
		// again.
		RegisterEvent();
		CloseToolTip(string.Empty,null);
	}
	
	public void RegisterEvent () 
	{
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_SetToolTip, new EventSystemMgr.OnEventCallback(SetToolTip));
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_CloseToolTip, new EventSystemMgr.OnEventCallback(CloseToolTip));
    }
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnDestroy () 
	{
		ToolTipLabel = null;
	}
	

    /// <summary>
    /// args[0] is the text and the optional args[1] picks the target. With a single argument, the
    /// energy-ball tooltip is the target. Empty text leaves the state as it is.
    /// </summary>
    private void SetToolTip(string eventName, object[] args)
    {
		// Unity reports a destroyed component as null here. The event registration outlives the
		// object, so this guard keeps a later set event from touching it.
		if(this == null)
		{
			return;	
		}
		
		bool bCheckFlag;
		
		if(args.Length == 1)
		{
			bCheckFlag = true;
		}else{
			bCheckFlag = (bool)args[1];	
		}
		
		if(bCheckFlag != ForEnergyBall)
		{
			return;
		}
		
		
		string strToolTip = (string)args[0];
		
		if(strToolTip == string.Empty){
			return;
		}

        this.gameObject.SetActive(true);
        ToolTipLabel.text = strToolTip;
    }
	
	
    private void CloseToolTip(string eventName, object[] args)
    {
		// Unity reports a destroyed component as null here. The event registration outlives the
		// object, so this guard keeps a later close event from touching it.
		if(this == null)
		{
			return;	
		}
		
        this.gameObject.SetActive(false);

    }
	
	
}
