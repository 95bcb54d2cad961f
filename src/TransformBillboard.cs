using UnityEngine;

/// <summary>Keeps its object over transformBillBoard (x and y; its own depth) each frame.</summary>
public class TransformBillboard : MonoBehaviour
{
	public Transform transformBillBoard;

	void LateUpdate()
	{
		if (transformBillBoard != null) {
			Vector3 p = transformBillBoard.position;
			transform.position = new Vector3(p.x, p.y, transform.position.z);
		}
	}
}
