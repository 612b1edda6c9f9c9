// Stands in for GameAnalytics' design-event sender: nothing is sent.
using UnityEngine;

public class GA_Design
{
	public void NewEvent(string eventName, Vector3 trackPosition)
	{
	}
}
