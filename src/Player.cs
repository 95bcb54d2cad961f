using System.Collections.Generic;
using Sydaza;
using UnityEngine;

/// <summary>
/// The player's character: the avatar's stats at its level (AvatarGroupLevelData) and its deck's
/// main gear. Space plays "attack", whose hit windows hit each monster in their boxes once; S uses
/// the main gear's special skill.
/// </summary>
public class Player : Character, IAABBTreeQueryCallback
{
	public UserAvatar avatar;
	public UserDeck deck;

	private AvatarGroupLevelData m_stats;
	private bool m_hitOpen;
	private readonly List<AnimClipOBB> m_hitBoxes = new List<AnimClipOBB>();
	private readonly List<Monster> m_found = new List<Monster>();
	private readonly HashSet<Monster> m_hitDone = new HashSet<Monster>();
	private ActiveSkill m_activeSkill;
	private bool m_effectStarted;
	private int m_hitCombo;
	private int m_rotateLock;
	private bool m_invincible;

	/// <summary>The battle camera.</summary>
	public new Camera camera;
	/// <summary>The avatar's state names (Prefabs/PlayerSpecificInfo/&lt;AvatarId&gt;).</summary>
	public PlayerSpecificInfo specificInfo;

		public void Init(UserAvatar avatar, UserDeck deck)
	{
		this.avatar = avatar;
		this.deck = deck;
		m_stats = Database.Instance.getAvatarGroupLevelData(avatar.Data.GroupData.AvatarGroupId, avatar.Model.Level);
		m_maxHp = m_hp = m_stats.MaxHp;
		m_maxSp = m_sp = m_stats.MaxSp;
		specificInfo = (PlayerSpecificInfo)ExtraResourcesLoader.Load("Prefabs/PlayerSpecificInfo/" + avatar.GetId(), typeof(PlayerSpecificInfo));
		specificInfo.Init();
		Init();
		SetAnimation(AnimName("idle"));
		WearGears(gameObject, avatar, deck);
	}

	public Vector2 GetPosition() { return movement.GetPosition(); }
	public int GetDefense() { return m_stats.Defense; }
	public int GetFacing() { return m_facing; }
	public int GetMinCut() { return movement.minCut; }
	public ObjectMovement GetMovement() { return movement; }
	public int GetHitCombo() { return m_hitCombo; }
	public void AddHitCombo() { m_hitCombo++; }
	public void LockRotate() { m_rotateLock++; }
	public void UnlockRotate() { m_rotateLock--; }
	public bool IsRotateLocked() { return m_rotateLock > 0; }
	public float AnimDuration { get { return m_animator.GetCurrentAnimatorStateInfo(0).length; } }
	public float AnimTime { get { return m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime; } }
	public void SetCurrentAnimationNormalizedTime(float duration, float normalizedTime) { m_animator.CrossFade(m_curAnimHash, duration, 0, normalizedTime); }
	public void Pause() { m_animator.speed = 0; }
	public void Resume() { m_animator.speed = 1; }
	public void Hide() { gameObject.SetActive(false); }
	public void Show() { gameObject.SetActive(true); }
	public void StartInvincible() { m_invincible = true; }
	public void EndInvincible() { m_invincible = false; }
	public PlayerEffect GetActorEffect() { return GetComponent<PlayerEffect>(); }
	/// <summary>The avatar's state for a base state name.</summary>
	public string AnimName(string baseName) { return specificInfo.GetAnimationName(baseName); }

	private GearData.GearCategory WeaponCategory {
		get { return deck != null && deck.MainGear != null ? deck.MainGear.Data.Category : GearData.GearCategory.WEAPON_START; }
	}

	public override void update()
	{
		if (IsDead()) { return; }
		bool attacking = m_curAnimHash == Animator.StringToHash(AnimName("attack"));
		if (m_curAnimHash != Animator.StringToHash(AnimName("idle")) && IsAtEndAnimation()) {
			SetAnimation(AnimName("idle"));
			attacking = false;
		}
		if (m_activeSkill != null && !m_effectStarted && m_curAnimHash == Animator.StringToHash(AnimName(m_activeSkill.data.motion)) && IsAtEndAnimation()) {
			StartEffect();
		}
		if (Input.GetKeyDown(KeyCode.S)) {
			UseActiveSkill();
		}
		// An attack cuts a hurt short.
		if (!attacking && Input.GetKeyDown(KeyCode.Space)) {
			SetAnimation(AnimName("attack"));
			CriSoundManager sound = MonoSingleton<CriSoundManager>.Instance;
			sound.PlayAttackVoice(0);
			sound.PlayAttackSfx(WeaponCategory);
		}
	}

