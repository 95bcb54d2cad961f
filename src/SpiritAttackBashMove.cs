/*
 * Bash attack whose root motion along X is scaled so its reach matches the player's distance.
 */
using UnityEngine;

public class SpiritAttackBashMove : SimpleMonsterAttackMove {
    private float maxDist;

    public SpiritAttackBashMove(Monster _enemy, string _animName, float _maxDist) : base(_enemy, _animName) {
        maxDist = _maxDist;
    }

    public override void Start() {
        base.Start();
        float distToPlayer = monster.m_distToPlayer;
        // The scale is distance over maxDist, so 3 over 6 gives 0.5. It is reset to 1 when the
        // animation ends.
        monster.SetRootMotionXScale(distToPlayer / maxDist);
    }

    public override Monster.MonsterBehavior Update() {
        if (monster.IsAtEndAnimation()) {
            monster.SetRootMotionXScale(1);
            return Monster.MonsterBehavior.UNKNOWN;
        }
        return Monster.MonsterBehavior.ATTACK;
    }
}
