/*
 * Draws one pet card in an NGUI list and keeps it current through EventSystemMgr events. The card
 * reads the pet's table row and PetTeamManager's record for its UID. InitUI is the entry point: it
 * fills name, level, cost, icon, job, quality, stars, element and equipment slots in that order,
 * and for Team cards also the compose marker. Update and remove events carry a UID in args[0], so
 * every card hears every event and only the matching card redraws or removes itself. Registration
 * ids are kept in fields so OnDestroy can cancel them.
 */
using UnityEngine;
using System.Collections.Generic;


public class PetUnit : MonoBehaviour
{
    public UILabel Name_UI;
    public UILabel LV_UI;
    public UILabel Cost_UI;
    public UILabel Star_UI;
    public UILabel Compose_Text_UI;
    public UISlicedSprite Icon_UI;
    public UISlicedSprite Compose_BG_UI;
    /// <summary>
    /// Holds one EquipUnit per slot, Const.Item_In_Team_Number in all, filled either in Awake or
    /// lazily by setEquip.
    /// </summary>
    private List<EquipUnit> Equip_UI_List;
    public UISprite Job_UI;
    public UISprite Quality_UI;
    public UISprite Element_UI;
    /// <summary>
    /// Key into PetTeamManager.instance.PetDict; 0 means no pet, and then setElement and
    /// SetComposeInfo do nothing.
    /// </summary>
    public int UID;
    /// <summary>
    /// Only InitUI sets this; Team turns on the compose marker handling.
    /// </summary>
    private PetUnitType ListType = PetUnitType.Normal;
	private bool Empty = true;
	/// <summary>
	/// Handles returned by RegisterEvent, kept so each registration can be cancelled; the compose
	/// handle is replaced on each Team redraw.
	/// </summary>
	private int EventUpdatePetUnitID = 0;
	private int EventRemovePetUnitID = 0;
	private int EventUpdateEquipID = 0;
	private int EventComposeInfoID = 0;

    private void OnDestroy()
    {
        // Cancelling here stops EventSystemMgr from calling back into a destroyed card; RemoveUnit
        // also calls this directly before destroying the object.
        Singleton<EventSystemMgr>.instance().CancelEvent(EventUpdatePetUnitID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventRemovePetUnitID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventUpdateEquipID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventComposeInfoID);
        Name_UI = null;
        LV_UI = null;
        Cost_UI = null;  
        Star_UI = null;
        Icon_UI = null;
        Job_UI= null;
        Quality_UI = null;
        Element_UI = null;
        Compose_Text_UI = null;
        Compose_BG_UI = null;
    }

