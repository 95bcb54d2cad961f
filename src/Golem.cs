using UnityEngine;

/// <summary>
/// Golem's close attack range comes from IDLE_ACTION_TIMEOUT; other attackName values get a null
/// move.
/// </summary>
public class Golem : Monster
{
    public override MonsterAttackMove MakeAttack(string attackName)
    {
        MonsterAttackMove atk = null;
        if (attackName == "Attack")
        {
            atk = new SimpleMonsterAttackMove(this, "attack");
            atk.MaxAttackRange = IDLE_ACTION_TIMEOUT;
        }
        else if (attackName == "Attack2")
        {
            atk = new SimpleMonsterAttackMove(this, "attack2");
            atk.MaxAttackRange = 2.0f;
        }
        return atk;
    }
}
