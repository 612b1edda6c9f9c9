using System;
using System.Collections.Generic;

/// <summary>
/// Lookups in the static item data by id. The id range tells the table: below 100000 a pet (Pet),
/// below 200000 an item (Item), from 200000 on equipment (Equip, see ItemDataMgr). The player's own
/// item instances are in ItemDataMgr.
/// </summary>
public class ItemMgr : Singleton<ItemMgr>
{
	//可強化的裝備屬性, 表格內容 "x;基本值"
	private static readonly string[] StrengthFields = new string[]
	{
		"Equip_Function_Atk", "Equip_Function_Def", "Equip_Function_MaxHp",
		"Equip_Function_Cure", "Equip_Function_Cri", "Equip_Function_Uncri",
	};

	//品質 1-6 的名稱顏色 (NGUI)
	private static readonly string[] QualityColor = new string[]
	{
		"[FFFFFF]", "[FFFFFF]", "[00FF00]", "[87CEFA]", "[C060FF]", "[FFA500]", "[FF0000]",
	};

	private ItemMgr()
	{
	}

	public eItemType GetItemTypeByItemID(int ItemID)
	{
		if (ItemID < 100000)
		{
			return eItemType.Pet;
		}
		if (ItemID < 200000)
		{
			return eItemType.Item;
		}
		return eItemType.Equit;
	}

	private StaticTable GetTable(int ItemID)
	{
		switch (GetItemTypeByItemID(ItemID))
		{
			case eItemType.Pet:
				return EntityManager.Instance.PetTable;
			case eItemType.Item:
				return EntityManager.Instance.ItemTable;
			default:
				return EntityManager.Instance.EquipTable;
		}
	}

	private string GetTableName(int ItemID)
	{
		switch (GetItemTypeByItemID(ItemID))
		{
			case eItemType.Pet:
				return "Pet";
			case eItemType.Item:
				return "Item";
			default:
				return "Equip";
		}
	}

	/// <summary>
	/// The cell as text, or null when the row or the field is missing.
	/// </summary>
	public object Get(int ItemID, string FieldName)
	{
		return StaticTableMgr.ReadField(GetTableName(ItemID), ItemID, FieldName);
	}

	public string GetItemName(int ItemID)
	{
		return GetTable(ItemID).ReadField_AsString("Name", ItemID);
	}

	/// <summary>
	/// The name in its quality's colour.
	/// </summary>
	public string GetColorItemName(int ItemID)
	{
		int iQuality = Convert.ToInt32(Get(ItemID, "Quality_Icon"));
		string strColor = (iQuality >= 0 && iQuality < QualityColor.Length) ? QualityColor[iQuality] : QualityColor[0];
		return strColor + GetItemName(ItemID) + "[-]";
	}

	public string GetItemIcon(int ItemID)
	{
		return GetTable(ItemID).ReadField_AsString("Icon", ItemID);
	}

	/// <summary>
	/// The sell price (Pet_Value, Item_Value or Equip_Value).
	/// </summary>
	public int GetItemPrice(int ItemID)
	{
		return GetTable(ItemID).ReadField_AsInt(GetTableName(ItemID) + "_Value", ItemID);
	}

	/// <summary>
	/// The outline sprite of quality 2-6; string.Empty for the others, which have none.
	/// </summary>
	public string GetQualitySpriteName(int Quality)
	{
		if (Quality < 2 || Quality > 6)
		{
			return string.Empty;
		}
		return "Icon_Tensei_B0" + Quality;
	}

	/// <summary>
	/// false when the item's quality has no outline.
	/// </summary>
	public bool GetQualitySpriteNameByItemID(int ItemID, out string SpriteName)
	{
		SpriteName = GetQualitySpriteName(Convert.ToInt32(Get(ItemID, "Quality_Icon")));
		return SpriteName != string.Empty;
	}

	/// <summary>
	/// The equipment's strengthenable attributes in table order: field name and cell ("x;base").
	/// The first gets the item's StrengthValue1, the second StrengthValue2.
	/// </summary>
	public List<KeyValuePair<string, string>> GetStrengthType(int ItemID)
	{
		List<KeyValuePair<string, string>> listType = new List<KeyValuePair<string, string>>();
		if (GetItemTypeByItemID(ItemID) != eItemType.Equit)
		{
			return listType;
		}
		foreach (string strField in StrengthFields)
		{
			string strValue = EntityManager.Instance.EquipTable.ReadField_AsString(strField, ItemID);
			if (strValue.IndexOf(';') != -1)
			{
				listType.Add(new KeyValuePair<string, string>(strField, strValue));
			}
		}
		return listType;
	}

	public int GetStrengthMaxLevel(int ItemID)
	{
		return EntityManager.Instance.EquipTable.ReadField_AsInt("Max_Lv", ItemID);
	}

	/// <summary>
	/// The table's explanation, with its [Table:Field:Row] references filled in and colour tags
	/// turned into NGUI colours.
	/// </summary>
	public string GetItemDesc(int ItemID)
	{
		string strDesc = GetTable(ItemID).ReadField_AsString("Explain", ItemID);
		return TxtColorMgr.TxTColorMap(Singleton<StringUtility>.instance().DescTranslate(strDesc));
	}

	/// <summary>
	/// The equipment's attribute lines at their base values, one per line.
	/// </summary>
	public string GetDynamicItemDesc(int ItemID)
	{
		List<string> listLine = new List<string>();
		foreach (KeyValuePair<string, string> kvp in GetStrengthType(ItemID))
		{
			listLine.Add(GetStrengthLine(kvp.Key, Convert.ToInt32(kvp.Value.Split(';')[1])));
		}
		return string.Join("\n", listLine.ToArray());
	}

	/// <summary>
	/// The attribute lines of an owned item, its strength values included, one per line.
	/// </summary>
	public string GetDynamicItemDesc(CItemData ItemData)
	{
		return ItemData.GetDynamicItemDesc().Replace('\t', '\n');
	}

	/// <summary>
	/// One attribute line: the StringMap name of the attribute field and its value.
	/// </summary>
	public string GetStrengthLine(string StrengthField, int Value)
	{
		return string.Format("{0} +{1}", StringMap.instance().Get(StrengthField), Value);
	}
}
