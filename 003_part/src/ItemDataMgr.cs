/*
 * Caches item data by a 64-bit UID that packs a database ID above bit 31 and an item ID in the low
 * 31 bits. A second map leads from the database ID back to the UID. Both UpdateItemData overloads
 * write both maps. SetUIMap moves an existing entry to a new item ID under a new key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemDataMgr : Singleton<ItemDataMgr>
{
    private Dictionary<UInt64, CItemData> ItemDataMap = new Dictionary<UInt64, CItemData>();

    public  StaticTable     Sepower                 = new StaticTable( "Sepower" );

    /// <summary>
    /// Map db id to uid 
    /// </summary>
    private Dictionary<int , UInt64> dictItemDBIDMapUID = new Dictionary<int  , UInt64>();

    private ItemDataMgr()
	{

	}

    public CItemData SetUIMap(UInt64 OldItemUID, int NewItemID, int iSL , int iSV1 , int iSV2 , string AdditionValue )
    {
        Debug.Log("[ItemDataMgr] SetUIMap");
        int ID = GetIDByItemUID(OldItemUID);

        // NewItemUID is only logged; the stored key comes from ItemData.GetItemUID() inside
        // UpdateItemData.
        UInt64 NewItemUID = this.GetItemUID(ID, NewItemID);
        Debug.Log("[ItemDataMgr] NewItemUID:" + NewItemUID.ToString());
        CItemData ItemData = GetItemDataByItemUID(OldItemUID);
        ItemData.Set("ItemID", NewItemID );
        // Zero strength values keep the old values, while AdditionValue is always replaced.
        if (iSL != 0)
            ItemData.Set("StrengthLV", iSL);
        if (iSV1 != 0)
            ItemData.Set("StrengthValue1", iSV1);
        if (iSV2 != 0)
            ItemData.Set("StrengthValue2", iSV2);
        ItemData.Set("AdditionValue" , AdditionValue  );

        // The old key is removed so the entry is not stored under two UIDs. The database ID is
        // unchanged, so its map entry is overwritten with the new UID.
        this.ItemDataMap.Remove(OldItemUID);

        UpdateItemData(ItemData);
        return ItemData;
    }

    /// <summary>
    ///  parse the Id(int) from the Uid
    /// </summary>
    /// <param name="ItemUID"></param>
    /// <returns></returns>
    public int GetIDByItemUID(UInt64 ItemUID)
    {
        // ID 2 with item ID 200001 packs to 2*2^31+200001 = 4295167297; shifting right by 31
        // returns 2. Convert.ToInt32 throws if the result exceeds int.MaxValue.
        int ID = Convert.ToInt32(ItemUID >> (1 + 30));   
        return ID;
    }

    public int GetItemIDByItemUID(UInt64 ItemUID)
    {
        // The mask keeps the low 31 bits, which gives 200001 for the example above.
        return Convert.ToInt32(ItemUID & 0x7FFFFFFF);
    }

    public UInt64 GetItemUID(int ID, int ItemID)
    {
        // Convert.ToUInt64 throws on a negative ID or ItemID, and an ItemID of 2^31 or more would
        // overlap the ID bits.
        return (Convert.ToUInt64(ID) << 31) + Convert.ToUInt64(ItemID);
    }
 
    public CItemData GetItemDataByItemUID( UInt64 ItemUID )
    {
        if (!this.ItemDataMap.ContainsKey(ItemUID))
            return null;
        return ItemDataMap[ItemUID];
    }

    /// <summary>
    ///  Get and parse the item Uid from item id (Int).
    /// </summary>
    /// <returns></returns>
    public UInt64 UpdateItemData(UInt64 ItemUID , string AdditionValue = "")
    {
        Dictionary<string, object> ItemValue = new Dictionary<string, object>();
        ItemValue["ItemID"] = GetItemIDByItemUID(ItemUID);
        ItemValue["ID"] = GetIDByItemUID(ItemUID);
        int ItemID = Convert.ToInt32(ItemValue["ItemID"]);
        // Only item IDs from 200000 to 2999999 get default strength fields; other items carry only
        // ItemID and ID.
        if( ItemID >= 200000 && ItemID < 3000000 )//equip item-Id range 200000-3000000 
        {
            ItemValue["StrengthLV"] = 1;
            ItemValue["StrengthValue1"] = 0;
            ItemValue["StrengthValue2"] = 0;
            ItemValue["AdditionValue"] = AdditionValue;
        }

        return UpdateItemData(new CItemData(ItemValue));
    }

    /// <summary>
    /// db id to uid 
    /// for money ,tools...
    /// </summary>
    /// <param name="iDBID"></param>
    /// <returns></returns>
    public UInt64 ChangeItemDBIDToUID( int iDBID )
    {
        if(!dictItemDBIDMapUID.ContainsKey( iDBID ) )
            return 0;

        return dictItemDBIDMapUID[ iDBID ];
    }

    public UInt64 UpdateItemData( CItemData Data )
    {
        UInt64 ItemUID = Data.GetItemUID();
        ItemDataMap[ItemUID] = Data;
        int iDbId = Convert.ToInt32( Data.Get( "ID" ).ToString() );
        dictItemDBIDMapUID[iDbId] = ItemUID;
        return ItemUID;
        
    }
	
}
