// Stand-in for the NGUI 2.x widget base of labels, sprites and textures: colour and alpha, the cached
// transform; a widget's size is its local scale, as in NGUI 2.x.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = new Color(1f, 1f, 1f, 1f);

	public Color color { get { return mColor; } set { mColor = value; } }

	public float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public Transform cachedTransform { get { return transform; } }

	/// <summary>Sizes the widget to its content's pixel size; widgets without a known size keep theirs.</summary>
	public virtual void MakePixelPerfect() { }
}
