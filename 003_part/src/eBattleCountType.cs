/// <summary>
/// Arena battle counters; none is 0, since 0 means no match (AwareUnit).
/// </summary>
public enum eBattleCountType
{
	WinnerCount = 1,
	LoseCount,
	RevengeCount,
	RevengeSuccessCount,
	TotalCount,
	ContinueWin,
	ContinueLose,
}
