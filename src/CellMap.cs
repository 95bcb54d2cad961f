using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>The physics constants: gravity (units/s²) and the fixed step.</summary>
public static class World
{
	public static Vector2 gravity = new Vector2(0f, -30f);
	public static float timeStep = 1f / 60f;
}

/// <summary>A box in the map plane, on one layer.</summary>
public class AABB
{
	public Vector2 min;
	public Vector2 max;
	public int layer;

	/// <summary>Whether a box (center, half size) on the layers i to j overlaps this one.</summary>
	public bool Intersect(Vector2 center, Vector2 extents, int i, int j)
	{
		return layer >= i && layer <= j
			&& center.x + extents.x >= min.x && center.x - extents.x <= max.x
			&& center.y + extents.y >= min.y && center.y - extents.y <= max.y;
	}

	public bool Intersect(Vector2 min, Vector2 max)
	{
		return max.x >= this.min.x && min.x <= this.max.x && max.y >= this.min.y && min.y <= this.max.y;
	}

	public bool IntersectY(AABB other)
	{
		return other.max.y >= min.y && other.min.y <= max.y;
	}

	public bool IntersectCircle(Vector2 center, float radius)
	{
		Vector2 near = new Vector2(Mathf.Clamp(center.x, min.x, max.x), Mathf.Clamp(center.y, min.y, max.y));
		return (near - center).magnitude <= radius;
	}

	/// <summary>Whether a turned box (center, half sizes along the unit axes i and j) overlaps this one: no separating axis.</summary>
	public bool Intersect(Vector2 center, Vector2 extents, Vector2 i, Vector2 j)
	{
		Vector2 c = (min + max) * 0.5f, h = (max - min) * 0.5f, d = center - c;
		float rx = Mathf.Abs(i.x) * extents.x + Mathf.Abs(j.x) * extents.y;
		float ry = Mathf.Abs(i.y) * extents.x + Mathf.Abs(j.y) * extents.y;
		if (Mathf.Abs(d.x) > h.x + rx || Mathf.Abs(d.y) > h.y + ry) { return false; }
		if (Mathf.Abs(d.x * i.x + d.y * i.y) > extents.x + h.x * Mathf.Abs(i.x) + h.y * Mathf.Abs(i.y)) { return false; }
		return Mathf.Abs(d.x * j.x + d.y * j.y) <= extents.y + h.x * Mathf.Abs(j.x) + h.y * Mathf.Abs(j.y);
	}
}

/// <summary>Something the CellMap runs each unpaused frame (update() false: it leaves), paused and resumed with the map.</summary>
public interface ICellMapUpdatable
{
	bool update();
	void Pause();
	void Resume();
}

public class AABBNode
{
	public AABB box;
	public object data;
}

public interface IAABBTreeQueryCallback
{
	void AABBTreeCollide(AABBNode node);
}

/// <summary>
/// The battle map: cells (i, j, layer) of one unit at world (i, j, layer), solid where the level
/// says '#'; the camera looks along +z. Each frame it runs the characters' update(), then their
/// physics in World.timeStep steps, then their hit windows, then moves their objects.
/// </summary>
public class CellMap : MonoBehaviour
{
	public class LevelMonster
	{
		public int MonsterId;
		public int Level;
		public int[] cell;
		public float[] Extra;
	}

	/// <summary>A level file: layers of rows (top row first, '#' solid), the player's and the monsters' cells.</summary>
	public class Level
	{
		public string[][] layers;
		public int[] player;
		public List<LevelMonster> monsters = new List<LevelMonster>();
	}

	private static CellMap instance;

	public Camera GameCamera;
	public PlayerMovement player;
	public Player playerLogic;
	public Level level;

	private readonly List<Character> m_characters = new List<Character>();
	private readonly List<ProjectileMovement> m_projectiles = new List<ProjectileMovement>();
	private readonly List<ICellMapUpdatable> m_updatables = new List<ICellMapUpdatable>();
	private readonly Stack<int> m_freeCharIds = new Stack<int>();
	private readonly Dictionary<int, int> m_charDepths = new Dictionary<int, int>();
	private int m_nextCharId;
	private float m_stepTime;
	private bool m_paused;
	/// <summary>The map's lowest y (the bottom row is at 0).</summary>
	public float minY;

