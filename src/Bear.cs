/*
 * Maps Bear's attack names to simple attack moves, giving "Attack" range 1.5 and "Attack2" range
 * 2; unknown names yield null.
 */
using UnityEngine;

public class Bear : Monster {
	public override MonsterAttackMove MakeAttack(string attackName) {
		MonsterAttackMove attackMove = null;
		if (attackName == "Attack") {
			attackMove = new SimpleMonsterAttackMove(this, "attack");
			attackMove.MaxAttackRange = 1.5f;
		}
		else if (attackName == "Attack2") {
			attackMove = new SimpleMonsterAttackMove(this, "attack2");
			attackMove.MaxAttackRange = 2;
		}

		return attackMove;
	}
}
