/// <summary>
/// The element of a pet or mob; the tables give 1-5 in this order (EntityNPC reads "1".."5").
/// </summary>
public enum PetAttr
{
	Nothing = 0,
	Fire = 1,
	Water = 2,
	Wood = 3,
	Gold = 4,
	Dust = 5,
}
