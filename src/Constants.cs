/// <summary>
/// Game-wide constants.
/// </summary>
public static class Constants
{
	public enum GAME_STATE
	{
		HOME,
		PLAY,
		GIFTBOX,
		EQUIPMENT,
	}
}
