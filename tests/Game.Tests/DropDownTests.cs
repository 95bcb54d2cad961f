/*
 * Opens the home screen's drop-down panel and checks its labels, the item a confirm hands to the
 * callback, drag selection and a second setup. The last test checks that DropDownListScroller
 * picks up the list object only after its search interval and lets go of it once the list is
 * hidden.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class DropDownTests : PlayerLoop
	{
		/// <summary>
		/// Label texts in hierarchy order under the data holder, one per item.
		/// </summary>
		static string[] Labels(UIDropDownPanel panel)
		{
			return panel.DataHolder.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
		}

		UIDropDownPanelItem m_picked;

		UIDropDownPanel OpenPanel()
		{
			BootToHome();
			UIDropDownPanel panel = Home.dropDownPanel;
			panel.gameObject.SetActive(true);
			// Records whatever item the confirm button hands over, for the asserts.
			panel.dropDownPanelConfirmClick = item => m_picked = item;
			return panel;
		}

		[Fact]
		public void DropDownButtonListsFiveItemsAndADragCentresAndPicksTheNearest()
		{
			BootToHome();
			Home.dropDownButton.SendMessage("OnClick");
			// Each test waits two frames after setup before reading the labels.
			Frames(2);
			UIDropDownPanel panel = Home.dropDownPanel;
			Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Labels(panel));
			GameObject item = panel.DataHolder.transform.GetChild(0).gameObject;
			item.SendMessage("OnPress", true);
			// A 35-unit upward drag followed by release settles on the second item.
			item.SendMessage("OnDrag", new Vector2(0, 35));
			item.SendMessage("OnPress", false);
			panel.ButtonConfirm.SendMessage("OnClick");
			Assert.False(panel.gameObject.activeSelf);
			Assert.Equal("2", Home.dropDownLabel.text);
		}

		[Fact]
		public void ConfirmWithoutDragGivesTheFirstFormattedItemAndHidesThePanel()
		{
			UIDropDownPanel panel = OpenPanel();
			Assert.Equal(3, panel.Setup(3, "{0} min"));
			Frames(2);
			Assert.Equal(new[] { "1 min", "2 min", "3 min" }, Labels(panel));
			panel.ButtonConfirm.SendMessage("OnClick");
			Assert.Equal(1, m_picked.Value);
			Assert.False(panel.gameObject.activeSelf);
		}

		[Fact]
		public void SetupFromAListKeepsKeysAndValuesAndASecondSetupReplacesTheItems()
		{
			UIDropDownPanel panel = OpenPanel();
			var source = new GameObject("Source").AddComponent<UIDropDownPanelItem>();
			source.Key = "fast";
			source.Value = 7;
			// The label shows the key, not the formatted value.
			source.Format = "{0}!";
			panel.Setup(new List<UIDropDownPanelItem> { source });
			Frames(2);
			Assert.Equal(new[] { "fast" }, Labels(panel));
			panel.ButtonConfirm.SendMessage("OnClick");
			Assert.Equal(7, m_picked.Value);

			panel.gameObject.SetActive(true);
			// A second setup replaces the single item with two.
			panel.Setup(2);
			Frames(2);
			Assert.Equal(new[] { "1", "2" }, Labels(panel));
		}

		[Fact]
		public void ScrollerFindsItsListAfterTheIntervalMovesItWithTheArrowsAndForgetsAHiddenList()
		{
			var list = new GameObject("Drop-down List");
			var scroller = new GameObject("Panel").AddComponent<DropDownListScroller>();
			scroller.search_interval = 0.5f;
			Frames(2);
			// Before the 0.5 s interval the scroller has not picked up the list, so the arrow
			// leaves it at 0.
			Input.Press(KeyCode.DownArrow);
			Frames(1);
			Assert.Equal(0f, list.transform.localPosition.y);
			Frames(15);
			Input.Press(KeyCode.DownArrow);
			Frames(1);
			// Each arrow press moves the list 0.1 along y.
			Assert.Equal(0.1f, list.transform.localPosition.y, 4);
			Input.Press(KeyCode.UpArrow);
			Frames(1);
			Assert.Equal(0f, list.transform.localPosition.y, 4);

			// Once the list is hidden the scroller lets go, so after it is shown again the first
			// press does not move it.
			list.SetActive(false);
			Frames(15);
			list.SetActive(true);
			Input.Press(KeyCode.DownArrow);
			Frames(1);
			Assert.Equal(0f, list.transform.localPosition.y, 4);
		}
	}
}
