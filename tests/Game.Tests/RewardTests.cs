/*
 * Drives the reward screens through the real UI: the gift box, missions, the rookie login bonus
 * and the reward slot. A second class covers the table view those lists are built on. Reward tests
 * boot to home, sometimes with a hook that first edits the stub's JSON data. They click widgets by
 * hierarchy path and step the loop until the expected UI, user data or server request appears. The
 * table view tests build a UITableView by hand from delegates and check which rows exist, where
 * they sit and how drag, snap and flush change them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sydaza;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class RewardTests : PlayerLoop
	{
		/// <summary>
		/// Screen roots under the shared Roots prefix. Every click and lookup path below is built
		/// from one of these.
		/// </summary>
		const string HomeUI = Roots + "HomeGUI/DepthTransform/RootTransform/";
		const string Gifts = Roots + "GiftboxUI/DepthTransform/RootTransform/";
		const string Rookie = Roots + "RookieLoginBonus/DepthTransform/RootTransform/";
		static GUIManager Gui { get { return GUIManager.Instance; } }

		/// <summary>
		/// Path to the default content of row i in the unclaimed gift table. Row objects are named
		/// CellRoot0, CellRoot1 and so on.
		/// </summary>
		static string GiftRow(int i) { return Gifts + "Unclaimed/Present/Table/RootTransform/CellRoot" + i + "/CellContentRoot/CellContentDefault"; }

		[Fact]
		public void GiftBoxListsGiftsAndAClaimPaysIntoTheHomeScreen()
		{
			BootToHome();
			Click(HomeUI + "GiftButton");
			Assert.True(RunUntil(() => Find(GiftRow(0)) != null));
			// The stub's gift list makes the unclaimed badge read 5.
			Assert.Equal("5", Text(Gifts + "Tabs/UnclaimedTab/Badge"));
			Assert.Equal("2026/12/01", Text(GiftRow(0) + "/Date"));
			Assert.Equal("gold_1", Find(GiftRow(0) + "/Slot/Item/Icon").GetComponent<UISprite>().spriteName);

			// Claiming the first row opens the big gift popup, raises gold to 1700 and lowers the
			// new gift count from 5 to 4.
			Click(GiftRow(0) + "/ClaimButton");
			Assert.True(RunUntil(() => Gui.GetVisible(GiftboxBigGiftPopup.GUI_NAME) != null));
			Assert.Equal(1700, UserData.Instance.Gold);
			Assert.Equal(4, UserData.Instance.Model.HomeInfo.NewGiftNum);
			Click(Roots + "GiftboxBigGiftPopup/DepthTransform/RootTransform/OkButton");
			// The claimed tab hides the unclaimed list. The claimed table has at least two rows,
			// and its first row shows the date of the gift just claimed.
			Click(Gifts + "Tabs/ClaimedTab");
			Assert.True(RunUntil(() => Find(Gifts + "Claimed/Present/Table/RootTransform/CellRoot1") != null));
			Assert.False(Find(Gifts + "Unclaimed").activeSelf);
			Assert.Equal("2026/12/01", Text(Gifts + "Claimed/Present/Table/RootTransform/CellRoot0/CellContentRoot/CellContentDefault/Date"));

			// Going home through the HUD must show the updated gold of 1700 on the home screen.
			Click(Roots + "LabyrinthHUD/DepthTransform/RootTransform/HomeButton");
			Assert.True(RunUntil(() => Find(HomeUI + "Gold") != null && Text(HomeUI + "Gold") == "1700"));
		}

		[Fact]
		public void ClaimAllSaysHowManyAndShowsTheNewAvatarAfterTheDialog()
		{
			BootToHome();
			Click(HomeUI + "GiftButton");
			Assert.True(RunUntil(() => Find(GiftRow(0)) != null));
			// Claim all reports the count 5 through the localized format string. It adds avatar 2
			// and brings the gear count to 10.
			Click(Gifts + "Unclaimed/Present/ClaimAllButton");
			Assert.True(RunUntil(() => Box() != null));
			Assert.Equal(string.Format(Localizer.Instance.Get("GIFT_POPUP_GIFTS_RECEIVED_TXT"), 5), Box().messageLabel.text);
			Assert.True(RunUntil(() => Find(Gifts + "Unclaimed/NoPresent").activeInHierarchy));
			Assert.Contains(UserData.Instance.Model.Avatar, a => a.AvatarId == 2);
			Assert.Equal(10, UserData.Instance.GetGearNum());
			// The avatar popup is held back while the dialog is open. It appears only after the
			// dialog's OK, showing the new avatar's name.
			Assert.Null(Find(Roots + "GearSummonGotAvatarPopup"));
			Click(Box().okButton);
			Assert.Equal(Database.Instance.getAvatarData(2).Name, Text(Roots + "GearSummonGotAvatarPopup/DepthTransform/RootTransform/Avatars"));
		}

		[Fact]
		public void AClaimOverTheGearOrItemLimitFailsWithoutARequest()
		{
			// The hook lowers the gear box limit to 2 and item 1's limit to 7, so claiming rows 1
			// and 2 goes over a limit. Each claim shows the fail note without sending any claim
			// request to the server.
			BootToHome(data => { data["Player"]["MaxGearBoxNum"] = 2; data["Player"]["ItemLimits"]["1"] = 7; });
			Click(HomeUI + "GiftButton");
			Assert.True(RunUntil(() => Find(GiftRow(2)) != null));
			Click(GiftRow(1) + "/ClaimButton");
			Assert.Equal(Localizer.Instance.Get("GIFT_CLAIMED_FAIL_NOTE"), Box().messageLabel.text);
			Click(Box().okButton);
			Assert.Null(Box());
			Click(GiftRow(2) + "/ClaimButton");
			Assert.Equal(Localizer.Instance.Get("GIFT_CLAIMED_FAIL_NOTE"), Box().messageLabel.text);
			Assert.DoesNotContain(Server.Requests, r => r.Contains("api/Gift/Claim"));
		}

		[Fact]
		public void AFailedGiftListGoesBackHome()
		{
			// The error map makes the gift list call answer 503. The game still enters the giftbox
			// scene, then returns to home with HomeGUI visible.
			BootToHome(data => data["Errors"] = JObject.Parse("{\"api/Gift/Get\": {\"Code\": 503, \"Message\": \"down\"}}"));
			Click(HomeUI + "GiftButton");
			Assert.True(RunUntil(() => Application.loadedLevelName == "giftbox"));
			Assert.True(RunUntil(() => Application.loadedLevelName == "home" && Gui.GetVisible(HomeGUI.GUI_NAME) != null));
		}

		[Fact]
		public void MissionsClaimOneThenAllAndMoveClaimedRowsLast()
		{
			BootToHome();
			Click(HomeUI + "MissionButton");
			string table = HomeUI + "MissionPanel/List/Table/RootTransform/";
			Assert.True(RunUntil(() => Find(table + "CellRoot3") != null));
			// Row content names show the list order: two cleared rows, one new row and the already
			// claimed row last. The badge counts the two cleared rows, and claim all starts
			// enabled.
			Assert.Equal(new[] { "CellContentClear", "CellContentClear", "CellContentNew", "CellContentGot" },
				Enumerable.Range(0, 4).Select(i => Find(table + "CellRoot" + i + "/CellContentRoot").transform.GetChild(0).name));
			Assert.Equal("2", Text(HomeUI + "MissionPanel/Badge"));
			Assert.True(Find(HomeUI + "MissionPanel/ClaimAllButton").GetComponent<UIButton>().isEnabled);

			// Claiming row 0 pays out, bringing gold to 1500. Mission 1, now marked rewarded,
			// moves to the end of the model's list.
			Click(table + "CellRoot0/CellContentRoot/CellContentClear/ClaimButton");
			Assert.True(RunUntil(() => Box() != null));
			Assert.Equal(1500, UserData.Instance.Gold);
			List<MissionRemote.Mission> missions = UserData.Instance.Model.Missions;
			Assert.True(missions.Last().MissionId == 1 && missions.Last().IsGetReward);
			Click(Box().okButton);

			// Claim all posts BulkReward as the last request and brings item 1 to 5. After one
			// more frame nothing is left to claim, so the button turns disabled.
			Click(HomeUI + "MissionPanel/ClaimAllButton");
			Assert.True(RunUntil(() => Box() != null));
			Assert.Contains("POST /api/Mission/BulkReward", Server.Requests.Last());
			Assert.Equal(5, UserData.Instance.GetItemNum(1));
			Engine.Step(1f / 30f);
			Assert.False(Find(HomeUI + "MissionPanel/ClaimAllButton").GetComponent<UIButton>().isEnabled);
		}

		[Fact]
		public void RookieBonusStepsThroughTodayTomorrowAndTheBannerOnce()
		{
			// A 24-byte banner file is written under the base directory's media/images folder
			// before boot. Its bytes are compared with the cached copy later.
			string images = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "media", "images");
			Directory.CreateDirectory(images);
			byte[] png = new byte[24];
			new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 8, 0, 0, 0, 4, 0 }.CopyTo(png, 0);
			File.WriteAllBytes(Path.Combine(images, "rookie_banner.png"), png);
			BootToHome();
			HomeInfo.RookieLoginBonusInfo info = UserData.Instance.Model.HomeInfo.RookieLoginBonus;
			Click(HomeUI + "LoginBonusButton");
			// The rookie reward list has 14 entries, from day id 3 to day id 16.
			Assert.Equal(14, info.Rewards.Count);
			Assert.Equal(new[] { 3, 16 }, new[] { info.Rewards.First().DayId, info.Rewards.Last().DayId });
			// Day 0 is sealed and day 2 is not. Day 2 animates to state 1 with the description,
			// and after OK day 3 animates to state 2 with the tomorrow text.
			Assert.True(Find(Rookie + "Grid/Day(Clone)[0]/Seal").activeSelf);
			Assert.False(Find(Rookie + "Grid/Day(Clone)[2]/Seal").activeSelf);
			Animator today = Find(Rookie + "Grid/Day(Clone)[2]").GetComponent<Animator>();
			Animator tomorrow = Find(Rookie + "Grid/Day(Clone)[3]").GetComponent<Animator>();

			Assert.True(RunUntil(() => today.GetInteger("state") == 1));
			Assert.Equal(info.Desc, Text(Rookie + "DescriptionClip/Description"));
			Click(Rookie + "OkButton");
			Assert.True(RunUntil(() => tomorrow.GetInteger("state") == 2));
			Assert.True(RunUntil(() => Text(Rookie + "DescriptionClip/Description") == info.TomorrowDesc));
			Click(Rookie + "OkButton");
			// The second OK opens the deluxe popup. Its texture loads from the image URL with
			// scale set to 1024 by 512. The downloaded bytes are stored in the temporary cache
			// under the URL's 64-bit hash plus .png.
			var deluxe = (RookieLoginBonusDeluxeGUI)Gui.GetVisible(RookieLoginBonusDeluxeGUI.GUI_NAME);
			Assert.True(RunUntil(() => deluxe.uiTexture.mainTexture != null));
			Assert.Equal(new Vector3(1024, 512, 1), deluxe.uiTexture.transform.localScale);
			string cached = Path.Combine(Application.temporaryCachePath, CryptoTools.SuperFastHash64(info.DeluxeRewardsImage) + ".png");
			Assert.Equal(png, File.ReadAllBytes(cached));

			// Setting the same URL again gives a new texture object, yet the server has exactly
			// one request for the image, so the reload is served from the cache file.
			Texture first = deluxe.uiTexture.mainTexture;
			deluxe.SetImageUrl(info.DeluxeRewardsImage);
			Assert.True(RunUntil(() => deluxe.uiTexture.mainTexture != first));
			Assert.Single(Server.Requests, r => r.Contains("rookie_banner.png"));
			// Closing the deluxe popup also closes the rookie bonus screen beneath it.
			Click(Roots + "RookieDeluxeRewardPopup/DepthTransform/RootTransform/CloseButton");
			Assert.Null(Gui.GetVisible(RookieLoginBonusGUI.GUI_NAME));
			Assert.Null(Gui.GetVisible(RookieLoginBonusDeluxeGUI.GUI_NAME));
		}

		[Fact]
		public void RewardSlotPaintsEachCategory()
		{
			BootToHome();
			// The big gift popup prefab is instantiated only for its item slot. Each case shows
			// one category and checks three things: its part is active, the plain icon is active
			// only for icon cases, and the sprite name matches where one is given.
			GameObject slot = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/GiftBox/GiftboxBigGiftPopup"));
			ItemInfoUI info = slot.transform.Find("DepthTransform/RootTransform/Slot").GetComponent<ItemInfoUI>();
			Func<string, GameObject> part = p => info.transform.Find("Item/" + p).gameObject;
			var cases = new[] {
				Tuple.Create(DropCategory.Gold, 0, "Icon", "gold_1"), Tuple.Create(DropCategory.Item, 1, "Icon", "item_hp30"),
				Tuple.Create(DropCategory.Avatar, 2, "Icon", "Textures/AvatarPortraits/2"), Tuple.Create(DropCategory.Gear, 1001, "GearCard", (string)null),
				Tuple.Create(DropCategory.Evolution, 1, "EvolutionItem", (string)null), Tuple.Create(DropCategory.GachaTicket, 1, "FrameTicket/TicketItem", "ticket_gold") };
			foreach (var c in cases)
			{
				info.ShowIcon(c.Item1, c.Item2);
				Assert.True(part(c.Item3).activeInHierarchy, c.Item1.ToString());
				Assert.Equal(c.Item3 == "Icon", part("Icon").activeSelf);
				if (c.Item4 != null) Assert.Equal(c.Item4, part(c.Item3).GetComponent<UISprite>().spriteName);
			}
			// The last shown case is the gacha ticket, so the unit text is ticket 1's name.
			Assert.Equal(Database.Instance.GetTicketData(1).Name, info.GetItemUnit());
		}

		[Fact]
		public void AFailedClaimSaysSoAndLeavesClaimAllWorking()
		{
			// With claims answering 503, claim all shows the fail note. The button's collider is
			// enabled again so it can be pressed once more.
			BootToHome(data => data["Errors"] = JObject.Parse("{\"api/Gift/Claim\": {\"Code\": 503, \"Message\": \"down\"}}"));
			Click(HomeUI + "GiftButton");
			Assert.True(RunUntil(() => Find(GiftRow(0)) != null));
			Click(Gifts + "Unclaimed/Present/ClaimAllButton");
			Assert.True(RunUntil(() => Box() != null));
			Assert.Equal(Localizer.Instance.Get("GIFT_CLAIMED_FAIL_NOTE"), Box().messageLabel.text);
			Assert.True(Find(Gifts + "Unclaimed/Present/ClaimAllButton").GetComponent<BoxCollider>().enabled);
		}

		[Fact]
		public void AnAvatarGivenTwiceInOneClaimIsStillShownAsNew()
		{
			// An extra unclaimed gift with EquipId 2 is added, so avatar 2 arrives twice in one
			// claim. The avatar popup still appears after OK, and the avatar's point count is 2.
			BootToHome(data => ((JArray)data["Gifts"]["UnclaimedGifts"]).Add(JObject.Parse("{\"GiftId\": 7, \"EquipCategory\": 6, \"EquipId\": 2, \"EquipNum\": 1, \"ArrivedDate\": 0}")));
			Click(HomeUI + "GiftButton");
			Assert.True(RunUntil(() => Find(GiftRow(0)) != null));
			Click(Gifts + "Unclaimed/Present/ClaimAllButton");
			Assert.True(RunUntil(() => Box() != null));
			Click(Box().okButton);
			Assert.NotNull(Find(Roots + "GearSummonGotAvatarPopup"));
			Assert.Equal(2, UserData.Instance.Model.Avatar.Find(a => a.AvatarId == 2).AvatarPoint);
		}

		[Fact]
		public void MissionListTakesANullListAsEmptyAndABannerErrorIsNotCached()
		{
			BootToHome();
			Click(HomeUI + "MissionButton");
			// A null list passed to SetData is treated as empty, and the no-item object is active
			// after one frame.
			Home.missionList.SetData(null);
			Frames(1);
			Assert.True(Home.missionList.noItemRootObj.activeSelf);

			// The wait ends when the cache file appears or when the image has been requested more
			// than once. The file must not exist, so a failed load leaves nothing in the cache.
			string url = "http://cdn.example/images/missing.png", cached = Path.Combine(Application.temporaryCachePath, CryptoTools.SuperFastHash64(url) + ".png");
			Gui.LoadPopup<RookieLoginBonusDeluxeGUI, RookieLoginBonusDeluxeGUI.RookieLoginBonusDeluxeGUILoader>(RookieLoginBonusDeluxeGUI.GUI_NAME).SetImageUrl(url);
			Assert.True(RunUntil(() => File.Exists(cached) || Server.Requests.Count(r => r.Contains("missing.png")) > 1));
			Assert.False(File.Exists(cached));
		}

		[Fact]
		public void RookieDescriptionReportsTheEndOfItsMoveOncePerText()
		{
			BootToHome();
			Click(HomeUI + "LoginBonusButton");
			Assert.True(RunUntil(() => Text(Rookie + "DescriptionClip/Description") == UserData.Instance.Model.HomeInfo.RookieLoginBonus.Desc));
			ScrollableLabelUI label = Find(Rookie + "DescriptionClip/Description").GetComponent<ScrollableLabelUI>();
			int finished = 0;
			// The finish callback is swapped in after the first description has been shown. New
			// text plus 150 frames must call it exactly once.
			label.onFinishMove = () => finished++;
			label.SetText("Hi");
			Frames(150);
			Assert.Equal(1, finished);
		}
	}
}

namespace Game.Tests
{
	/// <summary>
	/// Builds UITableView objects directly from delegates for row count, height, creation, update,
	/// drag end and snap. This lets row layout, reuse and scrolling be checked without a screen
	/// prefab.
	/// </summary>
	public class TableViewTests : PlayerLoop
	{
		[Fact]
		public void TableBuildsRowsForTheClipPoolsThemOnDragAndSnapsToARow()
		{
			var go = new GameObject("Table");
			// The clip is 400 high and each row is 100, so Reload builds five rows (0 to 4) out of
			// the 20 reported.
			go.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 900, 400);
			var table = go.AddComponent<Sydaza.UITableView>();
			int built = 0, finished = 0;
			Sydaza.UITableViewCell snapped = null;
			table.tableViewNumberOfCells = t => 20;
			table.tableViewGetCellHeightAtIndex = (t, i) => 100f;
			// The reuse pool is asked for a Row first. A row is built and counted only when the
			// pool gives null.
			table.tableViewCellAtIndex = (t, i) => {
				GameObject row = t.dequeReusableTableViewCell("Row");
				if (row != null) return row;
				built++;
				row = new GameObject("Row");
				row.AddComponent<Sydaza.UITableViewCell>().cellType = "Row";
				return row;
			};
			table.tableViewUpdateCellAtIndex = (t, i, row) => row;
			table.tableViewOnDragFinished = () => finished++;
			table.tableViewSnapedToCell = (t, cell) => snapped = cell;
			table.Reload();
			Assert.Equal(5, built);
			Assert.NotNull(go.transform.Find("RootTransform/CellRoot4/CellContentRoot/CellContentRow"));
			// Consecutive rows sit 100 apart, going down in local y.
			Assert.Equal(-100f, go.transform.Find("RootTransform/CellRoot1").localPosition.y - go.transform.Find("RootTransform/CellRoot0").localPosition.y);

			// Dragging up 250 moves rows 0 and 1 out of view. The object that held row 0 is reused
			// for row 6, only one more row is built in total, and the pool object stays inactive.
			GameObject first = table.GetCellWithIndex(0).gameObject;
			first.SendMessage("OnPress", true);
			first.SendMessage("OnDrag", new Vector2(0, 250));
			Assert.Null(table.GetCellWithIndex(1));
			Assert.Same(first, table.GetCellWithIndex(6).gameObject);
			Assert.Equal(6, built);
			Assert.False(go.transform.Find("CellPool").gameObject.activeSelf);
			// Releasing fires the drag-end callback once. After 60 frames the offset rests on a
			// row boundary beyond 250, the snapped index equals offset / 100, and the panel clip's
			// y is the offset negated.
			first.SendMessage("OnPress", false);
			Assert.Equal(1, finished);
			Frames(60);
			Assert.Equal(0f, table.contentOffset.y % 100f);
			Assert.True(table.contentOffset.y > 250f);
			Assert.Equal((int)(table.contentOffset.y / 100f), snapped.cellIndex);
			Assert.Equal(table.contentOffset.y, -go.GetComponent<UIPanel>().clipRange.y);

			// Flush moves the live rows to the pool. The snapped index has no cell afterwards, yet
			// a Row can still be dequeued.
			table.Flush();
			Assert.Null(table.GetCellWithIndex(snapped.cellIndex));
			Assert.NotNull(table.dequeReusableTableViewCell("Row"));
		}

		/// <summary>A table of rows of the given heights (a row outside them throws) in a clip 400 high.</summary>
		static Sydaza.UITableView HeightsTable(params float[] heights)
		{
			var go = new GameObject("Table");
			go.AddComponent<UIPanel>().clipRange = new Vector4(0, 0, 900, 400);
			var table = go.AddComponent<Sydaza.UITableView>();
			table.tableViewNumberOfCells = t => heights.Length;
			table.tableViewGetCellHeightAtIndex = (t, i) => heights[i];
			// Takes any reused row or builds a bare one. The update delegate returns the row
			// unchanged.
			table.tableViewCellAtIndex = (t, i) => t.dequeReusableTableViewCell() ?? new GameObject("Row");
			table.tableViewUpdateCellAtIndex = (t, i, row) => row;
			table.Reload();
			return table;
		}

		[Fact]
		public void ShortTableAsksNoRowPastEitherEndAndItsSliderRestsAtTheTop()
		{
			// Two 100-high rows fit in the 400 clip, so row 1 exists and the slider rests at 0.
			// Dragging down 50 past the top still moves the offset to -50.
			Sydaza.UITableView table = HeightsTable(100f, 100f);
			Assert.NotNull(table.GetCellWithIndex(1));
			table.slider = table.gameObject.AddComponent<UISlider>();
			table.UpdateSlider();
			Assert.Equal(0f, table.slider.sliderValue);
			table.Press(true);
			table.Drag(new Vector2(0, -50));
			Assert.Equal(-50f, table.contentOffset.y);
		}

		[Fact]
		public void RowsAboveTheFirstInViewTakeTheHeightsOfTheRowsBetween()
		{
			// Rows start at 0, 100, 300, 350, 500 and so on. After a 450 drag, row 2 (300 to 350)
			// is out of view and row 3 is first at 100+200+50=350.
			Sydaza.UITableView table = HeightsTable(100f, 200f, 50f, 150f, 300f, 100f, 100f, 100f);
			table.Press(true);
			table.Drag(new Vector2(0, 450));
			Assert.Null(table.GetCellWithIndex(2));
			Assert.Equal(350f, table.GetCellWithIndex(3).currentOffset);
			// Building row 1 again places it at 100, the height of row 0 above it. Removing it and
			// snapping to index 1 brings the offset to 100, checked to one decimal.
			table.CellAtIndex(1);
			Assert.Equal(100f, table.GetCellWithIndex(1).currentOffset);
			table.RemoveCellAtIndex(1);
			table.SnapToCell(1);
			Frames(60);
			Assert.Equal(100f, table.contentOffset.y, 1);
		}
	}
}
