/*
 * Holds state that must outlive scene loads, reached through the static instance set in Awake: the
 * chosen scene, team composite IDs, PK opponent data, the selected pet UID and mode flags. It also
 * queues result lists. ShowResultList only stores the list, title and detail flag, and the next
 * Update passes them to the UI_ItemList found under Anchor_Center.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProcessingInfo : MonoBehaviour {
    public static ProcessingInfo instance;
    public int SceneID = 1;
    public string SceneName;
    public string Title;
    public string PKName;
    public ulong ItemUID;
    public int EnergyCost;
    public int CostLimit;
    public int CompositeID;
    public int PK_CompositeID;                  // 決鬥對手伙伴組位號碼
    public int PK_AccountID = 0;
    public int PK_RevangeID = 0;
    public int PetUID;
    public string Arena_ListType = "Challenger";
    public int Type = -1;  // For Part        {0:Normal, 1:PK, 3:Shining , 6:PlayerAct , 16:GuildBoss 17:DrunkenFight }
    public bool IsAutoMode = false;
    public bool Introducing = false;
    public bool Compose_FriendType = false;
    public bool IsPassed;
    public bool SetTeamByHand = false;
    public bool LoadTeamPosition = false;
    public GameObject BackPage;
    private UI_ItemList ResultList_UI;
    private bool ShowResult,ShowDetial;
    private List<object> ResultList;
    private string ResultTitle;
	private bool mIsAllOpen;
	public bool IsAllOpen{
		get{
			return mIsAllOpen;
		}
		set{
			mIsAllOpen = value;
		}
	}

    private void OnDestroy() {
        BackPage = null;
        instance = null;
        ResultList_UI = null;
    }

    void Awake() {
        instance = this;
        PetUID = 0;
        SceneName = string.Empty;
        Title = string.Empty;
        // Keeps this object, and with it instance, alive across scene loads.
        DontDestroyOnLoad( gameObject );
    }

    public int getCompositeID() {
        return CompositeID;
    }

    public int getCompetitorCompositeID() {
        return PK_CompositeID;
    }

    /// <summary>
    /// Boxes each int so both overloads share one path.
    /// </summary>
    public void ShowResultList( List<int> IDList , string STitle , bool Detial = false ) {
        List<object> TempList = new List<object>();
        foreach( int ID in IDList ) {
            TempList.Add( ID );
        }
        ShowResultList( TempList , STitle , Detial );
    }

    /// <summary>
    /// Only the latest call before the next Update is shown, since each call overwrites the stored
    /// list.
    /// </summary>
    public void ShowResultList( List<object> IDList , string STitle , bool Detial = false ) {
        ResultList = IDList;
        ResultTitle = STitle;
        ShowResult = true;
        ShowDetial = Detial;
    }

    public void SetPassedState() {
        // Type 0 checks normal stage progress; every other type is checked as an activity stage.
        if( Type == 0 ) {
            IsPassed = BattleStageMgr.m_instance.NormalStagePassed( SceneID );
        } else {
            IsPassed = BattleStageMgr.m_instance.ActivityStagePassed( SceneID );
        }
    }

    void Update() {
        if( ShowResult ) {
            ShowResult = false;
            // The item list is found once and then cached.
            if( ResultList_UI == null ) {
                ResultList_UI = GameObject.Find("Anchor_Center").transform.FindChild("UI_ItemList").GetComponent<UI_ItemList>();
            }
            if( ResultList_UI != null ) {
                ResultList_UI.UpdateList( ResultList , ResultTitle , ShowDetial );
            }
        }
    }
}
