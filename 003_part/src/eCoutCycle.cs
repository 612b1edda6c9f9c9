/// <summary>
/// The period an arena counter covers; none is 0, since 0 means no match (AwareUnit).
/// </summary>
public enum eCoutCycle
{
	Life = 1,
	Today = 2,
	TwoWeek = 3,
}
