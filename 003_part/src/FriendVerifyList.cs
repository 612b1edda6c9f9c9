using UnityEngine;

public class FriendVerifyList : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
		
	private void VerifyFriend(object[] Args){
		int FriendID = 0;
		// Args[0] must be a string. Non-numeric IDs are ignored.
		if(!int.TryParse((string)Args[0], out FriendID)) return;
		Singleton<SocialSystem>.instance ().VerifyFriend(FriendID);
	}
}
