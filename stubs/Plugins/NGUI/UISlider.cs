// Stand-in for the NGUI 2.x slider: a value of 0..1 that drags move by delta.x / fullSize.x; each change
// of the value sends functionName(value) to eventReceiver.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public Vector2 fullSize;

	[SerializeField] float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			value = System.Math.Max(0f, System.Math.Min(1f, value));
			if (value == rawValue) return;
			rawValue = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, rawValue, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (fullSize.x > 0f) sliderValue = rawValue + delta.x / fullSize.x;
	}
}
