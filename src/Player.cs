using System.Collections.Generic;
using Sydaza;
using UnityEngine;

/// <summary>
/// The player's character: the avatar's stats at its level (AvatarGroupLevelData) and its deck's
/// main gear. Space plays "attack", whose hit windows hit each monster in their boxes once.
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

	public void Init(UserAvatar avatar, UserDeck deck)
	{
		this.avatar = avatar;
		this.deck = deck;
		m_stats = Database.Instance.getAvatarGroupLevelData(avatar.Data.GroupData.AvatarGroupId, avatar.Model.Level);
		m_maxHp = m_hp = m_stats.MaxHp;
		Init();
		SetAnimation("idle");
		WearGears(gameObject, avatar, deck);
	}

	public Vector2 GetPosition() { return movement.GetPosition(); }
	public AABB GetAABB() { return movement.GetAABB(); }
	public int GetDefense() { return m_stats.Defense; }

	private GearData.GearCategory WeaponCategory {
		get { return deck != null && deck.MainGear != null ? deck.MainGear.Data.Category : GearData.GearCategory.WEAPON_START; }
	}

	public override void update()
	{
		if (IsDead()) { return; }
		bool attacking = m_curAnimHash == Animator.StringToHash("attack");
		if (m_curAnimHash != Animator.StringToHash("idle") && IsAtEndAnimation()) {
			SetAnimation("idle");
			attacking = false;
		}
		// An attack cuts a hurt short.
		if (!attacking && Input.GetKeyDown(KeyCode.Space)) {
			SetAnimation("attack");
			CriSoundManager sound = MonoSingleton<CriSoundManager>.Instance;
			sound.PlayAttackVoice(0);
			sound.PlayAttackSfx(WeaponCategory);
		}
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
		MonoSingleton<CriSoundManager>.Instance.PlayAttackHits(0, WeaponCategory);
		monster.SetDamage(damage);
		monster.SetImpulse(dir.x * 4f, 3f);
	}

	/// <summary>A monster's hit: knock-back along dir, the damage sound by the share of HP lost, then hurt (unless attacking) or dead.</summary>
	public void ReceiveHit(int damage, Vector2 dir)
	{
		SetDamage(damage);
		movement.SetImpulse(dir.x * 4f, 3f);
		MonoSingleton<CriSoundManager>.Instance.PlayDamageSfx(damage * 100 / m_maxHp);
		// A hit does not cut an attack short.
		if (IsDead() || m_curAnimHash != Animator.StringToHash("attack")) {
			SetAnimation(IsDead() ? "dead" : "hurt");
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
