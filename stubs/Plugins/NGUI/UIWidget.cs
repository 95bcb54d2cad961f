// Stand-in for the NGUI 2.x widget, the base of labels, sprites and textures: its colour and, as in
// NGUI 2.x, its size in pixels is its transform's local scale.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = Color.white;
	Transform mTrans;

	public Color color { get { return mColor; } set { mColor = value; } }

	public float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	/// <summary>Rounds the position and the size to whole pixels.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
		Vector3 scale = cachedTransform.localScale;
		cachedTransform.localScale = new Vector3(Mathf.Round(scale.x), Mathf.Round(scale.y), scale.z);
	}
}
