// Stand-in for the NGUI 2.x sprite widget: holds the name of the sprite it displays.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName = "";

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}
