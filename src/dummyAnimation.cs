using UnityEngine;

public class dummyAnimation : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Empty methods, so calling any of these names does nothing.
	/// </summary>
	void StartEffect(){}
	void StartHit(){}
	void EndHit(){}
	void AnimeCancel(){}
	void EndEffect(){}
}
