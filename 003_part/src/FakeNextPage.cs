/*
 * Drives a placeholder page of friend entries for the page-turn animation. Start finds the
 * placeholder objects by formatted name and hides them. Play_Tween fills them with the real
 * entries and slides this object sideways.
 */
using UnityEngine;
using System;

public class FakeNextPage : MonoBehaviour {

	private GameObject[] Fake_FriendList;
	
	// Use this for initialization
	void Awake () {
	}
	
	void Start () {
		Fake_FriendList = new GameObject[Const.m_iFriendNumberPerPage];
		string strName = String.Empty;
		for(int iIndex = 0; iIndex < Const.m_iFriendNumberPerPage; ++iIndex)
		{
			// Names are numbered from 1, so index 0 looks up the object named with 1.
			strName = String.Format(Const.FakeFriendListName,iIndex + 1);
			Fake_FriendList[iIndex] = GameObject.Find(strName);
			Fake_FriendList[iIndex].SetActive(false);	
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnDestroy()
	{
		Fake_FriendList = null;
	}
	
	public void Play_Tween(object[] Args){
		// Args holds the direction flag, then an array of real entries with at least
		// Const.m_iFriendNumberPerPage items.
		bool bIsLeft = (bool)Args[0];
		GameObject[] RealFriendList = Args[1] as GameObject[];
		
		SetRealFriendList(RealFriendList);
		
		int iSpeed = 0;
		if(bIsLeft){
			iSpeed=-2000;
		}
		else{
			iSpeed=2000;
		}
		
		TweenPosition tweener = GetComponent<TweenPosition>();
			// The target is the start position moved 2000 units left when bIsLeft is true,
			// otherwise 2000 units right.
			tweener.to = new Vector3(tweener.from.x+iSpeed, tweener.from.y, tweener.from.z);
			tweener.Reset();
			tweener.Play(true);
	}
	
	private void SetRealFriendList(GameObject[] RealFriendList){
		for(int iIndex = 0; iIndex < Const.m_iFriendNumberPerPage; ++iIndex){
			Fake_FriendList[iIndex].SetActive(true);
			Fake_FriendList[iIndex].SendMessage("SetFriendData",new object[] { RealFriendList[iIndex]});			
		}
	}
}
