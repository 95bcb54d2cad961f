using UnityEngine;

/// <summary>A harpy: its clip event "feather" shoots featherPrefabName featherAngle degrees below its facing.</summary>
public class Harpy : Monster
{
	protected string featherPrefabName;
	protected float featherAngle;

	protected override void Awake()
	{
		base.Awake();
		featherPrefabName = "HarpyFeather";
		featherAngle = 20;
		spawnEffectFunctions["feather"] = SpawnFeather;
	}

	private void SpawnFeather(string[] parameters)
	{
		CellMap map = CellMap.GetInstance();
		Vector3 pos = root.TransformPoint(new Vector3(-0.8f, 1f, 0)) + map.GetCamDir() * movement.displayDepthDiff;
		// The art points to -x: mirrored for facing +1, turned down on the side it points to.
		GameObject effect = EffectPool.GetInstance().CreateEffect(featherPrefabName, pos, Quaternion.Euler(0, 0, -m_facing * featherAngle));
		effect.transform.localScale = (m_facing == -1) ? Vector3.one : new Vector3(-1, 1, 1);
		ProjectileMovement move = map.AddProjectile(effect);
		MonsterMagicBallProjectile feather = move.logicObject as MonsterMagicBallProjectile;
		feather.monster = this;
		feather.attackMove = m_move;
		feather.facing = m_facing;
		feather.targetCategory = 2;
		float angle = featherAngle * Mathf.Deg2Rad;
		move.SetMove(m_facing * feather.speed * Mathf.Cos(angle), -feather.speed * Mathf.Sin(angle));
	}
}
