/*
 * Clicking clears the PetList new-tip flag that PetBackpackNew polls.
 */
using UnityEngine;

public class PetBackpackRelease : MonoBehaviour {
	void OnClick(){
		Singleton<NewTipMgr>.instance().SetNewTipFlag(NewTipType.PetList, false);
	}
}
