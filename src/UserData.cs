/// <summary>
/// The player's data.
/// </summary>
public class UserData
{
	/// <summary>
	/// The elements of gears and skills; COUNT is the number of elements.
	/// </summary>
	public enum ElementalAttribute
	{
		NONE = 0,
		FIRE,
		WATER,
		WOOD,
		LIGHT,
		DARK,
		COUNT,
	}
}
