/*
 * Checks how gears and skins choose the sprites that are drawn: gear sprites override the animated
 * frames until cleared, a body sprite set can be swapped while keeping the frame, gear icons are
 * picked by gear type, and the equipment top screen shows the current avatar idling with its
 * gears. Battle tests enter a battle and step the engine once before reading sprites.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class GearSkinTests : PlayerLoop
	{
		Player StartBattle()
		{
			BootToHome();
			EnterBattle();
			Engine.Step(Step);
			// Returns the battle's player once the first step has run.
			return PlaySceneNode.BattleManager.player;
		}

		static string Shown(Player player, string path)
		{
			Sprite sprite = player.transform.Find("root/" + path).GetComponent<SpriteRenderer>().sprite;
			// Gives the sprite name, or null when the renderer draws no sprite.
			return sprite != null ? sprite.name : null;
		}

		[Fact]
		public void GearsOverrideTheAnimatedSpritesUntilCleared()
		{
			Player player = StartBattle();
			Assert.Equal(new[] { "1001_0", "1002_0" }, new[] { Shown(player, "Weapon"), Shown(player, "Shield") });
			Gear weapon = player.transform.Find("root/Weapon").GetComponent<Gear>();
			// The weapon's aura distribution for 1 is {0.25, 1}.
			Assert.Equal(new[] { 0.25f, 1f }, weapon.GetAuraTriangleCDF(1));
			player.SetAnimation("attack");
			Engine.Step(Step);
			// The attack animation moves the weapon to frame 1 of its gear sprites.
			Assert.Equal("1001_1", Shown(player, "Weapon"));
			Assert.Equal(1, weapon.GetCurSpriteId());
			weapon.ClearItems();
			// ClearItems falls back to the default weapon sprite at once, and a later step does
			// not bring the gear sprite back.
			Assert.Equal("weapon_0", Shown(player, "Weapon"));
			Engine.Step(Step);
			Assert.Equal("weapon_0", Shown(player, "Weapon"));
			// The shield deck emptied: the hand holds nothing and its Empty child stands in.
			player.avatar.m_arrayDeck[(int)BackpackItem.EquipSlotType.WEAPON_END] = null;
			Player.WearGears(player.gameObject, player.avatar, player.deck);
			Engine.Step(Step);
			Assert.Null(Shown(player, "Shield"));
			Assert.Same(player.transform.Find("root/Shield/Empty").GetComponent<SpriteRenderer>(), player.transform.Find("root/Shield").GetComponent<Gear>().GetRenderer());
		}

		[Fact]
		public void SpriteSetSwapKeepsTheFrame()
		{
			Player player = StartBattle();
			Assert.Equal("1_0", Shown(player, "Body"));
			player.SetAnimation("attack");
			Engine.Step(Step);
			SpriteMapper body = player.transform.Find("root/Body").GetComponent<SpriteMapper>();
			// The attack animation moves the body to frame 2 of its sprite set.
			Assert.Equal("1_2", Shown(player, "Body"));
			body.SetSpriteList(Resources.LoadAll<Sprite>("Sprites/Avatars/13"));
			body.Recheck();
			// The swap and Recheck keep frame 2 but draw it from avatar 13's set.
			Assert.Equal("13_2", Shown(player, "Body"));
			Assert.Equal(2, body.GetSpriteId());
		}

		[Fact]
		public void IconIsTheSkinsSideByGearType()
		{
			BootToHome();
			GearData shield = Database.Instance.getGearData(1002);
			string icon = null;
			shield.GetIconTexture((int)GearData.Type.SHIELD, t => icon = t.name);
			// The same shield gives its _1 sprite as a shield icon and its _0 sprite as a weapon
			// icon.
			Assert.Equal("1002_1", icon);
			shield.GetIconTexture((int)GearData.Type.WEAPON, t => icon = t.name);
			Assert.Equal("1002_0", icon);
		}

		[Fact]
		public void EquipmentTopShowsTheAvatarsMenuIdleWithItsGears()
		{
			BootToHome();
			const string Top = "GameManagers/Sydaza.GUIManager/GUIRoots/EquipmentTopGUI/DepthTransform/RootTransform/";
			PlayerStart.Program.Find("GameManagers/Sydaza.GUIManager/GUIRoots/HomeGUI/DepthTransform/RootTransform/EquipmentButton").SendMessage("OnClick");
			Assert.True(RunUntil(() => PlayerStart.Program.Find(Top + "Character") != null));
			Engine.Step(Step);
			GameObject character = PlayerStart.Program.Find(Top + "Character");
			Func<string, string> shown = path => character.transform.Find(path).GetComponent<SpriteRenderer>().sprite.name;
			Assert.Equal("idle_slash", character.GetComponent<Animator>().stateName);
			Assert.Equal(new[] { "1_0", "1001_0", "1002_0" }, new[] { shown("Body"), shown("Weapon"), shown("Shield") });
			Engine.Step(Step);
			PlayerStart.Program.Find(Top + "AvatarPanel/Bar/Grid/AvatarBarCell(Clone)[1]").SendMessage("OnClick");
			Engine.Step(Step);
			// Picking bar cell [1], which is avatar 13, changes the idle state and swaps the body,
			// weapon and shield sprites.
			Assert.Equal("idle_stab", character.GetComponent<Animator>().stateName);
			Assert.Equal(new[] { "13_1", "1004_1", "1006_0" }, new[] { shown("Body"), shown("Weapon"), shown("Shield") });
		}
	}
}
