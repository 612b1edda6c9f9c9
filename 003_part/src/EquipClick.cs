using UnityEngine;

/// <summary>
/// Added by ItemList to the "ItemIcon" of each equipment entry. A click puts the equipment on the
/// pet in ProcessingInfo.PetUID, or takes it off when that pet already wears it
/// (PetTeamManager.UpdateEquip decides and checks the job and the free slots).
/// </summary>
public class EquipClick : MonoBehaviour
{
	void OnClick()
	{
		PetTeamManager.instance.UpdateEquip(GetComponent<ItemIconUnit>().UID);
	}
}
