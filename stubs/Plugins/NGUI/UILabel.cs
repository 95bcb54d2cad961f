// Stand-in for the NGUI 2.x label widget: holds the text it displays.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
}
