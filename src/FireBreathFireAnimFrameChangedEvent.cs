/*
 * Relays Kill, BeginHit and EndHit to the assigned FireBreathFire, one call each.
 */
using UnityEngine;

public class FireBreathFireAnimFrameChangedEvent : MonoBehaviour {
	public FireBreathFire fireBreathFire;

	private void Kill() {
        fireBreathFire.Kill();
    }

	private void BeginHit() {
		fireBreathFire.BeginHit();
	}

	private void EndHit() {
		fireBreathFire.EndHit();
	}
}
