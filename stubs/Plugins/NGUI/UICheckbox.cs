// Stand-in for the NGUI 2.x checkbox: holds its checked state; a click toggles it while it is enabled
// (its collider on); each change calls onStateChange. startsChecked is the state it starts with.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	[SerializeField] bool mChecked;
	public bool startsChecked;
	public OnStateChange onStateChange;

	void Awake() { if (startsChecked) mChecked = true; }

	public bool isChecked
	{
		get { return mChecked; }
		set {
			if (mChecked == value) return;
			mChecked = value;
			if (onStateChange != null) onStateChange(value);
		}
	}

	public bool isEnabled
	{
		get { Collider c = GetComponent<Collider>(); return c == null || c.enabled; }
		set { Collider c = GetComponent<Collider>(); if (c != null) c.enabled = value; }
	}

	void OnClick() { if (enabled && isEnabled) isChecked = !isChecked; }
}
