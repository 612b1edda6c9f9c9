/*
 * Handles a click on a pet card according to the card's UnitType. It first records the card's UID
 * in ProcessingInfo.instance.PetUID. It then opens the composition or evolution box, toggles the
 * pet in the sell page's selection, or opens the partner skill page. Page components are found by
 * GameObject name on first use and cached.
 */
using UnityEngine;

public class PetUnit_Info : MonoBehaviour {
    public PetUnitType UnitType;
    private Page1 MainPage;
    private PartnerPage CPartnerPage;
    private SellPage CSellPage;
    private PetList ParentPetList;
    private GameObject State;

    private void OnDestroy() {
        MainPage = null;
        CPartnerPage = null;
        CSellPage = null;
        ParentPetList = null;
        State = null;
    }

    // Use this for initialization
    void Awake() {
        // UnitType is set from outside; only Sell cards keep the state label visible.
        State = transform.FindChild("Label_State").gameObject;
        if( UnitType != PetUnitType.Sell ) {
            State.SetActive( false );
        }
    }

    void OnClick() {
        // Written before the switch so the page that opens can read the selected pet from
        // ProcessingInfo.
        int Select_UID = ProcessingInfo.instance.PetUID = GetComponent<PetUnit>().UID;
        switch( UnitType ) {
            case PetUnitType.Composition:
                if( MainPage == null ) {
                    MainPage = GameObject.Find("UI_PartnerComposite1").GetComponent<Page1>();
                }
                MainPage.ShowBox( true );
                break;
            case PetUnitType.Evolution:
                if( MainPage == null ) {
                    MainPage = GameObject.Find("UI_PartnerEvolution1").GetComponent<Page1>();
                }
                MainPage.ShowBox( true );
                break;
            case PetUnitType.Sell:
                // Pets in a team cannot be selected for selling, so the click is ignored.
                if( PetTeamManager.instance.PetDict[Select_UID].InTeam ) {
                    return;
                }
                if( CSellPage == null ) {					
					CSellPage = GameObject.Find("UI_PartnerSell").GetComponent<SellPage>();
                }
                // ClickPetUnit returns true only when the pet was just added; a removal or a full
                // list of 10 hides the label.
                if( CSellPage.ClickPetUnit( ProcessingInfo.instance.PetUID ) ) {
                    State.SetActive( true );
                    State.GetComponent<UILabel>().text = "[FF0000]轉化";
                    State.GetComponent<UILabel>().alpha = 1f;
                    State.GetComponent<UILabel>().effectColor = new Color( 1f ,1f ,1f , 1f );
                    State.GetComponent<Transform>().localPosition = new Vector3( -155f , 30f , -95f );
                    State.GetComponent<Transform>().eulerAngles = new Vector3( 0f , 0f , 35f );
                } else {
                    State.SetActive( false );
                }
                break;
			case PetUnitType.Normal:
                if( CPartnerPage == null ) {
                    CPartnerPage = GameObject.Find("UI_Partner").GetComponent<PartnerPage>();
                }
                CPartnerPage.OpenSkillPage();
                break;
            default:
                break;
        }
    }
}
