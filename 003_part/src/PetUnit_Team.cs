/*
 * On click, raises Event_Change_Member and swaps SelfPanel for ControlObject. It then sets the
 * team index of the back button under ControlObject to PetTeamManager's TempTeamID.
 */
using UnityEngine;

public class PetUnit_Team : MonoBehaviour
{
    public int MemberIndex;
    public GameObject ControlObject;
    public GameObject SelfPanel;

    private void OnDestroy() {
        ControlObject = null;
        SelfPanel = null;
    }

    public void OnClick() {
        Singleton<EventSystemMgr>.instance().OnEvent( Const.Event_Change_Member );
        NGUITools.SetActive( ControlObject , true );
        NGUITools.SetActive( SelfPanel , false );
        ControlObject.transform.Find("Button_Main_Buttonback").gameObject.GetComponent<ButtonTeamChange>().TeamIndex = PetTeamManager.instance.TempTeamID;
    }
}
