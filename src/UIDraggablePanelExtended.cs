using UnityEngine;

/// <summary>
/// A clipped panel whose contents are dragged: a drag moves the panel and shifts its clip range the
/// other way, so the contents scroll under a fixed window. Subclasses hear of every move
/// (PanelDidMoveRelative) and of the end of a drag (onDragFinished).
/// </summary>
public class UIDraggablePanelExtended : MonoBehaviour
{
	public delegate void OnDragFinished();

	/// <summary>Scales each drag per axis: (0, 1, 0) drags vertically only.</summary>
	public Vector3 scale = Vector3.one;
	public float momentumAmount = 35f;
	public OnDragFinished onDragFinished;

	protected bool mPressed;
	protected Vector3 mMomentum = Vector3.zero;
	UIPanel mPanel;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }

	void Awake()
	{
		mPanel = GetComponent<UIPanel>();
		onAwakeFinish();
	}

	public virtual void onAwakeFinish() { }

	public virtual void PanelDidMoveRelative(Vector3 relative) { }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
		PanelDidMoveRelative(relative);
	}

	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		mPressed = pressed;
		if (pressed)
		{
			mMomentum = Vector3.zero;
			SpringPanelExtended spring = GetComponent<SpringPanelExtended>();
			if (spring != null) spring.enabled = false;
		}
		else if (onDragFinished != null)
		{
			onDragFinished();
		}
	}

	/// <summary>Moves by the scaled delta; the momentum follows it in world units, as the toolkit's panel keeps it.</summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		Vector3 offset = Vector3.Scale(delta, scale);
		MoveRelative(offset);
		offset = transform.TransformPoint(offset) - transform.TransformPoint(Vector3.zero);
		Vector3 target = mMomentum + offset * (0.01f * momentumAmount);
		mMomentum = mMomentum + (target - mMomentum) * 0.67f;
	}
}
