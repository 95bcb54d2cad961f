/*
 * Tests monster species in a level read from data-species.json: which attack move each species
 * builds by name, and how its arrows, balls, whips, dashes and staged moves behave. Battle starts
 * the server with that file, loads root, waits for home, enters battle, disables every monster and
 * returns the named one for the test to enable or place. Place sets x, syncs the transform and
 * sets the facing. Play drives a move by hand and records its animator states. HP readings such as
 * 400 falling to 399 and the positions follow from that data file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class SpeciesTests : PlayerLoop
	{
		Player m_player;

		/// <summary>The species level (data-species.json) from home; its monsters put away, the one named given.</summary>
		Monster Battle(string name)
		{
			// Boots from the species data file instead of through BootToHome, then waits for home
			// and a further 0.1 s before entering battle.
			StartServerWith(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data-species.json"));
			Engine.LoadScene("root");
			Assert.True(RunUntil(() => Application.loadedLevelName == "home" && Home != null));
			Run(0.1f);
			m_player = EnterBattle().player;
			foreach (Monster m in PlaySceneNode.BattleManager.monsters) m.gameObject.SetActive(false);
			// FirstOrDefault gives null when no monster has the name; callers cast the result
			// straight away.
			return PlaySceneNode.BattleManager.monsters.FirstOrDefault(m => m.name == name);
		}

		static void Place(Monster monster, float x, int facing)
		{
			monster.SetPosition(new Vector2(x, monster.GetPosition().y));
			monster.movement.SyncTransform();
			monster.UpdateDisplayDirection(facing);
		}

		[Fact]
		public void SpeciesMakeTheirMovesByName()
		{
			// Each tuple holds the species, attack name, expected move type and expected
			// MaxAttackRange.
			var cases = new (Type type, string name, Type move, float range)[] {
				(typeof(AntBow), "Attack", typeof(SimpleMonsterAttackMove), 8), (typeof(AntBow), "Attack2", typeof(SimpleMonsterAttackMove), 8),
				(typeof(Jellyfish), "Attack", typeof(SimpleMonsterAttackMove), 0.5f), (typeof(Jellyfish), "Attack2", typeof(SimpleMonsterAttackMove), 3),
				(typeof(Treant), "Attack", typeof(SimpleMonsterAttackMove), 1.5f), (typeof(Treant), "Attack2", typeof(SimpleMonsterAttackMove), 2.5f),
				(typeof(Hellhound), "Attack", typeof(SimpleMonsterAttackMove), 1.2f), (typeof(Hellhound), "Attack2", typeof(SimpleMonsterAttackMove), 5),
				(typeof(Salamander), "Attack", typeof(SimpleMonsterAttackMove), 3.25f), (typeof(Salamander), "Attack2", typeof(SimpleMonsterAttackMove), 1),
				(typeof(BigBabyDragon), "Slash", typeof(BabyDragonAttackSlashMove), 3), (typeof(BigBabyDragon), "Special2", typeof(BabyDragonSpecial2Move), 2.5f),
				(typeof(BigHarpy), "Attack", typeof(SimpleMonsterAttackMove), 1.35f), (typeof(BigHarpy), "Attack2", typeof(SimpleMonsterAttackMove), 4.5f),
				(typeof(BigHarpy), "Special", typeof(HarpySpecialMove), 3),
				(typeof(BigWolf), "Attack", typeof(SimpleMonsterAttackMove), 4.5f), (typeof(BigWolf), "Attack2", typeof(WolfAttack2Move), 3.5f),
			};
			foreach (var c in cases) {
				// Built on a bare GameObject, with MonsterMovement added ahead of the species
				// component, so MakeAttack runs outside any battle.
				GameObject go = new GameObject(c.type.Name);
				go.AddComponent<MonsterMovement>();
				Monster monster = (Monster)go.AddComponent(c.type);
				MonsterAttackMove move = monster.MakeAttack(c.name);
				Assert.Equal(c.move, move.GetType());
				Assert.Equal(c.range, move.MaxAttackRange);
				// An unknown name gives null: Bash for the Attack rows, Attack3 for the rest.
				Assert.Null(monster.MakeAttack(c.name == "Attack" ? "Bash" : "Attack3"));
			}
		}

		[Fact]
		public void AnAntBowShootsArrowsAlongItsFacingThatHitThePlayerOnceAndGoBackToThePool()
		{
			AntBow ant = (AntBow)Battle("AntBow");
			ant.gameObject.SetActive(true);
			Assert.True(RunUntil(() => Effect("ant_arrow") != null));
			GameObject arrow = Effect("ant_arrow");
			MonsterMagicBallProjectile logic = arrow.GetComponent<MonsterMagicBallProjectile>();
			Assert.Equal("attack", State(ant));
			Assert.Equal(Vector3.one, arrow.transform.localScale);
			Assert.Equal(ant.weaponSprite.transform.position.x, arrow.transform.position.x, 3);
			Assert.Same(ant, logic.monster);
			Assert.Same(ant.m_move, logic.attackMove);
			// The arrow takes the ant's facing -1 and target category 2, and its impulse points
			// left.
			Assert.Equal(new[] { -1, 2 }, new[] { logic.facing, logic.targetCategory });
			Assert.Equal(new Vector2(-6, 0), logic.movement.GetImpulse());
			float x = arrow.transform.position.x;
			Engine.Step(Step);
			Assert.True(arrow.transform.position.x < x);

			// Attack 12 less Defense 11: 1 a hit.
			Assert.True(RunUntil(() => !arrow.activeSelf));
			Assert.Equal(399, m_player.GetHP());
			Assert.True(logic.hasHit);
			// The pooled arrow comes back with hasHit cleared and the player still at 399, so one
			// arrow deals one hit.
			Assert.True(RunUntil(() => arrow.activeSelf));
			Assert.Equal(399, m_player.GetHP());
			Assert.False(logic.hasHit);
		}

		[Fact]
		public void AWolfBallHitsOnceAlongItsFacingAndEndsOnTouchOrMaxLife()
		{
			BigWolf wolf = (BigWolf)Battle("BigWolf");
			// m_move is set before the spawn because the ball must hold that same move as
			// attackMove.
			wolf.m_move = wolf.MakeAttack("Attack");
			Place(wolf, 8, -1);
			wolf.SpawnEffect("magicball");
			GameObject ball = Effect("wolf_magicball");
			WolfMagicBallProjectile logic = ball.GetComponent<WolfMagicBallProjectile>();
			Assert.Same(wolf, logic.wolf);
			Assert.Same(wolf.m_move, logic.attackMove);
			Assert.Equal(-1, logic.facing);
			Assert.True(RunUntil(() => !ball.activeSelf));
			Assert.Equal(399, m_player.GetHP());
			Assert.True(m_player.movement.GetImpulse().x < 0);

			// Away from the player: maxLife (2 s) ends it in the air; near the wall, the touch does.
			Place(wolf, 8, 1);
			wolf.SpawnEffect("magicball");
			// Facing away from the player, the ball is alive at 1.9 s and gone by 2.1 s, between x
			// 17 and 19.5. From x 26 it ends within 0.5 s on touch and deals no damage.
			Run(1.9f);
			Assert.True(ball.activeSelf);
			Run(0.2f);
			Assert.False(ball.activeSelf);
			Assert.InRange(logic.movement.GetPosition().x, 17f, 19.5f);
			Place(wolf, 26, 1);
			wolf.SpawnEffect("magicball");
			Run(0.5f);
			Assert.False(ball.activeSelf);
			Assert.True(logic.hasTouch);
			Assert.Equal(399, m_player.GetHP());
		}

		[Fact]
		public void JellyfishAndHarpyShootTheirBallsAndFeathers()
		{
			Jellyfish jelly = (Jellyfish)Battle("Jellyfish");
			Place(jelly, 6, -1);
			jelly.SpawnEffect("magicball");
			MonsterMagicBallProjectile ball = Effect("monster_magicball_purple").GetComponent<MonsterMagicBallProjectile>();
			Assert.Same(jelly, ball.monster);
			Assert.Equal(new Vector2(-4, 0), ball.movement.GetImpulse());

			// The harpy is taken from the list although Battle disabled it, and the feather still
			// spawns from it.
			Monster harpy = PlaySceneNode.BattleManager.monsters.First(m => m.name == "BigHarpy");
			harpy.SpawnEffect("feather");
			GameObject feather = Effect("HarpyFeather_Big");
			MonsterMagicBallProjectile logic = feather.GetComponent<MonsterMagicBallProjectile>();
			Assert.Same(harpy, logic.monster);
			// 35° below the facing (-1), at speed 6.
			Assert.Equal(-6 * Mathf.Cos(35 * Mathf.Deg2Rad), logic.movement.GetImpulse().x, 3);
			Assert.Equal(-6 * Mathf.Sin(35 * Mathf.Deg2Rad), logic.movement.GetImpulse().y, 3);
			Assert.Equal(Quaternion.Euler(0, 0, 35).z, feather.transform.rotation.z, 3);
		}

		[Fact]
		public void ATreantWhipFacesThePlayerHitsOnceInItsWindowAndGoesBack()
		{
			Treant treant = (Treant)Battle("Treant");
			treant.m_move = treant.MakeAttack("Attack2");
			treant.movement.displayDepthDiff = 0.3f;
			// The spawn string splits on ';' into kind, effect name and offset. The offset (-2,
			// 0.5, 0) goes through treant.root, z takes -0.3 from displayDepthDiff, and the first
			// child gets +0.3 in return.
			treant.SpawnEffect("whip;thorn_whip;-2,0.5,0");
			GameObject whip = Effect("thorn_whip");
			ThornWhipBase logic = whip.GetComponent<ThornWhipBase>();
			Assert.Equal(treant.root.TransformPoint(new Vector3(-2, 0.5f, 0)) + new Vector3(0, 0, -0.3f), whip.transform.position);
			Assert.Equal(Vector3.one, whip.transform.localScale);
			Assert.Equal(new Vector3(0, 0, 0.3f), whip.transform.GetChild(0).localPosition);
			Assert.Equal(-1, logic.facing);
			Assert.Same(m_player, logic.player);
			Assert.Same(treant, logic.monster);
			Assert.Same(treant.m_move, logic.attackMove);
			// No damage at 0.1 s and one point by 0.7 s: the hit falls inside that window.
			Run(0.1f);
			Assert.Equal(400, m_player.GetHP());
			Run(0.6f);
			Assert.Equal(399, m_player.GetHP());
			Assert.True(RunUntil(() => !whip.activeSelf));
			// Back in the pool, the child's offset is reset to zero.
			Assert.Equal(Vector3.zero, whip.transform.GetChild(0).localPosition);

			// With the player moved to x 9, the reused whip flips its x scale to -1 and faces 1.
			m_player.movement.SetPosition(new Vector2(9, 0.5f));
			treant.SpawnEffect("whip;thorn_whip;-2,0.5,0");
			Assert.True(whip.activeSelf);
			Assert.Equal(new Vector3(-1, 1, 1), whip.transform.localScale);
			Assert.Equal(1, logic.facing);
		}

		[Fact]
		public void AHellhoundDashesAlongItsFacingUntilTheStateEnds()
		{
			Monster hound = Battle("Hellhound");
			hound.gameObject.SetActive(true);
			Assert.True(RunUntil(() => hound.movement.GetImpulse().x != 0));
			Assert.Equal("attack2", State(hound));
			// The impulse lies between -6 and -5, and 1.5 to 1.8 units are covered in 0.3 s, about
			// the same speed; the impulse is 0 once attack2 ends.
			Assert.InRange(hound.movement.GetImpulse().x, -6f, -5f);
			float x = hound.GetPosition().x;
			Run(0.3f);
			Assert.InRange(x - hound.GetPosition().x, 1.5f, 1.8f);
			Assert.True(RunUntil(() => State(hound) != "attack2"));
			Assert.Equal(0, hound.movement.GetImpulse().x);
		}

		[Fact]
		public void ASalamanderSwapsItsTailForItsOwnAtSpawn()
		{
			Monster salamander = Battle("Salamander");
			Transform tail = salamander.FindTransform("tail_4");
			Transform tail3 = salamander.FindTransform("tail_3");
			Assert.NotNull(tail.GetComponent<Animator>());
			Assert.Same(tail3, tail.parent);
			Assert.Equal(1, tail3.childCount);
			Assert.Equal(new Vector3(0.6f, 0.2f, 0), tail.localPosition);
			Assert.Equal(Vector3.one, tail.localScale);

			// DetachChildren: the children leave, where they are.
			GameObject parent = new GameObject("p"), child = new GameObject("c");
			// Worked: the parent is at (1, 2, 0) and the child at local (1, 0, 0), so the child
			// stays at world (2, 2, 0).
			parent.transform.position = new Vector3(1, 2, 0);
			child.transform.parent = parent.transform;
			child.transform.localPosition = new Vector3(1, 0, 0);
			parent.transform.DetachChildren();
			Assert.Null(child.transform.parent);
			Assert.Equal(new Vector3(2, 2, 0), child.transform.position);
		}

		/// <summary>Runs a move to its end: the states it played, in order.</summary>
		static List<string> Play(Monster monster, MonsterAttackMove move)
		{
			var states = new List<string>();
			move.Start();
			do {
				// A state is added only when it differs from the last one, so a, a, b becomes a,
				// b. The state is sampled before each step and Update is checked after it.
				if (states.LastOrDefault() != State(monster)) states.Add(State(monster));
				Engine.Step(Step);
			} while (move.Update() == Monster.MonsterBehavior.ATTACK);
			// The root motion of the last frame moves the body in the next.
			Engine.Step(Step);
			return states;
		}

		[Fact]
		public void StagedMovesPlayTheirStatesInOrder()
		{
			// Each faces away from the player, more than its back range (3) off: its AI waits.
			Monster dragon = Battle("BigBabyDragon");
			Place(dragon, 10, 1);
			dragon.gameObject.SetActive(true);
			float x = dragon.GetPosition().x;
			Assert.Equal(new[] { "attack slashing_a", "attack slashing_b" }, Play(dragon, dragon.MakeAttack("Slash")));
			// The distance, 7, is clamped to 4: the whole of the root motion (4).
			Assert.Equal(x + 4, dragon.GetPosition().x, 1);
			Assert.Equal(new[] { "special move2_a", "special move2_b", "special move2_b2" }, Play(dragon, dragon.MakeAttack("Special2")));
			dragon.gameObject.SetActive(false);

			Monster wolf = PlaySceneNode.BattleManager.monsters.First(m => m.name == "BigWolf");
			wolf.gameObject.SetActive(true);
			Place(wolf, 7, 1);
			Run(0.1f);
			Assert.Equal(new[] { "attack2_a", "attack2_b" }, Play(wolf, wolf.MakeAttack("Attack2")));
			// 4 off, within 1..4.5: 4/4.5 of the root motion (4.5).
			Assert.Equal(11, wolf.GetPosition().x, 1);
			wolf.gameObject.SetActive(false);

			Monster harpy = PlaySceneNode.BattleManager.monsters.First(m => m.name == "BigHarpy");
			harpy.gameObject.SetActive(true);
			MonsterMovement run = (MonsterMovement)harpy.movement;
			// Bounds of 1 to 28 and a start at x 8 facing right leave room for the move's travel
			// to about x 17.
			run.minX = 1;
			run.maxX = 28;
			harpy.SetPosition(new Vector2(8, 0.5f));
			Place(harpy, 8, 1);
			MonsterAttackMove special = harpy.MakeAttack("Special");
			special.Start();
			// Steps past move_a, then times move_b: about 1.5 s and 6 units, ending near x 14.
			// Move_c then carries the harpy to about 17, and the animator speed is 1 again at the
			// end.
			do Engine.Step(Step); while (special.Update() == Monster.MonsterBehavior.ATTACK && State(harpy) == "special move_a");
			float start = Time.time;
			do Engine.Step(Step); while (special.Update() == Monster.MonsterBehavior.ATTACK && State(harpy) == "special move_b");
			Assert.Equal("special move_c", State(harpy));
			Assert.InRange(Time.time - start, 1.45f, 1.55f);
			Assert.InRange(harpy.GetPosition().x, 13.85f, 14.15f);
			do Engine.Step(Step); while (special.Update() == Monster.MonsterBehavior.ATTACK);
			Assert.InRange(harpy.GetPosition().x, 16.85f, 17.15f);
			Assert.Equal(1, harpy.m_animator.speed);
		}

	}
}
