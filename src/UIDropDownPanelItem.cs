/*
 * Holds a drop-down entry's key, value and format, and on Start shows the key on its first child's
 * label, via Format as {0} when set.
 */
using UnityEngine;

public class UIDropDownPanelItem : MonoBehaviour {
	public string Key;
	public object Value;
	public string Format;
	public UILabel Label;

	public UIDropDownPanelItem (){}

	public UIDropDownPanelItem (string key, object value)
	{
		this.Key = key;
		this.Value = value;
	}

	// Use this for initialization
	void Start () {
		Label = this.transform.GetChild(0).GetComponent<UILabel>();
		if (!string.IsNullOrEmpty(Format))
		{
			Label.text = string.Format(Format, Key);
		}
		else
		{
			Label.text = Key.ToString();
		}
	}

	// Update is called once per frame
	void Update () {
	}
}
