/*
 * A click raises the team change event with this button's TeamIndex.
 */
using UnityEngine;

public class ButtonTeamChange : MonoBehaviour 
{
    public int TeamIndex;

    public void OnClick()
    {
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Change_Team, TeamIndex);
    }

}
