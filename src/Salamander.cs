/*
 * Salamander swaps its tail bone for a prefab chosen per monster at init, and maps two attack
 * names to simple moves, returning null for any other name.
 */
using UnityEngine;

public class Salamander : Monster {
  /// <summary>
  /// The tail_4 transform is replaced by a pooled effect named from the monster id, which takes the
  /// old name and local transform; DetachChildren unparents every child of that parent before the
  /// new tail is attached.
  /// </summary>
  public override void InitExtraVariables(float[] extraVariables) {
    Transform tail = FindTransform("tail_4");
    Transform tailParent = tail.parent;
    string tailPrefabName = "salamander_tail_" + m_data.Data.MonsterId;  
    var newTail = EffectPool.GetInstance().CreateEffect(tailPrefabName).transform;
    newTail.name = tail.name;
    tailParent.DetachChildren();
    newTail.parent = tailParent;
    newTail.localPosition = tail.localPosition;
    newTail.localRotation = tail.localRotation;
    newTail.localScale = tail.localScale;
    GameObject.DestroyImmediate(tail.gameObject);
  }

  public override MonsterAttackMove MakeAttack(string attackName) {
    MonsterAttackMove attackMove = null;
    if (attackName == "Attack") {
      attackMove = new SimpleMonsterAttackMove(this, "attack");
      attackMove.MaxAttackRange = 3.25f;
    } else if (attackName == "Attack2") {
      attackMove = new SimpleMonsterAttackMove(this, "attack2");
      attackMove.MaxAttackRange = 1f;
    }
    return attackMove;
  }
}
