/*
 * Runs a summoned creature that plays a start animation, runs sideways in the player's facing
 * direction, and switches to an attack when a live monster is found ahead, its run time passes
 * maxLife, or a side trigger blocks its path. During the attack, hit events from the animation
 * open and close hit windows. In each window, monsters overlapping the animation's hit boxes are
 * hit once, through the player. One AABB-tree callback serves two different queries, so findMode
 * must be set before each query.
 */
using UnityEngine;
using System.Collections.Generic;

public class EtherealDog : SummonMonster, IAABBTreeQueryCallback
{
	public Vector2 attackRange;
	public float maxLife;
	/// <summary>
	/// Seconds spent in RUN, compared against maxLife each frame.
	/// </summary>
	float life;
	bool hasValidTarget = false;
	/// <summary>
	/// Its sign picks which side the query boxes extend toward; zero is treated like the positive
	/// side.
	/// </summary>
	int moveDir = 0;
	/// <summary>
	/// Set when the run ends without a found target, so CheckTarget will not send the creature back
	/// to RUN.
	/// </summary>
	protected bool forceEnd = false;

	protected enum State
	{
		START,
		RUN,
		ATTACK,
		DONE,
	};

	protected State state = State.START;
	/// <summary>
	/// Monsters collected by UpdateMonsterHitList; only these are tested against the hit boxes.
	/// </summary>
	List<Monster> monsterHitList;
	/// <summary>
	/// Monsters already hit in the current hit window; StartHit clears it, so each monster is hit
	/// at most once per window.
	/// </summary>
	Dictionary<Monster, bool> monsterHitDoneSet;
	/// <summary>
	/// Set each ATTACK frame so the hit boxes are fetched only once per frame, even when AttackHit
	/// runs several times.
	/// </summary>
	bool needUpdateHitBoxList = false;
	string weaponAttackEffectName = null;
	/// <summary>
	/// 0 means a target probe and 1 means hit-list collection; AABBTreeCollide branches on it.
	/// </summary>
	int findMode;

	protected override void Awake()
	{
		base.Awake();
		this.monsterHitList = new List<Monster>();
		this.monsterHitDoneSet = new Dictionary<Monster, bool>();

		this.spawnEffectFunctions = new Dictionary<string, Character.SpawnEffectDelegate>();
		this.spawnEffectFunctions["generic"] = this.SpawnGenericEffect;
	}

	public override void Init()
	{
		base.Init();

		canHit = false;
		hasHit = false;
		life = 0f;
		weaponAttackEffectName = null;
		forceEnd = false;

		canHit = false;
		hasHit = false;
		monsterHitDoneSet.Clear();

		// m_facing is reset before taking the player's facing, and the player's rotation stays
		// locked until the attack animation ends.
		m_facing = 0;
		UpdateDisplayDirection(player.GetFacing());
		player.LockRotate();
		SetState(State.START);
	}

	public override void EndRotate()
	{
		base.EndRotate();
		// Recomputed after a rotation so the run and the query boxes follow the new facing.
		moveDir = m_facing * (movement.isFlippedX ? -1 : 1);
	}

	/// <summary>
	/// The query box is the creature's AABB widened by attackRange.x on the moveDir side and raised
	/// by attackRange.y. For example, AABB x 2..4 with moveDir -1 and range 3 gives x -1..4.
	/// </summary>
	public override void UpdateMonsterHitList()
	{
		monsterHitList.Clear();

		Vector2 minPos = movement.GetAABB().min;
		Vector2 maxPos = movement.GetAABB().max;

		if (moveDir < 0)
		{
			minPos.x -= attackRange.x;
		}
		else
		{
			maxPos.x += attackRange.x;
		}
		maxPos.y += attackRange.y;

		findMode = 1;
		CellMap.GetInstance().QueryMonster(minPos, maxPos, this);
	}

