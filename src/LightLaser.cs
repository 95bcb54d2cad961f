/*
 * Drives a straight beam that runs from its spawn point along dir, stretching to the nearest
 * reachable monster or to its full length, and striking that monster at a fixed interval. Start
 * runs once: it fixes the beam's cell span, shortens maxLength to the first blocking cell found by
 * FirstXContactCell, records each column's cut depth, and registers with the CellMap to receive
 * update calls. Each update keeps or replaces the target through IsValid and a QueryMonster pass
 * that calls back into AABBTreeCollide, then sets scale. LateUpdate copies scale onto the mesh.
 * BeginHit enables strikes, End stops targeting and strikes, and Kill destroys the object on the
 * next update.
 */
using UnityEngine;
using System;

public class LightLaser : MonoBehaviour, IAABBTreeQueryCallback, ICellMapUpdatable
{
	public Transform meshTransform;
	public float meshBashScale;

	private float meshScaleMultiplier;
	private float meshBasePosX;
	private float meshBaseScaleX;
	
	public Transform[] moveToFrontTransforms;
	
	[Serializable]
	public class ParticleInfo
	{
		public ParticleSystemRenderer renderer;
		public float scaleMultiplier;
		public float scaleOffset;
	}
	
	public ParticleInfo[] particleInfos;

	public ParticleSystem[] particleSystems;
	
	public float height;
	public float maxLength;
	
	public Player player;
	public UserDeck weaponData;
	public ActiveSkill activeSkill;

	/// <summary>
	/// The sign picks the beam's direction along the 2D x axis: positive extends toward larger x,
	/// anything else toward smaller x.
	/// </summary>
	public int dir;
	/// <summary>
	/// dir mirrored when the map is flipped on x; passed as the direction of each hit.
	/// </summary>
	private int hitDir;
	
	private float scale;
	private bool needKill;
	
	private CellMap map;
	
	private Monster target;
	private float targetDist;
	private Vector2 minPos;
	private Vector2 maxPos;
	private int x0;
	private int x1;
	
	private Vector2 pos2D;
	/// <summary>
	/// One cut depth per beam column, stored in order from x0 toward x1, so an index is the
	/// column's distance from x0.
	/// </summary>
	private int[] cutDepths;
	
	private Animator animator;
	
	private bool isActive;
	
	private bool canHit = false;
	private float hitTimer;
	public float hitInterval;
	public int maxHit;
	
	public string hitEffectName;
	
