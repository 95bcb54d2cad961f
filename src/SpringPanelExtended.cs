using UnityEngine;

/// <summary>
/// Springs a dragged panel to a local position, a step each frame through the panel's MoveRelative,
/// then calls onFinished once.
/// </summary>
public class SpringPanelExtended : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	public static SpringPanelExtended Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanelExtended sp = go.GetComponent<SpringPanelExtended>();
		if (sp == null) sp = go.AddComponent<SpringPanelExtended>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		UIDraggablePanelExtended draggable = GetComponent<UIDraggablePanelExtended>();
		Vector3 before = transform.localPosition;
		// The toolkit's spring: a 0.1% x strength step toward the target per millisecond.
		int ms = (int)System.Math.Round(System.Math.Min(Time.deltaTime, 1f) * 1000f);
		float t = 1f - (float)System.Math.Pow(1f - 0.001f * strength, ms);
		Vector3 after = before + (target - before) * t;
		bool finished = (target - after).magnitude < 0.01f;
		if (finished)
		{
			after = target;
			enabled = false;
		}
		draggable.MoveRelative(after - before);
		if (finished && onFinished != null) onFinished();
	}
}
