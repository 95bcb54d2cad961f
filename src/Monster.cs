using System.Collections.Generic;
using Sydaza;
using UnityEngine;

/// <summary>A monster of a level: its master row and level.</summary>
public class MonsterModel
{
	public int MonsterId;
	public int Level;

	public MonsterData Data { get { return Database.Instance.getMonsterData(MonsterId); } }
}

/// <summary>
/// A monster and its AI (GetAIParams): it notices the player within its front, back and top ranges
/// and faces it; then it takes the action group of its distance band, draws a pattern by the
/// group's rates and runs the pattern's actions in turn: a move (MakeAttack) walks into its reach on
/// the floor run and runs to its end; no move idles for IDLE_ACTION_TIMEOUT seconds.
/// </summary>
public class Monster : Character
{
	public const float IDLE_ACTION_TIMEOUT = 1.5f;

	public enum MonsterBehavior
	{
		UNKNOWN,
		ATTACK,
		DOWN,
		IDLE,
		MOVE,
		HURT,
		DEAD,
	}

	public MonsterModel m_data;
	public MonsterAttackMove m_move;
	public float m_distToPlayer;
	public SpriteRenderer weaponSprite;

	protected MonsterBehavior m_behavior = MonsterBehavior.UNKNOWN;
	private bool m_noticed;
	private readonly Queue<string> m_actions = new Queue<string>();
	private float m_idleTime;
	private float m_rootMotionXScale = 1f;
	private bool m_hitOpen;
	private bool m_hitDone;
	private readonly List<AnimClipOBB> m_hitBoxes = new List<AnimClipOBB>();
	private int m_dashHash;
	private float m_dashSpeed;
	private string m_hitEffectName;
	private Quaternion m_hitEffectRotation = Quaternion.identity;
	private Vector2 m_hitEffectScatter;
	private Transform m_damageTextNode;
	private bool m_disabled;
	private float m_freezeTime;

	protected override void Awake()
	{
		base.Awake();
		((MonsterMovement)movement).logicObject = this;
	}

	public void Init(MonsterModel model)
	{
		m_data = model;
		m_maxHp = m_hp = model.Data.HpMax(model.Level);
		Init();
	}

	/// <summary>The level's extra numbers of this monster, after Init.</summary>
	public virtual void InitExtraVariables(float[] extraVariables) {}

	public virtual MonsterAttackMove MakeAttack(string attackName)
	{
		return null;
	}

	/// <summary>A clip event: runs along the facing at parameters[1] units a second until the state ends.</summary>
	public void StartDash(string[] parameters)
	{
		m_dashHash = m_curAnimHash;
		m_dashSpeed = float.Parse(parameters[1]);
	}

	public MonsterBehavior GetBehavior() { return m_behavior; }
	public int GetMinCut() { return movement.minCut; }
	public MonsterMovement GetMonsterMovement() { return (MonsterMovement)movement; }
	public ObjectMovement GetMovement() { return movement; }
	public void SetHitEffectName(string name) { m_hitEffectName = name; }
	public void ClearHitEffectName() { m_hitEffectName = null; m_hitEffectRotation = Quaternion.identity; m_hitEffectScatter = Vector2.zero; }
	public void SetHitEffectRotation(Quaternion rotation) { m_hitEffectRotation = rotation; }
	public void SetHitEffectScatterOffset(Vector2 offset) { m_hitEffectScatter = offset; }
	/// <summary>Where the damage text shows; null: the monster's own place.</summary>
	public void SetDamageTextNode(Transform node) { m_damageTextNode = node; }
	public bool CanBeDisabled() { return !IsDead() && gameObject.activeSelf && !m_disabled; }
	/// <summary>A disabled monster neither acts nor falls: something else holds it.</summary>
	public void SetDisabled(bool disabled) { m_disabled = disabled; movement.isActive = !disabled; }
	public void Freeze(float time) { m_freezeTime = time; m_animator.speed = 0; }
	public bool IsFreezing { get { return m_freezeTime > 0; } }

	public void SetBehavior(MonsterBehavior behavior)
	{
		m_behavior = behavior;
		m_move = null;
		m_actions.Clear();
		if (behavior == MonsterBehavior.DOWN) { SetAnimation("down"); }
	}

