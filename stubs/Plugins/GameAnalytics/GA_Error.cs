// Stands in for GameAnalytics' error-event sender and its severity enum: nothing is sent.
public class GA_Error
{
	public enum SeverityType
	{
		critical
	}

	public void NewEvent(SeverityType severity, string message)
	{
	}
}
