/// <summary>
/// How often an animator callback fires: once, then it is dropped (Once is that).
/// </summary>
public enum CallBackType
{
	ExecuteOnlyOnce = 0,
	Once = ExecuteOnlyOnce,
}