	/// <summary>A hit's effect (the name set for it, scattered, turned) and its damage text (Effects/damage_text).</summary>
	public void ShowHit(int damage)
	{
		EffectPool pool = EffectPool.GetInstance();
		Vector3 pos = transform.position + new Vector3(0, movement.boxSize.y / 2, 0);
		if (!string.IsNullOrEmpty(m_hitEffectName)) {
			Vector3 scatter = new Vector3(Random.Range(-m_hitEffectScatter.x, m_hitEffectScatter.x), Random.Range(-m_hitEffectScatter.y, m_hitEffectScatter.y), 0);
			pool.CreateEffect(m_hitEffectName, pos + scatter, root.rotation * m_hitEffectRotation, Vector3.one, true);
		}
		GameObject text = pool.CreateEffect("damage_text", m_damageTextNode != null ? m_damageTextNode.position : pos, Quaternion.identity, Vector3.one, true);
		text.GetComponent<TextMesh>().text = damage.ToString();
	}
	public Vector2 GetPosition() { return movement.GetPosition(); }
	public void SetPosition(Vector2 pos) { movement.SetPosition(pos); }
	public void SetImpulse(float x, float y) { movement.SetImpulse(x, y); }
	public AnimatorStateInfo CurrentMotionInfo() { return m_animator.GetCurrentAnimatorStateInfo(0); }
	public void SetRootMotionXScale(float scale) { m_rootMotionXScale = scale; }
	public override float RootMotionX() { return base.RootMotionX() * m_rootMotionXScale; }

	/// <summary>x kept inside the floor run.</summary>
	public float ClampInMoveXRange(float x)
	{
		MonsterMovement m = (MonsterMovement)movement;
		return Mathf.Clamp(x, m.minX, m.maxX);
	}

	public void FacePlayer()
	{
		UpdateDisplayDirection(movement.GetViewSide(CellMap.GetInstance().playerLogic.GetPosition().x));
	}

	/// <summary>The player is in sight: ahead within the front range or behind within the back range, and within the top range above.</summary>
	public bool CanSee(Vector2 target)
	{
		MonsterAIParamsData ai = m_data.Data.GetAIParams();
		Vector2 pos = GetPosition();
		float ahead = (target.x - pos.x) * m_facing;
		float range = ahead >= 0 ? ai.frontVisibleRange : ai.backVisibleRange;
		return Mathf.Abs(target.x - pos.x) <= range && target.y - pos.y <= ai.topVisibleRange;
	}

	/// <summary>The group of the distance band: the first action type value above the distance, else the extra last group.</summary>
	public int GetActionGroup()
	{
		int[] values = m_data.Data.GetAIParams().actionTypeValues;
		for (int i = 0; i < values.Length; i++) {
			if (m_distToPlayer < values[i]) { return i; }
		}
		return values.Length;
	}

	/// <summary>The pattern that a roll from 0 to the sum of the rates falls in; -1 when all rates are 0.</summary>
	public static int DrawPattern(int[] rates, int roll)
	{
		for (int i = 0; i < rates.Length; i++) {
			if (roll < rates[i]) { return i; }
			roll -= rates[i];
		}
		return -1;
	}

	public override void update()
	{
		if (m_disabled) { return; }
		if (m_freezeTime > 0) {
			m_freezeTime -= Time.deltaTime;
			if (m_freezeTime > 0) { return; }
			m_animator.speed = 1;
		}
		if (m_behavior == MonsterBehavior.DOWN) {
			if (!IsAtEndAnimation()) { return; }
			m_behavior = MonsterBehavior.UNKNOWN;
			SetAnimation("idle");
		}
		if (m_behavior == MonsterBehavior.DEAD) {
			if (IsAtEndAnimation()) {
				gameObject.SetActive(false);
				MonoSingleton<CriSoundManager>.Instance.PlayMonsterDownSfx(m_data.Data.MonsterSize);
			}
			return;
		}
		if (m_behavior == MonsterBehavior.HURT) {
			if (!IsAtEndAnimation()) { return; }
			m_behavior = MonsterBehavior.UNKNOWN;
			SetAnimation("idle");
		}
		if (m_dashHash != 0) {
			bool dashing = m_curAnimHash == m_dashHash && !IsAtEndAnimation();
			if (m_curAnimHash == m_dashHash) { SetImpulse(dashing ? m_facing * m_dashSpeed : 0, movement.GetImpulse().y); }
			if (!dashing) { m_dashHash = 0; }
		}
		Player player = CellMap.GetInstance().playerLogic;
		Vector2 target = player.GetPosition();
		m_distToPlayer = Mathf.Abs(target.x - GetPosition().x);
		if (!m_noticed) {
			if (!CanSee(target)) { return; }
			m_noticed = true;
			FacePlayer();
		}
		Vector2 impulse = movement.GetImpulse();
		switch (m_behavior) {
			case MonsterBehavior.UNKNOWN:
				NextAction();
				break;
			case MonsterBehavior.IDLE:
				m_idleTime += Time.deltaTime;
				if (m_idleTime >= IDLE_ACTION_TIMEOUT) { m_behavior = MonsterBehavior.UNKNOWN; }
				break;
			case MonsterBehavior.MOVE:
				FacePlayer();
				float x = GetPosition().x;
				float next = ClampInMoveXRange(x + m_facing * speed * Time.deltaTime);
				if (m_distToPlayer <= m_move.MaxAttackRange || Mathf.Abs(next - x) < 0.0001f) {
					SetImpulse(0, impulse.y);
					m_behavior = MonsterBehavior.ATTACK;
					m_move.Start();
				} else {
					SetImpulse((next - x) / Time.deltaTime, impulse.y);
				}
				break;
			case MonsterBehavior.ATTACK:
				if (movement.GetViewSide(target.x) != m_facing) { m_move.EndRotate(); }
				if (m_move.Update() == MonsterBehavior.UNKNOWN) {
					m_move = null;
					m_behavior = MonsterBehavior.UNKNOWN;
					SetAnimation("idle");
				}
				break;
		}
	}

