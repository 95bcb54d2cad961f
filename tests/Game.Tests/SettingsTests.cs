/*
 * Drives the home screen's gamepad settings screen and Google sign-in button by sending OnClick
 * and OnDrag messages, then checks checkboxes, labels, static fields and the saved
 * PlayerPrefs.json. OpenGamePad clicks the home button and runs three frames before fetching the
 * screen. Back clicks the HUD back button and steps one 1/30 s frame. The sign-in tests sign out
 * first and set STUB_ environment variables inside try/finally, so the variables are cleared even
 * when an assertion fails.
 */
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
	public class SettingsTests : PlayerLoop
	{
		/// <summary>
		/// Looked up on every access, so it follows whichever home GUI is visible after a boot.
		/// </summary>
		static Transform HomeRoot { get { return GUIManager.Instance.GetVisible(HomeGUI.GUI_NAME).rootTransform; } }

		static GamePadSettingController OpenGamePad()
		{
			HomeRoot.Find("GamePadButton").gameObject.SendMessage("OnClick");
			Frames(3);
			return (GamePadSettingController)GUIManager.Instance.GetVisible(GamePadSettingController.GUI_NAME);
		}

		static void Back()
		{
			GUIManager.Instance.GetVisible("LabyrinthHUD").rootTransform.Find("BackButton").gameObject.SendMessage("OnClick");
			Engine.Step(1f / 30f);
		}

		static void Click(GamePadSettingController screen, string name)
		{
			screen.rootTransform.Find(name).gameObject.SendMessage("OnClick");
		}

		static bool[] Boxes(GamePadSettingController s)
		{
			// The order, A, B, C then 1, 2, 3, is the order the expected arrays below use: {
			// false, true, false, false, false, true } means B and 3 are ticked.
			return new[] { s.ChkboxTypeA, s.ChkboxTypeB, s.ChkboxTypeC, s.ChkboxType1, s.ChkboxType2, s.ChkboxType3 }.Select(c => c.isChecked).ToArray();
		}

		[Fact]
		public void ControllerSettingsAreSavedAndShownAgainOnReopening()
		{
			BootToHome();
			GamePadSettingController screen = OpenGamePad();
			Click(screen, "TypeB");
			Click(screen, "Type3");
			screen.rootTransform.Find("SpeedSlider").gameObject.SendMessage("OnDrag", new Vector2(100, 0));
			Assert.Equal("2", screen.SpeedLabel.text);
			// The file is read from disk right after the clicks and the drag. Speed 2 matches the
			// label, B is stored as 1 and Type3 as 2, in line with TypeA giving 0 and Type2 giving
			// 1 in the next test.
			JObject saved = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
			Assert.Equal(2f, (float)saved["rotateSpeed"]);
			Assert.Equal(1, (int)saved["ControllerButtonType"]);
			Assert.Equal(2, (int)saved["ControllerMoveType"]);

			Back();
			Assert.IsType<HomeGUI>(StackControllerGenerics.PeekTop());
			// The reopened screen ticks B and 3 again from the stored values.
			Assert.Equal(new[] { false, true, false, false, false, true }, Boxes(OpenGamePad()));
		}

		[Fact]
		public void EachStyleClickTicksExactlyOneBoxOfItsGroup()
		{
			BootToHome();
			GamePadSettingController screen = OpenGamePad();
			// Stale ticks in both groups are set by hand first, so the clicks must clear them, not
			// just tick their own box.
			foreach (UICheckbox box in new[] { screen.ChkboxTypeB, screen.ChkboxTypeC, screen.ChkboxType1 }) box.isChecked = true;
			Click(screen, "TypeA");
			// A second click on the already ticked TypeA leaves it ticked.
			Click(screen, "TypeA");
			Click(screen, "Type2");
			Assert.Equal(new[] { true, false, false, false, true, false }, Boxes(screen));
			Assert.Equal(0, InGameGUI.ControllerButtonType);
			Assert.Equal(1, InGameGUI.ControllerMoveType);
		}

		[Fact]
		public void StartMapsTheStoredDirectionAndTicksNoBoxForAnUnknownStyle()
		{
			BootToHome();
			InputFlick.GamePadDirection = 26;
			InGameGUI.ControllerButtonType = 3;
			// Direction 26 opens as slider value 0.5, and button style 3, outside A to C, ticks
			// none of the first three boxes.
			GamePadSettingController screen = OpenGamePad();
			Assert.Equal(0.5f, screen.UiSliderTypeB.sliderValue);
			Assert.Equal(new[] { false, false, false }, Boxes(screen).Take(3));
			screen.rootTransform.Find("DirectionSlider").gameObject.SendMessage("OnDrag", new Vector2(-50, 0));
			Assert.Equal(13.5f, InputFlick.GamePadDirection);

			Back();
			InputFlick.GamePadDirection = 0;
			Assert.Equal(0f, OpenGamePad().UiSliderTypeB.sliderValue);
			Assert.Equal(0f, InputFlick.GamePadDirection);
		}

		static GoogleButton Google { get { return HomeRoot.Find("GoogleButton").GetComponent<GoogleButton>(); } }

		[Fact]
		public void GoogleButtonSignsInAndOut()
		{
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
			BootToHome();
			Assert.True(Google.gameObject.activeSelf);
			Assert.Equal("btn_g-disabled", Google.buttonImage.spriteName);
			Google.gameObject.SendMessage("OnClick");
			Assert.Equal("btn_g-normal", Google.buttonImage.spriteName);
			Google.gameObject.SendMessage("OnClick");
			Assert.Equal("btn_g-disabled", Google.buttonImage.spriteName);
		}

		[Fact]
		public void SignInFailsWithoutAGoogleAccount()
		{
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
			// Device settings with an empty accounts list go to a temp file made unique by a
			// 32-digit Guid, and STUB_DEVICE_SETTINGS points at that file before the boot.
			JObject device = Device.Settings;
			device["accounts"] = new JArray();
			string file = Path.Combine(Path.GetTempPath(), "no-account-" + Guid.NewGuid().ToString("N") + ".json");
			File.WriteAllText(file, device.ToString());
			Environment.SetEnvironmentVariable("STUB_DEVICE_SETTINGS", file);
			try
			{
				BootToHome();
				Google.gameObject.SendMessage("OnClick");
				Assert.Equal("btn_g-disabled", Google.buttonImage.spriteName);
				Assert.False(Edge.Core.SocialGameService.SocialGameAchievementContext.IsEnabled);
			}
			finally
			{
				Environment.SetEnvironmentVariable("STUB_DEVICE_SETTINGS", null);
				File.Delete(file);
			}
		}

		[Fact]
		public void GoogleButtonStaysHiddenOffAndroid()
		{
			// The platform is swapped before the boot; the button must then be inactive.
			Environment.SetEnvironmentVariable("STUB_PLATFORM", "IPhonePlayer");
			try
			{
				BootToHome();
				Assert.False(Google.gameObject.activeSelf);
			}
			finally { Environment.SetEnvironmentVariable("STUB_PLATFORM", null); }
		}
	}
}
