/*
 * Relays Kill to the assigned FireBreath, which must be set before the call.
 */
using UnityEngine;

public class FireBreathAnimFrameChangedEvent : MonoBehaviour {
    public FireBreath fireBreath;

    public void Kill() {
        fireBreath.Kill();
    }
}
