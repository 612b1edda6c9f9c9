// Stands in for the Tapjoy display-ad plugin: no ad is ever fetched or shown; only the chosen ad size is kept.
public static class TapjoyPlugin
{
	public static int SizeX;
	public static int SizeY;

	public static void SetDisplayAdSize(TapjoyDisplayAdSize size)
	{
		switch (size)
		{
			case TapjoyDisplayAdSize.SIZE_768X90:
				SizeX = 768;
				SizeY = 90;
				break;
		}
	}

	public static void MoveDisplayAd(int x, int y)
	{
	}

	public static void GetDisplayAd()
	{
	}

	public static void HideDisplayAd()
	{
	}
}
