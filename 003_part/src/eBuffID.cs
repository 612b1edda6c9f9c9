/// <summary>
/// Buff table rows the code names; the row number of the invincible buff is data (2 assumed).
/// </summary>
public enum eBuffID
{
	無敵 = 2,
}