	private void Start()
	{
		animator = gameObject.GetComponent<Animator>();
	
		map = CellMap.GetInstance();
		map.AddUpdatable(this);
		
		hitDir = dir * ((map.IsFlippedX()) ? -1 : 1);
		
		float curDepth;
		Vector3 pos = transform.position;
		pos2D = map.GetPosition2D(pos, out curDepth);
		
		int curDepthI = Mathf.RoundToInt(curDepth);
		
		if (dir > 0)
		{
			// Cells are centred on integers, so adding 0.5 and flooring maps a position to its
			// cell. The epsilons make an edge lying exactly on a border count only the cell inside
			// the span. Example: pos2D.x 3.2, maxLength 5 and a positive dir give x0 3 and x1 8.
			x0 = Mathf.FloorToInt(pos2D.x + 0.5f + 1e-5f);
			x1 = Mathf.FloorToInt(pos2D.x + maxLength + 0.5f - 1e-5f);
		}
		else
		{
			x0 = Mathf.FloorToInt(pos2D.x + 0.5f - 1e-5f);
			x1 = Mathf.FloorToInt(pos2D.x - maxLength + 0.5f + 1e-5f);
		}
		
		int minY = Mathf.FloorToInt(pos2D.y - height * 0.5f + 0.5f + 1e-5f);
		int maxY = Mathf.FloorToInt(pos2D.y + height * 0.5f + 0.5f - 1e-5f);
		
		int hitX;
		if (map.FirstXContactCell(curDepthI, x0, minY, x1, maxY, 0, out hitX))
		{
			if (dir > 0)
			{
				// Shortens the beam to the near face of the first blocking cell: pos2D.x 3.2 and
				// hitX 6 give 6 - 0.5 - 3.2 = 2.3, clamped between zero and the old length.
				maxLength = Mathf.Clamp(hitX - 0.5f - pos2D.x, 0.0f, maxLength);
			}
			else
			{
				maxLength = Mathf.Clamp(pos2D.x - hitX - 0.5f, 0.0f, maxLength);
			}
		}
		
		// x0 and x1 are not moved by the shortening above, so depths cover the full original span.
		if (x0 <= x1)
		{
			cutDepths = new int[x1 - x0 + 1];
			for (int x = x0; x <= x1; x++)
			{
				cutDepths[x - x0] = map.GetCutDepthFromDepth(x, x, minY, maxY, curDepthI, true);
			}
		}
		else
		{
			cutDepths = new int[x0 - x1 + 1];
			for (int x = x0; x >= x1; x--)
			{
				cutDepths[x0 - x] = map.GetCutDepthFromDepth(x, x, minY, maxY, curDepthI, true);
			}
		}
		
		// The target query box uses the possibly shortened length, so monsters beyond a blocking
		// cell are not found.
		minPos = maxPos = pos2D;
		minPos.y -= height * 0.5f;
		maxPos.y += height * 0.5f;
		if (dir > 0)
		{
			maxPos.x += maxLength;
		}
		else
		{
			minPos.x -= maxLength;
		}
		
		needKill = false;
		target = null;
		targetDist = 0.0f;
		
		meshBasePosX = meshTransform.localPosition.x;
		meshBaseScaleX = meshTransform.localScale.x;
		// Resetting to zero makes the first SetScale apply, unless maxLength is itself zero.
		scale = 0.0f;
		SetScale(maxLength);
		
		isActive = true;
		
		canHit = false;
		hitTimer = 0.0f;
	}
	
	/// <summary>
	/// Offsets the local z of each listed transform by value; repeated calls add up.
	/// </summary>
	public void MoveToFront(float value)
	{
		int count = moveToFrontTransforms.Length;
		for (int i = 0; i < count; i++)
		{
			Transform tr = moveToFrontTransforms[i];
			Vector3 pos = tr.localPosition;
			pos.z += value;
			tr.localPosition = pos;
		}
	}
	
	public void Pause()
	{
		animator.speed = 0.0f;
		
		int count = particleSystems.Length;
		for (int i = 0; i < count; i++)
		{
			particleSystems[i].playbackSpeed = 0.0f;
		}
	}
	
	public void Resume()
	{
		animator.speed = 1.0f;

		int count = particleSystems.Length;
		for (int i = 0; i < count; i++)
		{
			particleSystems[i].playbackSpeed = 1.0f;
		}
	}
	
	/// <summary>
	/// Stores the beam length read by LateUpdate and sets each particle renderer's length scale
	/// linearly from it; an unchanged value skips the work.
	/// </summary>
	private void SetScale(float scale)
	{
		if (scale == this.scale) return;
		this.scale = scale;
		
		meshScaleMultiplier = scale / meshBashScale;
		
		int count = particleInfos.Length;
		for (int i = 0; i < count; i++)
		{
			particleInfos[i].renderer.lengthScale = scale * particleInfos[i].scaleMultiplier + particleInfos[i].scaleOffset;
		}
	}
	
	public void End()
	{
		isActive = false;
	}
	
	public void BeginHit()
	{
		canHit = true;
	}
	
	public void Kill()
	{
		needKill = true;
	}
	
