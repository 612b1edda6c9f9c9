using System;
using System.Collections.Generic;

/// <summary>
/// One item the player owns, kept by ItemDataMgr: ItemID (the table id), ID (the database id) and,
/// for equipment, StrengthLV, StrengthValue1, StrengthValue2 and AdditionValue (its Sepower ids).
/// </summary>
public class CItemData
{
	//數值欄位一律存成 int, 呼叫端用 (int) 取值
	private static readonly string[] IntKeys = new string[] { "ItemID", "ID", "StrengthLV", "StrengthValue1", "StrengthValue2" };

	//裝備的附加屬性欄數
	private const int AdditionCount = 3;

	private Dictionary<string, object> dictValue;

	public CItemData(Dictionary<string, object> Values)
	{
		dictValue = new Dictionary<string, object>(Values);
		foreach (string strKey in IntKeys)
		{
			if (dictValue.ContainsKey(strKey) && dictValue[strKey] != null)
			{
				dictValue[strKey] = Convert.ToInt32(dictValue[strKey]);
			}
		}
	}

	/// <summary>
	/// The value, or null when the item has none.
	/// </summary>
	public object Get(string Key)
	{
		object Value;
		dictValue.TryGetValue(Key, out Value);
		return Value;
	}

	public void Set(string Key, object Value)
	{
		dictValue[Key] = Value;
	}

	private int ItemID
	{
		get { return Convert.ToInt32(Get("ItemID")); }
	}

	/// <summary>
	/// The same UID as ItemDataMgr.GetItemUID(ID, ItemID).
	/// </summary>
	public ulong GetItemUID()
	{
		return (Convert.ToUInt64(Get("ID")) << 31) + Convert.ToUInt64(Get("ItemID"));
	}

	/// <summary>
	/// The Sepower ids of the addition slots, 0 for an empty slot. AdditionValue lists them split by
	/// '|' or ',' (a JSON array also reads).
	/// </summary>
	public List<int> GetAddition()
	{
		List<int> listAddition = new List<int>();
		object Value = Get("AdditionValue");
		if (Value != null)
		{
			foreach (string strID in Value.ToString().Trim('[', ']').Split('|', ','))
			{
				if (strID.Trim() != string.Empty)
				{
					listAddition.Add(Convert.ToInt32(strID.Trim()));
				}
			}
		}
		while (listAddition.Count < AdditionCount)
		{
			listAddition.Add(0);
		}
		return listAddition;
	}

	/// <summary>
	/// One addition as text: the attribute's StringMap name and its value; string.Empty for 0.
	/// </summary>
	public string AnalysisSubSkill(int SepowerID)
	{
		if (SepowerID <= 0)
		{
			return string.Empty;
		}
		string strProperty = Singleton<ItemDataMgr>.instance().Sepower.ReadField_AsString("Se1_Property", SepowerID);
		int iValue = Singleton<ItemDataMgr>.instance().Sepower.ReadField_AsInt("Se1_value", SepowerID);
		string strUnit = strProperty.IndexOf('%') != -1 ? "%" : string.Empty;
		return string.Format("{0} +{1}{2}", StringMap.instance().Get(strProperty.Split('%')[0]), iValue, strUnit);
	}

	/// <summary>
	/// The filled additions, one per line.
	/// </summary>
	public string GetSubSkillDesc()
	{
		List<string> listLine = new List<string>();
		foreach (int SepowerID in GetAddition())
		{
			if (SepowerID > 0)
			{
				listLine.Add(AnalysisSubSkill(SepowerID));
			}
		}
		return string.Join("\n", listLine.ToArray());
	}

	/// <summary>
	/// The strengthenable attributes (at most two, see ItemMgr.GetStrengthType) by index: field name
	/// (StrengthType), base value (BasicValue), this item's strength value (StrengthValue), and the
	/// item's strength level and its maximum (StrengthLV, MaxStrengthLV).
	/// </summary>
	public Dictionary<int, Dictionary<string, object>> GetStrengthInfo()
	{
		Dictionary<int, Dictionary<string, object>> dictInfo = new Dictionary<int, Dictionary<string, object>>();
		int iIndex = 0;
		foreach (KeyValuePair<string, string> kvp in Singleton<ItemMgr>.instance().GetStrengthType(ItemID))
		{
			if (iIndex > 1)
			{
				break;
			}
			Dictionary<string, object> dictStrength = new Dictionary<string, object>();
			dictStrength["StrengthType"] = kvp.Key;
			dictStrength["BasicValue"] = Convert.ToInt32(kvp.Value.Split(';')[1]);
			dictStrength["StrengthValue"] = Convert.ToInt32(Get("StrengthValue" + (iIndex + 1)));
			dictStrength["StrengthLV"] = Convert.ToInt32(Get("StrengthLV"));
			dictStrength["MaxStrengthLV"] = Singleton<ItemMgr>.instance().GetStrengthMaxLevel(ItemID);
			dictInfo[iIndex] = dictStrength;
			iIndex++;
		}
		return dictInfo;
	}

	/// <summary>
	/// The attribute lines with the strength values added, separated by a tab.
	/// </summary>
	public string GetDynamicItemDesc()
	{
		List<string> listLine = new List<string>();
		foreach (Dictionary<string, object> dictStrength in GetStrengthInfo().Values)
		{
			int iValue = (int)dictStrength["BasicValue"] + (int)dictStrength["StrengthValue"];
			listLine.Add(Singleton<ItemMgr>.instance().GetStrengthLine((string)dictStrength["StrengthType"], iValue));
		}
		return string.Join("\t", listLine.ToArray());
	}

	/// <summary>
	/// The game money one strengthening costs (Equip table, Equip_Strength_Gold).
	/// </summary>
	public int GetStrengthGameMoney()
	{
		return EntityManager.Instance.EquipTable.ReadField_AsInt("Equip_Strength_Gold", ItemID);
	}

	/// <summary>
	/// The gems one strengthening with gems costs (Equip table, Equip_Strength_Gem).
	/// </summary>
	public int GetStrengthGameGem()
	{
		return EntityManager.Instance.EquipTable.ReadField_AsInt("Equip_Strength_Gem", ItemID);
	}
}
