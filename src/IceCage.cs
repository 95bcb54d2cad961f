/*
 * Freezes a monster inside an ice cage and hits it when the freeze ends. Freeze sets step to 1,
 * after which update() waits for the monster to stop freezing. With no monster, it waits for
 * freezeTime to run out instead. In either case it then moves to step 2 and fires the End trigger.
 */
using UnityEngine;

public class IceCage : MonoBehaviour, ICellMapUpdatable {
	public Monster monster;
	public float freezeTime;
	private CellMap map;
	private Animator animator;
	public Player player;
	public UserDeck weaponData;
	public ActiveSkill activeSkill;

	private bool needKill;
	private int step;
	private float noMonsterTimeout;

	// Use this for initialization
	void Start () {
		gameObject.AddComponent<CharacterNoFlipAttachment>();
		animator = gameObject.GetComponent<Animator>();
		needKill = false;
		step = 0;
		map = CellMap.GetInstance();
		map.AddUpdatable(this);
	}

	public void Freeze () {
		if (monster != null) {
			monster.Freeze(freezeTime);
		} else {
			noMonsterTimeout = freezeTime;
		}
		step = 1;
	}

	public void Pause () {
		animator.speed = 0;
	}

	public void Resume () {
		animator.speed = 1;
	}

	public void Kill () {
		needKill = true;
	}

	public bool update () {
		if (needKill) {
			EffectPool.GetInstance().DestroyEffect(gameObject.name, gameObject);
			return false;
		}

		if (step == 1) {
			bool end = false;
			// Without a monster the cage still lasts for freezeTime. A monster that died while
			// frozen is not hit.
			if (monster == null) {
				noMonsterTimeout -= Time.deltaTime;
				if (noMonsterTimeout <= 0) {
					end = true;
				}
			} else if (monster.IsFreezing == false) {
				if (!monster.IsDead()) {
					player.HitMonsterWithDir(activeSkill, weaponData, monster, Vector2.zero);
				}
				end = true;
			}

			if (end) {
				step = 2;
				animator.SetTrigger("End");
			}
		}
		return true;
	}
}
