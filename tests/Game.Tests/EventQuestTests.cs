/*
 * Covers the event complete animation shown from the home screen: it plays a jingle and shows its
 * letters and textures, then removes itself once its clip ends. It also covers the rules that
 * decide when an event area appears, by time of day and by day of week. The last test covers
 * TextMeshTextureCopier, which moves a font's texture into a renderer's own material.
 */
using System;
using System.Linq;
using Sydaza;
using UnityEngine;
using Xunit;
using Condition = QuestEventArea.QuestEventAreaCondition;

namespace Game.Tests
{
	public class EventQuestTests : PlayerLoop
	{
		[Fact]
		public void CompleteButtonShowsTheLettersAndTheAreaThenGoesWhenTheClipEnds()
		{
			BootToHome();
			// Captures log lines while the click runs and one frame passes.
			string[] log = Log(() => { Home.eventCompleteButton.SendMessage("OnClick"); Frames(1); });
			Assert.Contains("[Log] [CRI] SFX plays home_04_jingle (SE_COMMON)", log);
			var anim = (QuestEventCompleteAnim)GUIManager.Instance.GetVisible(QuestEventCompleteAnim.GUIName);
			Assert.Equal("COMPLETED", string.Concat(anim.TextList.Select(t => t.mainTexture.name)));
			Assert.Equal("1", anim.MapBG.mainTexture.name);
			Assert.Equal("compass_rose", anim.Compass.mainTexture.name);
			Assert.Equal("character_hand", anim.CharacterLeftHand.mainTexture.name);
			Assert.Equal("edge_gui_burst", anim.Burst.sprite.name);
			Frames(70);
			// Unity's bool conversion of an object is false once the object is destroyed, so this
			// checks that the animation is gone.
			Assert.False(anim);
			Assert.Null(GUIManager.Instance.GetVisible(QuestEventCompleteAnim.GUIName));
		}

		[Fact]
		public void NoJingleWithoutMapBackground()
		{
			BootToHome();
			var anim = GUIManager.Instance.LoadPopup<QuestEventCompleteAnim, QuestEventCompleteAnimLoader>(QuestEventCompleteAnim.GUIName);
			// With no map background, two frames pass without the jingle being logged.
			anim.MapBG = null;
			Assert.DoesNotContain(Log(() => Frames(2)), l => l.Contains("home_04_jingle"));
		}

		[Fact]
		public void TimeWindowIncludesBothEndsIgnoresDatesAndNeverCrossesMidnight()
		{
			var window = new Condition { AppearTimeFrom = new DateTime(2020, 1, 1, 10, 0, 0), AppearTimeTo = new DateTime(2020, 1, 1, 12, 0, 0) };
			// Both bounds count as inside the window, and only the time of day is compared; the
			// years in the window and in the checked times differ.
			Assert.True(EventTimeUtility.checkDateTimeValid(window, new DateTime(2026, 5, 3, 10, 0, 0)));
			Assert.True(EventTimeUtility.checkDateTimeValid(window, new DateTime(2026, 5, 3, 12, 0, 0)));
			Assert.False(EventTimeUtility.checkDateTimeValid(window, new DateTime(2026, 5, 3, 9, 59, 59)));
			Assert.False(EventTimeUtility.checkDateTimeValid(window, new DateTime(2026, 5, 3, 12, 0, 1)));
			var night = new Condition { AppearTimeFrom = new DateTime(2020, 1, 1, 22, 0, 0), AppearTimeTo = new DateTime(2020, 1, 2, 2, 0, 0) };
			// A window that runs past midnight matches neither the evening side nor the morning
			// side.
			Assert.False(EventTimeUtility.checkDateTimeValid(night, new DateTime(2026, 5, 3, 23, 0, 0)));
			Assert.False(EventTimeUtility.checkDateTimeValid(night, new DateTime(2026, 5, 3, 1, 0, 0)));
		}

		[Fact]
		public void DayOneIsSunday()
		{
			var sunday = new DateTime(2026, 5, 3);
			// The asserted date is a Sunday, and AppearValue 1 matches it but not the day after.
			Assert.True(EventTimeUtility.checkIsToday(new Condition { AppearValue = 1 }, sunday));
			Assert.False(EventTimeUtility.checkIsToday(new Condition { AppearValue = 1 }, sunday.AddDays(1)));
			Assert.True(EventTimeUtility.checkIsToday(new Condition { AppearValue = (int)Condition.EventAreaConditionDayOfWeek.Saturday }, sunday.AddDays(6)));
		}

		[Fact]
		public void CopierPutsTheFontTextureIntoTheRenderersOwnMaterial()
		{
			var go = new GameObject("Text");
			var glyphs = new Texture2D { name = "glyphs" };
			var fontMaterial = new Material(Shader.Find("GUI/Text Shader"));
			fontMaterial.mainTexture = glyphs;
			go.AddComponent<TextMesh>().font = new Font { material = fontMaterial };
			var shared = new Material(Shader.Find("Unlit/Texture"));
			go.AddComponent<MeshRenderer>().sharedMaterial = shared;
			go.AddComponent<TextMeshTextureCopier>();
			Frames(1);
			// The renderer's own material gets the font's glyph texture.
			Assert.Same(glyphs, go.GetComponent<Renderer>().material.mainTexture);
			Assert.NotSame(shared, go.GetComponent<Renderer>().material);
			// The shared material is left without a texture.
			Assert.Null(shared.mainTexture);
		}
	}
}
