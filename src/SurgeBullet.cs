/*
 * A circular hit area that follows an animated object and is stepped through the CellMap updatable
 * list. Start registers it, takes a char id and turns the player's move frames into normalized
 * animation times. Each update then recomputes its 2D position and cut depth and pushes the visual
 * root back in z. Only while BeginHit has opened the hit window does it query the map's monsters
 * with itself as the callback. AABBTreeCollide damages monsters by the interval rules, and hits or
 * cell contact can jump or mirror the player's animation.
 */
using UnityEngine;
using System.Collections.Generic;

public class SurgeBullet : MonoBehaviour, IAABBTreeQueryCallback, ICellMapUpdatable {
	
	private CellMap map;
	private Animator animator;
	private Transform root;
	public Player player;
	public UserDeck weaponData;
	public ActiveSkill activeSkill;
	
	public int facing;
	private int hitFacing;
	
	private bool canHit;
	private bool needKill;
	/// <summary>
	/// Holds the last curTime at which each monster was hit or touched; a monster's first contact
	/// adds it, so Count &gt; 0 means something was hit since Start.
	/// </summary>
	private Dictionary<Monster, float> monsterHitList;
	
	public float radius;
	
	private Vector2 pos;
	private int depth;
	private int cutDepth;
	
	private float curTime;
	
	private int minY;
	
	private int charId;
	
	public int startMoveFrame;
	public int endMoveFrame;
	
	private float startMoveNormalizeFrame;
	private float endMoveNormalizeFrame;
	private float midMoveNormalizeFrame;
	
	private bool canFastForward;
	private bool forceFastForward;
	
	public float hitInterval;
	
	public string hitEffectName;
	
	public bool goThroughObjects;
	
	public bool hasMultipleHits;
	
	private void Start() {
		animator = gameObject.GetComponent<Animator>();
		root = transform.GetChild(0);
		map = CellMap.GetInstance();
		map.AddUpdatable(this);
		
		canHit = false;
		needKill = false;
		monsterHitList = new Dictionary<Monster, float>();
		
		charId = map.GetCharId();
		
		float logicZ;
		pos = map.GetPosition2D(transform.position, out logicZ);
		depth = Mathf.RoundToInt(logicZ);
		
		// Frame counts at 30 per second over the animation length give normalized times, e.g.
		// startMoveFrame 6 with AnimDuration 1 gives 0.2; the midpoint is where hit direction
		// flips and mirroring pivots.
		startMoveNormalizeFrame = startMoveFrame / player.AnimDuration / 30.0f;
		endMoveNormalizeFrame = endMoveFrame / player.AnimDuration / 30.0f;
		midMoveNormalizeFrame = (startMoveNormalizeFrame + endMoveNormalizeFrame) * 0.5f;
		
		minY = Mathf.RoundToInt(player.GetPosition().y);
		
		canFastForward = true;
		forceFastForward = false;
		
		curTime = 0.0f;
	}
	
	public void Pause() {
		animator.speed = 0.0f;
	}
	
	public void Resume() {
		animator.speed = 1.0f;
	}
	
	public void EndHit() {
		canHit = false;
	}
	
	public void BeginHit() {
		canHit = true;
	}
		
	public void Kill() {
		needKill = true;
		map.ReturnCharId(charId);
	}
	
	public void AABBTreeCollide(AABBNode node) {
		MonsterMovement mm = (MonsterMovement)node.data;
		// The query only tested the square box, so this checks the circle itself, the same cut
		// depth and a living, active monster.
		if (!mm.logicObject.IsDead() && mm.gameObject.activeSelf && mm.minCut == cutDepth && mm.GetAABB().IntersectCircle(pos, radius)) {
			float time;
			if (!monsterHitList.TryGetValue(mm.logicObject, out time)) {
				monsterHitList.Add(mm.logicObject, curTime);
				HitMonster(mm.logicObject);
			}
			else if (curTime - time > hitInterval) {
				HitMonster(mm.logicObject);
				monsterHitList[mm.logicObject] = curTime;
			}
			else if (!hasMultipleHits) {
				monsterHitList[mm.logicObject] = curTime;
			}
		}
	}
	