	/// <summary>
	/// A monster counts only if it is alive, active, and every beam column it covers has a cut
	/// depth equal to its minimum cut. Only columns overlapping the beam are checked, so a monster
	/// outside the span passes the column test.
	/// </summary>
	private bool IsValid(Monster monster, bool checkCollision)
	{
		if (monster.IsDead()) return false;
		if (!monster.gameObject.activeSelf) return false;
		
		AABB aabb = monster.GetAABB();
		if (checkCollision)
		{
			if (!aabb.Intersect(minPos, maxPos)) return false;
		}
		
		int minCut = monster.GetMinCut();
		int cellMinX = Mathf.FloorToInt(aabb.min.x + 0.5f + 1.0e-5f);
		int cellMaxX = Mathf.FloorToInt(aabb.max.x + 0.5f - 1.0e-5f);
		
		if (dir > 0)
		{
			cellMinX = Mathf.Max(x0, cellMinX);
			cellMaxX = Mathf.Min(x1, cellMaxX);
			for (int x = cellMinX; x <= cellMaxX; x++)
			{
				if (cutDepths[x - x0] != minCut) return false;
			}
		}
		else
		{
			cellMinX = Mathf.Max(x1, cellMinX);
			cellMaxX = Mathf.Min(x0, cellMaxX);
			for (int x = cellMinX; x <= cellMaxX; x++)
			{
				if (cutDepths[x0 - x] != minCut) return false;
			}
		}
		
		return true;
	}
	
	private float GetMonsterDist(Monster monster)
	{
		if (dir > 0)
		{
			// Gap from the beam origin to the monster's near edge, zero once the origin is inside
			// it; this is the length the beam is drawn to.
			return Mathf.Max(monster.GetAABB().min.x - pos2D.x, 0.0f);
		}
		else
		{
			return Mathf.Max(pos2D.x - monster.GetAABB().max.x, 0.0f);
		}
	}
	
	public void AABBTreeCollide(AABBNode node)
	{
		MonsterMovement monsterMovement = (MonsterMovement)node.data;
		Monster monster = monsterMovement.logicObject;
		// The box test is skipped here; the query that calls this is given the beam box.
		if (!IsValid(monster, false)) return;
		
		float dist = GetMonsterDist(monster);
		// Keeps the closest valid monster across all callbacks of one query.
		if (target == null || dist < targetDist)
		{
			target = monster;
			targetDist = dist;
		}
	}
	
	private void FindNewTarget()
	{
		target = null;
		targetDist = 0.0f;
		
		map.QueryMonster(minPos, maxPos, this);
	}
	
	public bool update()
	{
		if (needKill)
		{
			Destroy(gameObject);
			return false;
		}
		
		if (isActive)
		{
			if (target != null)
			{
				// A kept target may have moved, so it is retested against the beam box as well.
				if (!IsValid(target, true))
				{
					FindNewTarget();
				}
				else
				{
					targetDist = GetMonsterDist(target);
				}
			}
			else
			{
				FindNewTarget();
			}
			
			if (canHit)
			{
				hitTimer -= Time.deltaTime;
			}
			
			if (target == null)
			{
				SetScale(maxLength);
			}
			else
			{
				SetScale(targetDist);
				
				if (canHit)
				{
					if (hitTimer <= 0.0f)
					{
						if (maxHit > 0)
						{
							HitMonster(target);
						}
					}
				}
			}
			
			// The timer is reset and one count of maxHit spent on each expiry, whether or not a
			// target was struck. Because hitTimer starts at zero, the first strike lands on the
			// first update after BeginHit, then every hitInterval seconds.
			if (canHit)
			{
				if (hitTimer <= 0.0f)
				{
					hitTimer = hitInterval;
					maxHit--;
				}
			}
		}
		
		return true;
	}
	
	private void HitMonster(Monster monster)
	{
		monster.SetHitEffectName(hitEffectName);
		player.HitMonsterWithDir(activeSkill, weaponData, monster, new Vector2(hitDir, 0.0f));
		monster.ClearHitEffectName();
	}

	private void LateUpdate()
	{
		Vector3 pos = meshTransform.localPosition;
		// Only scale is applied to x of the mesh, from its authored x; meshBashScale is the length the
		// mesh is authored at.
		pos.x = meshBasePosX * scale / meshBashScale;
		meshTransform.localPosition = pos;
		
		Vector3 scaleVec = meshTransform.localScale;
		scaleVec.x = meshBaseScaleX * meshScaleMultiplier;
		meshTransform.localScale = scaleVec;
	}
}
