/*
 * Maps BigMascot's "Bash" and "Bash2" names to simple moves with ranges 2 and 6; unmatched names
 * return null.
 */
using UnityEngine;

public class BigMascot : Mascot {
	public override MonsterAttackMove MakeAttack(string attackName) {
		MonsterAttackMove attackMove = null;
		if (attackName == "Bash") {
			attackMove = new SimpleMonsterAttackMove(this, "attack bash");
			attackMove.MaxAttackRange = 2;
		}
		else if (attackName == "Bash2") {
			attackMove = new SimpleMonsterAttackMove(this, "attack bash2");
			attackMove.MaxAttackRange = 6;
		}

		return attackMove;
	}
}
