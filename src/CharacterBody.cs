using UnityEngine;

public enum CellCollisionCategory
{
	Default,
	/// <summary>A body kept off the monsters' limits: it stops at walls.</summary>
	MonsterLimit,
}

/// <summary>The physics body of a movement that keeps its own: its position (feet), size, box and the impulse it asks for.</summary>
public class CharacterBody
{
	public Vector2 position;
	public Vector2 size = new Vector2(1, 1);
	public AABB box = new AABB();
	public CellCollisionCategory collisionCategory;
	public bool hasTargetImpulse;
	public Vector2 targetImpulse;

	public void UpdateBox()
	{
		box.min = new Vector2(position.x - size.x / 2, position.y);
		box.max = new Vector2(position.x + size.x / 2, position.y + size.y);
	}

	public void SetTargetImpulse(float x, float y)
	{
		hasTargetImpulse = true;
		targetImpulse = new Vector2(x, y);
	}
}

/// <summary>A side sensor of a summon: it has a trigger when the summon ran into a wall (body) on that side.</summary>
public class AutoMoveTrigger
{
	public bool hasTrigger;
	public CharacterBody body;
}
