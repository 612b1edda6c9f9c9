using UnityEngine;

/// <summary>
/// Marks a UI object as the target of tutorial steps: Step and Step2 are the TeachProcess steps a
/// tap on it leads to (the object is the one to tap one step before each).
/// </summary>
public class TipStep : MonoBehaviour
{
	public int Step;
	public int Step2;

	void OnClick()
	{
		int state = Singleton<PlayerInfo>.instance().NewPlayerState;
		if (state == Step - 1)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Next_Step, Step);
		}
		else if (Step2 > 0 && state == Step2 - 1)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Next_Step, Step2);
		}
	}
}
