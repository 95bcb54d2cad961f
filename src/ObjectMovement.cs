using UnityEngine;

/// <summary>
/// A body on the CellMap: its box (boxSize, standing on its position), impulse (velocity), gravity
/// and the solid cells it cannot enter.
/// </summary>
public class ObjectMovement : MonoBehaviour
{
	public Vector2 boxSize = new Vector2(1f, 1f);
	public CellMap map;
	public int layer;
	public float displayDepthDiff;
	public bool isAlive = true;
	/// <summary>Inactive, the body neither moves nor falls.</summary>
	public bool isActive = true;
	public bool isFlippedX;
	/// <summary>The map's depth of the body: its layer (cuts and stand depths are the layer too).</summary>
	public int depth;
	public int cutDepth;
	public int minCut;
	public int maxCut;
	public int minStandDepth;
	public float minDepth;
	public float maxDepth;
	public int charId;
	public Vector3 nextPosition;
	public Vector3 prevPosition;
	public CharacterBody body;
	protected bool monsterCollision = true;
	protected bool blockCollision = true;

	protected Vector2 position;
	protected Vector2 impulse;
	protected bool grounded;

	public Vector2 GetPosition() { return position; }
	public void SetPosition(Vector2 pos) { position = pos; }
	public Vector2 GetImpulse() { return impulse; }
	public void SetImpulse(float x, float y) { impulse = new Vector2(x, y); }
	public bool IsGrounded() { return grounded; }
	public float GetWidth() { return boxSize.x; }
	public float GetHeight() { return boxSize.y; }
	public void SetMonsterCollision(bool enable) { monsterCollision = enable; }
	public void SetBlockCollision(bool enable) { blockCollision = enable; }

	/// <summary>On the map's layer: the cuts and depths are the layer.</summary>
	public virtual void Init()
	{
		charId = map.GetCharId();
		if (body != null) { body.size = boxSize; }
		depth = cutDepth = minCut = maxCut = minStandDepth = layer;
		minDepth = layer - 0.5f;
		maxDepth = layer + 0.5f;
	}

	public virtual void UpdateStartPos() {}
	public virtual void BeginRotate() {}
	/// <summary>Before the physics steps.</summary>
	public virtual void BeginPhysics() {}
	/// <summary>After the physics steps.</summary>
	public virtual void EndPhysics(bool force = false) {}
	public void UpdateDisplayDepthDiff() { displayDepthDiff = 0; }

	/// <summary>Down onto the floor under the body's position.</summary>
	public void SnapToGround()
	{
		position = map.GetPosition2D(nextPosition);
		int i = Mathf.FloorToInt(position.x + 0.5f), j = Mathf.FloorToInt(position.y + 0.5f + 0.0001f);
		while (j > 0 && !map.IsSolid(i, j - 1, layer)) { j--; }
		position.y = j - 0.5f;
		nextPosition = new Vector3(position.x, position.y, layer);
	}

	public AABB GetAABB()
	{
		return new AABB {
			min = new Vector2(position.x - boxSize.x / 2, position.y),
			max = new Vector2(position.x + boxSize.x / 2, position.y + boxSize.y),
			layer = layer,
		};
	}

	/// <summary>1 when x is on the right of the body, else -1.</summary>
	public int GetViewSide(float x)
	{
		return x > position.x ? 1 : -1;
	}

	/// <summary>Moves the body by its impulse and gravity, and rootMotionX spread over the steps.</summary>
	public void Simulate(int steps, float rootMotionX)
	{
		if (!isActive) { return; }
		const float e = 0.0001f;
		for (int n = 0; n < steps; n++) {
			float dt = World.timeStep;
			impulse.y += World.gravity.y * dt;
			if (grounded) {
				// Friction stops a knock-back on the ground.
				impulse.x = Mathf.Abs(impulse.x) <= 20f * dt ? 0 : impulse.x - Mathf.Abs(impulse.x) / impulse.x * 20f * dt;
			}
			if (body != null && body.hasTargetImpulse) { impulse.x = body.targetImpulse.x; }
			float x = position.x + impulse.x * dt + rootMotionX / steps;
			if (!Blocked(x, position.y)) { position.x = x; } else { HitWall(x); impulse.x = 0; }
			float y = position.y + impulse.y * dt;
			grounded = false;
			if (!Blocked(position.x, y)) {
				position.y = y;
			} else {
				if (impulse.y < 0) {
					position.y = Mathf.FloorToInt(y + 0.5f + e) + 0.5f;
					grounded = true;
				}
				impulse.y = 0;
			}
		}
		// A body of its own follows, its asked impulse used.
		if (body != null) {
			body.hasTargetImpulse = false;
			body.position = position;
			body.UpdateBox();
		}
	}

	/// <summary>A summon's side trigger on the side of the wall it ran into at x, with the wall cell's body.</summary>
	private void HitWall(float x)
	{
		SummonMonsterMovement summon = this as SummonMonsterMovement;
		if (summon == null) { return; }
		AutoMoveTrigger trigger = x < position.x ? summon.leftTrigger : summon.rightTrigger;
		int i = Mathf.FloorToInt(x + (x < position.x ? -1 : 1) * boxSize.x / 2 + 0.5f);
		trigger.hasTrigger = true;
		trigger.body = new CharacterBody { position = new Vector2(i, position.y) };
		trigger.body.UpdateBox();
	}

	protected bool Blocked(float x, float y)
	{
		if (!blockCollision) { return false; }
		const float e = 0.0001f;
		int i0 = Mathf.FloorToInt(x - boxSize.x / 2 + 0.5f + e), i1 = Mathf.FloorToInt(x + boxSize.x / 2 + 0.5f - e);
		int j0 = Mathf.FloorToInt(y + 0.5f + e), j1 = Mathf.FloorToInt(y + boxSize.y + 0.5f - e);
		for (int i = i0; i <= i1; i++) {
			for (int j = j0; j <= j1; j++) {
				if (map.IsSolid(i, j, layer)) { return true; }
			}
		}
		return false;
	}

	/// <summary>Puts the object at its position, on its layer (the cell's z).</summary>
	public void SyncTransform()
	{
		transform.position = new Vector3(position.x, position.y, layer);
	}
}

public class MonsterMovement : ObjectMovement
{
	public Monster logicObject;
	/// <summary>The floor run the monster walks on.</summary>
	public float minX;
	public float maxX;
	/// <summary>The floor row the monster stands on.</summary>
	public int yBase;

	public Vector2 GetCenterPosition() { return position + new Vector2(0, boxSize.y / 2); }
	public bool IsInDepthRange(float min, float max) { return layer >= min && layer <= max; }

	/// <summary>x kept inside the floor run; false when it had to move.</summary>
	public bool ClampInMoveXRange(ref float x)
	{
		float clamped = Mathf.Clamp(x, minX, maxX);
		bool inRange = clamped == x;
		x = clamped;
		return inRange;
	}
}

public class PlayerMovement : ObjectMovement
{
}

/// <summary>A projectile's body: it flies at its move, without gravity, until a solid cell stops it.</summary>
public class ProjectileMovement : ObjectMovement
{
	public Projectile logicObject;

	public void SetMove(float x, float y) { impulse = new Vector2(x, y); }

	/// <summary>Flies the steps; false when a solid cell is in the way.</summary>
	public bool Fly(int steps)
	{
		if (!isActive) { return true; }
		for (int n = 0; n < steps; n++) {
			Vector2 next = position + impulse * World.timeStep;
			if (Blocked(next.x, next.y)) { return false; }
			position = next;
		}
		return true;
	}
}
