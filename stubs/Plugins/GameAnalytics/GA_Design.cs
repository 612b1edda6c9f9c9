// Stands in for GameAnalytics' design-event sender: nothing is sent; the last event name is kept.
using UnityEngine;

public class GA_Design
{
	public string LastEvent;

	public void NewEvent(string eventName, Vector3 trackPosition)
	{
		LastEvent = eventName;
	}
}
