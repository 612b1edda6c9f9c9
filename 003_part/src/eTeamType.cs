/// <summary>
/// Team kinds, passed as PetTeamManager.OverCost's cost limit: 0 there means the player's level limit.
/// </summary>
public static class eTeamType
{
	public const int TeamType_PKList = 0;
}
