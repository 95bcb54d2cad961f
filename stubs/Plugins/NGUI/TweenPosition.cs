// Stand-in for the NGUI 2.x position tween: moves the local position from "from" to "to" over the
// duration, then sends callWhenFinished to eventReceiver.
using UnityEngine;

public class TweenPosition : MonoBehaviour
{
	public Vector3 from;
	public Vector3 to;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	float mElapsed;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = go.GetComponent<TweenPosition>();
		if (tween == null) tween = go.AddComponent<TweenPosition>();
		tween.from = go.transform.localPosition;
		tween.to = pos;
		tween.duration = duration;
		tween.mElapsed = 0f;
		tween.eventReceiver = null;
		tween.callWhenFinished = null;
		tween.enabled = true;
		return tween;
	}

	void Update()
	{
		mElapsed += Time.deltaTime;
		float t = duration > 0f && mElapsed < duration ? mElapsed / duration : 1f;
		transform.localPosition = from + (to - from) * t;
		if (t < 1f) return;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}
}
