/*
 * Gives BigWolf a simple "Attack" with range 4.5 and a two-phase "Attack2" WolfAttack2Move with
 * range 3.5; other names return null.
 */
using UnityEngine;

public class BigWolf : Wolf {
	public override MonsterAttackMove MakeAttack(string attackName) {
		MonsterAttackMove attackMove = null;
		if (attackName == "Attack") {
			attackMove = new SimpleMonsterAttackMove(this, "attack");
			attackMove.MaxAttackRange = 4.5f;
		}
		else if (attackName == "Attack2") {
			attackMove = new WolfAttack2Move(this, "attack2_a", "attack2_b", 1, 4.5f);
			attackMove.MaxAttackRange = 3.5f;
		}

		return attackMove;
	}
}
