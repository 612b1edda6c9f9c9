/*
 * Shows the pet count against backpack capacity and redraws on Event_Update_Pet_Num and whenever
 * enabled.
 */
using UnityEngine;


public class Lable_PetNum : MonoBehaviour
{

	// Use this for initialization
	void Awake()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Update_Pet_Num, UpdateSize);
	}

	void OnEnable()
	{
		UpdateUI();
	}
	
	void UpdateUI()
	{
		int size = PetTeamManager.instance.PetDict.Count;
		// Capacity is the player's extra slots plus the configured start size: 5 plus 10 gives
		// "12/15" for 12 pets; 16 pets would turn red.
		int MaxSize = Singleton<PlayerInfo>.instance().PetBackpackSize + int.Parse(Config.instance().Get("StartPetBackpackSize"));
		GetComponent<UILabel>().text = size.ToString() + "/" + MaxSize.ToString();

		if (size > MaxSize)
		{
			GetComponent<UILabel>().text = "[FF0000]" + GetComponent<UILabel>().text;
		}
	}

	void UpdateSize(string eventName, params object[] args)
	{
		UpdateUI();
	}
}
