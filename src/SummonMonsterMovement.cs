/*
 * Drives a summoned monster's body on the cell map. Init leaves it inactive with no target.
 * FindTargetSpawnPosition probes the ground below nextPosition, and Activate snaps the monster to
 * the ground and turns physics on. While it is active, BeginPhysics pushes it horizontally toward
 * targetX at a capped speed. EndPhysics converts the body box to cell indices, refreshes the stand
 * and cut depths, and rebuilds nextPosition.
 */
using UnityEngine;

public class SummonMonsterMovement : ObjectMovement {
  public SummonMonster logicObject;
  public AutoMoveTrigger leftTrigger;
  public AutoMoveTrigger rightTrigger;

  protected bool hasTarget;
  protected float speed;
  protected float targetX;

  public override void UpdateStartPos() {
    base.UpdateStartPos();

    float depth;
    body.position = map.GetPosition2D(nextPosition, out depth);
    this.depth = Mathf.RoundToInt(depth);
    body.UpdateBox();
    SyncTransform();

    // Adding 0.5 maps box edges to cell indices, and the tiny epsilon keeps an edge lying exactly
    // on a cell border out of the neighbouring cell: min.y 0.5 and max.y 2.5 give cells 1 to 2.
    int cutMinI = Mathf.FloorToInt(body.box.min.y + 0.5f + 0.00001f);
    int cutMaxI = Mathf.FloorToInt(body.box.max.y + 0.5f - 0.00001f);
    int standMinI = Mathf.FloorToInt(body.box.min.x + 0.5f + 0.00001f);
    int standMaxI = Mathf.FloorToInt(body.box.max.x + 0.5f - 0.00001f);

    cutDepth = map.GetCutDepthFromDepth(standMinI, standMaxI, cutMinI, cutMaxI, this.depth, false);
    minStandDepth = this.depth;

    // At spawn the monster occupies a single depth, so each range collapses to that value.
    minCut = maxCut = this.depth;
    minDepth = maxDepth = this.depth;
    map.UpdateDepth(charId, cutDepth);
  }

  void Awake() {
    body = new CharacterBody();
    body.collisionCategory = CellCollisionCategory.MonsterLimit;

    leftTrigger = new AutoMoveTrigger();
    rightTrigger = new AutoMoveTrigger();
  }

  public override void Init() {
    base.Init();
    nextPosition = transform.position;
    hasTarget = false;
    isActive = false;
  }

  public Vector3 FindTargetSpawnPosition(Vector3 defaultPosition) {
    float depth;
    body.position = map.GetPosition2D(nextPosition, out depth);
    this.depth = Mathf.RoundToInt(depth);
    body.UpdateBox();

    int cutMinI = Mathf.FloorToInt(body.box.min.y + 0.5f + 0.00001f);
    int cutMaxI = Mathf.FloorToInt(body.box.max.y + 0.5f - 0.00001f);
    int standMinI = Mathf.FloorToInt(body.box.min.x + 0.5f + 0.00001f);
    int standMaxI = Mathf.FloorToInt(body.box.max.x + 0.5f - 0.00001f);
    
    cutDepth = map.GetCutDepthFromDepth(standMinI, standMaxI, cutMinI, cutMaxI, this.depth, false);
    map.UpdateDepth(charId, cutDepth);
    
    int snap = map.SnapToGround(charId, standMinI, standMaxI, cutMinI, cutMaxI, ref this.depth, ref cutDepth, 5);

    // A result of -1 means no ground was found, so the caller's default position is used
    // unchanged.
    if (snap == -1) {
      return defaultPosition;
    }

    Vector3 snappedPosition = nextPosition;
    // With cutMinI = 4, snap = 1 and minY = 0, y becomes 2.5. x and z are rounded onto whole
    // units.
    snappedPosition.y = cutMinI - snap - 0.5f + map.minY;

    snappedPosition.x = Mathf.Round(nextPosition.x);
    snappedPosition.z = Mathf.Round(nextPosition.z);
    
    return snappedPosition;

  }

  public void Activate() {
    isActive = true;
    nextPosition = transform.position;

    SnapToGround();

    SyncTransform();
  }

  public void EnableTargetX(float _targetX) {
    hasTarget = true;
    targetX = _targetX;
  }

  public void DisableTarget() {
    hasTarget = false;
  }

  public void SetSpeed(float _speed) {
    speed = _speed;
  }

  public override void BeginRotate() {
    base.BeginRotate();
    displayDepthDiff = 0.0f;
  }

  public override void BeginPhysics() {
    if (!isActive) {
      return;
    }
    
    prevPosition = nextPosition;

    if (hasTarget) {
      float diff = targetX - body.position.x;

      // This is the velocity that would reach the target in one step, clamped to ±speed: diff 0.3
      // with timeStep 0.02 gives 15, which a speed of 5 cuts to 5.
      float velx = diff/World.timeStep;
      
      if (velx > speed) {
        velx = speed;
      } else if (velx < -speed) {
        velx = -speed;
      }

      body.SetTargetImpulse(velx, 0);
    }
  }

  public override void EndPhysics(bool force = false) {
    // Passing force refreshes minCut, maxCut and the depth range even while inactive. In that case
    // cutDepth, the map's depth and minStandDepth are left as they were.
    if (!isActive && !force) {
      return;
    }


    int cutMinI = Mathf.FloorToInt(body.box.min.y + 0.5f + 0.00001f);
    int cutMaxI = Mathf.FloorToInt(body.box.max.y + 0.5f - 0.00001f);
    int standMinI = Mathf.FloorToInt(body.box.min.x + 0.5f + 0.00001f);
    int standMaxI = Mathf.FloorToInt(body.box.max.x + 0.5f - 0.00001f);
    int newMinStandDepth;
    int newCutDepth;

    map.GetStandDepth(charId, standMinI, standMaxI, cutMinI, cutMaxI, depth, out newMinStandDepth,
        out minCut,
        out maxCut,
        out newCutDepth);
    
    // The range is widened by half a cell on each side of the cut span.
    minDepth = Mathf.Min(minCut, maxCut) - 0.5f;
    maxDepth = Mathf.Max(minCut, maxCut) + 0.5f;

    UpdateDisplayDepthDiff();

    if (isActive) {
      cutDepth = minCut;
      map.UpdateDepth(charId, cutDepth);
      minStandDepth = newMinStandDepth;
    }
 
    nextPosition = map.GetPosition3D(body.position, this.depth);
  }
}
