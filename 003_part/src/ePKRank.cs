/// <summary>
/// Arena rank 1 to 9; anything else is NoJoin (99).
/// </summary>
public enum ePKRank
{
	One = 1,
	Two = 2,
	Three = 3,
	Four = 4,
	Five = 5,
	Six = 6,
	Seven = 7,
	Eight = 8,
	Nine = 9,
	NoJoin = 99,
}
