/*
 * Lets the player order the team's Member objects by where they sit horizontally, then saves that
 * order and starts the match. OnEnable places each member from the saved team position, and
 * UpdatePosition turns the current x positions into PositionList. OnDisable and GameStart hand
 * PositionList to PetTeamManager. The start path depends on whether FriendPet is empty: without a
 * friend pet it prepares a PK scene and finishes when Event_PK_StartComplete arrives.
 */
using UnityEngine;
using System.Collections.Generic;

public class PositionPage : MonoBehaviour
{
    private List<Transform> MemberList;
    /// <summary>
    /// Member indices in descending x order, as built by UpdatePosition; a member's Location is its
    /// place in this list.
    /// </summary>
    private List<int> PositionList;
    public UISlicedSprite BG;
    public GameObject PK;
    public GameObject Normal;

    void Awake() {
        Singleton<EventSystemMgr>.instance().RegisterEvent( Const.Event_PK_StartComplete , PK_StartComplete );
    }
	
	private void OnDisable(){
        PetTeamManager.instance.SetTeamPosition( PositionList );
        BG.enabled = true;
	}
	
	private void OnEnable(){
        if( MemberList == null ) {
            MemberList = new List<Transform>( Const.Pet_In_UsedTeam_Number );
            for( int i = 0 ; i < Const.Pet_In_UsedTeam_Number ; i++ ) {
                MemberList.Add( transform.FindChild("Member" + i.ToString()) );
            }
        }

        PetTeamManager.instance.InitUsedTeam();
        for( int i = 0 ; i < Const.Pet_In_UsedTeam_Number ; i++ ) {
            MemberList[i].GetComponent<TeamPositionUnit>().Index = i;
        }

        PetTeamManager.instance.LoadTeamPosition();
        // Empty slots (ID 0) are skipped and later members shift left. For example, IDs 5, 0, 7
        // place slot 0 at location 0 and slot 2 at location 1, and Pet_List[i].Index picks which
        // Member object is moved.
        int NullCount = 0;
        for( int i = 0 ; i < Const.Pet_In_UsedTeam_Number ; i++ ) {
            if( PetTeamManager.instance.UsingTeamData.Pet_List[i].ID == 0 ) {
                NullCount++;
            } else {
                MemberList[ PetTeamManager.instance.UsingTeamData.Pet_List[i].Index ].GetComponent<TeamPositionUnit>().SetLocation( i - NullCount );                
            }
        }

        // Reset on each opening, so OnDisable saves an empty list unless UpdatePosition or
        // GameStart has filled it.
        PositionList = new List<int>();
        BG.enabled = false;
        if( PetTeamManager.instance.FriendPet.ID == 0 ) {
            GetComponentInChildren<Button_Return>().OpenObj = PK;
        } else {
            GetComponentInChildren<Button_Return>().OpenObj = Normal;
        }
	}

    private void OnDestroy() {
        for( int i = 0 ; i < MemberList.Count ; i++ ) {
            MemberList[i] = null;
        }
        BG = null;
        PK = null;
        Normal = null;
    }


    /// <summary>
    /// Seeds the list with member 0, inserts each active member before the first entry with a
    /// smaller x, and appends inactive members. For example, x values of 0, 100 and 50 for members
    /// 0, 1 and 2 give [1, 2, 0], so member 1 gets Location 0.
    /// </summary>
    public void UpdatePosition() {
        PositionList.Clear();
        PositionList.Add( 0 );
        bool Insert = false;
        for( int i = 1 ; i < Const.Pet_In_UsedTeam_Number ; i++ ) {
            if( !MemberList[i].gameObject.activeSelf || !MemberList[i].gameObject.activeInHierarchy ) {
                PositionList.Add( i );
            } else {
                Insert = false;
                for( int j = 0 ; j < PositionList.Count ; j++ ) {
                    if( MemberList[ PositionList[j] ].localPosition.x < MemberList[i].localPosition.x ) {
                        PositionList.Insert(j , i );
                        Insert = true;
                        break;
                    }
                }
                if( !Insert ) {
                    PositionList.Add( i );
                }
            }
        }

        for( int i = 0 ; i < PositionList.Count ; i++ ) {
            MemberList[ PositionList[i] ].GetComponent<TeamPositionUnit>().Location = i;
        }
    }

    public void GameStart() {
        if( PositionList.Count == 0 ) {
            UpdatePosition();
        }

        PetTeamManager.instance.SetTeamPosition( PositionList );
        PetTeamManager.instance.cleanPetList();
        // Without a friend pet the PK scene is prepared and the revenge data check is made, and
        // the start call waits for Event_PK_StartComplete instead of running here.
        if( PetTeamManager.instance.FriendPet.ID == 0 ) {
            PetTeamManager.instance.SetUsedTeamID( -1 , true );
            PetTeamManager.instance.cleanPetList();
            ProcessingInfo.instance.Type = 1;
            ProcessingInfo.instance.SceneID = 1087;
            ProcessingInfo.instance.SceneName = "pkScene";
            Singleton<PKDataMgr>.instance().ChkRevengeDataReady( ProcessingInfo.instance.PK_AccountID );
        } else {
            TreasureNPCMgr.instance.CallSetGameStartInfo( true );
        }
    }

    private void PK_StartComplete( string EventName , object[] args ) {
        TreasureNPCMgr.instance.CallSetGameStartInfo( true );
    }
}
