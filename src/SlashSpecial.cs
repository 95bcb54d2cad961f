/*
 * Implements a slash hitbox that registers itself with the CellMap as an updatable and strikes
 * monsters only between BeginHit and EndHit. On each update it builds an oriented box from the
 * child root's transform, then asks the map for monsters inside a wider axis-aligned bound. The
 * map calls AABBTreeCollide for each candidate, which filters it and hits it through the player.
 * Kill only sets a flag, and the next update destroys the object and returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlashSpecial : MonoBehaviour, IAABBTreeQueryCallback, ICellMapUpdatable {
  Transform root;

  public Vector2 boundCenter;
  public Vector2 boundSize;

  public Vector2 size; // in unity units
  public Vector2 center; // relative to root

  Vector2 boxCenter;
  Vector2 boxExtents;
  Vector2 boxI;
  Vector2 boxJ;

  /// <summary>
  /// Destruction is deferred to update, so the object goes away during the map's own update pass
  /// rather than at the moment Kill is called.
  /// </summary>
  private bool needKill;

  private CellMap map;
  public Player player;
  public UserDeck weaponData;
  public ActiveSkill activeSkill;

  public int facing;

  private bool hasHitPlayer;
  private bool canHit;

  private Animator animator;

  /// <summary>
  /// Monsters are added here and never removed, so each monster is hit at most once for the whole
  /// life of this slash.
  /// </summary>
  private List<Monster> monsterHitList;

  public string hitEffectName;

  private void Start() {
    map = CellMap.GetInstance();
    CameraBillboard b = gameObject.GetComponent<CameraBillboard>();
    if (b != null) {
      b.camera = map.GameCamera.gameObject;
    }

    root = transform.GetChild(0);
    map.AddUpdatable(this);

    animator = gameObject.GetComponent<Animator>();

    player = map.playerLogic;
    needKill = false;
    hasHitPlayer = false;
    canHit = false;

    monsterHitList = new List<Monster>();
  }

  public void Pause() {
    animator.speed = 0.0f;
  }

  public void Resume() {
    animator.speed = 1.0f;
  }

  public void Kill() {
    needKill = true;
  }

  public void BeginHit() {
    canHit = true;
  }

  public void EndHit() {
    canHit = false;
  }
  
  public bool update() {
    if (needKill) {
      Destroy(gameObject);
      return false;
    }

    // Reset on every update so that AddHitCombo runs at most once per update, however many
    // monsters this pass hits.
    hasHitPlayer = false;
    Check();
    return true;
  }
  
  public void AABBTreeCollide(AABBNode node) {
    MonsterMovement monsterMovement = (MonsterMovement)node.data;
    if (
        !monsterMovement.logicObject.IsDead() &&
        monsterMovement.gameObject.activeSelf &&
        monsterMovement.minCut == player.GetMinCut() &&
        !monsterHitList.Contains(monsterMovement.logicObject) &&
        monsterMovement.GetAABB().Intersect(boxCenter, boxExtents, boxI, boxJ)) {
      monsterHitList.Add(monsterMovement.logicObject);
      HitMonster(monsterMovement.logicObject);
    }
  }

  private void Check() {
    if (!canHit) {
      return;
    }
    
    Vector3 worldCenter = root.TransformPoint(center);
    // worldX and worldY are the box's half-axes in world space. Their lengths become the extents
    // and their normalized directions become the box axes, so rotation and scale of root carry
    // into the oriented box.
    Vector3 worldX = root.TransformPoint(center + Vector2.right * size.x * 0.5f) - worldCenter;
    Vector3 worldY = root.TransformPoint(center + Vector2.up * size.y * 0.5f) - worldCenter;

    boxCenter = map.GetPosition2D(worldCenter);
    
    float worldLenX = worldX.magnitude;
    float worldLenY = worldY.magnitude;
    
    boxExtents = new Vector2(worldLenX, worldLenY);
    boxI = map.GetDirection2D(worldX / worldLenX);
    boxJ = map.GetDirection2D(worldY / worldLenY);


    Vector2 c = boundCenter;
    Vector2 s = boundSize/2;
    // The x offset is mirrored once for a flipped map and once for left facing, so both together
    // cancel: boundCenter.x = 2 with a flipped map and facing -1 stays 2.
    if (map.IsFlippedX()) {
      c.x = -c.x;
    }
    if (facing < 0) {
      c.x = -c.x;
    }

    float depth;
    Vector2 pos = map.GetPosition2D(transform.position, out depth) + c;

    Vector2 min = pos - s;
    Vector2 max = pos + s;

    // Only a coarse query is made here; the exact oriented-box test happens per candidate in
    // AABBTreeCollide.
    map.QueryMonster(min, max, this);
  }

  private void HitMonster(Monster monster) {
    if (!hasHitPlayer) {
      player.AddHitCombo();
      hasHitPlayer = true;
    }


    // The effect name is set just around this call, so it applies only to this hit and is cleared
    // afterwards.
    monster.SetHitEffectName(hitEffectName);

    player.HitMonsterWithDir(activeSkill, weaponData, monster, new Vector2(facing, 0));

    monster.ClearHitEffectName();


  }
}
