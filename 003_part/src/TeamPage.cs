using UnityEngine;

/// <summary>
/// One team page ("Team<index>"). Its member cards (PetUnit_Team with a PetUnit) show the pets in
/// PetTeamManager.TeamList[index]; an empty slot shows the card's empty state.
/// </summary>
public class TeamPage : MonoBehaviour
{
	public void UpdatePage()
	{
		int TeamIndex = int.Parse(gameObject.name.Substring("Team".Length));

		foreach (PetUnit_Team Member in GetComponentsInChildren<PetUnit_Team>())
		{
			PetUnit Unit = Member.GetComponent<PetUnit>();
			int PetUID = PetTeamManager.instance.TeamList[TeamIndex].PetIndexList[Member.MemberIndex];
			if (PetUID == 0)
			{
				Unit.IsEmpty(true);
			}
			else
			{
				PetData Data = PetTeamManager.instance.PetDict[PetUID];
				Unit.InitUI(Data.ID, Data.LV, PetUID, PetUnitType.Team);
				Unit.IsEmpty(false);
			}
		}
	}
}
