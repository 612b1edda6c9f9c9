/// <summary>
/// Where friend points were earned; sent to the server as its number.
/// </summary>
public enum FriendValueSource
{
	StageStart,
	FriendList,
}
