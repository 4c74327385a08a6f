/// <summary>
/// The gem packs in the shop; the value indexes Purchaser's product arrays.
/// </summary>
public enum ProductsConsumable {
	GEMS_SMALL,
	GEMS_MEDIUM,
	GEMS_BIG,
	GEMS_HUGE
}
