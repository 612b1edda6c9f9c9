/*
 * Passes a click on to Target as an OnClick message, and does nothing while Target is unassigned.
 */
using UnityEngine;

public class ButtonPress : MonoBehaviour 
{
	public GameObject Target;

    void OnClick()
    {
		if (Target != null)
		{
			Target.SendMessage ("OnClick");
		}
    }

    void DelayOpenTarget()
    {
        if (Target != null)
        {
            Target.SendMessage("OnClick");
        }
    }
}
