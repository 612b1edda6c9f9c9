// Stand-in for NGUI 2's UIFont: a bitmap font; measures printed text in units of its size.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	int mSize = 20;
	int mSpacingX = 0;
	int mSpacingY = 0;

	// Line height in pixels.
	public int size
	{
		get { return mSize; }
		set { mSize = value; }
	}

	public int horizontalSpacing
	{
		get { return mSpacingX; }
		set { mSpacingX = value; }
	}

	public int verticalSpacing
	{
		get { return mSpacingY; }
		set { mSpacingY = value; }
	}

	// Size of the printed text divided by the font size (callers multiply by size). Without glyph
	// data a narrow character counts half the size and a wide (CJK) one the full size; with
	// encoding on, [rrggbb] and [-] colour codes take no room.
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text) || mSize <= 0)
		{
			return Vector2.zero;
		}
		float lineWidth = 0f;
		float maxWidth = 0f;
		int lines = 1;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (c == '\n')
			{
				maxWidth = System.Math.Max(maxWidth, lineWidth);
				lineWidth = 0f;
				++lines;
				continue;
			}
			if (encoding && c == '[')
			{
				int skip = ColorCodeLength(text, i);
				if (skip > 0)
				{
					i += skip - 1;
					continue;
				}
			}
			if (c < ' ')
			{
				continue;
			}
			lineWidth += (c < 0x1100 ? mSize * 0.5f : mSize) + mSpacingX;
		}
		maxWidth = System.Math.Max(maxWidth, lineWidth);
		float height = lines * mSize + (lines - 1) * mSpacingY;
		return new Vector2(maxWidth / mSize, height / mSize);
	}

	static int ColorCodeLength(string text, int i)
	{
		if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']')
		{
			return 3;
		}
		if (i + 7 < text.Length && text[i + 7] == ']')
		{
			for (int k = 1; k <= 6; ++k)
			{
				if (!System.Uri.IsHexDigit(text[i + k]))
				{
					return 0;
				}
			}
			return 8;
		}
		return 0;
	}
}
