using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns the device's touches into Event_Device_Input events (one CDTouchData per finger): at Began, and at Ended with
/// the finger's slide gesture.
/// </summary>
public class InputMgr : MonoBehaviour
{
	private Dictionary<int, CDTouchData> TouchMap = new Dictionary<int, CDTouchData>();

	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	void Update()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began)
			{
				CDTouchData TouchData = new CDTouchData(touch);
				TouchMap[touch.fingerId] = TouchData;
				Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Device_Input, TouchData);
			}
			else if (TouchMap.ContainsKey(touch.fingerId))
			{
				CDTouchData TouchData = TouchMap[touch.fingerId];
				TouchData.UpdateTouchData(touch);
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					TouchData.CalcFinalGestureByOrient();
					TouchMap.Remove(touch.fingerId);
					Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Device_Input, TouchData);
				}
			}
		}
	}
}
