using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character on the CellMap: its animator, movement, display root and facing (-1 is the side the
/// art is drawn facing; +1 mirrors root), HP, and the hit windows of its clips (AnimExtra).
/// </summary>
public class Character : MonoBehaviour
{
	public delegate void SpawnEffectDelegate(string[] parameters);

	public Animator m_animator;
	public ObjectMovement movement;
	public Transform root;
	public int m_facing = -1;
	public float speed = 2f;
	public string animExtraName;
	public AnimExtraController animExtraController;

	protected int m_hp;
	protected int m_maxHp;
	protected int m_sp;
	protected int m_maxSp;
	protected int m_curAnimHash;
	/// <summary>A hit window is open; something was hit in it.</summary>
	public bool canHit;
	public bool hasHit;
	public List<AnimClipOBB> hitBoxList = new List<AnimClipOBB>();
	public float animDuration;
	public float animTime;
	public bool isInTransition;
	public int nextCrossFadeId;
	public float nextCrossFadeDuration;
	public float nextCrossFadeNormalizedTime;
	public bool useRootMotion = true;
	/// <summary>The clip event SpawnEffect("key;...") calls the function of its first part.</summary>
	protected Dictionary<string, SpawnEffectDelegate> spawnEffectFunctions;

	protected virtual void Awake()
	{
		spawnEffectFunctions = new Dictionary<string, SpawnEffectDelegate>();
		m_animator = GetComponent<Animator>();
		movement = GetComponent<ObjectMovement>();
		if (root == null) {
			root = transform;
		}
	}

	public virtual void Init()
	{
		if (!string.IsNullOrEmpty(animExtraName)) {
			animExtraController = new AnimExtraController(animExtraName, this);
		}
		UpdateDisplayDirection(m_facing);
	}

	public virtual void update() {}

	/// <summary>The character turned round.</summary>
	public virtual void EndRotate() {}

	/// <summary>A clip event: its parameter's parts, split by ';' (an offset keeps its ','s), go to the function of the first.</summary>
	public void SpawnEffect(string parameter)
	{
		string[] parameters = parameter.Split(';');
		spawnEffectFunctions[parameters[0]](parameters);
	}

	/// <summary>The first descendant of that name, depth first.</summary>
	public Transform FindTransform(string name)
	{
		return FindTransform(transform, name);
	}

	private static Transform FindTransform(Transform parent, string name)
	{
		foreach (Transform child in parent) {
			Transform found = child.name == name ? child : FindTransform(child, name);
			if (found != null) { return found; }
		}
		return null;
	}

	/// <summary>Called by the CellMap after physics: the character's hit windows.</summary>
	public virtual void UpdateHits() {}

	public virtual void SetDamage(int damage, bool isHurt = true, bool resetHitDir = false, bool blownAway = false)
	{
		m_hp = Mathf.Max(0, m_hp - damage);
	}

	public virtual int GetHP() { return m_hp; }
	public virtual int GetMaxHP() { return m_maxHp; }
	public virtual bool IsDead() { return m_hp <= 0; }
	public virtual int GetSP() { return m_sp; }
	public virtual int GetMaxSP() { return m_maxSp; }
	public virtual void AddHP(int val) { SetHP(m_hp + val); }
	public virtual void AddSP(int val) { SetSP(m_sp + val); }
	public virtual void SetHP(int val) { m_hp = Mathf.Clamp(val, 0, m_maxHp); }
	public virtual void SetSP(int val) { m_sp = Mathf.Clamp(val, 0, m_maxSp); }
	public virtual bool IsDown() { return false; }
	public virtual bool IsStunned() { return false; }

	/// <summary>A clip event SpawnEffect("generic;name[;x,y,z]"): the effect at the character, offset along its facing.</summary>
	public void SpawnGenericEffect(string[] parameters)
	{
		Vector3 offset = parameters.Length > 2 ? Utility.ParseVector3(parameters[2]) : Vector3.zero;
		offset.x *= -m_facing;
		EffectPool.GetInstance().CreateEffect(parameters[1], transform.position + offset, Quaternion.identity);
	}

	public AABB GetAABB() { return movement.GetAABB(); }

	public void SetAnimation(string name, bool crossFade = true)
	{
		m_curAnimHash = Animator.StringToHash(name);
		if (crossFade) {
			m_animator.CrossFade(m_curAnimHash, 0.1f);
		} else {
			m_animator.Play(m_curAnimHash);
		}
	}

	/// <summary>Whether the state last set has played to its end.</summary>
	public bool IsAtEndAnimation()
	{
		AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
		return info.nameHash == m_curAnimHash && info.normalizedTime >= 1f;
	}

	public void UpdateDisplayDirection(int facing)
	{
		m_facing = facing;
		Vector3 scale = root.localScale;
		scale.x = Mathf.Abs(scale.x) * -facing;
		root.localScale = scale;
	}

	/// <summary>The animator's root motion of this frame along x, in the world.</summary>
	public virtual float RootMotionX()
	{
		if (!useRootMotion) { return 0; }
		return -m_facing * m_animator.deltaPosition.x;
	}
}
