// Stand-in for the NGUI 2.x draggable panel: drags move it (along the axes its scale admits) under a
// view that stays put; releasing a drag calls onDragFinished and, with restrictWithinPanel, brings the
// contents' bounds back inside the panel's clip range (RestrictWithinBounds: a spring, or at once).
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();
	public enum DragEffect { MomentumAndSpring }

	public Vector3 scale = Vector3.one;
	public OnDragFinished onDragFinished;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool restrictWithinPanel = true;
	Vector3 mViewCenter;
	protected bool mPressed;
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
		mDragID = pressed ? 0 : -10;
		if (pressed) { mMomentum = Vector3.zero; mScroll = 0f; mShouldMove = true; DisableSpring(); return; }
		if (restrictWithinPanel && mPanel != null) RestrictWithinBounds(false);
		if (onDragFinished != null) onDragFinished();
	}

	public void Drag(Vector2 delta)
	{
		if (!mPressed) return;
		mDragDelta = delta;
		Drag();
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

	public enum ShowCondition { Always, OnlyIfNeeded, WhenDragging }

	// Momentum is kept in the toolkit's world units, as under a UIRoot of the default height: 2 over 640 pixels.
	const float WorldPerPixel = 2f / 640f;
	public float momentumAmount = 35f;
	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public bool repositionClipping;
	public Vector2 relativePositionOnReset = Vector2.zero;
	protected bool mShouldMove;
	protected int mDragID = -10;
	protected bool mCalculatedBounds;
	Vector2 mDragDelta;

	public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; mShouldMove = true; } }
	public bool shouldMoveHorizontally { get { return mPanel != null && bounds.size.x > mPanel.clipRange.z; } }
	public bool shouldMoveVertically { get { return mPanel != null && bounds.size.y > mPanel.clipRange.w; } }

	/// <summary>Moves by the last drag's delta (along the axes scale admits) and adds to the momentum.</summary>
	public virtual void Drag()
	{
		Vector3 offset = Vector3.Scale(new Vector3(mDragDelta.x, mDragDelta.y, 0f), scale);
		mMomentum = mMomentum + offset * (WorldPerPixel * 0.01f * momentumAmount * 0.67f);
		MoveRelative(offset);
	}

	/// <summary>Stops a spring that moves the panel.</summary>
	public virtual void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	/// <summary>Moves the panel by an offset in world units (momentum's units).</summary>
	public void MoveAbsolute(Vector3 absolute)
	{
		MoveRelative(absolute * (1f / WorldPerPixel));
	}

	/// <summary>Shows the part of the bounds at x, y (0..1, from the left and the top) in the clip range.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 cr = mPanel.clipRange;
		float ox = Mathf.Lerp(b.min.x + cr.z * 0.5f, b.max.x - cr.z * 0.5f, x);
		float oy = Mathf.Lerp(b.max.y - cr.w * 0.5f, b.min.y + cr.w * 0.5f, y);
		MoveRelative(new Vector3(scale.x != 0f ? cr.x - ox : 0f, scale.y != 0f ? cr.y - oy : 0f));
		mCalculatedBounds = true;
	}

	/// <summary>The frame's time step (nothing scales time in the stand-in).</summary>
	protected float UpdateRealTimeDelta() { return Time.deltaTime; }
}
