/// <summary>
/// Where the battle-lost screen sends the player (a serialized field, keep the order).
/// </summary>
public enum BattleDeadUIType
{
	Compose,
	PetStrength,
	EquipStrenght,
}
