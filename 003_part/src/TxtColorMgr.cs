using System.Collections.Generic;

/// <summary>
/// Turns the colour tags of table, StringMap and server text into NGUI colours. A tag is two
/// characters in angle brackets, a colour letter and a shade: "&lt;R1&gt;red&lt;W1&gt;white".
/// </summary>
public static class TxtColorMgr
{
	static Dictionary<string, string> m_dictColor = new Dictionary<string, string>()
	{
		{ "R1", "[FF0000]" },
		{ "Y1", "[FFFF00]" },
		{ "G1", "[00FF00]" },
		{ "B1", "[87CEFA]" },
		{ "W1", "[FFFFFF]" },
	};

	/// <summary>
	/// An unknown tag is dropped, as StageBtn does when it strips the tags.
	/// </summary>
	public static string TxTColorMap(string txt)
	{
		if (string.IsNullOrEmpty(txt))
		{
			return txt;
		}

		string[] splitList = txt.Split('<');
		string returnstr = splitList[0];
		for (int i = 1; i < splitList.Length; i++)
		{
			string part = splitList[i];
			if (part.Length >= 3 && part[2] == '>')
			{
				string color = string.Empty;
				m_dictColor.TryGetValue(part.Substring(0, 2), out color);
				returnstr += color + part.Substring(3);
			}
			else
			{
				returnstr += "<" + part;
			}
		}
		return returnstr;
	}

	/// <summary>
	/// The words shown over an entity when a buff starts: the StringMap text keyed by the buff's
	/// Buff_Pic, coloured.
	/// </summary>
	public static string BuffTxtMap(string buffPicName)
	{
		return TxTColorMap(StringMap.instance().Get(buffPicName));
	}
}
