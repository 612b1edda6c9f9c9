/*
 * Whenever this object is enabled, sends the named message to its parent. An empty name sends
 * nothing.
 */
using UnityEngine;

public class EnableParentAct : MonoBehaviour {
	public string m_strParentAction = string.Empty;

	void OnEnable()
	{
		if( m_strParentAction == string.Empty )
			return;
		
		gameObject.transform.parent.SendMessage(m_strParentAction);
	}
}
