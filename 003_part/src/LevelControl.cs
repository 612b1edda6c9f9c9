/*
 * On click, every listed component is enabled once the player's level reaches LevelLimit. Below
 * that level, the components are disabled and the Msg string is shown, formatted with the limit. A
 * level of zero or less leaves everything unchanged.
 */
using UnityEngine;

public class LevelControl : MonoBehaviour
{
	public int LevelLimit = 0;
	public UnityEngine.Component[] CompontList;
	public string Msg = string.Empty;

	void OnClick()
	{
		if (Singleton<PlayerInfo>.instance().PlayerLevel <= 0)
			return;
		if (Singleton<PlayerInfo>.instance().PlayerLevel < LevelLimit)
		{
			if (Msg != string.Empty)
			{
				Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, string.Format(StringMap.instance().Get(Msg), LevelLimit));
			}
			foreach (Component Compont in CompontList)
				if (Compont != null)
				{
					MonoBehaviour comp = Compont as MonoBehaviour;
					comp.enabled = false;
				}
		}
		else
			foreach (Component Compont in CompontList)
				if (Compont != null)
				{
					MonoBehaviour comp = Compont as MonoBehaviour;
					comp.enabled = true;
				}
	}
}
