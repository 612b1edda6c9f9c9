/*
 * Plain holder for one gift's ID, type, value and title; GetLogString returns ID, title and value
 * on separate lines for logging.
 */
using UnityEngine;


public class GiftData
{
	public int GiftID = 0;
	public eClientGiftType GiftType = eClientGiftType.Unknown;
	public string GiftValue = string.Empty;
	public string GiftTitle = string.Empty;

	public string GetLogString()
	{
		string OutputLog = string.Empty;
		OutputLog += "GiftID:" + GiftID.ToString() + "\n";
		OutputLog += "GiftTitle:" + GiftTitle.ToString() + "\n";
		OutputLog += "GiftValue:" + GiftValue.ToString() + "\n";
		return OutputLog;
	}
}
