/// <summary>
/// A treasure chest that a drop holds; its rank decides its icon.
/// </summary>
public class ChestData
{
	public enum ChestRank
	{
		None = 0,
		C,
		B,
		A,
		S,
	}

	public static string GetIconSpriteName(ChestRank rank)
	{
		return "icon_chest_" + rank.ToString().ToLowerInvariant();
	}
}
