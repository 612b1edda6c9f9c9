/// <summary>
/// The friend page shown (a serialized field, keep the order).
/// </summary>
public enum FriendType
{
	Friend,
	Verify,
}
