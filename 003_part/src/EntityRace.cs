/// <summary>
/// A pet's race (table Pet_Race).
/// </summary>
public enum EntityRace
{
	Ghost,
	Goblin,
	God,
	Monster,
}
