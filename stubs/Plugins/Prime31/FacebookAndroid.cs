// Stands in for Prime31's FacebookAndroid plugin: a device without Facebook, so no session ever opens and nothing is shown.
using System;
using System.Collections.Generic;

public static class FacebookAndroid
{
	public static void init(bool printDebug)
	{
	}

	public static bool isSessionValid()
	{
		return false;
	}

	public static void login()
	{
	}

	public static void loginWithReadPermissions(string[] permissions)
	{
	}

	/// <summary>The audience is the game's own FacebookSessionDefaultAudience enum (declared in the game, so taken as Enum here).</summary>
	public static void reauthorizeWithPublishPermissions(string[] permissions, Enum defaultAudience)
	{
	}

	/// <summary>No session, so no permissions.</summary>
	public static List<object> getSessionPermissions()
	{
		return new List<object>();
	}

	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
	}
}
