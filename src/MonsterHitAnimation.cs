/*
 * Applies a skill's hit box to monsters while the effect plays, with the player paused and made
 * invincible from Start, and optionally hidden, until ShowPlayer restores them. BeginHit and
 * EndHit open and close a hit window. During that window each update runs Check, which maps a
 * rectangle on collideNode into the 2D map, caches the cut depth of every cell under its bounds
 * and queries monsters. AABBTreeCollide, called back by that query, strikes each monster at most
 * once per window. Kill destroys the object on the next update.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterHitAnimation :
	MonoBehaviour,
	IAABBTreeQueryCallback,
	ICellMapUpdatable
{
	public Vector2 size;
	public Vector2 center;
	
	public Transform collideNode;
	public Transform[] moveToFrontNodes;
	
	private bool needKill;
	
	private CellMap map;
	
	public Player player;
	public UserDeck weaponData;
	public ActiveSkill activeSkill;
	
	public int facing;
	
	private bool hasHitPlayer;
	private bool canHit;
	
	/// <summary>
	/// Map depth of the spawn point, rounded once in Start; every cut-depth lookup is made from it.
	/// </summary>
	private int depth;
	
	/// <summary>
	/// Oriented hit box in map 2D space: its centre, half sizes along its own axes, and those axes
	/// as unit directions, rebuilt by each Check.
	/// </summary>
	private Vector2 boxCenter;
	private Vector2 boxExtents;
	private Vector2 boxI;
	private Vector2 boxJ;
	
	/// <summary>
	/// Integer cell bounds of the box's axis-aligned bounds, with boxHeightRange cells per column;
	/// they index minCutList.
	/// </summary>
	private int boxMinX;
	private int boxMinY;
	private int boxMaxX;
	private int boxMaxY;
	
	private int boxHeightRange;
	
	private Animator[] animators;
	private int numAnimators;
	private ParticleSystem[] particleSystems;
	private int numParticleSystems;
	
	/// <summary>
	/// Monsters already struck in the current hit window; cleared by EndHit.
	/// </summary>
	private List<Monster> monsterHitList;
	
	public string hitEffectName;
	
	/// <summary>
	/// Cut depth of each cell in the bounds, column by column, filled by Check and read by
	/// AABBTreeCollide.
	/// </summary>
	private List<int> minCutList;
	
	private void Start()
	{
		
		map = CellMap.GetInstance();
		if (gameObject.GetComponent<CameraBillboard>() != null)
		{
			gameObject.GetComponent<CameraBillboard>().camera = map.GameCamera.gameObject;
		}
		map.AddUpdatable(this);
		
		animators = gameObject.GetComponentsInChildren<Animator>();
		numAnimators = animators.Length;
		
		particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
		numParticleSystems = particleSystems.Length;
		
		depth = Mathf.RoundToInt(map.GetDepth(transform.position));
		
		needKill = false;
		
		hasHitPlayer = false;
		
		canHit = false;
		
		monsterHitList = new List<Monster>();
		
		minCutList = new List<int>();
		
		player.Pause();
		player.StartInvincible();
	}
	
	public void Pause()
	{
		for (int i = 0; i < numAnimators; i++)
		{
			animators[i].speed = 0.0f;
		}
		
		for (int i = 0; i < numParticleSystems; i++)
		{
			particleSystems[i].playbackSpeed = 0.0f;
		}
	}
	
	public void Resume()
	{
		for (int i = 0; i < numAnimators; i++)
		{
			animators[i].speed = 1.0f;
		}
		
		for (int i = 0; i < numParticleSystems; i++)
		{
			particleSystems[i].playbackSpeed = 1.0f;
		}
	}
	
	public void HidePlayer()
	{
		player.Hide();
	}
	
	public void ShowPlayer()
	{
		player.Show();
		player.Resume();
		player.EndInvincible();
	}
	
	public void Kill()
	{
		needKill = true;
	}
	
	public void BeginHit()
	{
		canHit = true;
	}
	
	public void EndHit()
	{
		canHit = false;
		monsterHitList.Clear();
	}
	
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
		MonsterMovement monsterMovement = (MonsterMovement)node.data;
		if (monsterMovement.logicObject.IsDead()) return;
		
		if (!monsterMovement.gameObject.activeSelf) return;
		
		Vector2 monsterMin = monsterMovement.GetAABB().min;
		Vector2 monsterMax = monsterMovement.GetAABB().max;
		
		// Clips the monster's cell span to the box's cells; no overlap means no hit.
		int monsterMinX = Mathf.Max(Mathf.FloorToInt(monsterMin.x + 0.5f + 1.0e-5f), boxMinX);
		int monsterMaxX = Mathf.Min(Mathf.FloorToInt(monsterMax.x + 0.5f - 1.0e-5f), boxMaxX);
		if (monsterMinX > monsterMaxX) return;
		
		int monsterMinY = Mathf.Max(Mathf.FloorToInt(monsterMin.y + 0.5f + 1.0e-5f), boxMinY);
		int monsterMaxY = Mathf.Min(Mathf.FloorToInt(monsterMax.y + 0.5f - 1.0e-5f), boxMaxY);
		if (monsterMinY > monsterMaxY) return;
		
		bool minCutMatch = false;
		// One cell whose stored cut depth equals the monster's minimum cut is enough. Example:
		// boxMinX 2, boxMinY 5 and boxHeightRange 3 make cell (3, 6) read index 1*3 + 1 = 4.
		for (int x = monsterMinX; x <= monsterMaxX && !minCutMatch; x++)
		{
			for (int y = monsterMinY; y <= monsterMaxY; y++)
			{
				int index = (x - boxMinX) * boxHeightRange + (y - boxMinY);
				if (minCutList[index] == monsterMovement.minCut)
				{
					minCutMatch = true;
					break;
				}
			}
		}
		
		if (minCutMatch)
		{
			if (!monsterHitList.Contains(monsterMovement.logicObject))
			{
				// The turned box is tested last, after the cheaper cell and repeat checks.
				if (monsterMovement.GetAABB().Intersect(boxCenter, boxExtents, boxI, boxJ))
				{
					monsterHitList.Add(monsterMovement.logicObject);
					HitMonster(monsterMovement.logicObject);
				}
			}
		}
	}
	
	private void Check()
	{
		if (!canHit) return;
		
		// Reset on each Check so AddHitCombo runs once per update that strikes any monster.
		hasHitPlayer = false;
		
		// Centre and half-axis vectors of the local rectangle in world space, so rotation and
		// scale of collideNode carry over.
		Vector3 worldCenter = collideNode.TransformPoint(center);
		Vector3 worldExtentsX = collideNode.TransformPoint(center + Vector2.right * size.x * 0.5f) - worldCenter;
		Vector3 worldExtentsY = collideNode.TransformPoint(center + Vector2.up * size.y * 0.5f) - worldCenter;
		
		boxCenter = map.GetPosition2D(worldCenter);
		
		float extentsX = worldExtentsX.magnitude;
		float extentsY = worldExtentsY.magnitude;
		
		boxExtents = new Vector2(extentsX, extentsY);
		boxI = map.GetDirection2D(worldExtentsX / extentsX);
		boxJ = map.GetDirection2D(worldExtentsY / extentsY);
		
		// The bound's half size takes each axis' reach on x and y, so a turned box keeps all four
		// corners inside it.
		Vector2 boxHalf = new Vector2(Mathf.Abs(boxI.x) * extentsX + Mathf.Abs(boxJ.x) * extentsY, Mathf.Abs(boxI.y) * extentsX + Mathf.Abs(boxJ.y) * extentsY);
		Vector2 boxMin = boxCenter - boxHalf;
		Vector2 boxMax = boxCenter + boxHalf;
		
		// Min stays below max; the swaps only keep that order.
		if (boxMin.x > boxMax.x)
		{
			float tempX = boxMin.x;
			boxMin.x = boxMax.x;
			boxMax.x = tempX;
		}
		
		if (boxMin.y > boxMax.y)
		{
			float tempY = boxMin.y;
			boxMin.y = boxMax.y;
			boxMax.y = tempY;
		}
		
		// Same cell rounding as the monster spans: adding 0.5 and flooring, with epsilons so an
		// edge on a border counts only the inner cell.
		boxMinX = Mathf.FloorToInt(boxMin.x + 0.5f + 1.0e-5f);
		boxMaxX = Mathf.FloorToInt(boxMax.x + 0.5f - 1.0e-5f);
		if (boxMinX > boxMaxX) return;
		
		boxMinY = Mathf.FloorToInt(boxMin.y + 0.5f + 1.0e-5f);
		boxMaxY = Mathf.FloorToInt(boxMax.y + 0.5f - 1.0e-5f);
		boxHeightRange = boxMaxY - boxMinY + 1;
		if (boxHeightRange <= 0) return;
		
		minCutList.Clear();
		
		for (int x = boxMinX; x <= boxMaxX; x++)
		{
			for (int y = boxMinY; y <= boxMaxY; y++)
			{
				int minCut = map.GetCutDepthFromDepth(x, x, y, y, depth, false);
				minCutList.Add(minCut);
			}
		}
		
		// The query uses the unrounded bounds; AABBTreeCollide relies on the fields set above.
		map.QueryMonster(boxMin, boxMax, this);
	}
	
	private void HitMonster(Monster monster)
	{
		if (!hasHitPlayer)
		{
			player.AddHitCombo();
			hasHitPlayer = true;
		}
		monster.SetHitEffectName(hitEffectName);
		// The hit direction is the box's first axis, negated unless the map is flipped on x.
		player.HitMonsterWithDir(activeSkill, weaponData, monster, boxI * ((map.IsFlippedX()) ? 1 : -1));
		monster.ClearHitEffectName();
	}
}
