/// <summary>
/// The keys a gear list sorts by, in the default order; the sort popup's order buttons stand in this
/// order (a button's index is its key).
/// </summary>
public enum SortGearType
{
	SORT_RARITY = 0,
	SORT_GEAR_ID,
	SORT_COST,
	SORT_ATTACK,
	SORT_DEFENSE,
	SORT_SCORE,
	SORT_NEWEST,
	SORT_USER_GEAR_ID,
}
