/*
 * Accepts click messages on this object and performs no action.
 */
using UnityEngine;

public class SystemMsgCollider : MonoBehaviour 
{
	void OnClick()
	{
	}
	
}
