using System.Collections.Generic;

/// <summary>
/// The pets of a team taken into battle, in slot order.
/// </summary>
public class UsedTeam
{
	public List<UsedPet> Pet_List = new List<UsedPet>();
}
