/*
 * Exercises the sound manager singleton from the home screen. It uses Log, which runs an action
 * and returns the log lines it wrote, to see which cues played. Looped effects return an id that
 * StopPlayBack takes later. The music and effect switches are put back in finally so later tests
 * have sound.
 */
using System;
using System.Linq;
using Sydaza;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SoundTests : PlayerLoop
	{
		static CriSoundManager Sound { get { return MonoSingleton<CriSoundManager>.Instance; } }

		[Fact]
		public void HomePlaysItsMusicAndTheFullCueListIsLoaded()
		{
			BootToHome();
			Assert.Equal("home_01_bgm", Sound.GetCurrentBGM());
			CriAtomController controller = GameObject.Find("CriSoundManager").GetComponent<CriAtomController>();
			Assert.Equal(CriAtomSource.Status.Playing, controller.soundManager.bgm.status);
			Assert.True(controller.isLoadedFull);
			Assert.Contains("[Log] [CRI] SFX plays map_01_se (SE_MAP)", Log(() => Sound.Play("map_01_se")));
		}

		[Fact]
		public void SameMusicIsNotRestartedAndSettingsSilenceSound()
		{
			BootToHome();
			// Replaying the current track logs nothing and a new track logs one line; after pause
			// and stop, the same track logs again.
			Assert.Empty(Log(() => Sound.PlayBGM("home_01_bgm")));
			Assert.Single(Log(() => Sound.PlayBGM("title_01_bgm")));
			Sound.PauseMusic();
			Sound.StopMusic();
			Assert.Single(Log(() => Sound.PlayBGM("title_01_bgm")));

			PersistantSetting.Instance.BGMEnable = false;
			PersistantSetting.Instance.SEEnable = false;
			try
			{
				// With both switches off, music logs nothing, a looped effect gets id 0, and the
				// back click logs only its analytics line.
				Assert.Empty(Log(() => Sound.PlayBGM("home_01_bgm")));
				Assert.Equal(0u, Sound.Play("common_01_se", true));
				string[] click = Log(() => GUIManager.Instance.GetVisible("LabyrinthHUD").rootTransform.Find("BackButton").gameObject.SendMessage("OnClick"));
				Assert.Equal(new[] { "[Log] [Analytics] button click HudBack" }, click);
			}
			finally
			{
				PersistantSetting.Instance.BGMEnable = true;
				PersistantSetting.Instance.SEEnable = true;
			}
			// The muted call left the current track as title_01_bgm.
			Assert.Equal("title_01_bgm", Sound.GetCurrentBGM());
		}

		[Fact]
		public void LoopedEffectIsTrackedUntilStoppedById()
		{
			BootToHome();
			uint loop = Sound.Play("book_01_se", true);
			Assert.NotEqual(0u, loop);
			Assert.Equal(0u, Sound.Play("common_01_se"));
			Sound.PausePlayback();
			Sound.ResumePlayback();
			// The first stop of the loop returns 0 and the second returns its id.
			Assert.Equal(0u, Sound.StopPlayBack(loop));
			Assert.Equal(loop, Sound.StopPlayBack(loop));
			Assert.Contains("[Error] sound [no_such_se] not found!", Log(() => Sound.Play("no_such_se")));
		}

		[Fact]
		public void BattleHelpersPlayTheAvatarsVoiceAndEffects()
		{
			BootToHome();
			Assert.Contains("[Log] [CRI] SFX plays 1_03_voice (VOICE)", Log(() => Sound.PlayAttackVoice(2)));
			// A voice plays for index 2 and nothing plays for 7.
			Assert.Empty(Log(() => Sound.PlayAttackVoice(7)));
			uint run = Sound.PlayRunSfx();
			Assert.NotEqual(0u, run);
			Sound.StopAllPlayBack();
			Assert.Equal(run, Sound.StopPlayBack(run));
		}

		[Fact]
		public void ButtonSoundAndClickLogAnswerTheClick()
		{
			BootToHome();
			GameObject home = GUIManager.Instance.GetVisible("LabyrinthHUD").rootTransform.Find("HomeButton").gameObject;
			string[] log = Log(() => home.SendMessage("OnClick"));
			Assert.Contains("[Log] [CRI] SFX plays common_01_se (SE_COMMON)", log);
			Assert.Contains("[Log] [Analytics] button click HudHome", log);
		}
	}
}
