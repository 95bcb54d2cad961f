using UnityEngine;

/// <summary>
/// The game's defaults: the language of its texts is Japanese unless the player picks another.
/// </summary>
public static class Settings
{
	public static string DefaultLocalisationID = SystemLanguage.Japanese.ToString();
}
