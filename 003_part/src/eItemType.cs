/// <summary>
/// What an id stands for: ItemMgr.GetItemTypeByItemID sorts by id range.
/// </summary>
public enum eItemType
{
	Item,
	Equit,
	Pet,
}
