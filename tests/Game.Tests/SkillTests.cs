/*
 * Battle tests for the deck's active skill. Battle boots with the given gear id, enters the
 * battle, keeps one Golem frozen at the given x, and records m_perHit, which is a normal hit times
 * 1.5 with the fraction dropped. Cast uses that unit: it presses S, runs the given seconds and
 * returns the HP lost divided by it, so Battle must run first. Other tests wait for a named effect
 * object to appear, then read or change its fields between engine steps.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class SkillTests : PlayerLoop
	{
		Player m_player;
		Monster m_target;

		/// <summary>Home, then the battle, with deck 0's main gear the given one; the Golem held still at x, the Rat put away.</summary>
		void Battle(int gearId, float x)
		{
			BootToHome(data => data["Player"]["Gears"].First()["GearId"] = gearId);
			m_player = EnterBattle().player;
			// Index 0 is switched off and index 1 is re-initialised, so the battle must spawn at
			// least two monsters.
			PlaySceneNode.BattleManager.monsters[0].gameObject.SetActive(false);
			m_target = PlaySceneNode.BattleManager.monsters[1];
			// A Golem that outlives three skill hits.
			m_target.Init(new MonsterModel { MonsterId = 2, Level = 9 });
			// Only x changes; SyncTransform brings the transform to the new position before the
			// freeze and the single step.
			m_target.SetPosition(new Vector2(x, m_target.GetPosition().y));
			m_target.movement.SyncTransform();
			m_target.Freeze(1000);
			Engine.Step(Step);
			// For a normal hit of 45 this is (int)67.5 = 67, the same 150 percent that the dealer
			// test below checks.
			m_perHit = (int)(NormalHit() * 1.5f);
		}

		int m_perHit;

		/// <summary>Casts the deck's skill and runs the seconds; the skill hits on the target.</summary>
		int Cast(float seconds)
		{
			int hp = m_target.GetHP();
			Input.Press(KeyCode.S);
			Run(seconds);
			// Damage that is not a whole number of skill hits fails here: at 67 a hit, a loss of
			// 134 returns 2, while a loss of 100 fails.
			Assert.Equal(0, (hp - m_target.GetHP()) % m_perHit);
			return (hp - m_target.GetHP()) / m_perHit;
		}

		/// <summary>The damage of a normal hit of the deck on the target, its HP put back.</summary>
		int NormalHit()
		{
			int hp = m_target.GetHP();
			m_player.HitMonsterWithDir(null, m_player.deck, m_target, Vector2.zero);
			int damage = hp - m_target.GetHP();
			// HP goes back so that measuring the hit leaves the target as it was.
			m_target.SetHP(hp);
			return damage;
		}

		[Fact]
		public void KeySCastsTheSlashWhichHitsAMonsterAheadOnceForSPUntilSPRunsShort()
		{
			Battle(1001, 5);
			int normal = NormalHit(), hp = m_target.GetHP();
			Input.Press(KeyCode.S);
			Run(0.2f);
			Assert.NotNull(Effect("SlashSpecial"));
			// SP reads 70 just after the cast; at 29 the key casts nothing and SP stays at 29.
			Assert.Equal(70, m_player.GetSP());
			Run(1f);
			Assert.Null(Effect("SlashSpecial"));
			Assert.Equal(hp - (int)(normal * 1.5f), m_target.GetHP());
			Assert.Equal(1, m_player.GetHitCombo());
			m_player.SetSP(29);
			Input.Press(KeyCode.S);
			Run(0.5f);
			Assert.Null(Effect("SlashSpecial"));
			Assert.Equal(29, m_player.GetSP());
		}

		/// <summary>
		/// Row values are gear id, target x, the skill hits expected in 3 s, and the combo after
		/// the cast.
		/// </summary>
		[Theory]
		[InlineData(1102, 5f, 2, 2)]
		[InlineData(1103, 4.5f, 1, 0)]
		[InlineData(1104, 5f, 2, 2)]
		[InlineData(1105, 5f, 1, 0)]
		[InlineData(1107, 5f, 1, 1)]
		[InlineData(1109, 5f, 3, 3)]
		[InlineData(1110, 5f, 2, 2)]
		[InlineData(1111, 5f, 1, 1)]
		[InlineData(1112, 5f, 3, 3)]
		[InlineData(1113, 4.5f, 2, 2)]
		[InlineData(1114, 5f, 1, 1)]
		public void EachKindOfSkillHitsTheMonsterAheadForItsSkillDamage(int gearId, float x, int hits, int combo)
		{
			Battle(gearId, x);
			Assert.Equal(hits, Cast(3f));
			Assert.Equal(combo, m_player.GetHitCombo());
			Assert.False(m_player.IsRotateLocked());
			Assert.True(m_player.gameObject.activeSelf);
		}

		[Theory]
		[InlineData(1105, 5f, 1)]
		[InlineData(1113, 4.5f, 2)]
		public void APooledSkillSetsItselfUpAgainOnTheNextCast(int gearId, float x, int hits)
		{
			Battle(gearId, x);
			int hp = m_target.GetHP();
			Assert.Equal(hits, Cast(3f));
			// HP is restored between casts so both counts start from the same HP.
			m_target.SetHP(hp);
			Assert.Equal(hits, Cast(3f));
		}

		[Fact]
		public void TheLaserStopsAtTheMonsterAndHitsItMaxHitTimes()
		{
			Battle(1106, 6);
			int hp = m_target.GetHP();
			Input.Press(KeyCode.S);
			Assert.True(RunUntil(() => Effect("LightLaser") != null));
			// A mesh authored at x 0.5, scale 1 and length 1 keeps its place and size to the beam's length.
			Transform mesh = Effect("LightLaser").transform.Find("root/mesh");
			mesh.localPosition = new Vector3(0.5f, 0, 0);
			Run(0.3f);
			// The beam length must be the target box's left edge less 3, to three decimals. The
			// mesh sits at half that length and takes the length as its scale: a length of 2.5
			// puts it at x 1.25 with scale 2.5.
			float length = Effect("LightLaser").transform.Find("root/beam").GetComponent<ParticleSystemRenderer>().lengthScale;
			Assert.Equal(m_target.movement.GetAABB().min.x - 3f, length, 3);
			Assert.Equal(new[] { length / 2, length }, new[] { mesh.localPosition.x, mesh.localScale.x });
			Run(2f);
			Assert.Equal(hp - 3 * m_perHit, m_target.GetHP());
		}

		[Fact]
		public void TheSurgeBulletHitsAgainAfterItsIntervalOnlyWithMultipleHits()
		{
			Battle(1108, 3.6f);
			// With the target set disabled, one cast lands two hits; clearing hasMultipleHits on
			// the next bullet leaves one.
			m_target.SetDisabled(true);
			Assert.Equal(2, Cast(1.5f));
			m_player.SetSP(100);
			Input.Press(KeyCode.S);
			Assert.True(RunUntil(() => Effect("SurgeBullet") != null));
			Effect("SurgeBullet").GetComponent<SurgeBullet>().hasMultipleHits = false;
			int hp = m_target.GetHP();
			Run(1.5f);
			Assert.Equal(hp - m_perHit, m_target.GetHP());
		}

		[Fact]
		public void AHomingFireballTurnsAtMostItsRotationSpeedAFrame()
		{
			Battle(1104, 1);
			Input.Press(KeyCode.S);
			Assert.True(RunUntil(() => Effect("homing_fireball") != null));
			HomingFireballProjectile ball = Effect("homing_fireball").GetComponent<HomingFireballProjectile>();
			float turned = 0;
			for (int i = 0; i < 5; i++) {
				float before = Mathf.Atan2(ball.velocity.y, ball.velocity.x);
				Engine.Step(Step);
				// Each step's change of heading, in degrees, may exceed rotationSpeed only by
				// 0.01, and the five steps together must turn the ball at least a little.
				float step = Math.Abs(Mathf.Atan2(ball.velocity.y, ball.velocity.x) - before) * Mathf.Rad2Deg;
				Assert.True(step <= ball.rotationSpeed + 0.01f);
				turned += step;
			}
			Assert.True(turned > 0);
		}

		[Fact]
		public void HoundsWithNoTargetRunOutTheirLifeThenGoAndGiveRotationBack()
		{
			Battle(1111, 5);
			m_target.gameObject.SetActive(false);
			Input.Press(KeyCode.S);
			Assert.True(RunUntil(() => Effect("EtherealDog") != null));
			// The player's rotation is locked while a hound exists and released once it is gone.
			Assert.True(m_player.IsRotateLocked());
			Run(0.8f);
			Assert.Equal("Run", Effect("EtherealDog").GetComponent<EtherealDog>().m_animator.stateName);
			Assert.True(RunUntil(() => Effect("EtherealDog") == null));
			Assert.False(m_player.IsRotateLocked());
		}

		[Fact]
		public void AHoundThatRunsIntoAWallAttacksThere()
		{
			Battle(1111, 5);
			m_target.gameObject.SetActive(false);
			m_player.UpdateDisplayDirection(-1);
			Input.Press(KeyCode.S);
			Assert.True(RunUntil(() => Effect("EtherealDog") != null));
			EtherealDog dog = Effect("EtherealDog").GetComponent<EtherealDog>();
			// Before its start (0.3 s) and life (1 s) are out.
			float t = 0;
			// Counts steps until the Attack state; that state must come in under 1 s, with the
			// hound left of x 1.1.
			for (; dog.m_animator.stateName != "Attack"; t += Step) Engine.Step(Step);
			Assert.True(t < 1f);
			Assert.True(dog.movement.GetPosition().x < 1.1f);
			Assert.True(RunUntil(() => Effect("EtherealDog") == null));
		}

		[Fact]
		public void TheRabbitFallsToTheFloorTurnsAtAWallAndTakesNoDamage()
		{
			Battle(1112, 5);
			m_target.gameObject.SetActive(false);
			m_player.UpdateDisplayDirection(-1);
			Input.Press(KeyCode.S);
			Assert.True(RunUntil(() => Effect("RabbitToy") != null));
			RabbitToy rabbit = Effect("RabbitToy").GetComponent<RabbitToy>();
			Assert.Equal(-1, rabbit.m_facing);
			float y = rabbit.transform.position.y;
			Run(0.2f);
			Assert.True(rabbit.transform.position.y < y);
			Assert.True(RunUntil(() => rabbit.m_animator.stateName == "Loop"));
			// The rabbit lands at y 0.5 and turns from facing -1 to 1, and 100 damage does not
			// kill it.
			Assert.Equal(0.5f, rabbit.movement.GetPosition().y, 3);
			Assert.True(RunUntil(() => rabbit.m_facing == 1));
			rabbit.SetDamage(100);
			Assert.False(rabbit.IsDead());
			Assert.True(RunUntil(() => Effect("RabbitToy") == null));
		}

		[Fact]
		public void TheSkillTypesDealerTakesItsPercentOfTheNormalHit()
		{
			ActiveSkillDamageDealer dealer = new ActiveSkillPercentWithPercentAttributeBenefitDamageDealder(150, 100);
			// 150 percent of 45 is 67.5; the base dealer returns 45 unchanged.
			Assert.Equal(67.5f, dealer.GetDamage(null, 45));
			Assert.Equal(45f, new ActiveSkillDamageDealer().GetDamage(null, 45));
		}

		[Fact]
		public void AHitAnimationWhoseNodeIsTurnedHitsAMonsterInsideItsTurnedBox()
		{
			Battle(1107, 4.5f);
			Input.Press(KeyCode.S);
			Assert.True(RunUntil(() => Effect("MonsterHitAnimation") != null));
			MonsterHitAnimation hit = Effect("MonsterHitAnimation").GetComponent<MonsterHitAnimation>();
			// A 4 × 4 square about the node, turned -45°: it reaches 2.83 to each side.
			hit.center = Vector2.zero;
			hit.size = new Vector2(4, 4);
			hit.collideNode.localRotation = Quaternion.Euler(0, 0, -45);
			int hp = m_target.GetHP();
			Run(3f);
			// Exactly one skill hit lands on the target inside the turned box.
			Assert.Equal(hp - m_perHit, m_target.GetHP());
		}
	}
}
