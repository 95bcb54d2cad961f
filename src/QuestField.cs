/// <summary>
/// A field of a quest area.
/// </summary>
public class QuestField
{
}
