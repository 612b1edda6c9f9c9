/*
 * Restarts each TweenPosition on this object and its active children, starting 2000 units right of
 * its end position when bIsLeft is true and 2000 units left otherwise.
 */
using UnityEngine;

public class FriendNextPage : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnDestroy(){
	}
	
	public void Play_Tween(object[] Args){
		bool bIsLeft = (bool)Args[0];
		
		int iSpeed = 0;
		if(bIsLeft){
			iSpeed=2000;
		}
		else{
			iSpeed=-2000;
		}
		
		TweenPosition[] tweenArray = GetComponentsInChildren<TweenPosition>();
		
		foreach(TweenPosition tweener in tweenArray){
			tweener.from = new Vector3(tweener.to.x+iSpeed, tweener.to.y, tweener.to.z);
			tweener.Reset();
			tweener.Play(true);
		}
	}
}
