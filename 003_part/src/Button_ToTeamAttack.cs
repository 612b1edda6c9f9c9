/*
 * Clicking hands off to PetTeamManager to set the friend's pet data.
 */
using UnityEngine;

public class Button_ToTeamAttack : MonoBehaviour {
  public  GameObject AttackPage;

   void OnDestroy() {
     AttackPage = null;
   }

	void OnClick () {
	    PetTeamManager.instance.SetFriendPetData();
	}
}
