/*
 * Maps BigSlime's "Bash" and "Special" names to simple moves with ranges 3 and 9; unmatched names
 * return null.
 */
using UnityEngine;

public class BigSlime : Slime {
	public override MonsterAttackMove MakeAttack(string attackName) {
		MonsterAttackMove attackMove = null;
		if (attackName == "Bash") {
			attackMove = new SimpleMonsterAttackMove(this, "attack bash");
			attackMove.MaxAttackRange = 3;
		}
		else if (attackName == "Special") {
			attackMove = new SimpleMonsterAttackMove(this, "special move");
			attackMove.MaxAttackRange = 9;
		}

		return attackMove;
	}
}
