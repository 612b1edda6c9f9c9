/*
 * On click, disables the sibling Button_InInfoList when the selected pet's Evolution_ID in
 * PetTable is 0, and enables it otherwise.
 */
using UnityEngine;

public class Button_EvolutionCheck : MonoBehaviour {
	void OnClick () {
        if (EntityManager.Instance.PetTable.ReadField_AsInt("Evolution_ID", PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID].ID) == 0)
            GetComponent<Button_InInfoList>().Enable = false;
        else
            GetComponent<Button_InInfoList>().Enable = true;
	}
}
