/// <summary>A monster's action: how near it must come first, and the action name it was made for.</summary>
public class MonsterAttackMove
{
	public float MaxAttackRange;
	public string name;

	public virtual void Start() {}
	public virtual void EndRotate() {}
	public virtual Monster.MonsterBehavior Update() { return Monster.MonsterBehavior.UNKNOWN; }
}

/// <summary>Plays one state and attacks until it ends.</summary>
public class SimpleMonsterAttackMove : MonsterAttackMove
{
	public Monster monster;
	public bool lockMove;
	protected string animName;

	public SimpleMonsterAttackMove(Monster _enemy, string _animName)
	{
		monster = _enemy;
		animName = _animName;
	}

	public override void Start()
	{
		monster.SetAnimation(animName);
	}

	public override Monster.MonsterBehavior Update()
	{
		return monster.IsAtEndAnimation() ? Monster.MonsterBehavior.UNKNOWN : Monster.MonsterBehavior.ATTACK;
	}
}
