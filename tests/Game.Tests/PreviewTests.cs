/*
 * Plays the effect_preview scene by key presses: P plays a take, the arrow keys mirror the
 * attacker and the dummy, and Z and LeftShift switch the block and backdrop textures. Asserts
 * count the active cloned objects at exact frame counts to check when effects, projectiles and
 * hits appear and end, and they check the camera zoom and the animator states. Other tests check
 * the spawner's automatic timing, a homing ghost that explodes at its target, restarts on frame
 * zero, and a test in battle that checks PlayerSpecificInfo's animation overrides.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class PreviewTests : PlayerLoop
	{
		/// <summary>
		/// Instantiated prefabs carry a "(Clone)" suffix, so counting active roots by that name
		/// counts live effects.
		/// </summary>
		static int Count(string name) { return Engine.Roots().Count(o => o.name == name && o.activeInHierarchy); }

		static GameObject Part(string path) { return Find("EffectPreview/" + path); }

		static string State(string path) { return Part(path).GetComponent<Animator>().stateName; }

		void Open()
		{
			Engine.LoadScene("effect_preview");
			Frames(2);
		}

		/// <summary>
		/// The press is read during the one step taken after it.
		/// </summary>
		static void Key(KeyCode key)
		{
			Input.Press(key);
			Engine.Step(Step);
		}

		[Fact]
		public void TakeSpawnsAndEndsEffectsOnTheirFramesAndZoomsTheCamera()
		{
			Open();
			Key(KeyCode.P);
			Assert.Equal("attack", State("Attacker/root"));
			// Four frames after P the aura exists but the slash does not, and the camera has
			// zoomed from 5 toward 4.5; the slash appears one frame later.
			Frames(4);
			Assert.Equal(new[] { 1, 0 }, new[] { Count("Aura(Clone)"), Count("Slash(Clone)") });
			Assert.Equal(4.85f, Camera.main.orthographicSize, 3);
			Frames(1);
			Assert.Equal(1, Count("Slash(Clone)"));
			Frames(5);
			// Frame 10: the bullet, the weapon spark at root/center/effect, the dummy's first hit.
			Assert.Equal(new[] { 1, 1, 1 }, new[] { Count("Bullet(Clone)"), Count("Spark(Clone)"), Count("Hit(Clone)") });
			Assert.Equal(new Vector3(-1, 1, 0), Engine.Roots().First(o => o.name == "Spark(Clone)").transform.position);
			Assert.Equal("receiving damage1", State("Dummy/body"));
			Frames(6);
			// By frame 16 the slash has reached its End state, and a second bullet and hit exist.
			Assert.Equal("End", Engine.Roots().First(o => o.name == "Slash(Clone)").GetComponent<Animator>().stateName);
			Assert.Equal(new[] { 2, 2 }, new[] { Count("Bullet(Clone)"), Count("Hit(Clone)") });
			Frames(6);
			// The combo's last hit plays the second reaction.
			Assert.Equal(3, Count("Hit(Clone)"));
			Assert.Equal("receiving damage2", State("Dummy/body"));
			Assert.Equal(4.5f, Camera.main.orthographicSize, 3);
			Frames(8);
			Assert.Equal("attack2", State("Attacker/root"));
			Frames(20);
			Assert.Equal("idle", State("Attacker/root"));
			Frames(60);
			Assert.Equal("idle", State("Dummy/body"));
			// Only the spark (no end frame) outlives the take; the camera is back.
			Assert.Equal(new[] { 0, 0, 0, 0, 1 }, new[] { "Aura", "Slash", "Bullet", "Hit", "Spark" }.Select(n => Count(n + "(Clone)")));
			Assert.Equal(5f, Camera.main.orthographicSize, 3);
			Assert.StartsWith("Frame: ", Part("Text1").GetComponent<UnityEngine.UI.Text>().text);
		}

		[Fact]
		public void ArrowsMirrorWhenIdleAndZStepsTheTextures()
		{
			Open();
			Transform attacker = Part("Attacker").transform, dummy = Part("Dummy").transform;
			TestEffectAttacher_TypeE typeE = attacker.GetComponent<TestEffectAttacher_TypeE>();
			Key(KeyCode.LeftArrow);
			// The left arrow mirrors both actors and negates the effect offset and projectile
			// velocity in x.
			Assert.Equal(new[] { 1f, -1f, -3f }, new[] { attacker.localScale.x, dummy.localScale.x, dummy.localPosition.x });
			Assert.Equal(-1f, typeE.Effect[0].offset_pos.x);
			Assert.Equal(-0.1f, typeE.MyProjectile[0].Start_Velocity.x);
			Key(KeyCode.RightArrow);
			Assert.Equal(new[] { -1f, 1f, 3f }, new[] { attacker.localScale.x, dummy.localScale.x, dummy.localPosition.x });
			// Once a take is playing, the arrows no longer mirror, so the attacker stays at -1.
			Key(KeyCode.P);
			Key(KeyCode.LeftArrow);
			Assert.Equal(-1f, attacker.localScale.x);

			Renderer top = Part("Navi/Blocks/Top/Block1").GetComponent<Renderer>();
			Renderer backdrop = Part("Navi/Backdrop").GetComponent<Renderer>();
			Assert.Equal("block_none", top.material.mainTexture.name);
			// The texture change takes effect one step after the Z press.
			Key(KeyCode.Z);
			Assert.Equal("block_none", top.material.mainTexture.name);
			Engine.Step(Step);
			Assert.Equal(new[] { "block_fire", "bg_fire" }, new[] { top.material.mainTexture.name, backdrop.material.mainTexture.name });
			Key(KeyCode.Z);
			// A second Z with LeftShift brings back block_none, with a texture scale of 0.2.
			Key(KeyCode.LeftShift);
			Assert.Equal("block_none", top.material.mainTexture.name);
			Assert.Equal(0.2f, top.material.mainTextureScale.x);
		}

		[Fact]
		public void SpawnerAutoTimingsAndGhostExplosion()
		{
			Open();
			// 12 frames is 0.4 s, with no ghost yet; by 16 frames (about 0.53 s) the spawner has
			// made one.
			Frames(12);
			Assert.Equal(0, Count("Ghost(Clone)"));
			Frames(4);
			// 0.5 s after its start, without a key; removed remove_delay (3 s) later.
			Assert.Equal(1, Count("Ghost(Clone)"));

			GameObject explosion = (GameObject)Resources.Load("Preview/Explosion");
			GameObject go = new GameObject("Ghost");
			go.transform.position = new Vector3(0, 0, 0);
			SampleHoming_HomingGhost ghost = go.AddComponent<SampleHoming_HomingGhost>();
			ghost.hitEffect = explosion;
			ghost.target_pos = new Vector3(0.5f, 0, 0);
			// The ghost is 0.5 from its target, so within two frames it is destroyed (a destroyed
			// object compares as false) and spawns the explosion, which is gone 91 frames later.
			Frames(2);
			Assert.False(go);
			GameObject made = Engine.Roots().Single(o => o.name == "Explosion(Clone)");
			Frames(91);
			Assert.False(made);
		}

		[Fact]
		public void PlayerStatesGoThroughItsAvatarsSpecificInfo()
		{
			BootToHome();
			Player player = EnterBattle().player;
			PlayerSpecificInfo info = new PlayerSpecificInfo { overwriteAnimList = new List<SerializablePairStringString> {
				new SerializablePairStringString { key = "attack", value = "attack_spear" },
				new SerializablePairStringString { key = "attack", value = "attack_axe" },
			} };
			// Init builds the override map from the list; when a key appears twice, the later
			// value, attack_axe, is used.
			info.Init();
			// Built once: a later list is not read.
			info.overwriteAnimList.Clear();
			info.Init();
			player.specificInfo = info;
			Engine.Step(Step);
			Key(KeyCode.Space);
			Assert.Equal(Animator.StringToHash("attack_axe"), player.m_animator.GetCurrentAnimatorStateInfo(0).nameHash);
			Frames(2);
			Assert.Equal("idle", player.m_animator.stateName);
		}

		[Fact]
		public void RestartOnFrameZeroSpawnsAgainMirroredAtSizeAndAuraWithoutAnimatorGoes()
		{
			Open();
			TestEffectAttacher_TypeE typeE = Part("Attacker").GetComponent<TestEffectAttacher_TypeE>();
			typeE.Effect_Aura_Prefab = new GameObject("Plain");
			typeE.Effect[0].Start_Frame = 0;
			typeE.Effect[0].offset_scale = new Vector3(1, 0, 0);
			Key(KeyCode.LeftArrow);
			Key(KeyCode.P);
			Key(KeyCode.P);
			Assert.Equal(1, Count("Slash(Clone)"));
			// The restart leaves one active slash, mirrored by the left arrow, at -2 in x.
			Assert.Equal(-2f, Engine.Roots().First(o => o.name == "Slash(Clone)" && o.activeInHierarchy).transform.localScale.x);
			Frames(3);
			// The plain aura prefab, which has no Animator, is gone within 3 frames.
			Assert.Equal(0, Count("Plain(Clone)"));
		}

		[Fact]
		public void HitEffectAtItsOffsetAndDummyReturnsWithoutHitPrefab()
		{
			Open();
			Key(KeyCode.P);
			Frames(10);
			Assert.Equal(new Vector3(3, 0.5f, 0), Engine.Roots().First(o => o.name == "Hit(Clone)").transform.position);
			// Without a hit prefab, the dummy still returns to idle after being hit.
			Part("Dummy").GetComponent<TestHitAttacher>().HitEffect_Prefab = null;
			Key(KeyCode.P);
			Frames(60);
			Assert.Equal("idle", State("Dummy/body"));
		}
	}
}
