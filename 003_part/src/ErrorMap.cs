
/// <summary>
/// The "key = value" text named ErrorMap.
/// </summary>
public class ErrorMap : ConfigBase
{
	static ErrorMap m_Instance = null;

	public static ErrorMap instance()
	{
		if (m_Instance == null)
		{
			m_Instance = new ErrorMap();
		}
		return m_Instance;
	}

	ErrorMap()
	{
		ConfigName = "ErrorMap";
		LoadConfig();
	}
}
