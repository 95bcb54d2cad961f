/// <summary>
/// A treasure chest that a drop holds.
/// </summary>
public class ChestData
{
}
