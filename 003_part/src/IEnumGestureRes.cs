/// <summary>
/// A touch gesture: Nothing when there was none, None for a tap, else the slide direction.
/// </summary>
public enum IEnumGestureRes
{
	Nothing,
	None,
	UpSide,
	DownSide,
	LeftSide,
	RightSide,
}
