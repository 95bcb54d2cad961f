/*
 * Hellhound registers one spawn effect and builds its two attack moves by name, each with its own
 * reach.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hellhound : Monster
{
    protected override void Awake()
    {
        base.Awake();
        // Created after base.Awake, so this dictionary replaces whatever the base set, leaving
        // "dash" as the only key.
        spawnEffectFunctions = new Dictionary<string, SpawnEffectDelegate>();
        spawnEffectFunctions["dash"] = new SpawnEffectDelegate(StartDash);
    }

    /// <summary>
    /// Any name other than "Attack" or "Attack2" returns null.
    /// </summary>
    public override MonsterAttackMove MakeAttack(string attackName)
    {
        MonsterAttackMove atk = null;

        if (attackName == "Attack")
        {
            atk = new SimpleMonsterAttackMove(this, "attack");
            atk.MaxAttackRange = 1.2f;
        }
        else if (attackName == "Attack2")
        {
            atk = new SimpleMonsterAttackMove(this, "attack2");
            atk.MaxAttackRange = 5.0f;
        }
        return atk;
    }
}
