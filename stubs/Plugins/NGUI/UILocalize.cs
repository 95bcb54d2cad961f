// Stand-in for the NGUI 2.x localize component: puts its key's text into the label (or the sprite
// name) on its object at start and on each OnLocalize.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	void Start() { OnLocalize(Localization.instance); }

	void OnLocalize(Localization loc)
	{
		string value = loc.Get(key);
		UILabel label = GetComponent<UILabel>();
		if (label != null) label.text = value;
		else
		{
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null) sprite.spriteName = value;
		}
	}
}
