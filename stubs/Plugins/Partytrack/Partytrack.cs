// Stands in for the Partytrack install-tracking plugin: nothing is tracked.
public static class Partytrack
{
	public static void start(int appId, string appKey)
	{
	}
}