	private void NextAction()
	{
		if (m_actions.Count == 0) {
			MonsterAIParamsData ai = m_data.Data.GetAIParams();
			int group = GetActionGroup();
			int[] rates = ai.actionRates[group];
			int sum = 0;
			foreach (int rate in rates) { sum += rate; }
			int pattern = DrawPattern(rates, Random.Range(0, sum));
			if (pattern < 0) { return; }
			foreach (string action in ai.actionTable[group][pattern]) { m_actions.Enqueue(action); }
			if (m_actions.Count == 0) { return; }
		}
		string name = m_actions.Dequeue();
		m_move = MakeAttack(name);
		if (m_move == null) {
			m_idleTime = 0;
			m_behavior = MonsterBehavior.IDLE;
			SetAnimation("idle");
		} else {
			m_move.name = name;
			m_behavior = MonsterBehavior.MOVE;
			SetAnimation("walk");
		}
	}

	/// <summary>The first overlap of an open window's boxes with the player hits it once.</summary>
	public override void UpdateHits()
	{
		if (animExtraController == null) { return; }
		List<KeyValuePair<AnimClipHitDef, bool>> events = animExtraController.GetHitEvents();
		if (events != null) {
			foreach (KeyValuePair<AnimClipHitDef, bool> e in events) {
				m_hitOpen = e.Value;
				if (e.Value) { m_hitDone = false; }
			}
		}
		if (!m_hitOpen || m_hitDone || m_behavior != MonsterBehavior.ATTACK) { return; }
		Player player = CellMap.GetInstance().playerLogic;
		if (player.IsDead()) { return; }
		AABB box = player.GetAABB();
		animExtraController.GetOBBs(m_hitBoxes, movement.map);
		foreach (AnimClipOBB obb in m_hitBoxes) {
			if (box.Intersect(obb.center, obb.extents, obb.i, obb.j)) {
				m_hitDone = true;
				HitPlayer(m_move, player, new Vector2(movement.GetViewSide(player.GetPosition().x), 0));
				return;
			}
		}
	}

	/// <summary>Damage: Attack(level) × the move's multiplier (tbl_monster_attack) less the player's Defense, at least 1.</summary>
	public void HitPlayer(MonsterAttackMove move, Player player, Vector2 dir)
	{
		MonsterData data = m_data.Data;
		MonsterAttackData attack = move != null ? Database.Instance.getMonsterAttackData(data.BaseAIMonsterId, move.name) : null;
		float multiplier = attack != null ? attack.attackMultiplier : 1f;
		int damage = Mathf.Max(1, (int)(data.Attack(m_data.Level) * multiplier) - player.GetDefense());
		player.ReceiveHit(damage, dir);
	}

	public override void SetDamage(int damage, bool isHurt = true, bool resetHitDir = false, bool blownAway = false)
	{
		base.SetDamage(damage, isHurt, resetHitDir, blownAway);
		m_noticed = true;
		if (IsDead()) {
			if (m_behavior != MonsterBehavior.DEAD && PlaySceneNode.BattleManager != null) {
				PlaySceneNode.BattleManager.OnMonsterDead(this);
			}
			m_behavior = MonsterBehavior.DEAD;
			movement.isAlive = false;
			SetAnimation("dead");
		} else if (isHurt) {
			m_move = null;
			m_actions.Clear();
			m_behavior = MonsterBehavior.HURT;
			SetAnimation("hurt");
		}
	}
}

public class Mascot : Monster {}

public class Slime : Monster {}

public class BabyDragon : Monster {}
