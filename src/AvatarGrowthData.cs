/// <summary>
/// Holds one growth row from a DataEntry: the Exp value for a level within a category.
/// </summary>
public class AvatarGrowthData
{
    public readonly int CategoryId;
    public readonly int Level;
    public readonly int Exp;

    public AvatarGrowthData(DataEntry e)
    {
        CategoryId = e.getNumber("CategoryId");
        Level = e.getNumber("Level");
        Exp = e.getNumber("Exp");
    }
}
