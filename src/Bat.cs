/*
 * Two bat moves that add nothing to SimpleMonsterAttackMove; each passes its monster and animation
 * name through.
 */
using UnityEngine;

public class BatAttack2Move : SimpleMonsterAttackMove {
  public BatAttack2Move(Monster _enemy, string _animName) : base(_enemy, _animName) {
  }
}

public class BatSpecial2Move : SimpleMonsterAttackMove {
  public BatSpecial2Move(Monster _enemy, string _animName) : base(_enemy, _animName) {
  }
}
