// Stands in for GameAnalytics' GA entry point (GA.API.Design / GA.API.Error): events are accepted and nothing is tracked.
public static class GA
{
	public static readonly GA_API API = new GA_API();
}

public class GA_API
{
	public readonly GA_Design Design = new GA_Design();
	public readonly GA_Error Error = new GA_Error();
}
