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
	/// <summary>Set by the CellMap when it takes the projectile: its Start runs again on its first frame.</summary>
	public bool needStart;

	protected virtual void Start() {}

	public virtual void update() {}

	public virtual void HitTarget(object obj) {}

	/// <summary>The box the CellMap looks for targets in.</summary>
	public virtual AABB GetAABB() { return movement.GetAABB(); }

	/// <summary>Whether a monster met in the box is hit: its box overlaps the projectile's on its layer.</summary>
	public virtual bool CanHit(MonsterMovement monster)
	{
		AABB box = GetAABB();
		return monster.GetAABB().Intersect(box.min, box.max) && monster.layer == movement.layer;
	}
}

/// <summary>
/// A skill's shot, run by its clip events (StartMoving, SetCommand, Kill): it hits monsters for the
/// player's skill; it ends when killed, on a hit or touch, or after maxLife.
/// </summary>
public class MagicProjectile : Projectile
{
	public Player player;
	public ActiveSkill activeSkill;
	public UserDeck weaponData;
	public int facing;
	protected bool hasHitPlayer;
	protected Transform root;

	protected override void Start()
	{
		root = transform.GetChild(0);
		hasHitPlayer = false;
	}

	public override void update()
	{
		life += Time.deltaTime;
		if (life > maxLife) {
			hasHit = true;
		}
		hasHit |= hasTouch;
	}

	public void Kill()
	{
		movement.isAlive = false;
	}

	public void StartMoving()
	{
		movement.isActive = true;
	}

	/// <summary>Sends the command to the projectile's animator as a trigger.</summary>
	public void SetCommand(string name)
	{
		GetComponentInChildren<Animator>().SetTrigger(name);
	}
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
