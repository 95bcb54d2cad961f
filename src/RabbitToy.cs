/*
 * A summoned toy drops from its spawn point to a spot found near the player, plays a start
 * animation, then roams and strikes monsters until its lifetime runs out, and finally plays an end
 * animation and marks its movement dead. The per-frame update drives a state machine. During the
 * attack phase it reads hit events from the animation, tests the monsters gathered by a cell map
 * query against the animation's hit boxes, and steers toward the nearest valid monster. One query
 * callback serves two searches, chosen by the mode set just before each query. A blocked side
 * narrows the allowed x range until a rotation ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RabbitToy : SummonMonster,  IAABBTreeQueryCallback {
  enum State {
    FALL,
    START,
    ATTACK,
    END,
    DONE,
  }

  /// <summary>
  /// Bounds of plus or minus this value mean there is no horizontal limit on targets.
  /// </summary>
  private const int INF = 1000000;
  /// <summary>
  /// Horizontal reach, in units on each side, of the nearest-target search box.
  /// </summary>
  private const float MAX_R = 15.0f;

  /// <summary>
  /// Units per second along the straight line from the spawn point to the landing point.
  /// </summary>
  private const float FALL_SPEED = 3.5f;
  
  private MonsterMovement targetMonster;

  private Vector3 spawnPosition;
  private Vector3 targetSpawnPosition;

  public float maxLife;
  private float life;

  private State state;

  /// <summary>
  /// Horizontal window that a target's box must stay inside. It is narrowed when a side trigger
  /// blocks the toy, and reset by Init and EndRotate.
  /// </summary>
  private float minX, maxX;

  private float minDist;
  /// <summary>
  /// Seconds until the next target search; it counts down on each attack frame.
  /// </summary>
  private float nextCheckTime;

  private float fallDist;
  private float currentFallDist;

  /// <summary>
  /// Chooses what AABBTreeCollide does: 0 picks the nearest valid target, and 1 collects monsters
  /// to hit.
  /// </summary>
  private int findMode;

  private List<Monster> monsterHitList;
  /// <summary>
  /// Monsters already struck in the current hit window, so each one is hit at most once per window;
  /// StartHit and Init clear it.
  /// </summary>
  private Dictionary<Monster, bool> monsterHitDoneSet;

  /// <summary>
  /// Set on every attack frame so that AttackHit reloads the animation's hit boxes at most once per
  /// frame.
  /// </summary>
  private bool needUpdateHitBoxList;

  private string weaponAttackEffectName;

  protected override void Awake() {
    base.Awake();
    monsterHitList = new List<Monster>();
    monsterHitDoneSet = new Dictionary<Monster, bool>();
  }

  public override void Init() {
    base.Init();
    life = 0.0f;
		minX = -INF;
		maxX = INF;
    weaponAttackEffectName = null;
    canHit = false;
    hasHit = false;
    monsterHitDoneSet.Clear();
		Vector3 playerPos = player.transform.position;
    spawnPosition = transform.position;
    // The landing point comes from the player's position, and fallDist sets how long the fall
    // lasts; for example, 7 units at 3.5 per second take 2 seconds.
    targetSpawnPosition = summonMonsterMovement.FindTargetSpawnPosition(playerPos);
    fallDist = Vector3.Distance(spawnPosition, targetSpawnPosition);
    currentFallDist = 0;
		m_facing = 0;
    UpdateDisplayDirection(player.GetFacing());
    targetMonster = null;
    nextCheckTime = 0.0f;
    SetState(State.FALL);
  }
  
  public override void EndRotate() {
    base.EndRotate();
    minX = -INF;
    maxX = INF;
  }

  /// <summary>
  /// Gathers live, active monsters on the same minCut within the toy's box, widened by 3 units
  /// sideways and 1 unit vertically; HitMonsters later tests only these.
  /// </summary>
  public override void UpdateMonsterHitList() {
    monsterHitList.Clear();
    Vector2 hitMinPos = movement.GetAABB().min;
    Vector2 hitMaxPos = movement.GetAABB().max;
    hitMinPos.x -= 3.0f;
    hitMaxPos.x += 3.0f;
    hitMinPos.y -= 1;
    hitMaxPos.y += 1;
    findMode = 1;
    CellMap.GetInstance().QueryMonster(hitMinPos, hitMaxPos, this);  
  }

  /// <summary>
  /// Opens a hit window: monsters struck in earlier windows can be hit again, and the first hit in
  /// this window counts toward the combo.
  /// </summary>
  public void StartHit() {
    canHit = true;
    hasHit = false;
    monsterHitDoneSet.Clear();
  }

  /// <summary>
  /// Closes the hit window and drops the effect name taken from the hit event.
  /// </summary>
  public void EndHit() {
    canHit = false;
    weaponAttackEffectName = null;
  }

  private void SetState(State _state) {
    state = _state;
    switch(state) {
      case State.FALL:
        SetAnimation("Fall", false);
        break;
      case State.START:
        SetAnimation("Start", false);
        break;
      case State.ATTACK:
        SetAnimation("Loop", false);
        break;
      case State.END:
        SetAnimation("End", false);
        break;
    }
  }

  /// <summary>
  /// The cell map calls this for each monster a query finds; findMode must be set before the query
  /// to choose the behavior.
  /// </summary>
  public void AABBTreeCollide(AABBNode node) {
    MonsterMovement monster = (MonsterMovement) node.data;
    
    if(findMode == 0) {
      if (IsValidTargetMonster(monster)) {
        float dist = (Vector2.Distance(movement.GetPosition(), monster.GetPosition()));
        if (dist < minDist) {
          minDist = dist;
          targetMonster = monster;
        }
      }
    } else {
      if (!monster.logicObject.IsDead() && monster.gameObject.activeSelf && monster.minCut == movement.minCut) {
        monsterHitList.Add(monster.logicObject);
      }
    }
  }

  /// <summary>
  /// A target must be alive, active and on the same minCut, must overlap the toy vertically, and
  /// must lie wholly inside minX..maxX, with a 1e-7 tolerance.
  /// </summary>
  private bool IsValidTargetMonster(MonsterMovement monster) {
    if (monster == null) {
      return false;
    }
    if (monster.logicObject.IsDead()) {
      return false;
    }
    if (monster.minCut != movement.minCut) {
      return false;
    }
    if (!monster.gameObject.activeSelf) {
      return false;
    }
    AABB monsterAABB = monster.GetAABB();
    AABB aabb = GetAABB();
    
    if (!monsterAABB.IntersectY(aabb)) {
      return false;
    }
    if (monsterAABB.min.x < minX - 1e-7) {
      return false;
    }
    if (monsterAABB.max.x > maxX + 1e-7) {
      return false;
    }
    return true;
  }

  public void AttackHit() {
    if (needUpdateHitBoxList) {
      animExtraController.GetOBBs(hitBoxList, movement.map);
      needUpdateHitBoxList = false;
    }
    HitMonsters(hitBoxList);
  }

  private bool CheckMonsterHit(Monster monster, List<AnimClipOBB> hitBoxList) {
    AABB aabb = monster.GetAABB();
    for (int i = 0; i < hitBoxList.Count; i++) {
      AnimClipOBB box = hitBoxList[i];
      if (aabb.Intersect(box.center, box.extents, box.i, box.j)) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Strikes each gathered monster whose box meets any hit box and that has not been struck in this
  /// window; for example, two monsters hit in one window add one combo, not two.
  /// </summary>
  public void HitMonsters(List<AnimClipOBB> hitBoxList) {
    foreach (Monster monster in monsterHitList) {
      if (monsterHitDoneSet.ContainsKey(monster)) {
        continue;
      }
      if (!CheckMonsterHit(monster, hitBoxList)) {
        continue;
      }
      monsterHitDoneSet[monster] = true;
      if(!hasHit) {
        hasHit = true;
        player.AddHitCombo();
      }
      HitMonster(monster);
    }
  }

  public void HitMonster(Monster monster) {
    if (monster.IsDead()) {
      return;
    }
    // A non-empty effect name from the hit event overrides the monster's hit effect for this one
    // hit only, because ClearHitEffectName resets it right after.
    if (weaponAttackEffectName != null && weaponAttackEffectName.Length > 0) {
      monster.SetHitEffectName(weaponAttackEffectName);
    }
    // The direction is Vector2.right scaled by the side the monster is on relative to the toy.
    player.HitMonsterWithDir(activeSkill, weaponData, monster, Vector2.right * movement.GetViewSide(monster.GetPosition().x));
    monster.ClearHitEffectName();
  }

  /// <summary>
  /// A target that has become invalid is dropped and forces an immediate search; otherwise searches
  /// run every 1 to 1.5 seconds, at random. Because minDist starts at 1000, a monster farther away
  /// than that is never chosen.
  /// </summary>
  private void FindNearestTargetMonster() {
    if (targetMonster != null && !IsValidTargetMonster(targetMonster)) {
      targetMonster = null;
      nextCheckTime = 0;
    }
    
    nextCheckTime -= Time.deltaTime;
    if (nextCheckTime > 0) {
      return;
    }
    nextCheckTime = UnityEngine.Random.Range(1.0f, 1.5f);
    Vector2 hitMinPos = movement.GetAABB().min;
    Vector2 hitMaxPos = movement.GetAABB().max;

    // Only x is widened, because IsValidTargetMonster still requires vertical overlap.
    hitMinPos.x -= MAX_R;
    hitMaxPos.x += MAX_R;
    targetMonster = null;
    minDist = 1000.0f;
    findMode = 0;
    CellMap.GetInstance().QueryMonster(hitMinPos, hitMaxPos, this);
  }

  public override void update() {
    switch (state) {
      case State.FALL:
        // t is the fraction of the fall covered, and at 1 or more the toy snaps to the landing
        // point and activates. If fallDist is zero, the division gives infinity or NaN, both of
        // which fail t < 1, so the toy lands at once.
        currentFallDist += FALL_SPEED * Time.deltaTime;
        float t = currentFallDist / fallDist;
        if (t < 1.0f) {
          transform.position = Vector3.Lerp(spawnPosition, targetSpawnPosition, t);
        } else {
          transform.position = targetSpawnPosition;
          summonMonsterMovement.Activate();
          // Root motion is on only during the start animation.
          useRootMotion = true;
          SetState(State.START);
        }
        break;
      
      case State.START:
        if (IsAtEndAnimation()) {
          useRootMotion = false;
          SetState(State.ATTACK);
        }
        break;

      case State.ATTACK:
        life += Time.deltaTime;
        // Once life passes maxLife, the toy stops chasing and plays its end animation, and no hits
        // are processed that frame.
        if (life > maxLife) {
          summonMonsterMovement.DisableTarget();
          SetState(State.END);
        } else {
          needUpdateHitBoxList = true;
          if (canHit) {
            AttackHit();
          }

          List<KeyValuePair<AnimClipHitDef, bool>> hits = animExtraController.GetHitEvents();
          // Without hit events, the rest of this frame's attack logic is skipped, including the
          // target search and steering.
          if(hits == null) {
            break;
          }
          int hits_count=hits.Count;
          for (int i = 0; i < hits_count; i++) {
            KeyValuePair<AnimClipHitDef, bool> hit = hits[i];
            if(hit.Value) {  // on-start-hit
              AnimClipHitDef hitdef = hit.Key;
              // A start event stores the effect name, opens a new window and strikes at once; any
              // other event closes the window.
              weaponAttackEffectName = hitdef.effectName;
              StartHit();
              AttackHit();
            }
            else {
              EndHit();
            }
          }

          FindNearestTargetMonster();
          // Facing in world terms: m_facing is flipped when the body is mirrored on x.
          int nextFacing = m_facing * (movement.isFlippedX ? -1 : 1);
          bool isBlock = false;
          if (targetMonster != null) {
            float newX = targetMonster.GetPosition().x;
            // With a target, the toy chases the target's x and faces it; otherwise it aims one
            // unit ahead in its current facing.
            summonMonsterMovement.EnableTargetX(newX);
            UpdateDisplayDirection(movement.GetViewSide(newX));
          } else {
            Vector2 pos = movement.GetPosition();
            summonMonsterMovement.EnableTargetX(pos.x + nextFacing);
          }
          // It counts as blocked only when the trigger is on the side it is heading toward.
          if (summonMonsterMovement.leftTrigger.hasTrigger && nextFacing == -1) {
            isBlock = true;
          } else if (summonMonsterMovement.rightTrigger.hasTrigger && nextFacing == 1) {
            isBlock = true;
          } 
          // On a block, targets beyond the blocking body are excluded. For example, a left block
          // whose box ends at x 4 sets minX to 4, so monsters extending left of 4 are ignored.
          // Both triggers are then cleared and the toy turns around.
          if (isBlock) {
            if (nextFacing == -1) {
              // left block
              minX = summonMonsterMovement.leftTrigger.body.box.max.x;
              maxX = INF;
            } else {
              minX = -INF;
              maxX = summonMonsterMovement.rightTrigger.body.box.min.x;
            }
            summonMonsterMovement.leftTrigger.hasTrigger = false;
            summonMonsterMovement.rightTrigger.hasTrigger = false;
            UpdateDisplayDirection(-m_facing);
          }
        } 
        break;

      case State.END:
        if (IsAtEndAnimation()) {
          // The movement is marked dead after the end animation; DONE has no update work.
          movement.isAlive = false;
          SetState(State.DONE);
        }
        break;
    }

    // This animator bookkeeping runs every frame, in every state.
    AnimatorStateInfo stateInfo  = m_animator.GetCurrentAnimatorStateInfo(0);
    AnimatorStateInfo nextInfo = m_animator.GetNextAnimatorStateInfo(0);
    animDuration = stateInfo.length;
    animTime = stateInfo.normalizedTime;
    
    // The toy counts as out of transition only when the current clip is the one requested and no
    // next state is queued.
    if (stateInfo.nameHash == m_curAnimHash && nextInfo.nameHash == 0) {
      isInTransition = false;
    } else {
      isInTransition = true;
    }
    
    // A queued cross-fade is applied once and then cleared.
    if (nextCrossFadeId != 0) {
      m_animator.CrossFade(nextCrossFadeId, nextCrossFadeDuration, 0, nextCrossFadeNormalizedTime);
      nextCrossFadeId = 0;
    }
  }
}
