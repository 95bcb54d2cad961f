/*
 * Restricts a draggable panel to its content bounds on the vertical axis only, springing or
 * jumping back, and reports whether any correction was needed.
 */
using UnityEngine;

public class UIDraggablePanelExtend2 : UIDraggablePanel {
	public override bool RestrictWithinBounds (bool instant)
	{
		Vector3 offset = mPanel.CalculateConstrainOffset(bounds.min, bounds.max);
		// Zeroing x leaves horizontal overflow uncorrected, so only vertical drift is pulled back.
		offset.x = 0;
		if (offset.magnitude > 0.001f)
		{
			if (!instant && dragEffect == DragEffect.MomentumAndSpring)
			{
				// Spring back into place
				SpringPanel.Begin(mPanel.gameObject, mTrans.localPosition + offset, 13f);
			}
			else
			{
				// Jump back into place
				MoveRelative(offset);
				mMomentum = Vector3.zero;
				mScroll = 0f;
			}
			return true;
		}
		return false;
	}

}
