/*
 * Relays a private, parameterless Kill to the assigned FireBreathBallProjectile.
 */
using UnityEngine;

public class FireBreathBallAnimFrameChangedEvent : MonoBehaviour {
	public FireBreathBallProjectile fireBreathBall;

	private void Kill() {
        fireBreathBall.Kill();
    }
}
