using UnityEngine;

/// <summary>
/// A monster's whip effect: between its clip events BeginHit and EndHit, its box (center and size at
/// collideNode, mirrored with it) hits the player once with the monster's move, along facing.
/// </summary>
public class ThornWhipBase : MonoBehaviour
{
	public Vector2 size;
	public Vector2 center;
	public Transform collideNode;

	public int facing;
	public Player player;
	public Monster monster;
	public MonsterAttackMove attackMove;

	private bool canHit;
	private bool hasHit;

	void BeginHit()
	{
		canHit = true;
		hasHit = false;
	}

	void EndHit()
	{
		canHit = false;
	}

	void Update()
	{
		if (!canHit || hasHit || player == null || player.IsDead()) {
			return;
		}
		Vector3 c = (collideNode != null ? collideNode : transform).TransformPoint(center);
		AABB box = player.GetAABB();
		if (box.Intersect(new Vector2(c.x, c.y), size * 0.5f, box.layer, box.layer)) {
			hasHit = true;
			monster.HitPlayer(attackMove, player, new Vector2(facing, 0));
		}
	}
}
