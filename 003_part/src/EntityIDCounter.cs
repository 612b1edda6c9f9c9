
/// <summary>
/// Hands out the ids of battle entities: each call gives the next unused number.
/// </summary>
public static class EntityIDCounter
{
	static int m_iLastID = 0;
	static object m_Lock = new object();

	public static int GetAvailableEntityID()
	{
		lock (m_Lock)
		{
			m_iLastID++;
			return m_iLastID;
		}
	}
}
