/*
 * Places a pillar effect on the cell map once, then, while its hit window is open, hits each
 * monster overlapping its collider at most once. Start converts the world position to map
 * coordinates and depth, shifts it sideways by xOffset (mirrored when the map is flipped), finds a
 * cut depth from the base cells, then raises it by yOffset and draws it at the nearer of its own
 * depth and the front depth. After Start registers it, the map drives update; BeginHit and EndHit
 * gate Check, and QueryMonster calls back into AABBTreeCollide.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WaterPillar : MonoBehaviour, IAABBTreeQueryCallback, ICellMapUpdatable
{
	private CellMap map;
	private Animator animator;
	
	public float xOffset;
	public float yOffset;
	public float boundWidth;
	public float boundHeight;
	public Player player;
	public UserDeck weaponData;
	public ActiveSkill activeSkill;
	
	private int cutDepth;
	private bool needKill;
	private bool canHit;
	private bool hasHitPlayer;
	private List<Monster> monsterHitList;
	private BoxCollider2D box;
	/// <summary>
	/// After Start, this holds the placed world position with yOffset taken back off its y.
	/// </summary>
	private Vector3 startPos;
	
	public string hitEffectName;
	public Quaternion hitEffectRotation;
	
	void Start()
	{
		map = CellMap.GetInstance();
		map.AddUpdatable(this);
		gameObject.GetComponent<CameraBillboard>().camera = map.GameCamera.gameObject;
		
		box = gameObject.GetComponent<BoxCollider2D>();
		animator = gameObject.GetComponent<Animator>();
		needKill = false;
		hasHitPlayer = false;
		canHit = false;
		monsterHitList = new List<Monster>();
		
		// 일종의 setPosition
		startPos = transform.position;
		
		float depth;
		Vector2 pos2d = map.GetPosition2D(startPos, out depth);
		
		// 캐릭터 방향에 따른 보정
		if (map.IsFlippedX() == false)
		{
			pos2d.x += xOffset;	
		}
		else
		{
			pos2d.x -= xOffset;
		}
		
		int minDepth = Mathf.RoundToInt(depth);
		// Adding 0.5 rounds to the nearest cell, and the 1e-05 nudges pull both edges inward. For
		// example, x = 3 with width 2 gives l = floor(2.50001) = 2 and r = floor(4.49999) = 4.
		int l = Mathf.FloorToInt(pos2d.x - boundWidth * 0.5f + 0.5f + 1e-05f);
		int r = Mathf.FloorToInt(pos2d.x + boundWidth * 0.5f + 0.5f - 1e-05f);
		int t = Mathf.FloorToInt(pos2d.y + 0.5f + 1e-05f);
		
		int tlDepth = map.GetCutDepthFromDepth(l, r, t, t, minDepth, true);
		int trDepth = map.GetCutDepthFromDepth(l, r, t + 1, t + 1, minDepth, true);
		// Min or max follows the same ordering as the front-depth choice below.
		cutDepth = map.IsReversed() == false ? Mathf.Min(tlDepth, trDepth) : Mathf.Max(tlDepth, trDepth);
		
		pos2d.y += yOffset;
		int b = Mathf.FloorToInt(pos2d.y + 0.5f + 1e-05f);
		// Rows b to ty span boundHeight upward from the raised position.
		int ty = Mathf.FloorToInt(pos2d.y + boundHeight + 0.5f - 1e-05f);
		
		int frontDepth = map.GetFrontDepthFromDepth(l, r, b, ty, cutDepth, false);
		
		// 그려지는 깊이는 계산한 depth와 gate 중에 앞선 것
		if (map.IsReversed() == false)
		{
			minDepth = Mathf.Min(minDepth, frontDepth);	
		}
		else
		{
			minDepth = Mathf.Max(minDepth, frontDepth);
		}

		startPos = map.GetPosition3D(pos2d, minDepth);
		transform.position = startPos;
		startPos.y -= yOffset;
	}
	
	public void BeginHit()
	{
		canHit = true;
	}
	
	public void EndHit()
	{
		canHit = false;
	}
	
	public void Kill()
	{
		needKill = true;
	}
	
	public void Pause()
	{
		animator.speed = 0.0f;
	}
	
	public void Resume()
	{
		animator.speed = 1.0f;
	}
	
	/// <summary>
	/// Destroys the object and returns false once Kill was called; otherwise runs Check and returns
	/// true.
	/// </summary>
	public bool update()
	{
		if (needKill)
		{
			Destroy(gameObject);
			return false;
		}
		
		Check();
		return true;
	}
	
	public void AABBTreeCollide(AABBNode node)
	{
		// This cast requires every node in the monster tree to carry a MonsterMovement.
		MonsterMovement movement = (MonsterMovement) node.data;
		// The hit list is never cleared, so each monster is hit at most once per pillar, and only
		// if it stands in the same cut layer.
		if (movement.logicObject.IsDead() == false &&
			movement.gameObject.activeSelf == true &&
			movement.minCut == cutDepth &&
			monsterHitList.Contains(movement.logicObject) == false)
		{
			monsterHitList.Add(movement.logicObject);
			HitMonster(movement.logicObject);
		}
	}
	
	private void Check()
	{
		if (canHit == false)
		{
			return ;
		}
		
		float depth;
		Vector2 pos2d = map.GetPosition2D(startPos, out depth);
		
		int x = Mathf.FloorToInt(pos2d.x + 0.5f + 1e-05f);
		int y = Mathf.FloorToInt(pos2d.y + 0.5f + 1e-05f);
		// This replaces the cut depth from Start with the value at the single cell under startPos
		// on each check.
		cutDepth = map.GetCutDepthFromDepth(x, x, y, y, Mathf.RoundToInt(depth), true);
		
		Vector2 center = box.center;
		Vector2 halfSize = box.size / 2.0f;
		
		float depthVoid;
		// The collider's center and size are added in map space, not world space.
		Vector2 boxCenter = map.GetPosition2D(transform.position, out depthVoid) + center;
		Vector2 boxMin = boxCenter - halfSize;
		Vector2 boxMax = boxCenter + halfSize;
		
		map.QueryMonster(boxMin, boxMax, this);
	}
	
	private void HitMonster(Monster monster)
	{
		// Adds one combo per pillar, on its first monster hit.
		if (hasHitPlayer == false)
		{
			player.AddHitCombo();
			hasHitPlayer = true;
		}

		// The effect name is set just for this hit and cleared right after it.
		monster.SetHitEffectName(hitEffectName);
		monster.SetHitEffectRotation(Quaternion.Inverse(monster.root.rotation) * hitEffectRotation);
		player.HitMonsterWithDir(activeSkill, weaponData, monster, Vector2.up);
		monster.ClearHitEffectName();
	}
}
