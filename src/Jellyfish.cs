/*
 * Jellyfish pairs a short melee attack with a longer one and registers a "magicball" spawn effect
 * that launches a pooled projectile from the monster.
 */
using UnityEngine;
using System.Collections.Generic;

public class Jellyfish : Monster
{
    protected override void Awake()
    {
        base.Awake();
        spawnEffectFunctions = new Dictionary<string, SpawnEffectDelegate>();
        // Only "magicball" is registered, since this new dictionary replaces the base one.
        spawnEffectFunctions["magicball"] = new SpawnEffectDelegate(SpawnMagicball);
    }

    /// <summary>
    /// The ranges are 0.5 for "Attack" and 3.0 for "Attack2"; any other name gives null.
    /// </summary>
    public override MonsterAttackMove MakeAttack(string attackName)
    {
        MonsterAttackMove atk = null;
        if (attackName == "Attack")
        {
            atk = new SimpleMonsterAttackMove(this, "attack");
            atk.MaxAttackRange = 0.5f;
        }
        else if (attackName == "Attack2")
        {
            atk = new SimpleMonsterAttackMove(this, "attack2");
            atk.MaxAttackRange = 3.0f;
        }
        return atk;
    }

    private void SpawnMagicball(string[] parameters)
    {
        CellMap cellMap = CellMap.GetInstance();

        // The offset is in root's local space, so it turns with the monster before the
        // camera-direction shift adds the display depth.
        Vector3 spawnPos = root.TransformPoint(new Vector3(-0.3f, 0.4f, 0.0f));
        spawnPos += cellMap.GetCamDir() * movement.displayDepthDiff;
        GameObject o = EffectPool.GetInstance().CreateEffect("monster_magicball_purple", spawnPos, Quaternion.identity);

        ProjectileMovement projectileMove = cellMap.AddProjectile(o);
        // The cast gives null unless the projectile's logic object is a
        // MonsterMagicBallProjectile.
        MonsterMagicBallProjectile projectile = projectileMove.logicObject as MonsterMagicBallProjectile;
        projectile.monster = this;
        projectile.attackMove = m_move;
        projectile.facing = m_facing;
        projectile.targetCategory = 2;
        // Speed is scaled by the facing, with zero for the second component.
        projectileMove.SetMove(m_facing * projectile.speed, 0.0f);
    }
}
