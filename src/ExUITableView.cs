using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's table layout: on its next update after repositionNow is set, lays its active children
/// out in rows of columns about center, each cell the size of its largest widget (NGUI 2.x keeps a
/// widget's size in its scale) plus padding.
/// </summary>
public class ExUITableView : MonoBehaviour
{
	public int columns = 1;
	public Vector2 padding;
	public Vector2 center;
	public bool repositionNow;

	void Update()
	{
		if (!repositionNow) { return; }
		repositionNow = false;
		Reposition();
	}

	void Reposition()
	{
		List<Transform> cells = new List<Transform>();
		Vector2 size = Vector2.zero;
		foreach (Transform child in transform)
		{
			if (!NGUITools.GetActive(child.gameObject)) { continue; }
			cells.Add(child);
			foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
			{
				size = new Vector2(Mathf.Max(size.x, w.transform.localScale.x), Mathf.Max(size.y, w.transform.localScale.y));
			}
		}
		if (cells.Count == 0 || columns <= 0) { return; }
		int cols = Mathf.Min(columns, cells.Count), rows = (cells.Count + columns - 1) / columns;
		for (int i = 0; i < cells.Count; i++)
		{
			float x = (i % columns - (cols - 1) * 0.5f) * (size.x + padding.x);
			float y = ((rows - 1) * 0.5f - i / columns) * (size.y + padding.y);
			cells[i].localPosition = new Vector3(center.x + x, center.y + y, cells[i].localPosition.z);
		}
	}
}
