/// <summary>
/// The period of an achievement.
/// </summary>
public enum AchieveType
{
	Unknown,
	Total,
	Daily,
	TwoWeek,
}
