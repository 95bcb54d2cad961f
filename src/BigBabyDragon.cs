/*
 * Builds BigBabyDragon's "Slash" and "Special2" moves from multi-phase animation names, with
 * ranges 3 and 2.5. Other names return null without consulting BabyDragon's MakeAttack.
 */
using UnityEngine;

public class BigBabyDragon : BabyDragon {
	public override MonsterAttackMove MakeAttack(string attackName) {
		MonsterAttackMove attackMove = null;
		if (attackName == "Slash") {
			attackMove = new BabyDragonAttackSlashMove(this, "attack slashing_a", "attack slashing_b", 2, 4);
			attackMove.MaxAttackRange = 3;
		}
		else if (attackName == "Special2") {
			attackMove = new BabyDragonSpecial2Move(this, "special move2_a", "special move2_b", "special move2_b2", 2, 4);
			attackMove.MaxAttackRange = 2.5f;
		}

		return attackMove;
	}
}
