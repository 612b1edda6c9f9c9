/*
 * Sets one team member as leader through the network on click. It shows the captain mark only on
 * the member named by Event_Change_Leader, whose arguments are the team index followed by the
 * member index.
 */
using System;
using UnityEngine;

public class Button_Leader : MonoBehaviour {

    private int TeamIndex;
    private int MemberIndex;
    private GameObject OKCaptain;
    
    void OnDestroy() {
        OKCaptain = null;
    }

	void Awake () {
        // Without a grandparent, TeamIndex stays 0.
        if (transform.parent.parent != null)
            TeamIndex = transform.parent.parent.GetComponent<CenterChildIndex>().Index;
        MemberIndex = transform.parent.GetComponent<PetUnit_Team>().MemberIndex;
        OKCaptain = transform.parent.FindChild("Sprite_OKCaptain").gameObject;

        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Change_Leader, UpdateLeader);
    }
	
	void OnClick () {
        Singleton<PataponNetwork>.instance().Net_SetTeamLeader(TeamIndex, MemberIndex);
	}

    void UpdateLeader(string eventName, params object[] args) {
        // Unity's null check drops events for destroyed buttons; the mark is fetched again if
        // OnDestroy cleared it.
        if(TeamIndex == Convert.ToInt32(args[0]) && this != null) {
            if (OKCaptain == null)
                OKCaptain = transform.parent.FindChild("Sprite_OKCaptain").gameObject;
            OKCaptain.SetActive(MemberIndex == Convert.ToInt32(args[1]));
        }
    }
}
