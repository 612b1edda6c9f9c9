/// <summary>
/// Why another player's team is asked for.
/// </summary>
public enum AskTeamInfoSrc
{
	Unknown,
	Challenge,
	Revenge,
}
