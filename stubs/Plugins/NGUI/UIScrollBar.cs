// Stand-in for the NGUI 2.x scroll bar: only its alpha (nothing is drawn).
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}
