/*
 * Gargoyle move that passes its monster and animation name to SimpleMonsterAttackMove unchanged.
 */
using UnityEngine;

public class GargoyleAttack2Move : SimpleMonsterAttackMove {
  public GargoyleAttack2Move(Monster _enemy, string _animName) : base(_enemy, _animName) {
  }
}
