using UnityEngine;

/// <summary>
/// Golem's close attack reaches 1.5 units; other attackName values get a null move.
/// </summary>
public class Golem : Monster
{
    public override MonsterAttackMove MakeAttack(string attackName)
    {
        MonsterAttackMove atk = null;
        if (attackName == "Attack")
        {
            atk = new SimpleMonsterAttackMove(this, "attack");
            atk.MaxAttackRange = 1.5f;
        }
        else if (attackName == "Attack2")
        {
            atk = new SimpleMonsterAttackMove(this, "attack2");
            atk.MaxAttackRange = 2.0f;
        }
        return atk;
    }
}
