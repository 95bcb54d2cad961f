using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A breath skill, pooled: its clip event SpawnBall shoots a fireball (FireBreathBallProjectile) along
/// the facing; its body's clip ends it (Kill, through FireBreathAnimFrameChangedEvent).
/// </summary>
public class FireBreath : MonoBehaviour, ICellMapUpdatable
{
	public string ballPrefabName;
	public Player player;
	public UserDeck weaponData;
	public ActiveSkill activeSkill;
	public int facing;

	private CellMap map;
	private Animator[] animators;
	private bool needKill;

	void Start()
	{
		map = CellMap.GetInstance();
		map.AddUpdatable(this);
		animators = GetComponentsInChildren<Animator>();
		needKill = false;
	}

	public void Pause()
	{
		foreach (Animator animator in animators) { animator.speed = 0; }
	}

	public void Resume()
	{
		foreach (Animator animator in animators) { animator.speed = 1; }
	}

	public void Kill()
	{
		needKill = true;
	}

	public void SpawnBall()
	{
		GameObject instance = EffectPool.GetInstance().CreateEffect(ballPrefabName, transform.position, Quaternion.identity);
		ProjectileMovement projectile = map.AddProjectile(instance);
		FireBreathBallProjectile ball = (FireBreathBallProjectile)projectile.logicObject;
		ball.player = player;
		ball.activeSkill = activeSkill;
		ball.weaponData = weaponData;
		ball.facing = facing;
		ball.targetCategory = 4;
		projectile.SetMove(facing * ball.speed, 0);
	}

	public bool update()
	{
		if (needKill) {
			EffectPool.GetInstance().DestroyEffect(gameObject.name, gameObject);
			return false;
		}
		return true;
	}
}

/// <summary>
/// The breath's fireball: it hits the first monster it meets; on a hit, a touch or the end of its life
/// it stops, leaves a fire (FireBreathFire) where it is and plays its end ("End"), whose clip kills it.
/// </summary>
public class FireBreathBallProjectile : MagicProjectile
{
	public string fireEffectName;
	public string hitEffectName;

	private bool isDone;

	protected override void Start()
	{
		base.Start();
		isDone = false;
	}

	public override void update()
	{
		base.update();
		if (hasHit && !isDone) {
			isDone = true;
			movement.SetMove(0, 0);
			bool reused = EffectPool.GetInstance().HasFree(fireEffectName);
			GameObject fire = EffectPool.GetInstance().CreateEffect(fireEffectName, transform.position, Quaternion.identity);
			FireBreathFire fireBreathFire = fire.GetComponent<FireBreathFire>();
			fireBreathFire.player = player;
			fireBreathFire.weaponData = weaponData;
			fireBreathFire.activeSkill = activeSkill;
			// A pooled fire sets itself up again.
			if (reused) { fire.SendMessage("Start", null, SendMessageOptions.DontRequireReceiver); }
			GetComponentInChildren<Animator>().SetTrigger("End");
		}
	}

	public override void HitTarget(object obj)
	{
		Monster monster = obj as Monster;
		if (!hasHitPlayer) {
			player.AddHitCombo();
			hasHitPlayer = true;
		}
		monster.SetHitEffectName(hitEffectName);
		player.HitMonsterWithDir(activeSkill, weaponData, monster, new Vector2(facing, 0));
		monster.ClearHitEffectName();
	}
}

/// <summary>
/// The fire a fireball leaves: while its clip's window is open (BeginHit, EndHit, through
/// FireBreathFireAnimFrameChangedEvent) it hits each live monster on its cut in its box once; pooled.
/// </summary>
public class FireBreathFire : MonoBehaviour, IAABBTreeQueryCallback, ICellMapUpdatable
{
	public Vector2 center;
	public Vector2 size;
	public string hitEffectName;
	public Player player;
	public UserDeck weaponData;
	public ActiveSkill activeSkill;

	private CellMap map;
	private Animator animator;
	private int cutDepth;
	private bool needKill;
	private bool canHit;
	private bool hasHitPlayer;
	private List<Monster> monsterHitList;

	void Start()
	{
		map = CellMap.GetInstance();
		map.AddUpdatable(this);
		animator = GetComponentInChildren<Animator>();
		needKill = false;
		canHit = false;
		hasHitPlayer = false;
		monsterHitList = new List<Monster>();
		cutDepth = Mathf.RoundToInt(map.GetDepth(transform.position));
	}

	public void BeginHit() { canHit = true; }
	public void EndHit() { canHit = false; }
	public void Kill() { needKill = true; }
	public void Pause() { animator.speed = 0; }
	public void Resume() { animator.speed = 1; }

	public bool update()
	{
		if (needKill) {
			EffectPool.GetInstance().DestroyEffect(gameObject.name, gameObject);
			return false;
		}
		if (canHit) {
			Vector2 boxCenter = map.GetPosition2D(transform.position) + center;
			map.QueryMonster(boxCenter - size / 2, boxCenter + size / 2, this);
		}
		return true;
	}

	public void AABBTreeCollide(AABBNode node)
	{
		MonsterMovement movement = (MonsterMovement)node.data;
		Monster monster = movement.logicObject;
		if (monster.IsDead() || !movement.gameObject.activeSelf || movement.minCut != cutDepth || monsterHitList.Contains(monster)) { return; }
		monsterHitList.Add(monster);
		if (!hasHitPlayer) {
			player.AddHitCombo();
			hasHitPlayer = true;
		}
		monster.SetHitEffectName(hitEffectName);
		player.HitMonsterWithDir(activeSkill, weaponData, monster, Vector2.up);
		monster.ClearHitEffectName();
	}
}
