/*
 * Boots to the home screen and checks localised text. A UILabel and a TextMesh with Localized take
 * the current language and update when Localizer switches it. Missing keys come back unchanged and
 * format arguments are filled in. Two message boxes are also driven by sending OnClick to their
 * buttons, and the tests read the reported result.
 */
using Sydaza;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class TextAndMessageTests : PlayerLoop
	{
		[Fact]
		public void LocalisedTextsFollowTheLanguage()
		{
			BootToHome();
			UILabel title = GUIManager.Instance.GetVisible(HomeGUI.GUI_NAME).rootTransform.Find("Title").GetComponent<UILabel>();
			Assert.Equal("ホーム", title.text);
			var sign = new GameObject("Sign");
			TextMesh mesh = sign.AddComponent<TextMesh>();
			sign.AddComponent<Localized>().localisationKey = "BACK";
			// One engine step lets Localized apply its key before the mesh text is read.
			Engine.Step(1f / 30f);
			Assert.Equal("戻る", mesh.text);
			Assert.Equal("MISSING_KEY", Localizer.Instance.Get("MISSING_KEY"));

			bool changed = false;
			Localizer.Instance.OnLanguageChanged += () => changed = true;
			// Setting Language raises OnLanguageChanged and rewrites the label and mesh already
			// shown, with no engine step in between.
			Localizer.Instance.Language = SystemLanguage.English;
			Assert.True(changed);
			Assert.Equal("Home", title.text);
			Assert.Equal("Back", mesh.text);
			// The older Localization.instance answers in the language just set on
			// Localizer.Instance.
			Assert.Equal("Cancel", Localization.instance.Get("CANCEL"));
			// The pattern has no translation, so it comes back as given with 3 filled into {0}.
			Assert.Equal("3 items", Localizer.Instance.Get("{0} items", 3));
		}

		[Fact]
		public void MessageBoxReportsTheButtonPressedAndCloses()
		{
			BootToHome();
			MessageBoxUI box = MessageBoxUI.ShowMessage("Leave?", MessageBoxUI.Style.OkCancel);
			Engine.Step(1f / 30f);
			MessageBoxUI.DialogResult closedWith = MessageBoxUI.DialogResult.None;
			// The handler reads dialogResult, so the result must already be set when onClose runs.
			box.onClose = () => closedWith = box.dialogResult;
			Assert.Equal("Leave?", box.messageLabel.text);
			Assert.True(box.cancelButton.activeSelf);

			box.cancelButton.SendMessage("OnClick");
			Assert.Equal(MessageBoxUI.DialogResult.Cancel, closedWith);
			// The box is gone straight after the click, with no step, so closing happens inside
			// the click.
			Assert.Null(GUIManager.Instance.GetVisible(box.name));

			MessageBoxUI okOnly = MessageBoxUI.ShowDialog<MessageBoxUI.MessageBoxExclaimationLoader>("Done", MessageBoxUI.Style.OkOnly);
			Assert.False(okOnly.cancelButton.activeSelf);
		}

		[Fact]
		public void MessageBoxViewControllerCallsBackWithTheResult()
		{
			BootToHome();
			MessageBoxUI.PopupResult? result = null;
			// The asserts below show this call gives a Bg_Popup background and a hidden close
			// button, and that the second string becomes the cancel label.
			MessageBoxViewController box = MessageBoxViewController.ShowMessage(null, "Retry?", "Later", (b, r) => result = r, false);
			Engine.Step(1f / 30f);
			Assert.Equal("Retry?", box.LblMessage.text);
			Assert.Equal("Later", box.LblBtnCancelName.text);
			Assert.Equal("Bg_Popup", box.ContainerBackground.spriteName);
			Assert.False(box.BtnClose.gameObject.activeSelf);

			box.BtnOk.gameObject.SendMessage("OnClick");
			Assert.Equal(MessageBoxUI.PopupResult.OK, result);
			Assert.Equal(MessageBoxUI.PopupResult.OK, box.DialogResult);
		}
	}
}