	protected void SetState(State _state)
	{
		state = _state;
		switch (state)
		{
			case State.START:
				summonMonsterMovement.Activate();
				SetAnimation("Start");
				break;
			case State.RUN:
				moveDir = m_facing * (movement.isFlippedX ? -1 : 1);
				useRootMotion = false;
				SetAnimation("Run");
				break;
			case State.ATTACK:
				summonMonsterMovement.DisableTarget();
				useRootMotion = true;
				SetAnimation("Attack");
				break;
		}
	}

	/// <summary>
	/// Only the front half is probed, from the creature's own x out to the widened AABB edge, with
	/// no vertical extension. For example, position 3, AABB 2..4, range 5 and moveDir 1 give x
	/// 3..9.
	/// </summary>
	bool HasAttackTarget()
	{
		Vector2 minPos = movement.GetAABB().min;
		Vector2 maxPos = movement.GetAABB().max;

		if (moveDir < 0)
		{
			minPos.x -= attackRange.x;
			maxPos.x = movement.GetPosition().x;
		}
		else
		{
			maxPos.x += attackRange.x;
			minPos.x = movement.GetPosition().x;
		}
		findMode = 0;
		hasValidTarget = false;
		CellMap.GetInstance().QueryMonster(minPos, maxPos, this);
		return hasValidTarget;
	}

