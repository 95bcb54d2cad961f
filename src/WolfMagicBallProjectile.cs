/*
 * Magic ball that stops moving once it is touched or outlives maxLife, and hits the player through
 * its wolf.
 */
using UnityEngine;

public class WolfMagicBallProjectile : Projectile {
	public MonsterAttackMove attackMove;
	public Wolf wolf;
	public int facing;

	public override void update() {
		life += Time.deltaTime;
		if (life > maxLife) {
			hasHit = true;
		}
		hasHit |= hasTouch;
		if (hasHit) {
			movement.isAlive = false;
		}
	}

	public override void HitTarget(object obj) {
		Player player = obj as Player;
		// facing becomes the X of the hit direction, with Y zero.
		wolf.HitPlayer(attackMove, player, new Vector2(facing, 0));
	}
}
