// Stand-in for the NGUI 2.x panel: nothing is drawn, so a refresh has nothing to rebuild; the clip
// range (centre x, y, width, height) and softness are kept for the code that reads them.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
	public Vector2 clipSoftness;

	public void Refresh() { }
}
