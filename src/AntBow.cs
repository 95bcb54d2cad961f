/*
 * Builds AntBow's two ranged attacks, "Attack" and "Attack2", each with range 8; any other name
 * returns null.
 */
using UnityEngine;

public class AntBow : Ant {
	public override MonsterAttackMove MakeAttack(string attackName) {
		MonsterAttackMove attackMove = null;
		if (attackName == "Attack") {
			attackMove = new SimpleMonsterAttackMove(this, "attack");
			attackMove.MaxAttackRange = 8;
		}
		else if (attackName == "Attack2") {
			attackMove = new SimpleMonsterAttackMove(this, "attack2");
			attackMove.MaxAttackRange = 8;
		}

		return attackMove;
	}
}
