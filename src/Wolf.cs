/*
 * Adds a "magicball" handler after Monster's Awake: it creates the projectile effect by the wolf,
 * mirrors it to match the facing, registers it with the cell map, gives it the wolf and its move,
 * and sets its horizontal speed.
 */
using UnityEngine;

/// <summary>A wolf: its clip event "magicball" shoots a WolfMagicBallProjectile along its facing.</summary>
public class Wolf : Monster
{
	public string magicBallPrefabName = "wolf_magicball";

	protected override void Awake()
	{
		base.Awake();
		spawnEffectFunctions["magicball"] = SpawnMagicBall;
	}

	private void SpawnMagicBall(string[] parameters)
	{
		CellMap map = CellMap.GetInstance();
		Vector3 pos = root.TransformPoint(new Vector3(-0.5f, 0.6f, 0)) + map.GetCamDir() * movement.displayDepthDiff;
		GameObject effect = EffectPool.GetInstance().CreateEffect(magicBallPrefabName, pos, Quaternion.identity);
		// A facing of -1 keeps the prefab's scale, and any other facing flips it along x.
		effect.transform.localScale = (m_facing == -1) ? Vector3.one : new Vector3(-1, 1, 1);
		ProjectileMovement move = map.AddProjectile(effect);
		WolfMagicBallProjectile ball = (WolfMagicBallProjectile)move.logicObject;
		ball.wolf = this;
		ball.attackMove = m_move;
		ball.facing = m_facing;
		ball.targetCategory = 2;
		move.SetMove(m_facing * ball.speed, 0);
	}
}
