/*
 * Advances MainPanel's click chain by reporting this object's name each time it is enabled.
 */
using UnityEngine;

public class OnEnableAck : MonoBehaviour 
{
	void OnEnable() 
	{
		MainPanel.instance().DoNextAction(this.name);
	}

}
