/// <summary>
/// A bulletin kind; the number is the GM message type it shows (PlayerInfo.GetGMMsg), 0 the general one and 99 the picture bulletin.
/// </summary>
public enum eBulletinType
{
	Unknown = -1,
	ActiveGMMessage = 0,
	ActiveStage,
	Arena,
	PetRotate,
	EquipRotate,
	FriendRotate,
	PicBulletin = 99,
}
