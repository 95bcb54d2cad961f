using UnityEngine;

/// <summary>
/// The game's analytics: reports what the player does. The analytics service is not part of the
/// game; the report goes to the log.
/// </summary>
public static class EdgeAnalytics
{
	public static void ButtonClick(UIButton.ButtonId buttonId)
	{
		Debug.Log("[Analytics] button click " + buttonId);
	}
}