	/// <summary>
	/// Rejects null, dead or inactive monsters, and monsters whose minCut differs from this
	/// creature's.
	/// </summary>
	bool IsValidTargetMonster(MonsterMovement monster)
	{
		if (monster == null)
		{
			return false;
		}
		if (monster.logicObject.IsDead())
		{
			return false;
		}
		if (monster.minCut != movement.minCut)
		{
			return false;
		}
		if (!monster.gameObject.activeSelf)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// In mode 0, nodes are skipped once a valid target is found. In mode 1, the same filters run
	/// without a null check, and survivors are added to the hit list.
	/// </summary>
	public void AABBTreeCollide(AABBNode node)
	{
		if (this.findMode == 0)
		{
			if (this.hasValidTarget)
			{
				return;
			}

			MonsterMovement movement = (MonsterMovement)node.data;
			this.hasValidTarget = this.IsValidTargetMonster(movement);
		}
		else
		{
			MonsterMovement movement = (MonsterMovement)node.data;

			if (movement.logicObject.IsDead())
			{
				return;
			}

			if (!movement.gameObject.activeSelf)
			{
				return;
			}

			if (movement.minCut != this.movement.minCut)
			{
				return;
			}

			this.monsterHitList.Add(movement.logicObject);
		}
	}

	/// <summary>
	/// Resetting hasHit lets the player's combo grow once per window.
	/// </summary>
	public void StartHit()
	{
		canHit = true;
		hasHit = false;
		monsterHitDoneSet.Clear();
	}

	public void EndHit()
	{
		canHit = false;
		weaponAttackEffectName = null;
	}

	/// <summary>
	/// The hit boxes are refreshed from the animation only on the first call in a frame.
	/// </summary>
	public void AttackHit()
	{
		if (needUpdateHitBoxList)
		{
			animExtraController.GetOBBs(hitBoxList, movement.map);
			needUpdateHitBoxList = false;
		}
		this.HitMonsters(this.hitBoxList);
	}

	/// <summary>
	/// True if any hit box intersects the monster's AABB; an empty list gives false.
	/// </summary>
	bool CheckMonsterHit(Monster monster, List<AnimClipOBB> hitBoxList)
	{
		AABB aabb = monster.GetAABB();

		for (int i = 0; i < hitBoxList.Count; i++)
		{
			AnimClipOBB obb = hitBoxList[i];
			if (aabb.Intersect(obb.center, obb.extents, obb.i, obb.j))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Skips monsters already hit in this window and monsters not overlapping; the first successful
	/// hit in a window adds one combo.
	/// </summary>
	public void HitMonsters(List<AnimClipOBB> hitBoxList)
	{
		foreach (Monster monster in this.monsterHitList)
		{
			if (monsterHitDoneSet.ContainsKey(monster))
			{
				continue;
			}

			if (!CheckMonsterHit(monster, hitBoxList))
			{
				continue;
			}
			monsterHitDoneSet[monster] = true;

			if (!hasHit)
			{
				hasHit = true;
				player.AddHitCombo();
			}

			this.HitMonster(monster);
		}
	}

	public void HitMonster(Monster monster)
	{
		if (monster.IsDead())
		{
			return;
		}

		// The effect name applies only to this hit and is cleared right after, so it does not
		// carry over to the next monster.
		if (weaponAttackEffectName != null && weaponAttackEffectName.Length > 0)
		{
			monster.SetHitEffectName(weaponAttackEffectName);
		}

		player.HitMonsterWithDir(activeSkill, weaponData, monster, Vector2.right * movement.GetViewSide(monster.GetPosition().x));
		monster.ClearHitEffectName();
	}

	/// <summary>
	/// Sends the creature back to RUN when nothing is ahead, unless the run was ended by force.
	/// </summary>
	public void CheckTarget()
	{
		if (!forceEnd && !HasAttackTarget())
		{
			SetState(State.RUN);
		}
	}

	public void EndGlow()
	{
		m_animator.SetTrigger("EndGlow");
	}

	protected virtual void UpdateState()
	{
		switch (state)
		{
			case State.START:
				if (IsAtEndAnimation())
				{
					SetState(State.RUN);
				}
				break;
			case State.RUN:
				// With maxLife 2 at 60 frames per second, the forced attack starts after about 120
				// frames.
				life += Time.deltaTime;
				if (life > maxLife)
				{
					forceEnd = true;
					SetState(State.ATTACK);
				}
				else if (HasAttackTarget())
				{
					SetState(State.ATTACK);
				}
				else
				{
					Vector2 pos = movement.GetPosition();
					// The movement target is moved one unit ahead every frame, which keeps the
					// creature running.
					summonMonsterMovement.EnableTargetX(pos.x + moveDir);
					bool move = true;
					// A trigger on the side it is heading toward ends the run with a forced
					// attack; both flags are reset so they are not stale next time.
					if (summonMonsterMovement.leftTrigger.hasTrigger && moveDir == -1)
					{
						move = false;
					}
					else if (summonMonsterMovement.rightTrigger.hasTrigger && moveDir == 1)
					{
						move = false;
					}

					if (!move)
					{
						summonMonsterMovement.leftTrigger.hasTrigger = false;
						summonMonsterMovement.rightTrigger.hasTrigger = false;
						forceEnd = true;
						SetState(State.ATTACK);
					}
				}
				break;
			case State.ATTACK:
				needUpdateHitBoxList = true;
				if (canHit)
				{
					AttackHit();
				}

				List<KeyValuePair<AnimClipHitDef, bool>> events = animExtraController.GetHitEvents();
				if (events == null)
				{
					break;
				}

				// A true event opens a window with that definition's effect name and hits at once;
				// a false event closes the window.
				for (int i = 0, count = events.Count; i < count; i++)
				{
					KeyValuePair<AnimClipHitDef, bool> pair = events[i];
					if (pair.Value)
					{
						AnimClipHitDef definition = pair.Key;
						weaponAttackEffectName = definition.effectName;
						this.StartHit();
						this.AttackHit();
					}
					else
					{
						this.EndHit();
					}
				}

				// DONE has no case, so after this the state machine does nothing.
				if (IsAtEndAnimation())
				{
					movement.isAlive = false;
					player.UnlockRotate();
					SetState(State.DONE);
				}
				break;
		}
	}

	public override void update()
	{
		UpdateState();
		
		// The transition flag is false only while the current state is m_curAnimHash and no next
		// state is queued; a pending crossfade is applied once and then cleared.
		AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
		AnimatorStateInfo nextInfo = m_animator.GetNextAnimatorStateInfo(0);
		animDuration = info.length;
		animTime = info.normalizedTime;
		if (info.nameHash == m_curAnimHash && nextInfo.nameHash == 0)
		{
			isInTransition = false;
		}
		else
		{
			isInTransition = true;
		}
		if (nextCrossFadeId != 0)
		{
			m_animator.CrossFade(nextCrossFadeId, nextCrossFadeDuration, 0, nextCrossFadeNormalizedTime);
			nextCrossFadeId = 0;
		}
	}
}
