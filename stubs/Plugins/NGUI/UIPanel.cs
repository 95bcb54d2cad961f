// Stand-in for the NGUI 2.x panel: nothing is drawn, so a refresh has nothing to rebuild.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public void Refresh() { }
}
