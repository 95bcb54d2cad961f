using UnityEngine;

public static class GameObjectUtils
{
	/// <summary>The first child of that name, depth first through the descendants when recursive; null when none.</summary>
	public static Transform FindChildByName(Transform parent, string name, bool recursive)
	{
		foreach (Transform child in parent) {
			if (child.name == name) { return child; }
			Transform found = recursive ? FindChildByName(child, name, true) : null;
			if (found != null) { return found; }
		}
		return null;
	}
}
