/*
 * Keeps a selection of up to 10 pet UIDs for selling, replacing or trading for random items, and
 * sends the chosen request once the player confirms. Each button builds a message and opens a
 * choice dialog tagged SellPet, ReplacePet or RandomItemPet. ReceiveChoice gets the answer through
 * Event_Open_SystemMsg_Choice_Res, where args[0] is the tag and args[1] says whether it was
 * accepted.
 */
using UnityEngine;
using System.Collections.Generic;

public class SellPage : MonoBehaviour
{
    public static SellPage instance;
    public List<int> SellPetIDlist;
    private GameObject MsgBox;

    private void OnDestroy() {
        instance = null;
        MsgBox = null;
    }

    void Awake() {
        instance = this;
        SellPetIDlist = new List<int>();
        MsgBox = transform.FindChild("UI_List_Box").gameObject;
        Singleton<EventSystemMgr>.instance().RegisterEvent( Const.Event_Open_SystemMsg_Choice_Res , ReceiveChoice );
    }

    private void OnEnable() {
        // The selection starts empty each time the page opens.
        SellPetIDlist.Clear();
    }

    private void ReceiveChoice( string eventName , object[] args ) {
        if( MsgBox == null ) {
            return;
        }
        List<int> TempList = new List<int>();
        // Sends UIDs in batches of 10, so 23 UIDs go as 10, 10 and 3; exactly 10 makes one call
        // and skips the trailing send.
        if( (string)args[0] == "SellPet" && (bool)args[1] ) {
            foreach( int UID in SellPetIDlist ) {
                TempList.Add( UID );
                if( TempList.Count == 10 ) {
                    Singleton<PataponNetwork>.instance().Net_SellPet( TempList );
                    TempList = new List<int>();
                }           
            }
            if( TempList.Count != 0 ) {
                Singleton<PataponNetwork>.instance().Net_SellPet( TempList );
            }
        } 
        if( (string)args[0] == "ReplacePet" && (bool)args[1] ) {
            // Type IDs follow the same order as the UIDs, one per pet.
            List<int> TypeID = new List<int>();
            foreach( int UID in SellPetIDlist ) {
                TypeID.Add( PetTeamManager.instance.PetDict[UID].ID );
            }
            Singleton<PataponNetwork>.instance().Net_ReplacePet( SellPetIDlist , TypeID );
        } 
        if( (string)args[0] == "RandomItemPet" && (bool)args[1] ) {
            Singleton<PataponNetwork>.instance().Net_RandomItemPet( SellPetIDlist );
        }
        // The dialog box is hidden after every choice event, whatever the answer.
        MsgBox.SetActive(false);
    }

    /// <summary>
    /// Toggles a UID and returns true only when it was added; an eleventh UID is refused with a
    /// message.
    /// </summary>
    public bool ClickPetUnit( int UID ) {
        if( SellPetIDlist.Contains( UID ) ) {
            SellPetIDlist.Remove( UID );
            return false;
        } else {
            if( SellPetIDlist.Count == 10 ) {
                Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg , StringMap.instance().Get("Pet_Sell_TooMany") );
                return false;
            } else {
                SellPetIDlist.Add( UID );
                return true;
            }
        }
    }

    public void Click_SellButton() {
        int Amount = 0;
        foreach( int UID in SellPetIDlist ) {
            // Sums each selected pet's Pet_Value from its type row; two pets worth 100 and 250
            // give 350.
            Amount += EntityManager.Instance.PetTable.ReadField_AsInt( "Pet_Value" , PetTeamManager.instance.PetDict[UID].ID );
        }
        string Msg = string.Format( StringMap.instance().Get( "Pet_Translate_Money" ) , SellPetIDlist.Count , Amount );
        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice , Msg , "SellPet" );
    }


    public void Click_ReplaceButton() {
        string Msg = string.Format( StringMap.instance().Get( "Pet_Translate_ReplaceItem" ) , SellPetIDlist.Count );
        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice , Msg , "ReplacePet" );
    }

    public void Click_RandomItemButton() {
        string Msg = string.Format( StringMap.instance().Get( "Pet_Translate_Item" ) , SellPetIDlist.Count );
        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice , Msg , "RandomItemPet" );
    }

    public void ClearSellPetIDlist() {
        SellPetIDlist.Clear();
        // Also scrolls the list back to the top.
        GetComponentInChildren<UIScrollBar>().scrollValue = 0f;
    }
}
