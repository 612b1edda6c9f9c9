using UnityEngine;

public class CheckLogOut : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
        // The pending logout flag is cleared every frame while this object is active.
        if (NetworkConst.Instance.bToDoLogOut)
        {
            NetworkConst.Instance.bToDoLogOut = false;
        }
	}
}
