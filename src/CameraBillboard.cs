using UnityEngine;

/// <summary>Turns its object to the camera's rotation each frame (the battle camera, set by the effect that carries it).</summary>
public class CameraBillboard : MonoBehaviour
{
	public GameObject camera;

	void LateUpdate()
	{
		if (camera != null) {
			transform.rotation = camera.transform.rotation;
		}
	}
}