	public static CellMap GetInstance() { return instance; }
	public static bool HasInstance() { return instance != null; }

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}

	public void Load(Stream stream)
	{
		level = JsonFx.Json.JsonReader.Deserialize<Level>(new StreamReader(stream).ReadToEnd());
	}

	public bool IsSolid(int i, int j, int layer)
	{
		if (layer < 0 || layer >= level.layers.Length) { return false; }
		string[] rows = level.layers[layer];
		int row = rows.Length - 1 - j;
		return row >= 0 && row < rows.Length && i >= 0 && i < rows[row].Length && rows[row][i] == '#';
	}

	/// <summary>Puts a character on the map, standing at the bottom of its cell (i, j, layer).</summary>
	public void AddCharacter(Character character, int[] cell)
	{
		ObjectMovement movement = character.movement;
		movement.map = this;
		movement.layer = cell.Length > 2 ? cell[2] : 0;
		movement.SetPosition(new Vector2(cell[0], cell[1] - 0.5f));
		movement.Init();
		MonsterMovement monsterMovement = movement as MonsterMovement;
		if (monsterMovement != null) {
			monsterMovement.yBase = cell[1];
			// The floor run: the solid cells joined to the one under its cell.
			int i0 = cell[0], i1 = cell[0];
			while (IsSolid(i0 - 1, cell[1] - 1, movement.layer) && !IsSolid(i0 - 1, cell[1], movement.layer)) { i0--; }
			while (IsSolid(i1 + 1, cell[1] - 1, movement.layer) && !IsSolid(i1 + 1, cell[1], movement.layer)) { i1++; }
			monsterMovement.minX = i0;
			monsterMovement.maxX = i1;
		}
		movement.SyncTransform();
		m_characters.Add(character);
	}

	public bool IsPaused { get { return m_paused; } }

	/// <summary>Stops the map's frames; its updatables pause.</summary>
	public void Pause()
	{
		m_paused = true;
		foreach (ICellMapUpdatable u in m_updatables) { u.Pause(); }
	}

	public void Resume()
	{
		m_paused = false;
		foreach (ICellMapUpdatable u in m_updatables) { u.Resume(); }
	}

	public void AddUpdatable(ICellMapUpdatable updatable)
	{
		m_updatables.Add(updatable);
	}

	/// <summary>A world point in the map's plane (x, y); its depth is its layer (z).</summary>
	public Vector2 GetPosition2D(Vector3 pos) { return new Vector2(pos.x, pos.y); }
	public Vector2 GetPosition2D(Vector3 pos, out float depth) { depth = pos.z; return new Vector2(pos.x, pos.y); }
	public Vector3 GetPosition3D(Vector2 pos, float depth) { return new Vector3(pos.x, pos.y, depth); }
	public Vector2 GetDirection2D(Vector3 dir) { return new Vector2(dir.x, dir.y); }
	public float GetDepth(Vector3 pos) { return pos.z; }
	/// <summary>The world direction of the map's -x.</summary>
	public Vector3 GetMoveDir() { return new Vector3(-1, 0, 0); }
	public bool IsFlippedX() { return false; }
	public bool IsReversed() { return false; }
	public bool IsFront() { return true; }
	public int GetMinDepth() { return 0; }
	public int GetMaxDepth() { return level.layers.Length - 1; }

	/// <summary>The layers do not overlap: the cut and front depths of cells are the depth.</summary>
	public int GetCutDepthFromDepth(int x0, int x1, int y0, int y1, int depth, bool front) { return depth; }
	public int GetFrontDepthFromDepth(int x0, int x1, int y0, int y1, int depth, bool front) { return depth; }
	public void GetDepthRangeFromDepth(int x0, int x1, int y0, int y1, int depth, out int cutDepth, out int frontDepth)
	{
		cutDepth = frontDepth = depth;
	}

	public void GetStandDepth(int charId, int x0, int x1, int y0, int y1, int depth, out int minStandDepth, out int minCut, out int maxCut, out int cutDepth)
	{
		minStandDepth = minCut = maxCut = cutDepth = depth;
	}

	private bool AnySolid(int x0, int x1, int y0, int y1, int depth)
	{
		for (int x = Mathf.Min(x0, x1); x <= Mathf.Max(x0, x1); x++) {
			for (int y = y0; y <= y1; y++) {
				if (IsSolid(x, y, depth)) { return true; }
			}
		}
		return false;
	}

	/// <summary>Whether a solid cell of the range on the layer overlaps the turned box.</summary>
	public bool ContactCells(Vector2 center, Vector2 extents, Vector2 i, Vector2 j, int depth, int x0, int y0, int x1, int y1)
	{
		for (int x = x0; x <= x1; x++) {
			for (int y = y0; y <= y1; y++) {
				AABB cell = new AABB { min = new Vector2(x - 0.5f, y - 0.5f), max = new Vector2(x + 0.5f, y + 0.5f) };
				if (IsSolid(x, y, depth) && cell.Intersect(center, extents, i, j)) { return true; }
			}
		}
		return false;
	}

	/// <summary>Whether a solid cell of the range on the layer overlaps the circle.</summary>
	public bool ContactCells(Vector2 pos, float radius, int depth, int x0, int y0, int x1, int y1, int charId)
	{
		for (int x = x0; x <= x1; x++) {
			for (int y = y0; y <= y1; y++) {
				AABB cell = new AABB { min = new Vector2(x - 0.5f, y - 0.5f), max = new Vector2(x + 0.5f, y + 0.5f) };
				if (IsSolid(x, y, depth) && cell.IntersectCircle(pos, radius)) { return true; }
			}
		}
		return false;
	}

	/// <summary>The first column from x0 towards x1 with a solid cell in rows y0 to y1.</summary>
	public bool FirstXContactCell(int depth, int x0, int y0, int x1, int y1, int charId, out int hitX)
	{
		int step = x1 >= x0 ? 1 : -1;
		for (hitX = x0; hitX != x1 + step; hitX += step) {
			if (AnySolid(hitX, hitX, y0, y1, depth)) { return true; }
		}
		return false;
	}

	public int GetCharId() { return m_freeCharIds.Count > 0 ? m_freeCharIds.Pop() : m_nextCharId++; }
	public void ReturnCharId(int charId) { m_charDepths.Remove(charId); m_freeCharIds.Push(charId); }
	public void UpdateDepth(int charId, int depth) { m_charDepths[charId] = depth; }

	/// <summary>How many rows a body on columns x0 to x1, feet in row y0, falls to stand on a solid cell (at most maxDist); -1: none.</summary>
	public int SnapToGround(int charId, int x0, int x1, int y0, int y1, ref int depth, ref int cutDepth, int maxDist)
	{
		for (int n = 0; n <= maxDist; n++) {
			if (AnySolid(x0, x1, y0 - n, y1 - n, depth)) { return -1; }
			if (AnySolid(x0, x1, y0 - n - 1, y0 - n - 1, depth)) { return n; }
		}
		return -1;
	}

	/// <summary>A spot on the floor under pos, out of the walls; else beside the player.</summary>
	public Vector3 SnapToValidStandPosition(Vector3 pos, int charId, Vector3 playerPos, float width)
	{
		int layer = Mathf.RoundToInt(pos.z), x = Mathf.FloorToInt(pos.x + 0.5f), y = Mathf.FloorToInt(pos.y + 0.5f + 0.0001f);
		if (IsSolid(x, y, layer)) { return playerPos; }
		while (y > 0 && !IsSolid(x, y - 1, layer)) { y--; }
		return new Vector3(pos.x, y - 0.5f, pos.z);
	}

	/// <summary>Puts a summon on the map at pos, on the layer of its z.</summary>
	public void AddSummon(SummonMonster summon, Vector3 pos)
	{
		ObjectMovement movement = summon.movement;
		movement.map = this;
		movement.layer = Mathf.RoundToInt(pos.z);
		movement.SetPosition(pos);
		movement.Init();
		m_characters.Add(summon);
	}

	/// <summary>The direction towards the camera, which looks along +z.</summary>
	public Vector3 GetCamDir()
	{
		return new Vector3(0, 0, -1);
	}

	/// <summary>Puts an effect's projectile on the map at the effect's position, on the layer of its z.</summary>
	public ProjectileMovement AddProjectile(GameObject effect)
	{
		ProjectileMovement movement = effect.GetComponent<ProjectileMovement>();
		Projectile projectile = effect.GetComponent<Projectile>();
		movement.logicObject = projectile;
		projectile.movement = movement;
		projectile.life = 0;
		projectile.hasHit = projectile.hasTouch = false;
		movement.map = this;
		movement.isAlive = true;
		Vector3 pos = effect.transform.position;
		movement.layer = Mathf.RoundToInt(pos.z);
		movement.Init();
		// A pooled projectile sets itself up again on its first frame.
		projectile.needStart = true;
		movement.SetPosition(new Vector2(pos.x, pos.y));
		m_projectiles.Add(movement);
		return movement;
	}

	/// <summary>
	/// A projectile's frame: it flies; a solid cell or a target touches it; the targets of its category
	/// (2 the player, 4 monsters) met before its first hit are hit; then its update(). Dead, it leaves
	/// the map and its effect goes back to the pool.
	/// </summary>
	private void UpdateProjectile(ProjectileMovement movement, int steps)
	{
		Projectile projectile = movement.logicObject;
		if (projectile.needStart) {
			projectile.needStart = false;
			projectile.SendMessage("Start", null, SendMessageOptions.DontRequireReceiver);
		}
		if (!movement.Fly(steps)) { projectile.hasTouch = true; }
		bool hit = projectile.hasHit;
		AABB box = movement.GetAABB();
		Vector2 center = (box.min + box.max) * 0.5f, extents = (box.max - box.min) * 0.5f;
		foreach (Character character in m_characters.ToArray()) {
			int category = character is Player ? 2 : character is Monster ? 4 : 0;
			if ((projectile.targetCategory & category) == 0 || character.IsDead() || !character.gameObject.activeSelf) { continue; }
			if (category == 4 ? !projectile.CanHit((MonsterMovement)character.movement)
				: !character.movement.GetAABB().Intersect(center, extents, box.layer, box.layer)) { continue; }
			projectile.hasTouch = true;
			if (!hit) {
				projectile.HitTarget(character);
				projectile.hasHit = true;
			}
		}
		projectile.update();
		if (!movement.isAlive) {
			m_projectiles.Remove(movement);
			EffectPool.GetInstance().DestroyEffect(movement.gameObject.name, movement.gameObject);
			return;
		}
		Vector2 p = movement.GetPosition();
		movement.transform.position = new Vector3(p.x, p.y, movement.transform.position.z);
	}

	/// <summary>Calls back for each live monster whose box overlaps min-max.</summary>
	public void QueryMonster(Vector2 min, Vector2 max, IAABBTreeQueryCallback callback)
	{
		foreach (Character character in m_characters.ToArray()) {
			MonsterMovement movement = character.movement as MonsterMovement;
			if (movement == null || !movement.isAlive || !movement.gameObject.activeSelf) { continue; }
			AABB box = movement.GetAABB();
			if (box.max.x < min.x || box.min.x > max.x || box.max.y < min.y || box.min.y > max.y) { continue; }
			callback.AABBTreeCollide(new AABBNode { box = box, data = movement });
		}
	}

	void Update()
	{
		if (level == null || m_paused) { return; }
		List<Character> live = m_characters.FindAll(c => c != null && c.gameObject.activeInHierarchy);
		foreach (Character character in live) {
			SummonMonster summon = character as SummonMonster;
			if (summon != null) { summon.UpdateMonsterHitList(); }
			character.update();
		}
		m_stepTime += Time.deltaTime;
		int steps = (int)(m_stepTime / World.timeStep);
		m_stepTime -= steps * World.timeStep;
		foreach (Character character in live) {
			character.movement.BeginPhysics();
			character.movement.Simulate(steps, character.RootMotionX());
			character.movement.EndPhysics();
		}
		foreach (Character character in live) {
			character.UpdateHits();
		}
		foreach (Character character in live) {
			// A summon not yet on the map (a rabbit falling in) moves its object itself.
			if (!(character is SummonMonster) || character.movement.isActive) {
				character.movement.SyncTransform();
			}
			// A summon that ended leaves.
			if (character is SummonMonster && !character.movement.isAlive) {
				m_characters.Remove(character);
				Destroy(character.gameObject);
			}
		}
		foreach (ProjectileMovement projectile in m_projectiles.ToArray()) {
			UpdateProjectile(projectile, steps);
		}
		foreach (ICellMapUpdatable updatable in m_updatables.ToArray()) {
			if (!updatable.update()) { m_updatables.Remove(updatable); }
		}
		if (player != null && GameCamera != null) {
			Vector2 p = player.GetPosition();
			GameCamera.transform.position = new Vector3(p.x, p.y + 1f, -10f);
		}
	}
}
