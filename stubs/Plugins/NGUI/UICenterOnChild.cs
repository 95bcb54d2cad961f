// Stand-in for the NGUI 2.x centring of a draggable panel's child: when a drag ends it moves the
// panel so that the child nearest the view's centre sits there, records it and calls onFinished.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public SpringPanel.OnFinished onFinished;
	UIDraggablePanel mDrag;
	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable() { Recenter(); }

	void OnDragFinished() { if (enabled) Recenter(); }

	public void Recenter()
	{
		if (mDrag == null)
		{
			mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			if (mDrag == null) { enabled = false; return; }
			mDrag.onDragFinished = OnDragFinished;
		}
		Vector3 center = mDrag.viewCenter;
		float min = float.MaxValue;
		Transform closest = null;
		foreach (Transform child in transform)
		{
			if (!NGUITools.GetActive(child.gameObject)) continue;
			float distance = (child.position - center).magnitude;
			if (distance < min) { min = distance; closest = child; }
		}
		if (closest == null) return;
		mCenteredObject = closest.gameObject;
		Transform panel = mDrag.transform;
		Vector3 offset = panel.parent != null ? panel.parent.InverseTransformPoint(center) - panel.parent.InverseTransformPoint(closest.position) : center - closest.position;
		mDrag.MoveRelative(Vector3.Scale(offset, mDrag.scale));
		if (onFinished != null) onFinished();
	}
}
