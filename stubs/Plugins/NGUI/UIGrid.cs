// Stand-in for the NGUI 2.x grid: places its active children in cells, maxPerLine to a row (0: one
// row), offset by childOffset, at its start and on the update after repositionNow is set.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow;
	/// <summary>Added to each cell's position.</summary>
	public Vector3 childOffset = Vector3.zero;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in transform)
		{
			if (!t.gameObject.activeSelf) continue;
			t.localPosition = new Vector3(cellWidth * x + childOffset.x, -cellHeight * y + childOffset.y, t.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}
