/// <summary>
/// What a pet icon in a list is shown for.
/// </summary>
public enum PetUnitType
{
	Normal,
	Default,
	Team,
	Sell,
	Evolution,
	Composition,
}
