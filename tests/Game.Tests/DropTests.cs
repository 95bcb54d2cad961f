/*
 * Exercises treasure drops: a killed monster's chest, whose content is collected at once, then
 * falls, lands and flies to the player. It also covers hidden chests and the collect animation,
 * and the weighted range lottery with its bias toward or away from a chest. Per-map monster drop
 * tables with the custom drop setting, property rules for the editor and the pickup spin are
 * covered too. The later tests build a DropItemManager on a bare object and Init it again whenever
 * the map data changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class DropTests : PlayerLoop
	{
		BattleManager m_battle;

		void StartBattle()
		{
			BootToHome();
			m_battle = EnterBattle();
			Engine.Step(Step);
		}

		/// <summary>
		/// Includes inactive children, since the dropped chest starts inactive.
		/// </summary>
		TreasureTriggerObject Chest() { return m_battle.sceneRoot.gameObject.GetComponentInChildren<TreasureTriggerObject>(true); }

		static MonsterDropData Drop(int chestId, int table, int rate) { return new MonsterDropData { ChestId = chestId, MonsterTableDropId = table, Rate = (short)rate }; }

		[Fact]
		public void DeadMonsterDropsAChestThatLandsAndFliesToThePlayerWithItsContent()
		{
			StartBattle();
			Monster rat = m_battle.monsters[0];
			rat.SetDamage(10000);
			TreasureTriggerObject chest = Chest();
			Assert.Same(m_battle.sceneRoot, chest.transform.parent);
			Assert.Equal(1, m_battle.dropItemManager.CountObject("edge_particle_glitter_effect(Clone)"));
			Assert.False(chest.gameObject.activeSelf);
			// Nothing is left pending: the content goes straight into the collected treasures.
			Assert.Empty(m_battle.pendingTreasures);
			// Collected at once: chest 1's only entry, 100 gold.
			ChestDropData content = m_battle.treasures.Single();
			Assert.Equal(new[] { 1, 100, 1 }, new[] { content.ItemId, content.DropValue, content.Chest.ChestId });
			// Falls from the monster's middle to its feet (0.5) in sqrt(2h/g) after 0.3 s, white and small.
			float h = chest.transform.position.y - 0.5f, fall = Mathf.Sqrt(2 * h / 30f);
			// The fall uses g = 30, so a chest 0.6 above its landing falls in sqrt(1.2 / 30) = 0.2
			// s. Running to two steps before landing leaves it shown but not landed, and four more
			// steps take it past the landing.
			Run(0.3f + fall - 2 * Step);
			Assert.True(chest.gameObject.activeSelf);
			Assert.Equal("chest_texture_white", chest.chestAnimator.boxRenderer.material.name);
			Assert.Equal(0.7f, chest.chestAnimator.transform.localScale.x);
			Assert.False(chest.chestAnimator.effSmoke.activeSelf);
			Run(4 * Step);
			Assert.Equal(0.5f, chest.landedPosition.y);
			Assert.True(chest.chestAnimator.effSmoke.activeSelf && chest.chestAnimator.effectOutgrow.activeSelf);
			Assert.Equal("edge_treasure_drop_down", chest.chestAnimator.animator.stateName);
			// The landing clip ends: it flies to the player (at most 1 s) and goes; the player brightens.
			Assert.True(RunUntil(() => !chest));
			Assert.True(m_battle.player.GetActorEffect().brightenEffect.activeSelf);
			Run(3f);
			Assert.Equal(0, m_battle.dropItemManager.CountObject("edge_particle_glitter_effect(Clone)"));
		}

		[Fact]
		public void HiddenSpotAndCollectAnimation()
		{
			StartBattle();
			DropItemManager drops = m_battle.dropItemManager;
			HiddenItemDropData hidden = drops.LotteryHiddenItem();
			Assert.Equal(1, hidden.ChestId);
			// Drops the hidden lottery's chest at x 6 with the hidden flag set.
			drops.DropChestAt(new Vector3(6, 0.5f, 0), 0.5f, hidden.ChestId, true);
			TreasureTriggerObject chest = Chest();
			Assert.True(chest.isHidden);
			Assert.Equal(5.6f, chest.box.min.x, 3);
			Assert.Equal(0.5f, chest.box.min.y, 3);
			// Chest 2 has no content to draw.
			Assert.Null(drops.LotteryChestItem(2));
			// Collected once: a second Collect adds nothing.
			chest.Collect();
			Assert.Single(m_battle.treasures);
			Run(0.4f);
			ChestAnimator anim = chest.chestAnimator;
			bool existed = false;
			// The callback records whether the chest still exists at the moment it runs.
			anim.PlayCollectAnimation(() => existed = chest);
			Assert.Equal("Default (Instance)", anim.boxRenderer.material.name);
			Assert.True(anim.effLightning.activeSelf);
			Assert.Equal("edge_treasure_getting", anim.animator.stateName);
			anim.StopAnim();
			Assert.False(anim.animator.enabled);
			// The straight flight (1 unit: 0.2 s at least) then the callback, before the chest goes.
			anim.StopDropAnimation();
			// At 0.15 s the chest still exists; by 0.25 s the callback has run while it was alive,
			// and the chest is gone.
			Run(0.15f);
			Assert.True(chest);
			Run(0.1f);
			Assert.True(existed);
			Assert.False(chest);
		}

		[Fact]
		public void MonsterLotteryTablesAndRanges()
		{
			var manager = new DropItemManager.DropRangeManager();
			manager.Add(30, Drop(1, 1, 30));
			manager.Add(0, Drop(2, 1, 0));
			manager.Add(70, Drop(3, 1, 70));
			manager.Add(50, Drop(0, 1, 50));
			var r = new DropItemManager.DropRange { min = 30, max = 100 };
			// A range includes its min and excludes its max: 29 is below, 30 and 99 are inside,
			// and 100 is above.
			Assert.Equal(new[] { -1, 0, 0, 1 }, new[] { r.Compare(29), r.Compare(30), r.Compare(99), r.Compare(100) });
			// The weight-0 entry and the zero (no chest) entry are never picked by Rand.
			for (int i = 0; i < 200; i++) Assert.Contains(((MonsterDropData)manager.Rand().data).ChestId, new[] { 1, 3 });
			// 100 of 150 non-zero: -70 points leaves nothing, +40 points always a chest, -100% nothing.
			Assert.Null(manager.RandNonZeroBias(-70, 0).data);
			for (int i = 0; i < 50; i++) Assert.NotEqual(0, ((MonsterDropData)manager.RandNonZeroBias(40, 0).data).ChestId);
			Assert.Null(manager.RandNonZeroBias(0, -100).data);
			var noZero = new DropItemManager.DropRangeManager();
			noZero.Add(10, Drop(5, 1, 10));
			// With no chest-0 entry, even biases of -100 still give chest 5.
			Assert.Equal(5, ((MonsterDropData)noZero.RandNonZeroBias(-100, -100).data).ChestId);
			// An empty manager gives no data.
			Assert.Null(new DropItemManager.DropRangeManager().RandNonZeroBias(100, 0).data);

			// One table, id 7, for defeat time 1, whose only entry is chest 0.
			MapData map = new MapData {
				monsterTableDropData = new[] { new MonsterTableDropData { MonsterTableDropId = 7, DefeatedTimeType = 1, Rate = 1 } },
				monsterDropData = new[] { Drop(0, 7, 1) },
			};
			DropItemManager drops = new GameObject("Drops").AddComponent<DropItemManager>();
			// A field with one map monster; its first map is then replaced by this test's map.
			var battle = new BattleData(new FieldData(1, new List<BattleData.MapMonster> { new BattleData.MapMonster() }));
			battle.field.MapDatas[0] = map;
			drops.Init(null, battle, null);
			// The map's tables: chest 0 drops nothing; no table for defeat time 2.
			Assert.Null(drops.LotteryMonsterChest(0, 1));
			Assert.Null(drops.LotteryMonsterChest(0, 2));
			// A static setting, restored in finally so later tests see it off even when an assert
			// fails.
			GameSetting.FTR_CUSTOM_MONSTER_DROP = true;
			try {
				drops.Init(null, battle, new List<BattleData.MonsterDropModel> {
					new BattleData.MonsterDropModel { ChestId = 4, MonsterIndex = 1, MonsterTableDropId = 1, Rate = 1 },
					new BattleData.MonsterDropModel { ChestId = 6, MonsterIndex = -1, MonsterTableDropId = 1, Rate = 1 },
					new BattleData.MonsterDropModel { ChestId = 0, MonsterIndex = -1, MonsterTableDropId = 2, Rate = 1 },
				});
				// Monster 0 is row 1; another falls back to -1; defeat time 2 rolls chest 0: nothing.
				Assert.Equal(new[] { 4, 6 }, new[] { drops.LotteryMonsterChest(0, 1).ChestId, drops.LotteryMonsterChest(5, 1).ChestId });
				Assert.Null(drops.LotteryMonsterChest(0, 2));
			} finally {
				GameSetting.FTR_CUSTOM_MONSTER_DROP = false;
			}
		}

		[Fact]
		public void NoChestTableOrTablesOfZeroWeightDropNothing()
		{
			DropItemManager drops = new GameObject("Drops").AddComponent<DropItemManager>();
			var battle = new BattleData(new FieldData(1, new List<BattleData.MapMonster> { new BattleData.MapMonster() }));
			// A map with no chest content gives no chest item.
			battle.field.MapDatas[0] = new MapData();
			drops.Init(null, battle, null);
			Assert.Null(drops.LotteryChestItem(1));
			// Content and tables exist here, but rates left at their default draw nothing.
			battle.field.MapDatas[0] = new MapData {
				chestDropData = new[] { new ChestDropData { ItemId = 1 } },
				monsterTableDropData = new[] { new MonsterTableDropData { MonsterTableDropId = 7, DefeatedTimeType = 1 } },
				monsterDropData = new[] { Drop(1, 7, 1) },
			};
			drops.Init(null, battle, null);
			Assert.Null(drops.LotteryChestItem(1));
			Assert.Null(drops.LotteryMonsterChest(0, 1));
		}

		[Fact]
		public void EditorRulesAndPickupSpin()
		{
			DropItemManager drops = new GameObject("Drops").AddComponent<DropItemManager>();
			drops.sceneRoot = new GameObject("SceneRoot").transform;
			CustomProperties props = drops.sceneRoot.gameObject.AddComponent<CustomProperties>();
			string error;
			// A blank drop rate passes, 101 fails, and a negative gold value fails.
			Assert.True(drops.ValidateProperties(props, DropItemManager.DROP_RATE, "", out error));
			Assert.False(drops.ValidateProperties(props, DropItemManager.DROP_RATE, "101", out error));
			Assert.False(drops.ValidateProperties(props, "Gold", "-1", out error));
			// A key needs the drop rate already set to 100 among the scene root's properties.
			Assert.False(drops.ValidateProperties(props, "Key", "100", out error));
			Assert.Equal("DropRate must be 100", error);
			props.properties.Add(new SerializablePairStringString { key = DropItemManager.DROP_RATE, value = "100" });
			Assert.True(drops.ValidateProperties(props, "Key", "100", out error));
			Assert.False(drops.ValidateProperties(props, "Key", "50", out error));
			// A child named Key under the scene root counts as a key already placed, so another
			// one is refused.
			new GameObject("Key").transform.parent = drops.sceneRoot;
			Assert.False(drops.ValidateProperties(props, "Key", "100", out error));
			Assert.Equal("The key already added.", error);
			Assert.Equal(1, drops.CountObject("Key"));

			TreasureItem item = new GameObject("Item").AddComponent<TreasureItem>();
			GearDropController gear = new GameObject("Gear").AddComponent<GearDropController>();
			for (int i = 0; i < 15; i++) Engine.Step(0.1f);
			// 1.5 s at 60°/s: 90° about y.
			foreach (MonoBehaviour b in new MonoBehaviour[] { item, gear }) {
				Quaternion q = b.transform.rotation;
				// For a turn about y alone, q.y = sin(θ/2) and q.w = cos(θ/2), so 2·atan2(q.y,
				// q.w) gives θ, which is 90° for both objects.
				Assert.Equal(90f, 2 * Mathf.Atan2(q.y, q.w) * Mathf.Rad2Deg, 2);
			}
		}
	}
}
