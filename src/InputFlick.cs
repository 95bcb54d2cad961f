using UnityEngine;

/// <summary>
/// The battle's flick input. The game pad's direction is kept in PlayerPrefs (0 when unset).
/// </summary>
public class InputFlick : MonoBehaviour
{
	public static float GamePadDirection
	{
		get { return PlayerPrefs.GetFloat("GamePadDirection"); }
		set { PlayerPrefs.SetFloat("GamePadDirection", value); PlayerPrefs.Save(); }
	}
}
