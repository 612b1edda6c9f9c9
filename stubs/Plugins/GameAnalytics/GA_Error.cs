// Stands in for GameAnalytics' error-event sender and its severity enum: nothing is sent; the last message is kept.
public class GA_Error
{
	public enum SeverityType
	{
		critical
	}

	public string LastMessage;

	public void NewEvent(SeverityType severity, string message)
	{
		LastMessage = message;
	}
}
