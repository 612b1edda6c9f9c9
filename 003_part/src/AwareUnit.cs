/*
 * Represents one achievement row. The ID setter reads the player's achievement state: it dims or
 * enables the row, shows the received label, and turns off the claim button's collider. ShowMsg
 * writes a battle count into the Ranking label, and ShowUI shows the row only when the current
 * list type matches its appear mode. ButtonClick requests the gift and marks it as received; a
 * failure event for the same ID re-enables the row.
 */
using System;
using UnityEngine;

public class AwareUnit : MonoBehaviour
{
	private int id = 0;
	public UILabel Msg;
	public UILabel Received;
	public UISlicedSprite Button;
	private int appearUI = 1;

	void OnDestroy()
	{
		Msg = null;
		Button = null;
		Received = null;
	}
	void Awake()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.AchievementGift_Fail, AchievementGift_Fail);
	}
	void AchievementGift_Fail(string eventName, params object[] args)
	{
		if (this == null)
			return;
		if ((int)args[0] == id)
			InEnable(true);
	}
	public int ID
	{
		set
		{
			id = value;
			if (Singleton<PlayerAchieveData>.instance().IsReached(id))
			{
				InEnable(true);
				if (!Singleton<PlayerAchieveData>.instance().IsReceived(id))
					Received.enabled = false;
				else
				{
					Received.enabled = true;
					Button.transform.parent.GetComponent<BoxCollider>().enabled = false;
				}
			}
			else
			{
				InEnable(false);
				Received.enabled = false;
			}
		}
	}
	public int AppearUI
	{
		set
		{
			appearUI = value;
		}
	}
	public void ShowMsg(string Msg, string Action, int ClearDate)
	{
		// Zero stands for "unmatched" in both enums. An unknown Action or ClearDate leaves it
		// unchanged, so the count formatted into Msg stays 0.
		eBattleCountType type = 0;
		eCoutCycle cycle = 0;
		int Base = 0;
		switch (Action)
		{
			case "Total_Win":
				type = eBattleCountType.WinnerCount;
				break;
			case "Fight_Time":
				type = eBattleCountType.RevengeCount;
				break;
			case "Fight_Time_Success":
				type = eBattleCountType.RevengeSuccessCount;
				break;
			case "Total_Figth":
				type = eBattleCountType.TotalCount;
				break;
		}
		switch (ClearDate)
		{
			case 0:
				cycle = eCoutCycle.Life;
				break;
			case 1:
				cycle = eCoutCycle.Today;
				break;
			case 2:
				cycle = eCoutCycle.TwoWeek;
				break;
		}
		if (type != 0 && cycle != 0)
		{
			Base = Singleton<PKDataMgr>.instance().GetBattleCountData(cycle, type);
		}
		// Msg is a format string. With Action Total_Win and ClearDate 1, it receives today's win
		// count as {0}.
		transform.parent.FindChild("Ranking").GetComponent<UILabel>().text = string.Format(Msg, Base);
	}
	public void ShowUI()
	{
		switch (appearUI)
		{
			case 2:
				if (ProcessingInfo.instance.Arena_ListType == "Everday")
					transform.parent.gameObject.SetActive(true);
				else
					transform.parent.gameObject.SetActive(false);
				break;
			case 3:
				if (ProcessingInfo.instance.Arena_ListType == "Challenge")
					transform.parent.gameObject.SetActive(true);
				else
					transform.parent.gameObject.SetActive(false);
				break;
			default:
				transform.parent.gameObject.SetActive(false);
				break;
		}
	}
	void ButtonClick()
	{
		Singleton<PataponNetwork>.instance().Net_GetAchievementGiftByAchieveID(id);
		Button.transform.parent.GetComponent<BoxCollider>().enabled = false;
		Received.enabled = true;
	}
	/// <summary>
	/// Unreached rows are drawn at half alpha with the collider off. Enabling a row hides the
	/// received label, which is why the ID setter sets Received again afterwards.
	/// </summary>
	void InEnable(bool Enable)
	{
		float Color = 1.0f;
		if (!Enable)
		{
			Color = 0.5f;
		}
		Msg.alpha = Button.alpha = Color;
		Button.transform.parent.GetComponent<BoxCollider>().enabled = Enable;
		if (Enable)
			Received.enabled = false;
	}
}
