/*
 * On click, adds this card's pet to the team via its parent PetList.
 */
using UnityEngine;

public class PetUnit_List : MonoBehaviour {
 
    public void OnClick() {
        PetTeamManager.instance.AddPetToTeam( GetComponent<PetUnit>().UID , transform.parent.GetComponent<PetList>() );
	}
}
