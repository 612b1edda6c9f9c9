using System.Collections.Generic;

/// <summary>
/// A message waiting to be shown: whether there is one, whether it asks for a choice, and its texts.
/// </summary>
public class MsgData
{
	public bool HasMsg;
	public bool HasChoose;
	public List<string> MsgString;
}
