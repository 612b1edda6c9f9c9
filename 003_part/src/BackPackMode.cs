/// <summary>
/// Which backpack page is open.
/// </summary>
public enum BackPackMode
{
	NoOpen,
	ItemBackPack,
	EqBackPack,
	EqStrength,
	ItemSellBackPack,
	EqSellBackPack,
}
