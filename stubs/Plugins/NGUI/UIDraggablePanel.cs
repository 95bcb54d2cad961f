// Stand-in for the NGUI 2.x draggable panel: drags move it (along the axes its scale admits) under a
// view that stays put; releasing a drag calls onDragFinished.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	public Vector3 scale = Vector3.one;
	public OnDragFinished onDragFinished;
	Vector3 mViewCenter;
	bool mPressed;

	void Awake() { mViewCenter = transform.localPosition; }

	/// <summary>The centre of the view, in world space.</summary>
	public Vector3 viewCenter { get { return transform.parent != null ? transform.parent.TransformPoint(mViewCenter) : mViewCenter; } }

	public void Press(bool pressed)
	{
		mPressed = pressed;
		if (!pressed && onDragFinished != null) onDragFinished();
	}

	public void Drag(Vector2 delta)
	{
		if (!mPressed) return;
		MoveRelative(Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale));
	}

	/// <summary>Moves the panel's contents by the offset (local units).</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
	}
}
