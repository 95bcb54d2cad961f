using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>The physics constants: gravity (units/s²) and the fixed step.</summary>
public static class World
{
	public static float gravity = -30f;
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
	private float m_stepTime;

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
		MonsterMovement monsterMovement = movement as MonsterMovement;
		if (monsterMovement != null) {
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
		if (!movement.Fly(steps)) { projectile.hasTouch = true; }
		bool hit = projectile.hasHit;
		AABB box = movement.GetAABB();
		Vector2 center = (box.min + box.max) * 0.5f, extents = (box.max - box.min) * 0.5f;
		foreach (Character character in m_characters.ToArray()) {
			int category = character is Player ? 2 : character is Monster ? 4 : 0;
			if ((projectile.targetCategory & category) == 0 || character.IsDead() || !character.gameObject.activeSelf) { continue; }
			if (!character.movement.GetAABB().Intersect(center, extents, box.layer, box.layer)) { continue; }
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
		if (level == null) { return; }
		List<Character> live = m_characters.FindAll(c => c != null && c.gameObject.activeInHierarchy);
		foreach (Character character in live) {
			character.update();
		}
		m_stepTime += Time.deltaTime;
		int steps = (int)(m_stepTime / World.timeStep);
		m_stepTime -= steps * World.timeStep;
		foreach (Character character in live) {
			character.movement.Simulate(steps, character.RootMotionX());
		}
		foreach (Character character in live) {
			character.UpdateHits();
		}
		foreach (Character character in live) {
			character.movement.SyncTransform();
		}
		foreach (ProjectileMovement projectile in m_projectiles.ToArray()) {
			UpdateProjectile(projectile, steps);
		}
		if (player != null && GameCamera != null) {
			Vector2 p = player.GetPosition();
			GameCamera.transform.position = new Vector3(p.x, p.y + 1f, -10f);
		}
	}
}
