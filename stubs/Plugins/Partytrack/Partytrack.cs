// Stands in for the Partytrack install-tracking plugin: nothing is tracked; only the key it was started with is kept.
public static class Partytrack
{
	public static string StartedAppKey;

	public static void start(int appId, string appKey)
	{
		StartedAppKey = appKey;
	}
}
