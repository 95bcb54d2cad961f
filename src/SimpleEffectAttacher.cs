/*
 * Asks EffectPool to spawn the named effect at this object's position plus offsetPosition, using
 * its rotation.
 */
using UnityEngine;

public class SimpleEffectAttacher : MonoBehaviour {
	public Vector3 offsetPosition = new Vector3();

	public void AttachThisEffect(string effect_prefab_name){
		EffectPool.GetInstance().CreateEffect(effect_prefab_name
			, transform.position + offsetPosition
			, transform.rotation, Vector3.one, true);
	}
}
