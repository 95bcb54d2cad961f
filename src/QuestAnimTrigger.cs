using System;
using UnityEngine;

/// <summary>
/// Sits on an animated object: the clip's last event (OnAnimationEnd) calls endAnimationCallback.
/// </summary>
public class QuestAnimTrigger : MonoBehaviour
{
	public GameObject target;
	public Action endAnimationCallback;

	void OnAnimationEnd()
	{
		if (endAnimationCallback != null)
			endAnimationCallback();
	}
}
