using System.Collections.Generic;

/// <summary>
/// One pet slot of a team taken into battle. A struct: PetTeamManager fills its FPData field in place
/// and adds copies of it to the list.
/// </summary>
public struct UsedPet
{
	public int ID;
	public int LV;
	public List<ulong> Equip_List;
	public List<PetAttr> Element_List;
	public bool IsLeader;
	public int Index;
}
