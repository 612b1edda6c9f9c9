// Stands in for Prime31's EtceteraAndroid plugin (native alert): the alert is only written to the log.
using UnityEngine;

public static class EtceteraAndroid
{
	public static void showAlert(string title, string message, string positiveButton)
	{
		Debug.Log("[Alert] " + title + ": " + message);
	}
}
