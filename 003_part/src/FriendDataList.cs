/*
 * Passes the friend ID string in Args[0] to the social system; non-numeric IDs are ignored.
 */
using UnityEngine;

public class FriendDataList : MonoBehaviour {
	// Use this for initialization
	void Awake () {		
	}
		
	private void ChooseFriend(object[] Args){
		int FriendID = 0;
		if(!int.TryParse((string)Args[0], out FriendID)) return;
		Singleton<SocialSystem>.instance ().ChooseFriend(FriendID);
	}
}