    /// <summary>
    /// Assigning a UID redraws the card as a Normal card from that pet's type ID and level, so the
    /// UID must already be a key in PetDict.
    /// </summary>
    public int uID {
        set{
            UID = value;
            InitUI( PetTeamManager.instance.PetDict[UID].ID , PetTeamManager.instance.PetDict[UID].LV , UID , PetUnitType.Normal );
        }
    }
    /// <summary>
    /// Caches child widgets by name; the setters repeat these lookups while a field is still null,
    /// so InitUI works even if it runs before Awake. Compose_BG_UI and Compose_Text_UI are not
    /// looked up here and stay null unless assigned from outside, in which case compose info is
    /// skipped.
    /// </summary>
    void Awake() {
        Name_UI = base.transform.FindChild("Label_PartnerName").GetComponent<UILabel>();
        LV_UI = base.transform.FindChild("Label_LVNum").GetComponent<UILabel>();
        Cost_UI = base.transform.FindChild("Label_Cost").GetComponent<UILabel>();
        Star_UI = base.transform.FindChild("Label_Star").GetComponent<UILabel>();
        Icon_UI = base.transform.FindChild("SlicedSprite_Common_Main_Menubg02").GetComponent<UISlicedSprite>();
        Equip_UI_List = new List<EquipUnit>(Const.Item_In_Team_Number);
        for( int i = 0 ; i < Const.Item_In_Team_Number ; i++ ) {
            Equip_UI_List.Add( base.transform.FindChild("Equip_Unit" + i.ToString() ).GetComponentInChildren<EquipUnit>() );
        }
        Job_UI = base.transform.FindChild("Sprite_Job").GetComponent<UISprite>();
        Quality_UI = base.transform.FindChild("Sprite Quality").GetComponent<UISprite>();
        Element_UI = base.transform.FindChild("Sprite_Star").GetComponent<UISprite>();

        // Both the pet update event and the equipment update event redraw through UpdateInfo.
        EventUpdatePetUnitID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_UpdatePetUnit, UpdateInfo);
        EventRemovePetUnitID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_RemovePetUnit, RemoveUnit);
        EventUpdateEquipID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Update_Equip, UpdateInfo);

        // Depends on ListType at Awake time; InitUI registers the compose handler itself for Team
        // cards.
        if( ListType == PetUnitType.Team ) {
            EventComposeInfoID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_UpdateComposeInfo, SetComposeInfoEvent);
        }
    }

    /// <summary>
    /// SetComposeInfo does nothing while the object is inactive, so the marker is refreshed
    /// whenever the card is shown again.
    /// </summary>
    void OnEnable() {
        if ( ListType == PetUnitType.Team && Compose_BG_UI != null && Compose_Text_UI != null ) {
            SetComposeInfo();
        }
    }

    /// <summary>
    /// args[0] is the UID of the removed pet.
    /// </summary>
    private void RemoveUnit( string eventName , params object[] args ) {
        if( ( int )args[0] == UID ) {  
            // The grid is captured before the card is detached, because transform.parent is null
            // afterwards; Reposition then lays out the remaining children.
            UIGrid _Grid_UI = transform.parent.GetComponent<UIGrid>();
            transform.parent = null;
            // Cancels the event registrations at once, before the object is destroyed.
            OnDestroy();
            DestroyImmediate(gameObject);
            _Grid_UI.Reposition();
        }
    }

    /// <summary>
    /// Rereads type ID and level from PetDict for the matching UID. Passing 0 keeps the current
    /// UID, and Normal becomes the new ListType.
    /// </summary>
    private void UpdateInfo( string eventName , params object[] args ) {
        if( (int)args[0] == UID ) {
            int ID = PetTeamManager.instance.PetDict[UID].ID;
            int LV = PetTeamManager.instance.PetDict[UID].LV;
            InitUI( ID , LV , 0 , PetUnitType.Normal );
        }
    }

    /// <summary>
    /// A PetUID of 0 keeps the UID already set. The order of the setters matters: setQuality_UI
    /// prefixes a color tag onto the name text that setName_UI has just written, so calling
    /// setQuality_UI again on its own would stack tags.
    /// </summary>
    public void InitUI(int ID , int LV , int PetUID = 0, PetUnitType UnitType = PetUnitType.Normal) {
        ListType = UnitType;
        if( PetUID != 0 ) {
            UID = PetUID;
        }
        // Unity's overloaded == reports a destroyed component as null, so a destroyed card returns
        // here without touching its widgets.
        if( this == null || this.transform == null ) {
            return;
        }
        setName_UI(ID);
        setLV_UI(ID,LV);
        setCost_UI(ID);
        setIcon_UI(ID , UID);
        setJob_UI(ID);
        setQuality_UI(ID);
        setStarNum(ID);    
        setElement();
        setEquip( UID );

        if( ListType == PetUnitType.Team && Compose_BG_UI != null && Compose_Text_UI != null ) {
            SetComposeInfo();
            // Registers again on every Team redraw, after the previous registration is cancelled,
            // so the handler is registered once.
            Singleton<EventSystemMgr>.instance().CancelEvent(EventComposeInfoID);
            EventComposeInfoID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_UpdateComposeInfo, SetComposeInfoEvent);                
        }
	}
	
	/// <summary>
	/// Switches the card between its empty and filled look by walking its direct children by name.
	/// Element sprites, the frame and the job label are left alone, and ClickToSelect shows only
	/// when empty. Equip_Unit0 and Equip_Unit1 are enabled through EquipUnit only when filled, and
	/// every other child is shown only when filled.
	/// </summary>
	public void IsEmpty(bool EmptyValue){
		Empty = EmptyValue;
		GameObject obj;
		for(int i = 0 ; i < transform.GetChildCount() ; i++) {
			obj = transform.GetChild(i).gameObject;
            if (obj.name.Contains("Sprite_Element"))
            {
                continue;
            }
            // 變色用的黑框及職業別
			if(obj.name == "SlicedSprite_Common_Main_Menubg01" || obj.name == "Label_Job") {
				continue;
			}
            else if (obj.name == "ClickToSelect") {
                obj.SetActive( Empty );
            } else if( obj.name == "Equip_Unit0" || obj.name == "Equip_Unit1") {
                obj.GetComponentInChildren<EquipUnit>().Enable( !Empty );
            } else {
                obj.SetActive( !Empty );
            }			
        }
    }
    
    public void setName_UI(int ID) {
        if( Name_UI == null ) {
            Name_UI = base.transform.FindChild("Label_PartnerName").GetComponent<UILabel>();
        }
        Name_UI.text = 
            EntityManager.Instance.PetTable.ReadField_AsString( "Name", ID);
    }
    public void setLV_UI(int ID , int LV) {
        // A level at or above the table's Max_Lv shows MAX; with Max_Lv 50, level 49 shows 49 and
        // level 50 shows MAX.
        int max_lv = EntityManager.Instance.PetTable.ReadField_AsInt( "Max_Lv", ID);
        if( LV_UI == null ) {
            LV_UI = base.transform.FindChild("Label_LVNum").GetComponent<UILabel>();
        }
        if(LV < max_lv) {
            LV_UI.text = LV.ToString();
        }
        else {
            LV_UI.text = "MAX";
        }
    }
    public void setCost_UI(int ID) {
        if( Cost_UI == null ) {
            Cost_UI = base.transform.FindChild("Label_Cost").GetComponent<UILabel>();
        }
        Cost_UI.text = EntityManager.Instance.PetTable.ReadField_AsString( "Pet_Cast", ID);
    }

    public void setIcon_UI(int ID , int UID) {
        if( Icon_UI == null ) {
            Icon_UI = base.transform.FindChild("SlicedSprite_Common_Main_Menubg02").GetComponent<UISlicedSprite>();
        }
        Icon_UI.spriteName = EntityManager.Instance.PetTable.ReadField_AsString( "Icon", ID);
        // Hands the UID to the icon's PetIconPress so a press on the icon refers to this pet.
        Icon_UI.GetComponent<PetIconPress>().UID = UID;
    }
    public void setJob_UI(int ID) {
        int Job = EntityManager.Instance.PetTable.ReadField_AsInt( "Pet_Job", ID);
        if( Job_UI == null ) {
            Job_UI = base.transform.FindChild("Sprite_Job").GetComponent<UISprite>();
        }
        // Job values outside 1 to 4 leave the sprite as it was.
        switch(Job) {
            case 1:
                Job_UI.spriteName = "Common_Partner_Property13";
                break;
            case 2:
                Job_UI.spriteName = "Common_Partner_Property10";
                break;
            case 3:
                Job_UI.spriteName = "Common_Partner_Property11";
                break;
            case 4:
                Job_UI.spriteName = "Common_Partner_Property12";
                break;
        }
    }

    /// <summary>
    /// Must run after setName_UI, since it prefixes an NGUI color tag to Name_UI.text. Quality 1
    /// hides the icon and adds no tag, and values outside 1 to 6 leave the icon enabled with its
    /// previous sprite.
    /// </summary>
    private void setQuality_UI(int ID) {
        int Quality = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", ID);
        if( Quality_UI == null ) {
            Quality_UI = base.transform.FindChild("Sprite Quality").GetComponent<UISprite>();
        }
        // Re-enabled first so a card reused after showing quality 1 gets its icon back.
        Quality_UI.enabled = true;
        switch(Quality) {
            case 1:
                Quality_UI.enabled = false;
                break;
            case 2:
                //綠
                Quality_UI.spriteName = "Icon_Tensei_B02";
				Name_UI.text = "[ADFF2F]"+Name_UI.text;
                break;
            case 3:
                //藍
                Quality_UI.spriteName = "Icon_Tensei_B03";
				Name_UI.text = "[87CEFA]"+Name_UI.text;
                break;
            case 4:
                //金
                Quality_UI.spriteName = "Icon_Tensei_B04";
				Name_UI.text = "[FFFF00]"+Name_UI.text;
                break;
            case 5:
                //紫
                Quality_UI.spriteName = "Icon_Tensei_B05";
				Name_UI.text = "[9370DB]"+Name_UI.text;
                break;
            case 6:
                //炫
				Quality_UI.spriteName = "Icon_Tensei_B06";
				Name_UI.text = "[EE82EE]"+Name_UI.text;
				break;
        }
    }

    private void setStarNum(int ID) {
        if( Star_UI == null ) {
            Star_UI = base.transform.FindChild("Label_Star").GetComponent<UILabel>();
        }
        Star_UI.text = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", ID).ToString();
    }

    /// <summary>
    /// 用在組隊界面的種族徽章右下角顯示出該PET屬性 例：4王國。
    /// </summary>
    public void setElement() {
        if( UID == 0 ) {
            return;
        }
        if( Element_UI == null ) {
            Element_UI = base.transform.FindChild("Sprite_Star").GetComponent<UISprite>();
        }
        // Uses only the first entry of the pet's petElementInfo.
        Element_UI.spriteName = PetTeamManager.instance.GetElementSpritName(PetTeamManager.instance.PetDict[UID].petElementInfo[0]);
    }

    /// <summary>
    /// The UID parameter shadows the field. Slot i gets petEquip[i] of that pet, and the loop stops
    /// at the first slot whose EquipUnit was not found.
    /// </summary>
    public void setEquip( int UID ) {
        if ( Equip_UI_List == null ) {
            Equip_UI_List = new List<EquipUnit>(Const.Item_In_Team_Number);
            for( int i = 0 ; i < Const.Item_In_Team_Number ; i++ ) {
                Equip_UI_List.Add( base.transform.FindChild("Equip_Unit" + i.ToString() ).GetComponentInChildren<EquipUnit>() );
            }
        }
        for( int i = 0 ; i < Const.Item_In_Team_Number ; i++ ) {
            if( Equip_UI_List[i] == null ) {
                break;
            }
            Equip_UI_List[i].PetUID = UID;
            Equip_UI_List[i].UID = PetTeamManager.instance.PetDict[UID].petEquip[i];
        }
    }
    private void SetComposeInfoEvent(string eventName, params object[] args) {
        // Unity's overloaded null check skips a card already destroyed, for example by RemoveUnit.
        if( this == null ) {
            return;
        }
        SetComposeInfo();
    }

    /// <summary>
    /// Shows or hides the compose marker on a Team card from the pet's Pet_Type. For a pet in the
    /// team being built, the marker is static at full opacity when its type is in
    /// ComposeType_InTeam: red if ComposeType_Need is empty and yellow otherwise. For any other
    /// pet, the marker is green and pulses through TweenAlpha when its type is in ComposeType_Need.
    /// In every other case it is hidden.
    /// </summary>
    private void SetComposeInfo(){
        // Returns quietly while inactive, without a pet, without the marker widgets, or when the
        // UID is no longer in PetDict.
        if( !gameObject.activeSelf || !gameObject.activeInHierarchy || UID == 0 || Compose_BG_UI == null || Compose_Text_UI == null || !PetTeamManager.instance.PetDict.ContainsKey(UID)  ) {
            return;
        }
        int PetType = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type", PetTeamManager.instance.PetDict[UID].ID);
        if( PetTeamManager.instance.InProcessingTeam( UID ) ){
            //正在組隊的PET，需要確認是否已加入組隊中。
            if( PetTeamManager.instance.ComposeType_InTeam.Contains(PetType) ) {
                Compose_Text_UI.enabled = Compose_BG_UI.enabled = true;
                // Tweens are switched off and alpha set to 1 so a marker that was pulsing earlier
                // stops at full opacity.
                Compose_BG_UI.GetComponent<TweenAlpha>().enabled = Compose_Text_UI.GetComponent<TweenAlpha>().enabled = false;
                Compose_BG_UI.alpha = Compose_Text_UI.alpha = 1f;
                if( PetTeamManager.instance.ComposeType_Need.Count == 0 ) {
                    Compose_Text_UI.color = new Color( 1f , 0.18f , 0.2f );
                } else {
                    Compose_Text_UI.enabled = Compose_BG_UI.enabled = true;
                    Compose_Text_UI.color = new Color( 1f , 0.9f , 0f );
                        
                }
            } else {
                Compose_Text_UI.enabled = Compose_BG_UI.enabled = false;
            }
        } else {
            if( PetTeamManager.instance.ComposeType_Need.Contains(PetType) ) {
                //背包中需要的PET (需要動態特效
                Compose_Text_UI.color = new Color( 0.22f , 1f , 0.18f );
                Compose_Text_UI.enabled = Compose_BG_UI.enabled = true;
                Compose_BG_UI.GetComponent<TweenAlpha>().enabled = Compose_Text_UI.GetComponent<TweenAlpha>().enabled = true;
            } else {
                Compose_Text_UI.enabled = Compose_BG_UI.enabled = false;
            }
        }        
    }

}
