// Stands in for Prime31's Facebook (Graph API) class: without a session every request completes at once with an error and nothing is posted.
using System;

public class Facebook
{
	public static readonly Facebook instance = new Facebook();

	const string NoSession = "no Facebook session";

	public void graphRequest(string graphPath, Action<string, object> completionHandler)
	{
		completionHandler(NoSession, null);
	}

	public void postImage(byte[] image, string message, Action<string, object> completionHandler)
	{
		completionHandler(NoSession, null);
	}

	public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkCaption, string linkToImage, Action<string, object> completionHandler)
	{
		completionHandler(NoSession, null);
	}
}
