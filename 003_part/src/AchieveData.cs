/// <summary>
/// Holds one achievement's ID, reward ID and reward amount, and a receive time string; IsReceived
/// returns true for any non-empty time, so the default empty string means not yet received.
/// </summary>
public class AchieveData
{
	public int      AchieveID       ;//成就ID
	public int      AwardItemID     ; //规则1:当设置为大于0　为道具id	规则3:当设置为小于0　为宠物id
	public int      AwardNumber     ;//奖励道具数量

	public string   ReceiveTime		= string.Empty ;//领奖时间 如果为空为未领奖

	public AchieveData(int InputAchieveID, int InputAwardItemID, int AwardNumber, string InputReceiveTime = "")
	{
		AchieveID 			= InputAchieveID ;
		AwardItemID 		= InputAwardItemID;
		this.AwardNumber 		= AwardNumber ;
		ReceiveTime		= InputReceiveTime ;
	}

	public bool IsReceived()
	{
		return (ReceiveTime != string.Empty) ;
	}
}
