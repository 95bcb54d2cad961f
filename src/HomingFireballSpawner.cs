/*
 * Spawns homing fireball projectiles from a set of nodes and hands them the player's hit data.
 * Each SpawnFireball call creates one fireball at nodes[index] and registers it with CellMap as a
 * projectile. update() returns the spawner to the effect pool once Kill has been called.
 */
using UnityEngine;

public class HomingFireballSpawner : MonoBehaviour, ICellMapUpdatable {
	public Transform[] nodes;
	private Animator animator;
	public string fireballPrefabName;
	public Player player;
	public int facing;
	public UserDeck weaponData;
	public ActiveSkill activeSkill;

	private CellMap map;
	private bool needKill;
	private Transform body;

	// Use this for initialization
	void Start () {
		animator = gameObject.GetComponent<Animator>();
		body = transform.GetChild(0);
		needKill = false;
		map = CellMap.GetInstance();
		map.AddUpdatable(this);
	}

	public void Pause () {
		animator.speed = 0;
	}

	public void Resume () {
		animator.speed = 1;
	}

	public void Kill () {
		needKill = true;
	}

	public void SpawnFireball (int index) {
		Transform node = nodes[index];
		Vector3 startPosition = node.position;
		// Shifts the spawn point along the camera direction by the body child's local z.
		startPosition += map.GetCamDir() * body.localPosition.z;

		GameObject instance = EffectPool.GetInstance().CreateEffect(fireballPrefabName, startPosition, Quaternion.identity);

		ProjectileMovement projectile = CellMap.GetInstance().AddProjectile(instance);
		HomingFireballProjectile fireball = projectile.logicObject as HomingFireballProjectile;

		fireball.player = player;
		fireball.activeSkill = activeSkill;
		fireball.weaponData = weaponData;
		fireball.facing = facing;
		fireball.targetCategory = 4;

		// The direction is the node's local right axis mapped to 2D and normalized. It is mirrored
		// for a spawner facing left and mirrored again for a flipped map, so the two together
		// cancel out.
		Vector3 endPosition = startPosition + node.rotation*Vector3.right;

		Vector2 directionVector = map.GetPosition2D(endPosition) - map.GetPosition2D(startPosition);

		fireball.velocity = directionVector.normalized;
		if (facing < 0) {
			fireball.velocity.x = -fireball.velocity.x;
		}
		if (map.IsFlippedX() == true) {
			fireball.velocity.x = -fireball.velocity.x;
		}
	}

	public bool update () {
		if (needKill) {
			EffectPool.GetInstance().DestroyEffect(gameObject.name, gameObject);
			return false;
		}
		return true;
	}
}
