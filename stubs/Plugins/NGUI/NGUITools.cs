// Stand-in for the NGUI 2.x helper functions the game calls.
using UnityEngine;

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }
}
