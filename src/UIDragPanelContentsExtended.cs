using UnityEngine;

/// <summary>Put on the contents of a dragged panel: their presses and drags move the panel.</summary>
public class UIDragPanelContentsExtended : MonoBehaviour
{
	public UIDraggablePanelExtended draggablePanel;

	void OnPress(bool pressed)
	{
		if (enabled && draggablePanel != null) draggablePanel.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggablePanel != null) draggablePanel.Drag(delta);
	}
}
