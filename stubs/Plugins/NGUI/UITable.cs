// Stand-in for the NGUI 2.x table: stacks its active children top-down, each by its height (its
// widgets' size, which NGUI 2.x keeps in their scale) plus padding.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public Vector2 padding;
	public bool repositionNow;
	bool mStarted;
	int mCount;

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	/// <summary>Children destroyed with Destroy go at the end of the frame: a changed count lays the rest out again.</summary>
	void LateUpdate()
	{
		if (!repositionNow && transform.childCount == mCount) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>Lays the children out now; before Start it waits for Start.</summary>
	public void Reposition()
	{
		if (!mStarted) { repositionNow = true; return; }
		mCount = transform.childCount;
		float y = 0f;
		foreach (Transform child in transform)
		{
			if (!NGUITools.GetActive(child.gameObject)) continue;
			child.localPosition = new Vector3(padding.x, -y - padding.y, child.localPosition.z);
			y += Height(child) + padding.y * 2f;
		}
	}

	static float Height(Transform item)
	{
		float height = 0f;
		foreach (Component w in item.GetComponentsInChildren<Component>())
			if (w is UILabel || w is UISprite || w is UITexture) height = Mathf.Max(height, w.transform.localScale.y);
		return height;
	}
}
