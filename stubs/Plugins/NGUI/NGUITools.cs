// Stand-in for the NGUI 2.x helper functions the game calls.
using UnityEngine;

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }

	public static GameObject AddChild(GameObject parent) { return AddChild(parent, null); }

	/// <summary>A copy of prefab (or a new object) under parent, at its origin, unrotated, scale one, on its layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform) SetLayer(child.gameObject, layer);
	}

	/// <summary>The object's box collider, added if it has none.</summary>
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		BoxCollider box = go.GetComponent<BoxCollider>();
		return box != null ? box : go.AddComponent<BoxCollider>();
	}
}
