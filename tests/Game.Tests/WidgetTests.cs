/*
 * Opens the staff list, the carousel and the paged grid from their home buttons and drives them
 * the way input would. Each test sends OnPress, OnDrag and OnClick messages, then runs frames so
 * that springs and snaps can settle. The carousel and grid tests first pad the player's gears so
 * there are enough items. Assertions check centred positions, distance-based scales, page layout,
 * arrow state, and which gear name the carousel shows.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sydaza;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The staff list, the paged grid and the carousel, each opened by its home button.</summary>
	public class WidgetTests : PlayerLoop
	{
		/// <summary>Boots to home with the shipped data's gears copied up to count.</summary>
		void BootWithGears(int count)
		{
			BootToHome(data =>
			{
				JArray gears = (JArray)data["Player"]["Gears"];
				// Starts at the shipped count and copies shipped gears in turn. If 8 were shipped
				// and count were 20, i runs 8 to 19 and copies gears 0 to 7, then 0 to 3. When
				// count is no more than the shipped count, nothing is added.
				for (int i = gears.Count, shipped = gears.Count; i < count; i++)
				{
					JObject gear = (JObject)gears[i % shipped].DeepClone();
					// Gives each copy its own id, from 1000 up.
					gear["UserGearId"] = 1000 + i;
					gears.Add(gear);
				}
			});
		}

		static void Drag(GameObject go, float dx)
		{
			go.SendMessage("OnPress", true);
			go.SendMessage("OnDrag", new Vector2(dx, 0f));
			go.SendMessage("OnPress", false);
			// Ninety frames let the release spring finish before any position is asserted.
			Frames(90);
		}

		[Fact]
		public void CreditsButtonListsEachSectionTitleWithItsNames()
		{
			BootToHome();
			Home.creditsButton.SendMessage("OnClick");
			// Only active rows count here.
			StaffDetail[] rows = Home.GetComponentsInChildren<StaffDetail>().Where(r => r.gameObject.activeInHierarchy).ToArray();
			Assert.Equal(new[] { "Made by the game team, with thanks to every player.", "Direction", "Programming", "Art" }, rows.Select(r => r.LabelTitle.text));
			// Row 2 is Programming, and each name is followed by a newline, the last one too.
			Assert.Equal("Ren Sato\nYui Ito\nKai Ono\n", rows[2].LabelName.text);
			Home.creditsButton.SendMessage("OnClick");
			// Destroyed rows stay until the frame ends, so one frame must pass before the list is
			// empty.
			Frames(1);
			Assert.Empty(Home.GetComponentsInChildren<StaffDetail>());
		}

		UIGachaDraggablePanel OpenCarousel(out UILabel centred)
		{
			BootWithGears(20);
			Home.carouselButton.SendMessage("OnClick");
			UIGachaDraggablePanel carousel = Home.gameObject.GetComponentInChildren<UIGachaDraggablePanel>();
			centred = carousel.transform.parent.Find("Centred").GetComponent<UILabel>();
			Frames(2);
			return carousel;
		}

		/// <summary>
		/// Item offset plus the panel's own offset, which changes while dragging, gives the item's
		/// x as seen in the view.
		/// </summary>
		static float ViewX(Transform item) { return item.localPosition.x + item.parent.localPosition.x; }

		[Fact]
		public void CarouselSnapsTheNearestItemToTheCentreAfterADrag()
		{
			UILabel centred;
			UIGachaDraggablePanel carousel = OpenCarousel(out centred);
			Transform t = carousel.transform;
			Assert.Equal(0f, ViewX(t.Find("2")), 2);
			// A 30-unit drag is too short to change items, so item 2 springs back to the centre.
			Drag(t.Find("2").gameObject, -30f);
			Assert.Equal(0f, ViewX(t.Find("2")), 2);
			foreach (string name in new[] { "1", "2", "3", "4" })
				Assert.Equal(1f - Math.Abs(ViewX(t.Find(name))) / 1400f, t.Find(name).localScale.x, 2);
			Drag(t.Find("2").gameObject, -100f);
			Assert.Equal(0f, ViewX(t.Find("3")), 2);
			Assert.Equal(1f, t.Find("3").localScale.x, 2);
			Assert.Equal(t.Find("2").localScale.x, t.Find("4").localScale.x, 2);
			Assert.True(t.Find("4").localScale.x < 1f);
			// Items are named by gear index, so centring item 3 shows the name of Gears[3].
			Assert.Equal(UserData.Instance.Gears[3].Data.Name, centred.text);
		}

		[Fact]
		public void CarouselWithLoopWrapsPastTheEndsAndADragStopsASnap()
		{
			UILabel centred;
			Transform t = OpenCarousel(out centred).transform;
			Drag(t.Find("2").gameObject, 200f);
			Assert.Equal(0f, ViewX(t.Find("0")), 2);
			// With looping, item 19 sits before item 0 at the same spacing as item 0 to item 1.
			Assert.Equal(t.Find("1").localPosition.x - t.Find("0").localPosition.x, t.Find("0").localPosition.x - t.Find("19").localPosition.x, 2);

			t.GetComponent<UIGachaDraggablePanel>().SnapToCenter(t.Find("3"));
			Frames(2);
			SpringPanel snap = t.GetComponent<SpringPanel>();
			GameObject item = t.Find("0").gameObject;
			item.SendMessage("OnPress", true);
			// Pressing alone leaves the running snap in place; only the first drag turns it off.
			Assert.True(snap.enabled);
			item.SendMessage("OnDrag", new Vector2(1f, 0f));
			Assert.False(snap.enabled);
		}

		UIPageTable OpenPageTable(int gears)
		{
			BootWithGears(gears);
			Home.pageTableButton.SendMessage("OnClick");
			return Home.gameObject.GetComponentInChildren<UIPageTable>();
		}

		[Fact]
		public void PageTableLaysTwentyGearsInRowsOfSixOnTwoPagesAndTheArrowsAndSwipesTurnThem()
		{
			UIPageTable table = OpenPageTable(20);
			Frames(2);
			Assert.Equal(2, table.NumberOfPages);
			Transform pages = table.itemContainer.transform;
			Assert.Equal(760f, pages.GetChild(1).localPosition.x);
			Transform first = pages.GetChild(0).GetChild(0), second = pages.GetChild(1).GetChild(0);
			Assert.Equal(18, first.childCount);
			Assert.Equal(2, second.childCount);
			// Six columns 120 apart run from −300 to 300, and three rows run at 165, 45 and −75,
			// which gives 18 per page.
			Assert.Equal(new Vector3(-300f, 165f, 0f).ToString(), first.GetChild(0).localPosition.ToString());
			Assert.Equal(new Vector3(300f, -75f, 0f).ToString(), first.GetChild(17).localPosition.ToString());
			// The second item of the two-item page sits at (60, 45), in the middle row.
			Assert.Equal(new Vector3(60f, 45f, 0f).ToString(), second.GetChild(1).localPosition.ToString());
			Assert.False(table.arrowLeft.activeSelf);
			Assert.True(table.arrowRight.activeSelf);
			table.arrowRight.SendMessage("OnClick");
			Frames(60);
			Assert.Equal(1, table.PageIndex);
			// Page 1 puts the panel one page width, 760, to the left.
			Assert.Equal(-760f, table.dragPanel.transform.localPosition.x, 1);
			Assert.True(table.arrowLeft.activeSelf);
			Assert.False(table.arrowRight.activeSelf);

			GameObject area = table.transform.Find("DragArea").gameObject;
			// A 60-unit swipe leaves the page unchanged, while the 150-unit swipe after it turns
			// back to page 0.
			Drag(area, 60f);
			Assert.Equal(1, table.PageIndex);
			Assert.Equal(-760f, table.dragPanel.transform.localPosition.x, 1);
			Drag(area, 150f);
			Assert.Equal(0, table.PageIndex);
			Assert.Equal(0f, table.dragPanel.transform.localPosition.x, 1);
		}

		[Fact]
		public void PageTableMovesToTheLastPageOnceThePagesExist()
		{
			UIPageTable table = OpenPageTable(20);
			table.MoveToLastPage();
			// No pages exist before the first layout frame, so the move is held until one frame
			// builds them.
			Assert.Equal(0, table.NumberOfPages);
			Frames(1);
			Assert.Equal(1, table.PageIndex);
			Assert.Equal(-760f, table.dragPanel.transform.localPosition.x, 1);
			Assert.False(table.arrowRight.activeSelf);
		}

		[Fact]
		public void PageTableRepositionedAgainKeepsOnlyItsNewPages()
		{
			UIPageTable table = OpenPageTable(20);
			Frames(2);
			table.repositionNow = true;
			Frames(2);
			Transform pages = table.itemContainer.transform;
			// Laying out again replaces the old pages instead of adding to them.
			Assert.Equal(2, pages.childCount);
			Assert.Equal(18, pages.GetChild(0).GetChild(0).childCount);
		}

		[Fact]
		public void CarouselNamesTheGearWhenTheSnapEndsAndPressesStillStopSpringsAfterADrag()
		{
			UILabel centred;
			UIGachaDraggablePanel carousel = OpenCarousel(out centred);
			Transform t = carousel.transform;
			carousel.SnapToCenter(t.Find("3"));
			Frames(2);
			// Two frames into the snap the label still names gear 2, and it changes only once the
			// snap finishes.
			Assert.Equal(UserData.Instance.Gears[2].Data.Name, centred.text);
			Frames(60);
			Assert.Equal(0f, ViewX(t.Find("3")), 2);
			Assert.Equal(UserData.Instance.Gears[3].Data.Name, centred.text);

			carousel.SnapToCenter(t.Find("5"));
			Frames(2);
			GameObject item = t.Find("5").gameObject;
			item.SendMessage("OnPress", true);
			item.SendMessage("OnDrag", new Vector2(1f, 0f));
			item.SendMessage("OnPress", false);
			SpringPanel spring = SpringPanel.Begin(t.gameObject, t.localPosition + new Vector3(100f, 0f, 0f), 6f);
			item.SendMessage("OnPress", true);
			// After a drag and release, a press still stops a spring that was started from
			// outside.
			Assert.False(spring.enabled);
		}
	}
}