	public bool update() {
		// Kill only sets the flag, so the object is destroyed on the following update, which then
		// returns false.
		if (needKill) {
			Destroy(gameObject);
			return false;
		}
		
		curTime += Time.deltaTime;
		
		float logicZ;
		pos = map.GetPosition2D(transform.position, out logicZ);
		
		Vector2 rangeRadius = new Vector2(radius, radius);
		
		Vector2 min = pos - rangeRadius;
		Vector2 max = pos + rangeRadius;
		
		// Cells are centred on integers, so adding 0.5 and flooring gives a coordinate's cell, and
		// the epsilon keeps an exact boundary out of the neighbour, e.g. min.x 1.5 and max.x 2.5
		// both give cell 2; rows below the player's starting y are left out.
		int minX = Mathf.FloorToInt(min.x + 0.5f + 1e-05f);
		int maxX = Mathf.FloorToInt(max.x + 0.5f - 1e-05f);
		int minZ = Mathf.Max(minY, Mathf.FloorToInt(min.y + 0.5f + 1e-05f));
		int maxZ = Mathf.FloorToInt(max.y + 0.5f - 1e-05f);
		
		cutDepth = map.GetCutDepthFromDepth(minX, maxX, minZ, maxZ, depth, false);
		
		map.UpdateDepth(charId, cutDepth);
		
		// moveZ is never positive: it is negated if above zero, then shifted back by 1 for charId
		// 0 down to 0.2 for charId 4 and above, e.g. charId 2 subtracts 0.6.
		float moveZ = Mathf.Clamp(cutDepth, map.GetMinDepth() - 1, map.GetMaxDepth() + 1) - depth;
		if (moveZ > 0.0f) {
			moveZ = -moveZ;
		}
		
		float rate = Mathf.Min(charId / 4.0f, 1.0f);
		moveZ -= 1.0f - rate * 0.8f;
		
		Vector3 localPos = Vector3.zero;
		if (map.IsFront()) {
			localPos.z = (moveZ - 1.0f) * -facing;
		}
		else {
			localPos.z = moveZ - 1.0f;
		}
		root.localPosition = localPos;
		
		if (!canHit) {
			return true;
		}
		
		float animTime = player.AnimTime;
		// Past the midpoint of the move, hits push monsters against facing.
		hitFacing = animTime > midMoveNormalizeFrame ? -facing : facing;
		
		map.QueryMonster(min, max, this);
		
		if (!goThroughObjects) {
			if (forceFastForward || canFastForward) {	
				// Contact before movement starts defers the jump through forceFastForward until
				// the next contact, which jumps to endMoveNormalizeFrame; contact in the first
				// half mirrors time around the midpoint, e.g. 0.3 with mid 0.4 becomes 0.5.
				if (monsterHitList.Count > 0 || map.ContactCells(pos, radius, depth, minX, minZ, maxX, maxZ, charId)) {
					if (forceFastForward) {
						forceFastForward = false;
						player.SetCurrentAnimationNormalizedTime(0.0f, endMoveNormalizeFrame);
					}
					else if (animTime < startMoveNormalizeFrame) {
						canFastForward = false;
						forceFastForward = true;
					}
					else if (animTime <= midMoveNormalizeFrame) {
						canFastForward = false;
						animTime = 2.0f * midMoveNormalizeFrame - animTime;
						player.SetCurrentAnimationNormalizedTime(0.0f, animTime);
					}
				}
			}
		}
		return true;
	}
	
	private void HitMonster(Monster monster) {
		monster.SetHitEffectName(hitEffectName);
		// The effect name and scatter are set only around this single hit and cleared after it.
		monster.SetHitEffectScatterOffset(Vector2.one * 0.3f);
		player.HitMonsterWithDir(activeSkill, weaponData, monster, new Vector2(hitFacing, 0.0f));
		monster.ClearHitEffectName();
	}
}
