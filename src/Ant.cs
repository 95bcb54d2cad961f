/*
 * Spawns the ant's arrow projectiles: Awake maps the effect keys "arrow" and "charged_arrow" to
 * handlers that differ only in the pooled prefab name. Both handlers go through SpawnArrow, which
 * places, orients, dresses and launches the projectile for this monster.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ant : Monster {
	protected override void Awake() {
		base.Awake();

		spawnEffectFunctions = new Dictionary<string, SpawnEffectDelegate>();
		spawnEffectFunctions["arrow"] = SpawnNormalArrow;
		spawnEffectFunctions["charged_arrow"] = SpawnChargedArrow;
	}

	private void SpawnNormalArrow(string[] parameters) {
		SpawnArrow("ant_arrow");
	}

	private void SpawnChargedArrow(string[] parameters) {
		SpawnArrow("ant_charged_arrow");
	}

	private void SpawnArrow(string prefabName) {
		CellMap map = CellMap.GetInstance();
		Transform pivot = weaponSprite.transform;

		// Position the pivot above the GUI layer, also push forward (closer to camera).
		Vector3 pivotPos = pivot.position;
		pivotPos += map.GetCamDir() * movement.displayDepthDiff;
		GameObject effect = EffectPool.GetInstance().CreateEffect(prefabName, pivotPos, Quaternion.identity);
		// With m_facing -1 the scale stays (1,1,1); any other facing mirrors the arrow on x.
		effect.transform.localScale = (m_facing == -1) ? Vector3.one : new Vector3(-1, 1, 1);

		ProjectileMovement move = map.AddProjectile(effect);
		MonsterMagicBallProjectile arrow = move.logicObject as MonsterMagicBallProjectile;
		// The first child's sprite is replaced with the weapon sprite, so the flying arrow looks
		// like the monster's weapon.
		effect.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = weaponSprite.sprite;
		arrow.monster = this;
		arrow.attackMove = m_move;
		arrow.facing = m_facing;
		arrow.targetCategory = 2;
		// The velocity is horizontal only: for example, facing -1 and speed 5 give (-5, 0).
		move.SetMove(m_facing * arrow.speed, 0);
	}
}
