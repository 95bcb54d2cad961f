// Stand-in for the NGUI 2.x spring that moves a draggable panel to a local position, a step each frame
// (through the panel's MoveRelative, so its clip range follows), calling onUpdated, then calls onFinished.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target;
	public float strength = 10f;
	public OnFinished onFinished;
	public OnFinished onUpdated;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.onUpdated = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		Vector3 before = transform.localPosition;
		float t = Mathf.Clamp01(strength * Time.deltaTime);
		Vector3 after = before + (target - before) * t;
		bool finished = (target - after).magnitude < 0.01f;
		if (finished) { after = target; enabled = false; }
		UIDraggablePanel panel = GetComponent<UIDraggablePanel>();
		if (panel != null) panel.MoveRelative(after - before); else transform.localPosition = after;
		if (onUpdated != null) onUpdated();
		if (finished && onFinished != null) onFinished();
	}
}
