using UnityEngine;

/// <summary>A move that plays its states in order, each to its end.</summary>
public class StagedMonsterAttackMove : SimpleMonsterAttackMove
{
	protected readonly string[] stages;
	protected int stage;

	public StagedMonsterAttackMove(Monster _enemy, params string[] _stages) : base(_enemy, _stages[0])
	{
		stages = _stages;
	}

	public override void Start()
	{
		stage = 0;
		base.Start();
		StartStage();
	}

	public override Monster.MonsterBehavior Update()
	{
		if (!monster.IsAtEndAnimation()) {
			UpdateStage();
			return Monster.MonsterBehavior.ATTACK;
		}
		EndStage();
		if (++stage >= stages.Length) {
			return Monster.MonsterBehavior.UNKNOWN;
		}
		monster.SetAnimation(stages[stage]);
		StartStage();
		return Monster.MonsterBehavior.ATTACK;
	}

	protected virtual void StartStage() {}
	protected virtual void UpdateStage() {}
	protected virtual void EndStage() {}
}

/// <summary>A staged move whose second state's root motion x scales to the player's distance clamped into minDist..maxDist, over maxDist.</summary>
public class ReachMonsterAttackMove : StagedMonsterAttackMove
{
	private float minDist;
	private float maxDist;

	public ReachMonsterAttackMove(Monster _enemy, float _minDist, float _maxDist, params string[] _stages) : base(_enemy, _stages)
	{
		minDist = _minDist;
		maxDist = _maxDist;
	}

	protected override void StartStage()
	{
		if (stage == 1) {
			monster.SetRootMotionXScale(Mathf.Clamp(monster.m_distToPlayer, minDist, maxDist) / maxDist);
		}
	}

	protected override void EndStage()
	{
		monster.SetRootMotionXScale(1);
	}
}

public class BabyDragonAttackSlashMove : ReachMonsterAttackMove
{
	public BabyDragonAttackSlashMove(Monster _enemy, string _animA, string _animB, float _minDist, float _maxDist)
		: base(_enemy, _minDist, _maxDist, _animA, _animB) {}
}

public class BabyDragonSpecial2Move : ReachMonsterAttackMove
{
	public BabyDragonSpecial2Move(Monster _enemy, string _animA, string _animB, string _animB2, float _minDist, float _maxDist)
		: base(_enemy, _minDist, _maxDist, _animA, _animB, _animB2) {}
}

public class WolfAttack2Move : ReachMonsterAttackMove
{
	public WolfAttack2Move(Monster _enemy, string _animA, string _animB, float _minDist, float _maxDist)
		: base(_enemy, _minDist, _maxDist, _animA, _animB) {}
}

/// <summary>Take-off, then a flight (_b) and a dive (_c) along the facing, each covering its distance in its time.</summary>
public class HarpySpecialMove : StagedMonsterAttackMove
{
	private readonly float[] times;
	private readonly float[] dists;

	public HarpySpecialMove(Monster _enemy, string _animA, string _animB, string _animC, float _flightTime, float _flightDist, float _diveTime, float _diveDist)
		: base(_enemy, _animA, _animB, _animC)
	{
		times = new float[] { 0, _flightTime, _diveTime };
		dists = new float[] { 0, _flightDist, _diveDist };
	}

	protected override void StartStage()
	{
		if (stage > 0) {
			// The state is played at the speed that ends it in its time.
			monster.m_animator.speed = monster.CurrentMotionInfo().length / times[stage];
		}
	}

	protected override void UpdateStage()
	{
		if (stage > 0) {
			Vector2 pos = monster.GetPosition();
			pos.x = monster.ClampInMoveXRange(pos.x + monster.m_facing * dists[stage] / times[stage] * Time.deltaTime);
			monster.SetPosition(pos);
		}
	}

	protected override void EndStage()
	{
		monster.m_animator.speed = 1;
	}
}
