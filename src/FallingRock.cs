/*
 * Applies hits from a set of rocks that can be switched on one at a time, usually from animation.
 * BeginHit and EndHit switch a rock and keep a count, so the map's tick does no work while no rock
 * is on. Each tick, the map position of every enabled rock's rotated box is recomputed, and the
 * map is asked for monsters inside this object's area. The callback then hits each monster once
 * per rock. Kill is deferred to the next tick, which returns the object to the effect pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class FallingRock : MonoBehaviour, IAABBTreeQueryCallback, ICellMapUpdatable {
  [System.Serializable]
  public class RockInfo {
    public Transform rock;
    public Vector2 center;
    public Vector2 size;
    public bool enabled;

    // Calculated during update
    public Vector2 boxCenter;
    /// <summary>
    /// Half the rock's local size, measured in world units, so rotation and scale are included.
    /// </summary>
    public Vector2 boxExtents;
    public Vector2 boxI;
    public Vector2 boxJ;
  }

  public Player player;
  public string hitEffectName;
  public UserDeck weaponData;
  public ActiveSkill activeSkill;
  public List<RockInfo> rockList;

  /// <summary>
  /// Bit i set means rock i has already hit that monster; entries are never removed, so a repeat
  /// needs a new object.
  /// </summary>
  private Dictionary<Monster, int> monsterHitList;

  private CellMap map;
  protected Animator animator;
  protected float depth;
  protected int cutDepth;
  protected int frontDepth;
  public Vector2 center;
  public Vector2 size;
  private bool needKill;

  private int numRocks;
  private int numActiveRocks;

  private bool hasHitPlayer;

  void Start() {
    this.map = CellMap.GetInstance();
    var billboard = gameObject.GetComponent<CameraBillboard>();
    if (billboard != null) {
      billboard.camera = map.GameCamera.gameObject;
    }

    this.map.AddUpdatable(this);
    this.animator = this.gameObject.GetComponent<Animator>();
    this.monsterHitList = new Dictionary<Monster, int>();
    this.needKill = false;
    this.hasHitPlayer = false;
    this.numRocks = this.rockList.Count;
    this.numActiveRocks = 0;
  }

  public void Pause() {
    this.animator.speed = 0;
  }

  public void Resume() {
    this.animator.speed = 1;
  }

  public void Kill() {
    this.needKill = true;
  }

  public void BeginHit(int rockId) {
    // Only a false-to-true change counts, so repeated BeginHit calls on one rock add one.
    if (!this.rockList[rockId].enabled) {
      numActiveRocks += 1;
    }
    this.rockList[rockId].enabled = true;
  }

  public void EndHit(int rockId) {
    if (this.rockList[rockId].enabled) {
      numActiveRocks -= 1;
    }
    this.rockList[rockId].enabled = false;
  }

  public bool update() {
    if (this.needKill) {
      EffectPool.GetInstance().DestroyEffect(gameObject.name, gameObject);
      return false;
    }
    Check();
    return true;
  }

  private void Check() {
    if (numActiveRocks <= 0) {
      return;
    }
    Vector2 position = this.map.GetPosition2D(transform.position, out this.depth) + center;
    Vector2 lo = position - size / 2;
    Vector2 hi = position + size / 2;

    // Rounds to the nearest tile; the 1e-5 pushes values just under a half, such as 2.499995, up
    // to 3.
    int tx = Mathf.FloorToInt(position.x + .5f + 1e-5f);
    int ty = Mathf.FloorToInt(position.y + .5f + 1e-5f);
    // The resulting cutDepth must equal a monster's minCut before that monster can be hit.
    this.map.GetDepthRangeFromDepth(
      tx, tx, ty, ty, Mathf.RoundToInt(this.depth), out this.cutDepth, out this.frontDepth);

    this.hasHitPlayer = false;
    for (int i = 0; i < numRocks; i++) {
      if (!this.rockList[i].enabled) {
        continue;
      }
      Transform rock = this.rockList[i].rock;
      Vector2 origin = this.rockList[i].center;
      Vector2 extents = this.rockList[i].size;
      // o is the box center in world space; i0 and j0 run from it to the middles of the right and
      // top edges. Example: size (2, 1) at scale 3 gives ii = 3 and jj = 1.5.
      Vector3 o = rock.TransformPoint(origin);
      Vector3 i0 = rock.TransformPoint(origin + Vector2.right * extents.x * 0.5f) - o;
      Vector3 j0 = rock.TransformPoint(origin + Vector2.up * extents.y * 0.5f) - o;
      this.rockList[i].boxCenter = this.map.GetPosition2D(o);
      float ii = i0.magnitude;
      float jj = j0.magnitude;
      this.rockList[i].boxExtents.x = ii;
      this.rockList[i].boxExtents.y = jj;
      this.rockList[i].boxI = this.map.GetDirection2D(i0 / ii);
      this.rockList[i].boxJ = this.map.GetDirection2D(j0 / jj);
    }
    // The query uses this object's whole area, not each rock's box; the exact test happens per
    // rock in the callback.
    this.map.QueryMonster(lo, hi, this);
  }

  public void AABBTreeCollide(AABBNode node) {
    // The cast assumes monster tree nodes carry MonsterMovement data.
    MonsterMovement movement = (MonsterMovement) node.data;
    if (movement.logicObject.IsDead() || !movement.gameObject.activeSelf
        || movement.minCut != this.cutDepth) return;

    int mask;
    if (!this.monsterHitList.TryGetValue(movement.logicObject, out mask)) {
      mask = 0;
    }
    for (int i = 0; i < numRocks; i++) {
      if (this.rockList[i].enabled && (mask & (1 << i)) == 0
          && movement.GetAABB().Intersect(
              this.rockList[i].boxCenter, this.rockList[i].boxExtents,
              this.rockList[i].boxI, this.rockList[i].boxJ)) {
        // The bit is stored before the damage is applied, so later checks skip this rock and
        // monster pair.
        mask |= 1 << (i & 31);
        this.monsterHitList[movement.logicObject] = mask;
        // hasHitPlayer resets at each Check, so the player gets one combo per tick, whatever the
        // count of monsters hit.
        if (!hasHitPlayer) {
          player.AddHitCombo();
          hasHitPlayer = true;
        }
        HitMonster(movement.logicObject);
      }
    }
  }
  
  private void HitMonster(Monster monster) {
    // The effect name applies to this one hit only and is cleared right afterwards.
    monster.SetHitEffectName(this.hitEffectName);
    this.player.HitMonsterWithDir(activeSkill, weaponData, monster, -Vector2.up);
    monster.ClearHitEffectName();
  }
}
