// Stand-in for the NGUI 2.x spring that moves a draggable panel: only its finished callback type.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();
}
