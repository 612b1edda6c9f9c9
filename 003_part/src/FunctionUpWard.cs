/*
 * Passes a method name received by FunctionUpward on to the parent through SendMessage.
 */
using UnityEngine;

public class FunctionUpWard : MonoBehaviour {
	
	void Start () {
	
	}
	
	void Update () {
	
	}

    public void FunctionUpward(string FunctionName)
    {
        transform.parent.SendMessage(FunctionName);
    }
}
