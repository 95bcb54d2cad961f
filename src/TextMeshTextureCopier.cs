/*
 * Copies the TextMesh font texture onto this renderer's material once, at Start.
 */
using UnityEngine;

public class TextMeshTextureCopier : MonoBehaviour {

	TextMesh textMesh;

	void Start ()
	{
		textMesh = transform.GetComponent<TextMesh>();
		renderer.material.mainTexture = textMesh.font.material.mainTexture;
	}
}
