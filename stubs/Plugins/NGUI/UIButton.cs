// Stand-in for the NGUI 2.x button: enabled while its collider is; ButtonId names a button for the
// game's click logging.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public enum ButtonId
	{
		None = 0,
		HudBack,
		HudHome,
	}

	public bool isEnabled
	{
		get { Collider c = GetComponent<Collider>(); return c != null && c.enabled; }
		set { Collider c = GetComponent<Collider>(); if (c != null) c.enabled = value; }
	}
}