	/// <summary>
	/// The main gear's special skill: with SP enough, SP pays its cost, the motion and sound play, and
	/// the motion's clip event StartEffect (at once when the motion has no clip) makes the effect.
	/// </summary>
	public void UseActiveSkill()
	{
		ActiveSkillData data = deck != null && deck.MainGear != null ? deck.MainGear.Data.SpecialSkill : null;
		if (data == null || IsDead() || m_sp < data.spCost) { return; }
		m_sp -= data.spCost;
		m_activeSkill = ActiveSkillData.CreateSkill(data);
		m_effectStarted = false;
		SetAnimation(AnimName(data.motion), false);
		MonoSingleton<CriSoundManager>.Instance.Play(data.sound);
		if (m_animator.GetCurrentAnimatorStateInfo(0).length <= 0) {
			StartEffect();
		}
	}

	/// <summary>
	/// The skill's effect (Effects/&lt;motion&gt;) at the player's middle (IceCage: at the monster ahead), mirrored by facing, told the player,
	/// the deck, the skill and the facing; RabbitToy is summoned instead.
	/// </summary>
	public void StartEffect()
	{
		if (m_activeSkill == null || m_effectStarted) { return; }
		m_effectStarted = true;
		string name = m_activeSkill.data.motion;
		if (name == "RabbitToy") {
			// Falls in from above, ahead of the player.
			SummonMonster toy = PlaySceneNode.BattleManager.SpawnSummonMonster(name, "rabbittoy", transform.position + new Vector3(m_facing, 3, 0), 3f);
			toy.activeSkill = m_activeSkill;
			toy.weaponData = deck;
			return;
		}
		EffectPool pool = EffectPool.GetInstance();
		bool reused = pool.HasFree(name);
		Monster prey = name == "IceCage" ? FindMonsterAhead() : null;
		Vector3 pos = prey != null ? prey.transform.position : transform.position + new Vector3(0, movement.boxSize.y / 2, 0);
		GameObject effect = pool.CreateEffect(name, pos, Quaternion.identity);
		effect.transform.localScale = (m_facing == -1) ? Vector3.one : new Vector3(-1, 1, 1);
		foreach (MonoBehaviour c in effect.GetComponents<MonoBehaviour>()) {
			SetField(c, "player", this);
			SetField(c, "weaponData", deck);
			SetField(c, "activeSkill", m_activeSkill);
			SetField(c, "facing", m_facing);
			SetField(c, "dir", m_facing);
			SetField(c, "monster", prey);
		}
		// A pooled effect sets itself up again.
		if (reused) {
			effect.SendMessage("Start", null, SendMessageOptions.DontRequireReceiver);
		}
	}

	private static void SetField(MonoBehaviour c, string name, object value)
	{
		System.Reflection.FieldInfo field = c.GetType().GetField(name);
		if (field != null && (value == null ? !field.FieldType.IsValueType : field.FieldType.IsInstanceOfType(value))) {
			field.SetValue(c, value);
		}
	}

	/// <summary>The nearest live monster ahead on the player's cut, or null.</summary>
	private Monster FindMonsterAhead()
	{
		Monster found = null;
		float best = float.MaxValue;
		foreach (Monster monster in PlaySceneNode.BattleManager.monsters) {
			float ahead = (monster.GetPosition().x - GetPosition().x) * m_facing;
			if (monster.IsDead() || !monster.gameObject.activeSelf || monster.movement.minCut != GetMinCut() || ahead < 0 || ahead >= best) { continue; }
			found = monster;
			best = ahead;
		}
		return found;
	}

