/*
 * Registers this object as ProcessingInfo's BackPage each time it is enabled.
 */
using UnityEngine;

public class SpacePage : MonoBehaviour {
	
	void OnEnable()
	{
		ProcessingInfo.instance.BackPage = this.gameObject;
	}
}
