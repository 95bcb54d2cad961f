// Stand-in for the NGUI 2.x button scale tween: a press scales the object by "pressed" and a release
// brings it back, while the component is enabled.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	Vector3 mScale;
	bool mStarted;

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (!mStarted) { mStarted = true; mScale = transform.localScale; }
		transform.localScale = isPressed ? Vector3.Scale(mScale, pressed) : mScale;
	}
}
