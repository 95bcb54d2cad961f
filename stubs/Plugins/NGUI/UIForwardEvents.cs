// Stand-in for the NGUI 2.x event forwarder: sends the input messages it is set to forward on to target.
using UnityEngine;

public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onPress;
	public bool onClick;
	public bool onDrag;

	void OnPress(bool pressed) { if (onPress && target != null) target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver); }

	void OnClick() { if (onClick && target != null) target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver); }

	void OnDrag(Vector2 delta) { if (onDrag && target != null) target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver); }
}
