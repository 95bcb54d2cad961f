// Stand-in for the NGUI 2.x button: enabled while its collider is; ButtonId names a button for the
// game's click logging; its widget takes the disabled colour while it is off.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public enum ButtonId
	{
		None = 0,
		HudBack,
		HudHome,
	}

	public Color disabledColor = Color.grey;

	public bool isEnabled
	{
		get { Collider c = GetComponent<Collider>(); return c != null && c.enabled; }
		set { Collider c = GetComponent<Collider>(); if (c != null) c.enabled = value; }
	}

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		UIWidget widget = gameObject.GetComponentInChildren<UIWidget>(true);
		if (widget != null) widget.color = shouldBeEnabled ? Color.white : disabledColor;
	}
}
