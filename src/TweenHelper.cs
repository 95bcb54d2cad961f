using UnityEngine;

/// <summary>
/// Plays a screen's show or hide effect on a transform: it slides in from (or out to) above, the
/// left or the right, and eventReceiver gets callWhenFinished when it is done.
/// </summary>
public static class TweenHelper
{
	public const float DURATION = 0.25f;

	public static void Play(Transform target, bool show, EdgeGUINode.TweenEffect effect, GameObject eventReceiver, string callWhenFinished = null)
	{
		Vector3 offset;
		switch (effect) {
			case EdgeGUINode.TweenEffect.FallDown: offset = new Vector3(0, Screen.height, 0); break;
			case EdgeGUINode.TweenEffect.LeftToRight: offset = new Vector3(-Screen.width, 0, 0); break;
			case EdgeGUINode.TweenEffect.RightToLeft: offset = new Vector3(Screen.width, 0, 0); break;
			default: offset = Vector3.zero; break;
		}
		Vector3 home = target.localPosition;
		TweenPosition tween = TweenPosition.Begin(target.gameObject, effect == EdgeGUINode.TweenEffect.None ? 0f : DURATION, show ? home : home + offset);
		tween.from = show ? home + offset : home;
		tween.eventReceiver = eventReceiver;
		tween.callWhenFinished = callWhenFinished;
	}
}
