/*
 * Maps the assigned effect prefabs by name in Awake, where a duplicate name makes Add throw;
 * AttachThisEffect asks EffectPool to spawn a mapped prefab at this object's position plus
 * offsetPosition, ignoring unknown names.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExtraEffectAttacher : MonoBehaviour {
	public GameObject[] extraEffectPrefabs;
	private Dictionary<string, GameObject> extraEffectHash;
	public Vector3 offsetPosition = new Vector3();

	private void Awake(){
		extraEffectHash = new Dictionary<string, GameObject>();
		foreach (GameObject eachEffect in extraEffectPrefabs) {
			extraEffectHash.Add (eachEffect.name, eachEffect);
		}
	}

	public void AttachThisEffect(string effect_prefab_name){
		if (extraEffectHash.ContainsKey(effect_prefab_name)) {
			EffectPool.GetInstance().CreateEffect(extraEffectHash[effect_prefab_name]
				, transform.position + offsetPosition
				, transform.rotation
				, Vector3.one);
		}
	}
}
