/// <summary>
/// A mail gift's kind, the server's MailType number.
/// </summary>
public enum eClientGiftType
{
	Unknown,
	FriendValue,
	Item,
	GameMoney,
	Gem,
	Energy,
	GameTowerGift,
}
