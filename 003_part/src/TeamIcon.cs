/*
 * Each icon listens for the using-team event and shows ActiveName when the broadcast id equals its
 * Index, NormalName otherwise; clicking it centres the grid on that index, and destroyed icons
 * ignore the event.
 */
using UnityEngine;

public class TeamIcon : MonoBehaviour 
{
	public int Index;
	public string NormalName;
	public string ActiveName;
	public GameObject Grid;


	private UISprite Sprite;
	void OnDestroy()
	{
		Sprite = null;
	}
	void Awake()
	{
		Singleton<EventSystemMgr>.instance ().RegisterEvent (Const.Event_Update_UsingTeam, UpdateUI);
		Sprite = GetComponent<UISprite> ();
	}

	void UpdateUI(string eventName, params object[] args)
	{
		if (this == null)
			return;
		int TeamID = (int)args [0];
		if (TeamID == Index)
			Sprite.spriteName = ActiveName;
		else
			Sprite.spriteName = NormalName;
	}

	void OnClick()
	{
		Grid.GetComponent<UICenterOnGridChild> ().SetCenter (Index);
	}
}
