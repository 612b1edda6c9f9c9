/*
 * On click, hands this card's pet UID and parent PetList to PetTeamManager.AddPetToTeam.
 */
using UnityEngine;

public class PetUnit_MemberSelect : MonoBehaviour
{
    public void OnClick() {
        PetTeamManager.instance.AddPetToTeam( GetComponent<PetUnit>().UID , transform.parent.GetComponent<PetList>() );
	}
}
