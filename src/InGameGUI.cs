using UnityEngine;

/// <summary>
/// The battle HUD. The controller's button and move styles are kept in PlayerPrefs (0 when unset).
/// </summary>
public class InGameGUI : MonoBehaviour
{
	public static int ControllerButtonType
	{
		get { return PlayerPrefs.GetInt("ControllerButtonType"); }
		set { PlayerPrefs.SetInt("ControllerButtonType", value); PlayerPrefs.Save(); }
	}

	public static int ControllerMoveType
	{
		get { return PlayerPrefs.GetInt("ControllerMoveType"); }
		set { PlayerPrefs.SetInt("ControllerMoveType", value); PlayerPrefs.Save(); }
	}
}
