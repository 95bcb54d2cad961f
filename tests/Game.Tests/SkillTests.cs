using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sydaza;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class SkillTests : PlayerLoop
	{
		const float Step = 1f / 30f;

		Player m_player;
		Monster m_target;

		/// <summary>Home, then the battle, with deck 0's main gear the given one; the Golem held still at x, the Rat put away.</summary>
		void Battle(int gearId, float x)
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			JObject data = JObject.Parse(File.ReadAllText(Path.Combine(dir, "data.json")));
			data["Player"]["Gears"].First()["GearId"] = gearId;
			File.WriteAllText(Path.Combine(dir, "data-skills.json"), data.ToString());
			StartServerWith(Path.Combine(dir, "data-skills.json"));
			Engine.LoadScene("root");
			Assert.True(RunUntil(() => Application.loadedLevelName == "home" && GUIManager.Instance.GetVisible(HomeGUI.GUI_NAME) != null));
			Run(0.1f);
			PlayerStart.Program.Find("GameManagers/Sydaza.GUIManager/GUIRoots/HomeGUI/DepthTransform/RootTransform/BattleButton").SendMessage("OnClick");
			Assert.True(RunUntil(() => PlaySceneNode.BattleManager != null));
			m_player = PlaySceneNode.BattleManager.player;
			PlaySceneNode.BattleManager.monsters[0].gameObject.SetActive(false);
			m_target = PlaySceneNode.BattleManager.monsters[1];
			m_target.SetPosition(new Vector2(x, m_target.GetPosition().y));
			m_target.Freeze(1000);
			Engine.Step(Step);
		}

		static void Run(float seconds)
		{
			for (float t = 0; t < seconds; t += Step) Engine.Step(Step);
		}

		static GameObject Effect(string name)
		{
			Transform t = PlaySceneNode.BattleManager.sceneRoot.Find(name);
			return t != null && t.gameObject.activeSelf ? t.gameObject : null;
		}

		/// <summary>The damage of a normal hit of the deck on the target, its HP put back.</summary>
		int NormalHit()
		{
			int hp = m_target.GetHP();
			m_player.HitMonsterWithDir(null, m_player.deck, m_target, Vector2.zero);
			int damage = hp - m_target.GetHP();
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

		[Fact]
		public void TheSkillTypesDealerTakesItsPercentOfTheNormalHit()
		{
			ActiveSkillDamageDealer dealer = new ActiveSkillPercentWithPercentAttributeBenefitDamageDealder(150, 100);
			Assert.Equal(67.5f, dealer.GetDamage(null, 45));
			Assert.Equal(45f, new ActiveSkillDamageDealer().GetDamage(null, 45));
		}
	}
}
