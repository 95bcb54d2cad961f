/*
 * Boots to the home screen, enters the play scene and checks battle rules by stepping the engine.
 * The rules covered are the level's cells and floor bounds, how monsters pick action groups and
 * patterns, damage figures, move stages, death, camera-facing attachments and the screen cover.
 * StartBattle caches the player and the level's two monsters, Rat then Golem, and tests switch off
 * whichever monster would otherwise act on its own. Moves under test run on a StillMonster, whose
 * empty update leaves the test as the only caller of its moves.
 */
using System.Collections.Generic;
using System.Linq;
using Sydaza;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class BattleTests : PlayerLoop
	{
		/// <summary>A monster whose AI does nothing, so that a test runs its moves.</summary>
		class StillMonster : Monster
		{
			public override void update() {}
		}

		/// <summary>
		/// Filled by StartBattle; only the jitter test runs without it.
		/// </summary>
		Player m_player;
		Monster m_rat, m_golem;

		/// <summary>Home, then the battle button: the play scene with the level's player, Rat and Golem.</summary>
		void StartBattle()
		{
			BootToHome();
			EnterBattle();
			m_player = PlaySceneNode.BattleManager.player;
			m_rat = PlaySceneNode.BattleManager.monsters[0];
			m_golem = PlaySceneNode.BattleManager.monsters[1];
			Engine.Step(Step);
		}

		/// <summary>
		/// Builds a monster at cell column i, row 1, with the animator states the move tests play;
		/// the bash state carries -3 units of x root motion, which the bash move scales.
		/// </summary>
		StillMonster AddStill(int i)
		{
			GameObject go = new GameObject("Still");
			go.AddComponent<MonsterMovement>();
			Animator animator = go.AddComponent<Animator>();
			animator.states.Add(new AnimatorState { name = "idle", length = 1f, loop = true });
			animator.states.Add(new AnimatorState { name = "dive", length = 0.5f });
			animator.states.Add(new AnimatorState { name = "up", length = 0.5f });
			animator.states.Add(new AnimatorState { name = "bash", length = 1f, rootMotion = new Vector3(-3, 0, 0) });
			StillMonster monster = go.AddComponent<StillMonster>();
			CellMap.GetInstance().AddCharacter(monster, new[] { i, 1 });
			monster.Init(new MonsterModel { MonsterId = 1, Level = 1 });
			return monster;
		}

		[Fact]
		public void BattleButtonPlaysTheLevelAndTheHomeButtonLeaves()
		{
			StartBattle();
			Assert.Equal("400/400 SP 100/100", PlayerStart.Program.Find("PlayScene/PlayerHP").GetComponent<UILabel>().text);
			Assert.Same(m_player.transform.parent, PlayerStart.Program.Find("PlayScene/SceneRoot").transform);
			Assert.Equal(new[] { "Rat", "Golem" }, PlaySceneNode.BattleManager.monsters.Select(m => m.name));
			Assert.Equal(3f, m_player.GetPosition().x);
			Assert.Null(GUIManager.Instance.GetVisible(HomeGUI.GUI_NAME));
			Assert.Null(GUIManager.Instance.GetVisible(LoadingViewController.GUI_NAME));
			LabyrinthHUD hud = (LabyrinthHUD)GUIManager.Instance.GetVisible("LabyrinthHUD");
			hud.homeButton.SendMessage("OnClick");
			Assert.True(RunUntil(() => Application.loadedLevelName == "home" && GUIManager.Instance.GetVisible(HomeGUI.GUI_NAME) != null));
			Assert.False(CellMap.HasInstance());
		}

		[Fact]
		public void FieldRowAndArenaGiveTheirMaps()
		{
			StartBattle();
			FieldData row = Database.Instance.GetFieldData(1);
			Assert.Equal(new[] { 0, 0 }, new[] { row.startId, row.clearId });
			Assert.Null(row.MapDatas);
			Assert.Equal(1, new BattleData(row).GetCurrentMapData().MapId);

			var maps = new List<BattleData.MapMonster> { new BattleData.MapMonster { MapId = 1, BlockGroupId = 1 }, new BattleData.MapMonster { MapId = 1, BlockGroupId = 2 } };
			FieldData arena = new FieldData(7, maps);
			// Two map monsters give two blocks of group 1 then two empty ones, doors 1 and 1,
			// clear id 1, and nothing at map index 2.
			Assert.Equal(new[] { 1, 1, 0, 0 }, arena.blockIds);
			Assert.Equal(new[] { 1, 1 }, arena.doorV);
			Assert.Equal(1, arena.clearId);
			Assert.Equal(1, arena.MapDatas[0].GroupBlockId);
			Assert.Null(arena.MapDatas[2]);
			Assert.Same(arena.MapDatas[0], new BattleData(arena).GetCurrentMapData());
		}

		[Fact]
		public void LevelLoadsCellsAndFloorRuns()
		{
			StartBattle();
			CellMap map = CellMap.GetInstance();
			// Column 0 of row 1 is wall, column 5 of row 0 is floor, and the cell above that floor
			// is open.
			Assert.True(map.IsSolid(0, 1, 0));
			Assert.True(map.IsSolid(5, 0, 0));
			Assert.False(map.IsSolid(5, 1, 0));
			MonsterMovement movement = (MonsterMovement)m_rat.movement;
			// The Rat's floor run spans x 1 to 18, and a target left of it clamps to the left end.
			Assert.Equal(new[] { 1f, 18f }, new[] { movement.minX, movement.maxX });
			Assert.Equal(1f, m_rat.ClampInMoveXRange(-4f));
			Run(0.5f);
			// After half a second the player stands at y 0.5.
			Assert.Equal(0.5f, m_player.GetPosition().y, 3);
		}

		[Fact]
		public void GroupIsTheDistanceBandAndPatternFollowsTheRates()
		{
			StartBattle();
			// Distances below 2 give group 0, from 2 to below 5 give group 1, and 5 or more give
			// group 2, so each boundary falls in the higher band.
			var groups = new[] { 1.9f, 2f, 4.9f, 5f, 50f }.Select(d => { m_rat.m_distToPlayer = d; return m_rat.GetActionGroup(); });
			Assert.Equal(new[] { 0, 1, 1, 2, 2 }, groups);
			// With rates 60 and 40, roll 60 is the first past the first band and picks pattern 1;
			// rates that are all zero give -1.
			Assert.Equal(new[] { 0, 1, 1 }, new[] { 0, 60, 99 }.Select(roll => Monster.DrawPattern(new[] { 60, 40 }, roll)));
			Assert.Equal(-1, Monster.DrawPattern(new[] { 0, 0 }, 0));
		}

		[Fact]
		public void ARatNoticesWalksIntoReachAndHitsOncePerWindow()
		{
			StartBattle();
			m_golem.gameObject.SetActive(false);
			Assert.True(RunUntil(() => m_rat.GetBehavior() == Monster.MonsterBehavior.MOVE));
			// Once it notices the player it faces -1, toward lower x.
			Assert.Equal(-1, m_rat.m_facing);
			Assert.Equal("walk", State(m_rat));
			Assert.True(RunUntil(() => m_rat.GetBehavior() == Monster.MonsterBehavior.ATTACK));
			Assert.Equal("Attack", m_rat.m_move.name);
			Assert.True(m_rat.m_distToPlayer <= 1.25f);
			Assert.True(RunUntil(() => m_rat.GetBehavior() != Monster.MonsterBehavior.ATTACK));
			// Attack(1) 50 × 1.0 less Defense(level 3) 11.
			Assert.Equal(400 - 39, m_player.GetHP());
			Assert.True(m_player.GetPosition().x < 3f);

			// A direct Attack2 hit takes 64 more, from 361 down to 297.
			m_rat.HitPlayer(new MonsterAttackMove { name = "Attack2" }, m_player, new Vector2(-1, 0));
			Assert.Equal(361 - 64, m_player.GetHP());
		}

		[Fact]
		public void ANullMoveIdlesForTheTimeout()
		{
			StartBattle();
			m_rat.gameObject.SetActive(false);
			m_golem.gameObject.SetActive(false);
			// Monster 6 loads as a Spirit and is placed at column 6; its Attack move is null, so
			// it idles for the timeout instead of attacking.
			GameObject go = Object.Instantiate(Resources.Load("Monsters/6"), Vector3.zero, Quaternion.identity) as GameObject;
			Spirit spirit = go.GetComponent<Spirit>();
			CellMap.GetInstance().AddCharacter(spirit, new[] { 6, 1 });
			spirit.Init(new MonsterModel { MonsterId = 6, Level = 1 });
			Assert.True(RunUntil(() => spirit.GetBehavior() == Monster.MonsterBehavior.IDLE));
			float start = Time.time;
			Assert.True(RunUntil(() => spirit.GetBehavior() != Monster.MonsterBehavior.IDLE));
			Assert.InRange(Time.time - start, Monster.IDLE_ACTION_TIMEOUT - 0.1f, Monster.IDLE_ACTION_TIMEOUT + 0.1f);
			Assert.Null(spirit.MakeAttack("Attack"));
		}

		[Fact]
		public void SpaceHitsEachMonsterOnceAndKillsTheRat()
		{
			StartBattle();
			m_golem.gameObject.SetActive(false);
			// Placed 1.5 units right of the player at x 3, where the swing reaches it.
			m_rat.SetPosition(new Vector2(4.5f, 0.5f));
			Input.Press(KeyCode.Space);
			Run(0.1f);
			Assert.Equal("attack", State(m_player));
			Input.Press(KeyCode.Space);
			Run(0.4f);
			// Avatar 55 + gear 120 less the Rat's Defense 10 kills it (100 HP) once.
			Assert.True(m_rat.IsDead());
			Assert.Equal("dead", State(m_rat));
			Assert.True(RunUntil(() => !m_rat.gameObject.activeSelf));
			Assert.Equal("idle", State(m_player));

			m_golem.gameObject.SetActive(true);
			m_player.HitMonsterWithDir(null, m_player.deck, m_golem, new Vector2(1, 0));
			Assert.Equal(400 - 145, m_golem.GetHP());
			Assert.Equal("hurt", State(m_golem));
		}

		[Fact]
		public void PlayerDiesAtZeroHpAndTheBattleGoesOn()
		{
			StartBattle();
			// Damage beyond the remaining HP stops at 0 rather than going negative, and the HP
			// label then reads 0/400.
			m_player.ReceiveHit(1000, new Vector2(-1, 0));
			Assert.Equal(0, m_player.GetHP());
			Assert.Equal("dead", State(m_player));
			// Input while dead leaves the player dead and the play scene loaded.
			Input.Press(KeyCode.Space);
			Run(1f);
			Assert.Equal("dead", State(m_player));
			Assert.Equal("play", Application.loadedLevelName);
			Assert.Equal("0/400 SP 100/100", PlayerStart.Program.Find("PlayScene/PlayerHP").GetComponent<UILabel>().text);
		}

		[Fact]
		public void MovesRunTheirStages()
		{
			StartBattle();
			m_rat.gameObject.SetActive(false);
			m_golem.gameObject.SetActive(false);
			StillMonster monster = AddStill(9);
			Run(0.2f);

			// The bash's root motion (3) scales by distance over maxDist: 3 / 6.
			monster.UpdateDisplayDirection(1);
			var bash = new SpiritAttackBashMove(monster, "bash", 6f);
			// Facing 1 and starting at column 9, the bash moves 3 × 3 / 6 = 1.5 units, ending near
			// x 10.5.
			monster.m_distToPlayer = 3f;
			bash.Start();
			Assert.True(RunMove(bash) < 2f);
			Assert.InRange(monster.GetPosition().x, 10.4f, 10.6f);

			// The scorpion dives (0.5 s), slides to the player's x, then digs up.
			var dig = new ScorpionSpecialMove(monster, "dive", "up");
			dig.Start();
			Run(0.5f);
			// After the 0.5 s dive the move still reports ATTACK while it slides.
			Assert.Equal(Monster.MonsterBehavior.ATTACK, dig.Update());
			float x = monster.GetPosition().x;
			// Each frame the x may only fall or hold, so the slide keeps heading toward the player
			// at lower x until the up state starts.
			while (State(monster) != "up") { Engine.Step(Step); Assert.True(monster.GetPosition().x <= x); x = monster.GetPosition().x; dig.Update(); }
			Assert.Equal(m_player.GetPosition().x, monster.GetPosition().x, 3);
			// The up state lasts 0.5 s, so the rest of the move takes more than 0.4 s.
			Assert.True(RunMove(dig) > 0.4f);

			var gargoyle = new GargoyleAttack2Move(monster, "dive");
			gargoyle.Start();
			Assert.Equal(0.5f, RunMove(gargoyle), 1);
		}

		/// <summary>Runs a move until it ends: its seconds.</summary>
		static float RunMove(MonsterAttackMove move)
		{
			// Update runs before each step, and the 5 s cap ends a move that never leaves ATTACK,
			// so the test fails on its timing instead of hanging.
			float start = Time.time;
			while (move.Update() == Monster.MonsterBehavior.ATTACK && Time.time - start < 5f) Engine.Step(Step);
			return Time.time - start;
		}

		[Fact]
		public void JitterSetsItsParameterWithinItsRangeOnEnable()
		{
			GameObject go = new GameObject("Jittery");
			// Kept inactive while the jitter range is set, so enabling it afterwards sets the
			// parameter within 0.25 to 0.5; the idle state names that parameter as its cycle
			// offset.
			go.SetActive(false);
			Animator animator = go.AddComponent<Animator>();
			animator.states.Add(new AnimatorState { name = "idle", length = 2f, loop = true, cycleOffset = "jitter" });
			AnimationParamJitter jitter = go.AddComponent<AnimationParamJitter>();
			jitter.jitterMin = 0.25f;
			jitter.jitterMax = 0.5f;
			go.SetActive(true);
			Assert.InRange(animator.GetFloat("jitter"), 0.25f, 0.5f);
		}

		[Fact]
		public void AttachmentFacesTheCameraUnmirrored()
		{
			StartBattle();
			// A quarter turn about y: both nonzero components are sin 45° = cos 45°.
			Quaternion turned = new Quaternion(0, 0.7071068f, 0, 0.7071068f);
			CellMap.GetInstance().GameCamera.transform.rotation = turned;
			Engine.Step(Step);
			Transform shadow = m_player.root.Find("Shadow");
			// The player's root is mirrored with x scale -1, yet the shadow's world x scale is 1
			// and its y rotation follows the camera.
			Assert.Equal(-1f, m_player.root.localScale.x);
			Assert.Equal(1f, shadow.lossyScale.x, 3);
			Assert.Equal(turned.y, shadow.rotation.y, 3);
		}

		[Fact]
		public void CoverFadesInHoldsAndFadesOut()
		{
			StartBattle();
			CoverCamera cover = PlayerStart.Program.Find("PlayScene/CoverCamera").GetComponent<CoverCamera>();
			Material material = cover.background.renderer.sharedMaterial;
			cover.Cover(Color.red, 0.5f, 4f, 2f);
			// At 0.3 s the cover is fully opaque, by 0.8 s it is partly faded, and by 1.3 s it is
			// switched off.
			Run(0.3f);
			Assert.True(cover.background.activeSelf);
			Assert.Equal(1f, material.GetColor("_TintColor").a);
			Assert.Equal(10f, cover.background.transform.localScale.y);
			Run(0.5f);
			Assert.InRange(material.GetColor("_TintColor").a, 0.01f, 0.99f);
			Run(0.5f);
			Assert.False(cover.background.activeSelf);
		}

		[Fact]
		public void TheScorpionTurnedWhileDiggingSlidesOnFromWhereItIs()
		{
			StartBattle();
			m_golem.gameObject.SetActive(false);
			StillMonster monster = AddStill(9);
			var dig = new ScorpionSpecialMove(monster, "dive", "up");
			dig.Start();
			Run(0.5f);
			for (int i = 0; i < 10; i++) { dig.Update(); Engine.Step(Step); }
			float x = monster.GetPosition().x;
			// Ending the turn mid-slide returns to the dive state, and the slide goes on from the
			// current x, at most 0.36 away from it.
			dig.EndRotate();
			dig.Update();
			Assert.Equal("dive", State(monster));
			Assert.InRange(x - monster.GetPosition().x, 0f, 0.36f);
		}
	}
}
