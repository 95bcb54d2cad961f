/*
 * A sword-rain projectile flies at a fixed angle, rebuilds an oriented collision box in map space
 * each frame, and damages monsters through its owning player. Start sets the velocity and sprite
 * rotation from angle. Once its life runs out or it touches something, update stops the projectile
 * and triggers the End animation, then marks it dead when that clip finishes. CanHit and HitTarget
 * use the box's axes and extents that update computes.
 */
using UnityEngine;


public class SwordRainProjectile : Projectile
{
	protected Animator animator;

	public Player player;
	
	public UserDeck weaponData;
	
	public ActiveSkill activeSkill;

	protected bool hasHitPlayer;
	
	protected Transform root;

	public CellMap map;

	public float angle = 0;
	
	public Transform collideNode;

	public Vector2 collideCenter;

	public Vector2 collideSize;

	public string hitNameEffect;

	private Vector2 center = new Vector2();

	private Vector2 extents = new Vector2();
	
	private Vector2 i = new Vector2();
	
	private Vector2 j = new Vector2();

	private bool isDone;

	private AABB aabb;
	
	protected override void Start()
	{

		base.Start();
		root =  gameObject.transform.GetChild(0);
		
		animator = gameObject.GetComponentInChildren<Animator>();
		// Angle is in degrees: with angle 90 and speed 5, the velocity is about (0, 5).
		movement.SetMove(Mathf.Cos(Mathf.Deg2Rad * angle) * speed, Mathf.Sin(Mathf.Deg2Rad * angle) * speed);

		root.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
    
		aabb = new AABB();
        hasHitPlayer = false;
        isDone = false;
	}
    
    public override void update()
    {
        UpdateRootPosition();
        
        // Without an Animator, collision and lifetime are never updated.
        if (animator == null)
            return;
 
        if (isDone)
        {
            // A normalizedTime of 1 means the End clip has played through once.
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                Kill();
            }
            return;
        }

        // u and v are world-space half-width and half-height vectors, so they include
        // collideNode's scale and rotation.
        Vector3 p = collideNode.TransformPoint(collideCenter);
		Vector3 u = collideNode.TransformPoint(collideCenter + Vector2.right * collideSize.x * 0.5f) - p;
		Vector3 v = collideNode.TransformPoint(collideCenter + Vector2.up * collideSize.y * 0.5f) - p;

		center = map.GetPosition2D(p);
		
		float u_mag = u.magnitude;
		float v_mag = v.magnitude;
		
		// These are half sizes: an unscaled 2 by 1 box gives extents (1, 0.5).
		extents.x = u_mag;
		extents.y = v_mag;
		
		// The box axes are normalized before being mapped into 2D map directions.
		i = map.GetDirection2D(u / u_mag);
		j = map.GetDirection2D(v / v_mag);
        
        life += Time.deltaTime;
        if (life > maxLife) {
            hasHit = true;
        }
        // A touch ends the flight the same way as expiring.
        hasHit |= hasTouch;
        
        if (hasHit) 
        {
            isDone = true;
            movement.SetMove(0, 0);
            animator.SetTrigger("End");
        }
    }
    
    private void Kill()
    {
        movement.isAlive = false;
    }

	public override void HitTarget(object obj)
	{
		Monster monster = obj as Monster;

		// Only the first monster hit in this flight adds to the player's combo.
		if (!hasHitPlayer)
		{
			player.AddHitCombo();
			hasHitPlayer = true;
		} 
        
        monster.SetHitEffectName(hitNameEffect);
        
        // The hit effect name is set only for this call, and the box's i axis serves as the hit
        // direction.
        player.HitMonsterWithDir(activeSkill, weaponData, monster, i);
        
        monster.ClearHitEffectName();	
	}

    protected virtual void UpdateRootPosition()
	{	
		Vector3 p = root.localPosition;
		// Keeps the sprite one unit below movement's display depth on z.
		p.z = movement.displayDepthDiff - 1;
		root.localPosition = p;
	}

    public override bool CanHit(MonsterMovement monster)
    {
        // A monster must be within the depth range and also overlap the oriented box.
        return monster.IsInDepthRange(movement.minDepth, movement.maxDepth) &&
                monster.GetAABB().Intersect(center, extents, i, j);
    }

    public override AABB GetAABB()
	{
		Vector2 pos = movement.GetPosition();
		
		// This is a fixed 2 by 2 box around the position, independent of collideSize.
		aabb.min = pos - Vector2.one * 1.0f;
		aabb.max = pos + Vector2.one * 1.0f;

		return aabb;
	}
}
