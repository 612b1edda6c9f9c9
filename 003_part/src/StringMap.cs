
/// <summary>
/// The "key = value" text named StringMap.
/// </summary>
public class StringMap : ConfigBase
{
	static StringMap m_Instance = null;

	public static StringMap instance()
	{
		if (m_Instance == null)
		{
			m_Instance = new StringMap();
		}
		return m_Instance;
	}

	StringMap()
	{
		ConfigName = "StringMap";
		LoadConfig();
	}
}
