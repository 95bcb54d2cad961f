/*
 * Relays Kill, StartMoving and SetCommand with its name argument to the assigned MagicProjectile.
 */
using UnityEngine;

public class MagicProjectileAnimFrameChangedEvent : MonoBehaviour {
	public MagicProjectile magicProjectile;

	private void Kill() {
		magicProjectile.Kill();
	}

	private void StartMoving() {
		magicProjectile.StartMoving();
	}

	private void SetCommand(string name) {
		magicProjectile.SetCommand(name);
	}
}
