
/// <summary>
/// The game settings, "key = value" text named Config.
/// </summary>
public class Config : ConfigBase
{
	public enum ItemID
	{
		Null = 0,
	}

	static Config m_Instance = null;

	public static Config instance()
	{
		if (m_Instance == null)
		{
			m_Instance = new Config();
		}
		return m_Instance;
	}

	Config()
	{
		ConfigName = "Config";
		LoadConfig();
	}
}
