/*
 * Keeps one on/off new-tip flag for each NewTipType. All flags are false at start and again after
 * ClearNewTipData, which rebuilds the map. Setting an unknown key is ignored, and reading one
 * returns false.
 */
using System;
using System.Collections.Generic;

///<summary>
///驗證紅點重新上線會訊除的問題
///</summary>

public enum NewTipType
{
	None = 0,
	RevengeMail = 1,					// 復仇郵件
	AchieveApear2 = 2,					// 成就時浮現
	AchieveApear3 = 3,					// 成就時浮現
	DailyMission = 7,				// 每日挑戰
	ActiveMission = 8,				// 活動光圖
	DonateTemple = 9,				// 捐贈廟宇
	Temple = 10,					// 神廟
	DonateAmount = 11,				// 達成指定捐贈數額
	/// <summary>
	/// Members from PetList onward take the values 12 and up, following DonateAmount = 11.
	/// </summary>
	PetList,
	EqBackPack,
	ProbBackPack,
	Friend,
	FriendReq,
	GiftList,
}

public class NewTipMgr : Singleton<NewTipMgr>
{
	private Dictionary<NewTipType, bool> dictFlagMap;


	private NewTipMgr()
	{
		BuildDictionary();
	}

	private void BuildDictionary()
	{
		dictFlagMap = new Dictionary<NewTipType, bool>();
		// Enum.GetValues covers every member, so each type, including None, gets an entry.
		foreach (NewTipType flagEnum in Enum.GetValues(typeof(NewTipType)))
			dictFlagMap.Add(flagEnum, false);
	}

	/// <summary>
	/// 全部Flag清掉
	/// 有需要重設遊戲前先清掉現有的Flag不然怕有遺漏的部分
	/// </summary>
	public void ClearNewTipData()
	{
		BuildDictionary();
	}

	/// <summary>
	/// 設定Flag用的東西
	/// </summary>
	public void SetNewTipFlag(NewTipType Type, bool Flag)
	{
		if (!dictFlagMap.ContainsKey(Type))
			return;

		dictFlagMap[Type] = Flag;
	}

	/// <summary>
	/// 讀取現在的Flag
	/// </summary>
	public bool GetNewTipFlag(NewTipType Type)
	{
		if (!dictFlagMap.ContainsKey(Type))
			return false;

		return dictFlagMap[Type];
	}
}