	/// <summary>An open window hits each monster in its boxes once.</summary>
	public override void UpdateHits()
	{
		if (animExtraController == null) { return; }
		List<KeyValuePair<AnimClipHitDef, bool>> events = animExtraController.GetHitEvents();
		if (events != null) {
			foreach (KeyValuePair<AnimClipHitDef, bool> e in events) {
				m_hitOpen = e.Value;
				if (e.Value) { m_hitDone.Clear(); }
			}
		}
		if (!m_hitOpen) { return; }
		animExtraController.GetOBBs(m_hitBoxes, movement.map);
		m_found.Clear();
		foreach (AnimClipOBB obb in m_hitBoxes) {
			CellMap.GetInstance().QueryMonster(obb.center - obb.extents, obb.center + obb.extents, this);
		}
		foreach (Monster monster in m_found) {
			if (m_hitDone.Add(monster)) {
				HitMonsterWithDir(null, deck, monster, new Vector2(movement.GetViewSide(monster.GetPosition().x), 0));
			}
		}
	}

	public void AABBTreeCollide(AABBNode node)
	{
		Monster monster = ((MonsterMovement)node.data).logicObject;
		if (!monster.IsDead() && !m_found.Contains(monster)) { m_found.Add(monster); }
	}

	/// <summary>A normal hit: the avatar's and the main gear's Attack less the monster's Defense at its level, at least 1; knock-back along dir.</summary>
	public void HitMonsterWithDir(ActiveSkill activeSkill, UserDeck weaponData, Monster monster, Vector2 dir)
	{
		int gearAttack = weaponData != null && weaponData.MainGear != null ? weaponData.MainGear.Data.Attack : 0;
		int damage = Mathf.Max(1, m_stats.Attack + gearAttack - monster.m_data.Data.Defense(monster.m_data.Level));
		if (activeSkill != null) {
			damage = (int)activeSkill.damageDealer.GetDamage(this, damage);
		}
		MonoSingleton<CriSoundManager>.Instance.PlayAttackHits(0, WeaponCategory);
		monster.ShowHit(damage);
		monster.SetDamage(damage);
		monster.SetImpulse(dir.x * 4f, 3f);
	}

	/// <summary>A monster's hit: knock-back along dir, the damage sound by the share of HP lost, then hurt (unless attacking) or dead.</summary>
	public void ReceiveHit(int damage, Vector2 dir)
	{
		if (m_invincible) { return; }
		SetDamage(damage);
		movement.SetImpulse(dir.x * 4f, 3f);
		MonoSingleton<CriSoundManager>.Instance.PlayDamageSfx(damage * 100 / m_maxHp);
		// A hit does not cut an attack short.
		if (IsDead() || m_curAnimHash != Animator.StringToHash(AnimName("attack"))) {
			SetAnimation(AnimName(IsDead() ? "dead" : "hurt"));
		}
	}

	/// <summary>
	/// The avatar's body sprites (the sheet Sprites/Avatars/&lt;AvatarId&gt;) on each SpriteMapper, and on each hand's
	/// Gear the skin of a main gear: the deck's for the weapon, the shield deck's for the shield. A hand with
	/// no skin holds nothing and its Empty child's renderer stands in.
	/// </summary>
	public static void WearGears(GameObject character, UserAvatar avatar, UserDeck deck)
	{
		Sprite[] body = Resources.LoadAll<Sprite>("Sprites/Avatars/" + avatar.GetId());
		foreach (SpriteMapper mapper in character.GetComponentsInChildren<SpriteMapper>(true)) {
			mapper.SetSpriteList(body);
			mapper.Recheck();
		}
		foreach (Gear gear in character.GetComponentsInChildren<Gear>(true)) {
			UserDeck handDeck = gear.type == Gear.GearType.WEAPON ? deck : avatar.m_arrayDeck[(int)BackpackItem.EquipSlotType.WEAPON_END];
			GearItem item = null;
			if (handDeck != null && handDeck.MainGear != null) {
				handDeck.MainGear.Data.GetGearItem(loaded => item = loaded);
			}
			gear.ClearItems();
			SpriteRenderer renderer = gear.GetComponent<SpriteRenderer>();
			gear.SetRenderer(renderer);
			if (item != null) {
				gear.AddItem(item);
				gear.UpdateSprites(0);
			} else {
				renderer.sprite = null;
				Transform empty = gear.transform.Find("Empty");
				gear.ChangeSpriteWhenEmpty(empty != null ? empty.GetComponent<SpriteRenderer>() : null);
			}
		}
	}
}
