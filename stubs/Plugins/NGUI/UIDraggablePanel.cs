// Stand-in for the NGUI 2.x draggable panel: drags move it (along the axes its scale admits) under a
// view that stays put; releasing a drag calls onDragFinished and, with restrictWithinPanel, brings the
// contents' bounds back inside the panel's clip range (RestrictWithinBounds: a spring, or at once).
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();
	public enum DragEffect { None, Momentum, MomentumAndSpring }

	public Vector3 scale = Vector3.one;
	public OnDragFinished onDragFinished;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	Vector3 mViewCenter;
	bool mPressed;
	protected UIPanel mPanel;
	protected Transform mTrans;
	protected Vector3 mMomentum = Vector3.zero;
	protected float mScroll;

	void Awake()
	{
		mViewCenter = transform.localPosition;
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
	}

	/// <summary>The centre of the view, in world space.</summary>
	public Vector3 viewCenter { get { return transform.parent != null ? transform.parent.TransformPoint(mViewCenter) : mViewCenter; } }

	/// <summary>The box of the widgets under the panel, in the panel's space (a widget's size is its scale).</summary>
	public Bounds bounds
	{
		get {
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Vector3 first = transform.InverseTransformPoint(widgets[0].transform.position);
			Bounds b = new Bounds(first, Vector3.zero);
			foreach (UIWidget w in widgets)
			{
				Vector3 c = transform.InverseTransformPoint(w.transform.position), half = w.transform.localScale * 0.5f;
				b.Encapsulate(c - half);
				b.Encapsulate(c + half);
			}
			return b;
		}
	}

	public void Press(bool pressed)
	{
		mPressed = pressed;
		if (pressed) return;
		if (restrictWithinPanel && mPanel != null) RestrictWithinBounds(false);
		if (onDragFinished != null) onDragFinished();
	}

	public void Drag(Vector2 delta)
	{
		if (!mPressed) return;
		MoveRelative(Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale));
	}

	/// <summary>Moves the panel's contents by the offset (local units); the clip range moves the other way.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
		if (mPanel == null) return;
		Vector4 cr = mPanel.clipRange;
		mPanel.clipRange = new Vector4(cr.x - relative.x, cr.y - relative.y, cr.z, cr.w);
	}

	/// <summary>Brings the bounds back inside the clip range; true when they were outside.</summary>
	public virtual bool RestrictWithinBounds(bool instant)
	{
		Vector3 offset = mPanel.CalculateConstrainOffset(bounds.min, bounds.max);
		if (offset.magnitude <= 0.001f) return false;
		if (!instant && dragEffect == DragEffect.MomentumAndSpring) SpringPanel.Begin(mPanel.gameObject, mTrans.localPosition + offset, 13f);
		else { MoveRelative(offset); mMomentum = Vector3.zero; mScroll = 0f; }
		return true;
	}
}
