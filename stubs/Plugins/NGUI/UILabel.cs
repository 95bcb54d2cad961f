// Stand-in for the NGUI 2.x label widget: holds the text it displays (and its colour, as a widget).
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public UIFont font;

	/// <summary>The width the text wraps at (0: no wrapping).</summary>
	public int lineWidth;

	public UIFont.SymbolStyle symbolStyle = UIFont.SymbolStyle.Uncolored;
}
