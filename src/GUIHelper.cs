using UnityEngine;

/// <summary>Layout helpers of the game's screens (NGUI widgets are sized by their local scale).</summary>
public static class GUIHelper
{
	public static void MakeWidgetFitFrame(UIWidget widget, UISprite frame, float ratio)
	{
		Vector3 size = frame.cachedTransform.localScale;
		MakeWidgetFitFrame(widget, new Vector2(size.x, size.y), ratio);
	}

	/// <summary>Scales the widget uniformly so that it fills ratio of the frame on its tighter side.</summary>
	public static void MakeWidgetFitFrame(UIWidget widget, Vector2 frame, float ratio)
	{
		Vector3 size = widget.cachedTransform.localScale;
		if (size.x <= 0f || size.y <= 0f) return;
		float fit = Mathf.Min(frame.x * ratio / size.x, frame.y * ratio / size.y);
		widget.cachedTransform.localScale = new Vector3(size.x * fit, size.y * fit, size.z);
	}
}
