/*
 * Maps attack names to Rat moves: Attack plays attack within 1.25 units, Attack2 plays attack2
 * within 5 units, and any other name returns null.
 */
using UnityEngine;

public class Rat : Monster {
  public override MonsterAttackMove MakeAttack(string attackName) {
    MonsterAttackMove attackMove = null;
    if (attackName == "Attack") {
      attackMove = new SimpleMonsterAttackMove(this, "attack");
      attackMove.MaxAttackRange = 1.25f;
    } else if (attackName == "Attack2") {
      attackMove = new SimpleMonsterAttackMove(this, "attack2");
      attackMove.MaxAttackRange = 5.0f;
    }
    return attackMove;
  }
}
