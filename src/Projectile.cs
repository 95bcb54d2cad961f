using UnityEngine;

/// <summary>
/// The logic of a projectile effect, run by the CellMap (AddProjectile) each frame: what it hits
/// (targetCategory: 2 the player, 4 monsters), whether it touched something or hit, its life.
/// </summary>
public class Projectile : MonoBehaviour
{
	public float speed = 5f;
	public float maxLife = 3f;
	public float life;
	public bool hasHit;
	public bool hasTouch;
	public int targetCategory;
	public ProjectileMovement movement;

	public virtual void update() {}

	public virtual void HitTarget(object obj) {}
}

/// <summary>A monster's shot: it ends on touch or after maxLife, and hits the player with the monster's move along its facing.</summary>
public class MonsterMagicBallProjectile : Projectile
{
	public Monster monster;
	public MonsterAttackMove attackMove;
	public int facing;

	public override void update()
	{
		life += Time.deltaTime;
		if (life > maxLife) {
			hasHit = true;
		}
		hasHit |= hasTouch;
		if (hasHit) {
			movement.isAlive = false;
		}
	}

	public override void HitTarget(object obj)
	{
		monster.HitPlayer(attackMove, obj as Player, new Vector2(facing, 0));
	}
}
