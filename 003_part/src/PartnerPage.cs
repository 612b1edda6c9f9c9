using UnityEngine;

/// <summary>
/// The partner screen ("UI_Partner"). It opens the equipment page for the pet in
/// ProcessingInfo.PetUID, and the pet's info page (PetInfo_Page, which listens for
/// Event_Open_SkillPage).
/// </summary>
public class PartnerPage : MonoBehaviour
{
	public GameObject EquipPage;

	void OnDestroy()
	{
		EquipPage = null;
	}

	public void OpenEquipPage(bool Open)
	{
		EquipPage.SetActive(Open);
	}

	public void OpenSkillPage()
	{
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Open_SkillPage);
	}
}
