using System.Collections.Generic;

/// <summary>
/// One row of the Buff table as EntityManager reads it: the attribute changes (flat and per cent, at
/// once and over time), the timing in the table's units, and the state flags.
/// </summary>
public class BuffInfo
{
	public string ComposeStr;
	public Dictionary<string, int> Attr;
	public Dictionary<string, int> AttrPer;
	public Dictionary<string, int> ChangeOverTime;
	public Dictionary<string, int> ChangeOverTimePer;
	public int ConinueTime;
	public int IntervalTime;
	public int Invincible;
	public int Dizzily;
	public int Protection;
	public bool IsAddMass;
	public bool IsTemple;
}
