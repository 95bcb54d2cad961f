using UnityEngine;

/// <summary>
/// Marker: MakeGUICameraOnTop leaves cameras with this component out of its depth calculation.
/// </summary>
public class IgnoreCameraDepth : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
