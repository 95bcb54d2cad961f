/*
 * Enlarges the Harpy: Awake runs the base setup, then swaps in a big feather prefab and a 35
 * feather angle. MakeAttack maps three attack names to moves.
 */
using UnityEngine;

public class BigHarpy : Harpy {
	protected override void Awake() {
		base.Awake();

		// These are set after base.Awake, so they replace any values the base assigns.
		featherPrefabName = "HarpyFeather_Big";
		featherAngle = 35;
	}

	public override MonsterAttackMove MakeAttack(string attackName) {
		MonsterAttackMove attackMove = null;
		if (attackName == "Attack") {
			attackMove = new SimpleMonsterAttackMove(this, "attack");
			attackMove.MaxAttackRange = 1.35f;
		}
		else if (attackName == "Attack2") {
			attackMove = new SimpleMonsterAttackMove(this, "attack2");
			attackMove.MaxAttackRange = 4.5f;
		}
		else if (attackName == "Special") {
			// The special chains three animation phases, and two of its timing arguments reuse
			// IDLE_ACTION_TIMEOUT.
			attackMove = new HarpySpecialMove(this, "special move_a", "special move_b", "special move_c", IDLE_ACTION_TIMEOUT, 6,
				IDLE_ACTION_TIMEOUT, 3);
			attackMove.MaxAttackRange = 3;
		}

		return attackMove;
	}
}
