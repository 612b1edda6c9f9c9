/*
 * Polls the gift-list, friend and friend-request new-tip flags each frame and shows Target while
 * any of them is set; IsShow tracks the state, so SetActive runs only on a change.
 */
using UnityEngine;

public class NewMail : MonoBehaviour {

	public GameObject Target	;
	bool m_bFlag;
	
	bool IsShow = true ;
	
	
	void Update ()
	{
		m_bFlag = Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.GiftList) || Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.Friend) 
			|| Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.FriendReq);
		if ( ( !m_bFlag ) && IsShow ) {
			IsShow = false ;
			NGUITools.SetActive(Target.gameObject, false);
			return ;
		}
		
		if ( ( m_bFlag ) && !IsShow ) {
			IsShow = true ;
			NGUITools.SetActive(Target.gameObject, true);
			return ;
		}
	}
	
	void OnDestroy(){
		Target = null ;
	}
}
