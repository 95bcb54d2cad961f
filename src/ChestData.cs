/// <summary>
/// A treasure chest that a drop holds; its rank decides its icon.
/// </summary>
public class ChestData
{
	public int ChestId;
	public string Name;
	public ChestRank Rank;
	/// <summary>The chest's prefab path.</summary>
	public string Resource;

	public ChestData(DataEntry entry)
	{
		ChestId = entry.getNumber("ChestId");
		Name = entry.getText("Name");
		Rank = (ChestRank)entry.getNumber("Rank");
		Resource = entry.getText("Resource");
	}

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
