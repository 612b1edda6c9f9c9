/// <summary>
/// Which kinds of items an item icon list shows (a serialized field, keep the order).
/// </summary>
public enum ItemType
{
	All,
	Equip,
	Item,
}
