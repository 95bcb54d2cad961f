/*
 * On each enable, writes a random float between jitterMin and jitterMax into the named Animator
 * parameter, if an Animator is attached.
 */
using UnityEngine;

public class AnimationParamJitter : MonoBehaviour {
	// the animator component
	private Animator targetAnimator;
	public float jitterMin;
	public float jitterMax = 1.0f;
	public string parameterName = "jitter";

	void OnEnable() {
		targetAnimator = gameObject.GetComponent<Animator>();
			
		if( targetAnimator!= null ) {
			targetAnimator.SetFloat(parameterName, Random.Range(jitterMin,jitterMax));
		}

	}

}
