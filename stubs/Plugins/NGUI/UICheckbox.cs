// Stand-in for the NGUI 2.x checkbox: holds its checked state.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	[SerializeField] bool mChecked;

	public bool isChecked { get { return mChecked; } set { mChecked = value; } }
}
