using UnityEngine;
using System;

public class ClickFriendText : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	                                   
	/// <summary>
	/// Args[0] must be a numeric string; Convert.ToInt32 throws on other text and returns 0 on
	/// null.
	/// </summary>
	public void ClickFriend(string[] Args){
		//收到推薦好友訊息
		int friendindex = Convert.ToInt32(Args[0]);
		Singleton<SocialSystem>.instance().ChooseFriendRecommand(friendindex);
		// Recounts push energy once the recommendation has been chosen.
		Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_RecountPushEnergy, new object[0]);
	}
}
