// Stand-in for the NGUI 2.x bitmap font: measures text with every character one unit wide and every
// line one unit high (the label's scale makes it pixels).
using System.Linq;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { Uncolored }

	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		string[] lines = text.Split('\n');
		return new Vector2(lines.Max(l => l.Length), lines.Length);
	}
}
