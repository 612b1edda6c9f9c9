/*
 * Each click disables the item slots named ItemSlotHeader plus a two-digit index, from 0 up to
 * TotalNumber minus one, through ItemSlotMgr.
 */
using UnityEngine;
using System;

public class ClearItemSlotWhenOpen : MonoBehaviour
{
    public string ItemSlotHeader;
    public int TotalNumber;
    void OnClick()
    {
        for (int i = 0; i < TotalNumber; ++i)
        {
            string UIObjectName = GetItemSlotName( ItemSlotHeader , i );
            Singleton<ItemSlotMgr>.instance( ).Disable( UIObjectName );
        }
    }

    private string GetItemSlotName( string Header , int index )
    {
        string strIndex = String.Format( "{0}" , index );
        //補0
        strIndex = strIndex.PadLeft( 2 , '0' );

        string ItemSlotName = String.Format( Header + "{0}" , strIndex );

        return ItemSlotName;
    }
}
