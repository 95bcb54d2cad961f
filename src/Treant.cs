/*
 * Treant maps two attack names to simple moves, returning null for others. When its animation
 * requests a whip, it spawns a thorn whip effect and wires that effect to the player, to itself
 * and to its current move.
 */
using UnityEngine;
using System.Collections.Generic;

public class Treant : Monster {
  protected override void Awake() {
    base.Awake();
    // Animation spawn events named whip are routed to SpawnWhip.
    spawnEffectFunctions = new Dictionary<string, SpawnEffectDelegate>();
    spawnEffectFunctions["whip"] = SpawnWhip;
  }

  public override MonsterAttackMove MakeAttack(string attackName) {
    MonsterAttackMove attackMove = null;
    if (attackName == "Attack") {
      attackMove = new SimpleMonsterAttackMove(this, "attack");
      // The close attack reaches 1.5 units.
      attackMove.MaxAttackRange = 1.5f;
    } else if (attackName == "Attack2") {
      attackMove = new SimpleMonsterAttackMove(this, "attack2");
      attackMove.MaxAttackRange = 2.5f;
    }
    return attackMove;
  }
  

  /// <summary>
  /// parameters[1] names the pooled effect and parameters[2] is a position in root space. The
  /// effect is mirrored on x unless the player is on the negative view side, and it is pushed along
  /// the camera direction by displayDepthDiff.
  /// </summary>
  public void SpawnWhip(string[] parameters) {
    CellMap cellMap = CellMap.GetInstance();
    string category = parameters[1];
    Vector3 pos = Utility.ParseVector3(parameters[2]);
    Vector3 scale = new Vector3(-1f, 1, 1);  
    Vector3 end = root.TransformPoint(pos);
    Quaternion rot = Quaternion.identity;
    Player player = cellMap.playerLogic;
    int viewSide = movement.GetViewSide(player.GetPosition().x);
    Vector3 effectScale = (viewSide < 0) ? Vector3.one : scale;
    GameObject obj = EffectPool.GetInstance().CreateEffect(category, end + cellMap.GetCamDir() * movement.displayDepthDiff, rot, effectScale, true);
    Transform childTrans = obj.transform.GetChild(0);
    if (childTrans != null) {
      // We need to fix -E- of Setting spell position bugs, mission 5-4
      childTrans.localPosition = new Vector3(0, 0, movement.displayDepthDiff);
      EffectPool.GetInstance().AddToResetChildPositionList(obj);
    }
    // The spawned object must carry a ThornWhipBase component.
    ThornWhipBase effect = obj.GetComponent<ThornWhipBase>();
    effect.facing = viewSide;
    effect.player = player;
    effect.monster = this;
    effect.attackMove = m_move;
  }
}
