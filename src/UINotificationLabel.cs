using UnityEngine;

/// <summary>A count badge: a label on (or under) its object.</summary>
public class UINotificationLabel : MonoBehaviour
{
	public UILabel label;

	public void SetText(string text)
	{
		if (label == null) label = gameObject.GetComponentInChildren<UILabel>(true);
		label.text = text;
	}
}
