// Stand-in for the NGUI 2.x event camera: which layers receive touches. The Player delivers a touch to
// an object only if an active UICamera's camera draws its layer and eventReceiverMask admits it.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public LayerMask eventReceiverMask = -1;
}
