using UnityEngine;

/// <summary>
/// Layout helpers for NGUI widgets, whose size is their local scale.
/// </summary>
public static class GUIHelper
{
	public static void MakeWidgetFitFrame(UIWidget widget, UIWidget frame)
	{
		MakeWidgetFitFrame(widget, frame, 1f);
	}

	public static void MakeWidgetFitFrame(UIWidget widget, UIWidget frame, float scale)
	{
		Vector3 frameSize = frame.cachedTransform.localScale;
		MakeWidgetFitFrame(widget, new Vector2(frameSize.x, frameSize.y), scale);
	}

	/// <summary>Scales the widget, keeping its aspect, to fit inside the frame's size times scale.</summary>
	public static void MakeWidgetFitFrame(UIWidget widget, Vector2 frame, float scale)
	{
		Vector3 size = widget.cachedTransform.localScale;
		if (size.x <= 0f || size.y <= 0f) { return; }
		float fit = Mathf.Min(frame.x / size.x, frame.y / size.y) * scale;
		widget.cachedTransform.localScale = new Vector3(size.x * fit, size.y * fit, size.z);
	}

	/// <summary>Places the object at x, y in its parent, keeping its z.</summary>
	public static void SetXYPosition(GameObject go, float x, float y)
	{
		Vector3 pos = go.transform.localPosition;
		go.transform.localPosition = new Vector3(x, y, pos.z);
	}

	public static void SetScale(GameObject go, Vector3 scale)
	{
		go.transform.localScale = scale;
	}

	/// <summary>The text naming a gear sort order ("GEAR_SORT_COST_TXT", ...).</summary>
	public static string GetTextForSortType(SortGearType type)
	{
		return Localization.instance.Get("GEAR_" + type + "_TXT");
	}
}
