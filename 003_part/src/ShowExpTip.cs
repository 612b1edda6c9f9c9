/*
 * While pressed, shows a tooltip with the player's current experience over the level's value from
 * the Player_Exp table. Release closes it.
 */
using UnityEngine;

public class ShowExpTip : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
	{}
	
	// Update is called once per frame
	void Update () 
	{}
	
	void OnPress(bool isDown)
	{
		if(isDown)
		{
			string strMaxExp = StaticTableMgr.ReadField( "Player_Exp", Singleton<PlayerInfo>.instance().PlayerLevel, "Play_exp").ToString()  ;
			// The FFFF00 tag and [-] are NGUI colour markup, so 40/100 would show in yellow.
			string tip = string.Format("[FFFF00]{0}/{1}[-]",Singleton<PlayerInfo>.instance().PlayerExp, strMaxExp );
			
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_SetToolTip,new object[]{tip}  );
			}
		else
		{
			Singleton<EventSystemMgr>.instance().OnEvent( Const.m_strEvent_CloseToolTip );
		}
	}
}
