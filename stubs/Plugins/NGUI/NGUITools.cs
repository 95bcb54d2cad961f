// Stand-in for the NGUI 2.x helper functions the game calls.
using UnityEngine;

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }

	/// <summary>A new object under parent: local position zero, no rotation, scale one, the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent) { return Place(new GameObject(), parent); }

	/// <summary>A copy of prefab under parent, placed as AddChild(parent) places a new object.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab) { return Place(Object.Instantiate(prefab), parent); }

	/// <summary>Puts the object and all its children on the layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform) SetLayer(child.gameObject, layer);
	}

	static GameObject Place(GameObject go, GameObject parent)
	{
		if (go != null && parent != null)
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

	/// <summary>The component of type T on the object or the nearest of its parents.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>The object's box collider, added if it has none.</summary>
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		BoxCollider box = go.GetComponent<BoxCollider>();
		return box != null ? box : go.AddComponent<BoxCollider>();
	}
}
