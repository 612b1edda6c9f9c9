// Stands in for the Tapjoy plugin's display-ad size enum.
public enum TapjoyDisplayAdSize
{
	SIZE_768X90
}
