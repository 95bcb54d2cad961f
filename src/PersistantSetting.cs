/// <summary>
/// The player's settings on this device (music and sound effects on or off), saved in PlayerPrefs
/// and read the first time Instance is asked for.
/// </summary>
public class PersistantSetting : PersistantModel
{
	private static PersistantSetting instance;

	public bool BGMEnable = true;
	public bool SEEnable = true;

	public static PersistantSetting Instance
	{
		get
		{
			if (instance == null)
			{
				instance = PersistantModel.restore<PersistantSetting>() ?? new PersistantSetting();
			}
			return instance;
		}
	}
}
