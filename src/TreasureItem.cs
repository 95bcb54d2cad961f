/*
 * Collectable item that spins about its Y axis at 60 degrees per second.
 */
using UnityEngine;

public class TreasureItem : CollectableTriggerObject {
	private void Update() {
		transform.Rotate(0, Time.deltaTime * 60, 0);
	}
}
