/*
 * Steers a projectile toward the closest live monster: each update it may search for a new target,
 * turns its velocity a fixed step toward that target, and moves along the new heading. A search
 * resets targetMonster and minDist and queries the map's monster tree, which calls AABBTreeCollide
 * once per overlapping node to keep the nearest match. Searches run on a random 0.5–1 s countdown,
 * or at once when the current target dies, is deactivated, changes minCut or moves beyond MAX_R.
 */
using System;
using UnityEngine;

public class HomingFireballProjectile : MagicProjectile, IAABBTreeQueryCallback 
{
    /// <summary>
    /// Serves both as the margin added to the search box and as the distance beyond which the
    /// current target is dropped.
    /// </summary>
    private const float MAX_R = 15.0f;

    private CellMap map;

    public string hitEffectName;
    public Vector2 velocity = Vector2.up;
    private MonsterMovement targetMonster = null;
    public float rotationSpeed;

    //for finding nearest monster
    private float minDist = 0;
    /// <summary>
    /// Seconds left until the next search; setting it to 0 forces a search on the next call.
    /// </summary>
    private float nextCheckTime = 0;

    protected override void Start() 
    {
        base.Start();

        movement.SetBlockCollision(false);

        map = CellMap.GetInstance();

        targetMonster = null;

        nextCheckTime = 0;

        movement.isActive = true;

        AdjustSpeed();
        movement.SetMove(velocity.x * speed, velocity.y * speed);
    }

    //public for unit test
    public override void update()
    {
        base.update();

        if ( movement.isActive && !hasHit )
        {
            FindNearestTargetMonster();

            AdjustSpeed();

            //for moving horizontally
            movement.SetMove(velocity.x * speed, velocity.y * speed);        
        }

        // Kill also runs when movement is inactive, so a projectile that has hit is removed in
        // every case.
        if (hasHit)
            Kill();
    }

    public override void HitTarget(System.Object obj)
    {
        Monster monster = obj as Monster;
        monster.SetHitEffectName(hitEffectName);

        // Adds the combo once per projectile, even when it hits several monsters.
        if (!hasHitPlayer)
        {
            player.AddHitCombo();
            hasHitPlayer = true;
        }

        player.HitMonsterWithDir(activeSkill, weaponData, monster, velocity);
        monster.ClearHitEffectName();
    }

    private void FindNearestTargetMonster()
    {
        if ( targetMonster != null )
        {
            if ( targetMonster.logicObject.IsDead() || !targetMonster.gameObject.activeSelf || (targetMonster.minCut != movement.minCut) )
            {
                nextCheckTime = 0;
            }
            else
            {
                float dist = Vector2.Distance(movement.GetPosition(), targetMonster.GetCenterPosition());
                if ( dist > MAX_R )
                    nextCheckTime = 0;
            }
        }

        // With 0.7 left and a 0.016 frame, the countdown drops to 0.684 and the search is skipped.
        nextCheckTime -= Time.deltaTime;
        if ( nextCheckTime > 0.0f )
            return;

        nextCheckTime = UnityEngine.Random.Range(0.5f, 1.0f);

        Vector2 query_min = movement.GetAABB().min;
        Vector2 query_max = movement.GetAABB().max;

        query_min.x -= MAX_R;
        query_min.y -= MAX_R;

        query_max.x += MAX_R;
        query_max.y += MAX_R;

        targetMonster = null;
        // Any candidate closer than this replaces the empty target, so the first valid monster the
        // query finds is always taken.
        minDist = 1000;
        map.QueryMonster(query_min, query_max, this);
    }

    public void AABBTreeCollide(AABBNode node)
    {
        MonsterMovement monster = (MonsterMovement)node.data;

        if (monster.logicObject.IsDead() || (monster.gameObject.activeSelf == false) || monster.minCut != movement.minCut )
            return;

        float dist = Vector2.Distance(movement.GetPosition(), monster.GetCenterPosition());
        // Strict less-than means that of two monsters at equal distance, the one reported first
        // stays the target.
        if (dist < minDist)
        {
            minDist = dist;
            targetMonster = monster;
        }
    }

    private void AdjustSpeed()
    {
        // Rotate velocity
        // 1. Get angle to moving left
        float angle = Mathf.Atan2(velocity.y, velocity.x);

        // 2. Get angle to the target monster
        if ( targetMonster )
        {
            float newAngle = 0;

            Vector2 targetCenter = targetMonster.GetCenterPosition();
            newAngle = Mathf.Atan2(targetCenter.y - movement.GetPosition().y, targetCenter.x - movement.GetPosition().x);

            // Mirrors the heading on a flipped map: an angle of 0, pointing right, becomes PI.
            if (CellMap.GetInstance().IsFlippedX())
                newAngle = Mathf.PI - newAngle;

            // A rotationSpeed of 5 gives a step of about 0.087 rad per update, scaled by the side
            // value Utility returns.
            angle += Utility.GetRotateTowardsSide(angle, newAngle) * (Mathf.Deg2Rad * rotationSpeed);

            velocity.x = Mathf.Cos(angle);
            velocity.y = Mathf.Sin(angle);
        }

        // The sprite is rotated to the heading even when there is no target.
        root.transform.localRotation = Quaternion.Euler( 0, 0, Mathf.Rad2Deg * angle);
    }
}
