/// <summary>
/// A pet's or mob's career, as the tables number it; code 0 is Default for mobs and Special on equipment.
/// </summary>
public enum EntityCareer
{
	Default = 0,
	Special = 0,
	Warrior = 1,
	Magic = 2,
	Arrow = 3,
	Minister = 4,
}
