/*
 * Collectable gear drop that spins about its Y axis at 60 degrees per second.
 */
using UnityEngine;

public class GearDropController : CollectableTriggerObject {
	private GearData gearData;

	public SpriteRenderer weaponRenderer;
	public SpriteRenderer shieldRenderer;
	public SpriteRenderer assessoryRenderer;

	private void Update() {
		transform.Rotate(0, Time.deltaTime * 60, 0);
	}
}
