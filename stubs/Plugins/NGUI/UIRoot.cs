// Stand-in for the NGUI 2.x root of a UI hierarchy (no screen scaling: nothing is drawn).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int activeHeight = 640;
}
