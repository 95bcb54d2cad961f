// Stand-in for the NGUI 2.x panel: nothing is drawn, so a refresh has nothing to rebuild; the clip
// range (centre x, y, width, height), softness and alpha are kept for the code that reads them.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
	public Vector2 clipSoftness;
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

	public void Refresh() { }

	[SerializeField] float mAlpha = 1f;

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	/// <summary>The offset that moves a box (min, max, panel space) inside the clip range; 0 on an axis it is larger than.</summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector2 half = new Vector2(clipRange.z * 0.5f, clipRange.w * 0.5f);
		return new Vector3(Constrain(min.x, max.x, clipRange.x - half.x, clipRange.x + half.x),
			Constrain(min.y, max.y, clipRange.y - half.y, clipRange.y + half.y), 0f);
	}

	static float Constrain(float min, float max, float viewMin, float viewMax)
	{
		if (max - min > viewMax - viewMin) return min > viewMin ? viewMin - min : max < viewMax ? viewMax - max : 0f;
		return min < viewMin ? viewMin - min : max > viewMax ? viewMax - max : 0f;
	}
}
