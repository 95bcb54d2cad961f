/*
 * Drives the equipment screens end to end through the player loop: each test boots to the home
 * screen, optionally editing the boot data first, then taps controls by their object paths and
 * checks what the screens show, the decks held in memory and what the local test server received.
 * The helpers must be called in order: Open, then OpenSlot, then OpenPanel, because each one taps
 * a control that only the step before it makes visible. Deck state is read in three ways: from
 * UserData, from the detail screen's private selected deck, and from the server's User/Get reply.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Sydaza;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	/// <summary>The equipment screens, from the home screen's Equipment button, on the shipped player (CostLimit 24).</summary>
	public class EquipmentTests : PlayerLoop
	{
		/// <summary>
		/// Path prefix for the top screen's controls. It is built on the Roots prefix that every
		/// screen path starts from.
		/// </summary>
		const string Top = Roots + "EquipmentTopGUI/DepthTransform/RootTransform/";
		/// <summary>
		/// Path prefix inside the weapon detail window. The change panels, buttons and deck info
		/// are all found under it.
		/// </summary>
		const string W = Roots + "EquipmentWeaponDetailGUI/DepthTransform/RootTransform/Window/";

		/// <summary>
		/// Looked up again on every read, so it always returns whichever detail screen is visible
		/// at that moment.
		/// </summary>
		static EquipmentWeaponDetailGUI Detail { get { return GUIManager.Instance.GetVisible<EquipmentWeaponDetailGUI>(EquipmentWeaponDetailGUI.GUI_NAME); } }

		/// <summary>
		/// Indexes the current avatar's deck array directly, so after a bar pick it returns the
		/// newly picked avatar's deck.
		/// </summary>
		static UserDeck Deck(int slot) { return UserData.Instance.CurrentAvatar.m_arrayDeck[slot]; }

		/// <summary>
		/// Maps an empty gear slot to 0 so decks compare as fixed-length arrays. Index 0 is the
		/// main gear and the rest are subs: {1, 3, 0, 0, 0} means main gear 1, one sub gear 3 and
		/// three empty sub slots.
		/// </summary>
		static int[] Ids(System.Collections.Generic.IEnumerable<UserGear> gears) { return gears.Select(g => g == null ? 0 : g.UserGearId).ToArray(); }

		/// <summary>
		/// The change callback edits the boot JSON before start; the failed-save test uses it to
		/// add a server error. Once Slot0 appears, one more engine step runs before the test
		/// continues.
		/// </summary>
		void Open(Action<JObject> change = null)
		{
			BootToHome(change);
			Click(Roots + "HomeGUI/DepthTransform/RootTransform/EquipmentButton");
			Assert.True(RunUntil(() => Shown(Top + "Slots/Slot0") != null));
			Engine.Step(Step);
		}

		void OpenSlot(int slot)
		{
			// The detail window's MainGear control showing up marks that the slot's detail screen
			// has opened.
			Click(Top + "Slots/Slot" + slot);
			Assert.True(RunUntil(() => Shown(W + "MainGear") != null));
		}

		/// <summary>Opens a change panel (main gear, or a sub slot) and waits until it takes taps.</summary>
		string OpenPanel(string tap)
		{
			Click(W + tap);
			// Only the tap "MainGear" opens the main gear panel. Any other tap, such as
			// "SubGears/Sub1", opens the sub gear panel.
			string panel = tap == "MainGear" ? "ChangeMainGear" : "ChangeSubGear";
			// Waiting for the list alone is not enough: the test also waits until the detail
			// screen's Animator is disabled, which is the point the summary calls taking taps.
			Assert.True(RunUntil(() => Shown(W + panel + "/GearList") != null && !Detail.GetComponent<Animator>().enabled));
			return W + panel + "/";
		}

		static GameObject Cell(string panel, int i)
		{
			// The grid has rows of five, so a flat index i maps to row i / 5 and column i % 5. For
			// example, i = 7 gives CellRoot1, cell [2]. The result is null when the list has fewer
			// cells, which the sort test depends on.
			return Shown(panel + "GearList/RootTransform/CellRoot" + i / 5 + "/CellContentRoot/CellContentCELL_FOR_GEAR/EquipmentIconGearCell(Clone)[" + i % 5 + "]");
		}

		/// <summary>
		/// Returns 0 for a cell that holds no gear. In a sub panel the first cell is that empty
		/// choice.
		/// </summary>
		static int CellGear(string panel, int i) { UserGear g = Cell(panel, i).GetComponent<EquipmentIconGearCell>().GearData; return g == null ? 0 : g.UserGearId; }

		JToken ServerPlayer()
		{
			// Makes a new request on every call, so each assertion sees the server's current
			// player state. It returns the reply's Data object.
			using (var client = new WebClient()) return JObject.Parse(client.DownloadString("http://127.0.0.1:" + Server.Port + "/api/User/Get"))["Data"];
		}

		[Fact]
		public void TopScreenListsAvatarsAndDecksAndAPickMakesTheAvatarCurrent()
		{
			// Avatar 1 starts as current. Slot labels are checked for slots 0, 1, 3 and 4, and
			// each slot label shows its deck's main gear.
			Open();
			AvatarBarCell[] cells = Shown(Top + "AvatarPanel/Bar/Grid").GetComponentsInChildren<AvatarBarCell>();
			Assert.Equal(new[] { 1, 13, 14 }, cells.Select(c => c.Avatar.GetId()).ToArray());
			Assert.True(cells[0].GOSelectedSticker.activeSelf);
			Assert.Equal(new[] { "炎の剣", "Knight's Blade", "木の盾", "Silver Ring" }, new[] { 0, 1, 3, 4 }.Select(i => Text(Top + "Slots/Slot" + i + "/Label")).ToArray());
			Click(cells[1].gameObject);
			Assert.Equal(13, UserData.Instance.CurrentAvatar.GetId());
			Assert.False(cells[0].GOSelectedSticker.activeSelf);
			// After the pick, the backpack's equipped item for slot 3 must be the new avatar's
			// deck object itself, not a copy with the same values.
			Assert.Same(Deck(3), UserData.Instance.BackPack.m_equippedItems[3]);
			Assert.Equal("Bronze Buckler", Text(Top + "Slots/Slot3/Label"));
			// Server.Requests is read under its lock while polling for the deck upload.
			Assert.True(RunUntil(() => { lock (Server.Requests) return Server.Requests.Contains("POST /api/User/UpdateDecks"); }));
			// A fresh read from the server shows the picked avatar saved as the main avatar.
			Assert.Equal(13, (int)ServerPlayer()["MainAvatarId"]);
		}

		[Fact]
		public void ABarPickOfAnAvatarWithoutDecksSendsCopiesOfTheCurrentAvatarsDecks()
		{
			Open();
			// Picks bar cell [2], which is avatar 14. Avatar 14 has no decks of its own.
			Click(Shown(Top + "AvatarPanel/Bar/Grid").GetComponentsInChildren<AvatarBarCell>()[2].gameObject);
			Assert.Equal(14, UserData.Instance.CurrentAvatar.GetId());
			// Slot 4 still shows avatar 1's ring, because the pick copied the current avatar's
			// decks.
			Assert.Equal("Silver Ring", Text(Top + "Slots/Slot4/Label"));
			Assert.True(RunUntil(() => ServerPlayer()["Decks"].Any(d => (int)d["AvatarId"] == 14)));
			// Each deck is written as "slot:main:subs" with zero ids dropped. For example, "0:1:3"
			// is slot 0 with main gear 1 and sub gear 3, and "3:2:" is slot 3 with main gear 2 and
			// no subs.
			Assert.Equal(new[] { "0:1:3", "1:5:4", "3:2:", "4:7:" }, ServerPlayer()["Decks"].Where(d => (int)d["AvatarId"] == 14)
				.Select(d => d["Slot"] + ":" + d["MainUserGearId"] + ":" + string.Join(",", d["SubUserGearIds"].Where(x => (int)x != 0))).ToArray());
		}

		[Fact]
		public void SortAvatarsFiltersTheBarAndKeepsTheLastBoxOfAGroup()
		{
			Open();
			Click(Top + "SortButton");
			string popup = Roots + "EquipmentSortAvatarPopup/DepthTransform/RootTransform/";
			// Unchecking Female and then Male would leave no box checked, so the popup warns and
			// Male stays checked after the answer.
			Click(popup + "Female");
			Click(popup + "Male");
			Assert.Equal(Localization.instance.Get("GEAR_EQUIP_CONFIRM_CHECKED_AT_LEAST_1_BOX_TXT"), Box().messageLabel.text);
			Answer(true);
			Assert.True(Shown(popup + "Male").GetComponent<UICheckbox>().isChecked);
			Assert.False(Shown(popup + "Female").GetComponent<UICheckbox>().isChecked);
			Click(popup + "ConfirmButton");
			// With only Male checked, the bar narrows to avatar 1.
			Assert.Equal(new[] { 1 }, Shown(Top + "AvatarPanel/Bar/Grid").GetComponentsInChildren<AvatarBarCell>().Select(c => c.Avatar.GetId()).ToArray());
			Click(Top + "SortButton");
			// With Female back on, Slash toggled and ordering by Id, the bar holds avatar 13
			// alone.
			Click(popup + "Female");
			Click(popup + "Slash");
			Click(popup + "Orders/Id");
			Click(popup + "ConfirmButton");
			Assert.Equal(new[] { 13 }, Shown(Top + "AvatarPanel/Bar/Grid").GetComponentsInChildren<AvatarBarCell>().Select(c => c.Avatar.GetId()).ToArray());
		}

		[Fact]
		public void DecksWalkBothWaysSkippingEmptySlotsAndAFlickDoesTheSame()
		{
			Open();
			OpenSlot(0);
			Assert.Equal("Main weapon 1", Text(Roots + "EquipmentWeaponDetailGUI/DepthTransform/RootTransform/Title/MainGearTitle"));
			Assert.Equal(new[] { "Iron Spear", "", "", "" }, Detail.SubGearInfoUIs.Select(s => s.UserGear == null ? "" : s.UserGear.Data.Name).ToArray());
			// Reads as used cost over the cost limit of 24.
			Assert.Equal("14/24", Text(W + "DeckInfo/Cost"));
			var seen = new System.Collections.Generic.List<string>();
			// Four taps on Right visit slots 1, 3, 4 and then 0 again. Slot 2 is skipped each
			// time.
			for (int i = 0; i < 4; i++) { Click(W + "Right"); seen.Add(Text(W + "MainGear/GearInfo/Content/Name")); }
			Assert.Equal(new[] { "Knight's Blade", "木の盾", "Silver Ring", "炎の剣" }, seen);
			Click(W + "Left");
			Assert.Equal("Silver Ring", Text(W + "MainGear/GearInfo/Content/Name"));
			// Checked while slot 4 is shown.
			Assert.False(Detail.UIButtonAutoFormation.isEnabled);
			GameObject flick = Shown(W + "Flick");
			flick.SendMessage("OnPress", true);
			// A 20-unit drag is too short to change the deck, so the same gear is still shown
			// after the release.
			flick.SendMessage("OnDrag", new Vector2(20f, 0f));
			flick.SendMessage("OnPress", false);
			Assert.Equal("Silver Ring", Text(W + "MainGear/GearInfo/Content/Name"));
			flick.SendMessage("OnPress", true);
			// A 120-unit drag moves one deck onward, wrapping from slot 4 to slot 0.
			flick.SendMessage("OnDrag", new Vector2(120f, 10f));
			flick.SendMessage("OnPress", false);
			Assert.Equal("炎の剣", Text(W + "MainGear/GearInfo/Content/Name"));
		}

		[Fact]
		public void MainGearSwapsAFreeGearRefusesTheOtherMainAndTakesASubAfterAConfirm()
		{
			Open();
			OpenSlot(0);
			string panel = OpenPanel("MainGear");
			// The list holds gears 5, 3, 4, 8 and 9. Gear 5 is another deck's main gear, gear 3 is
			// this deck's sub and gear 4 is a sub in deck 1.
			Assert.Equal(new[] { 5, 3, 4, 8, 9 }, Enumerable.Range(0, 5).Select(i => CellGear(panel, i)).ToArray());
			Assert.Equal("5/50", Text(panel + "GearNum"));
			Click(Cell(panel, 0));
			// Tapping another deck's main gear is refused with a message.
			Assert.Equal(Localization.instance.Get("GEAR_EQUIP_CONFIRM_CANNOT_CHANGE_MAIN_GEAR_TXT"), Box().messageLabel.text);
			Answer(true);
			Click(Cell(panel, 3));
			// Gear 8 is free, so it becomes the main gear with no question. Cost drops from 14 to
			// 12, and the old main gear 1 takes gear 8's place in the list.
			Assert.Equal(8, DeckOf(Detail)[0].UserGearId);
			Assert.Equal("12/24", Text(W + "DeckInfo/Cost"));
			Assert.Equal(1, CellGear(panel, 3));
			Click(Cell(panel, 1));
			// Taking the deck's own sub gear 3 needs a confirm. Declining keeps gear 8 as the main
			// gear.
			Answer(false);
			Assert.Equal(8, DeckOf(Detail)[0].UserGearId);
			Click(Cell(panel, 1));
			Answer(true);
			Click(panel + "SaveButton");
			Assert.True(RunUntil(() => Shown(W + "ChangeMainGear") == null));
			// After the confirm and save, gear 3 is the main gear and its old sub slot is empty.
			// SaveAll showing means the change is still unsaved.
			Assert.Equal("Iron Spear", Text(W + "MainGear/GearInfo/Content/Name"));
			Assert.Null(Detail.SubGearInfoUIs[0].UserGear);
			Assert.True(Shown(W + "SaveAll").activeSelf);
		}

		[Fact]
		public void SubGearsSwapWithinTheCostLimitAndCancelRestoresThemAll()
		{
			Open();
			OpenSlot(0);
			string panel = OpenPanel("SubGears/Sub1");
			// The list starts with 0, the empty choice. It also includes this deck's main gear 1
			// and its sub gear 3.
			Assert.Equal(new[] { 0, 1, 5, 3, 4, 8, 9 }, Enumerable.Range(0, 7).Select(i => CellGear(panel, i)).ToArray());
			Click(Cell(panel, 5));
			// Tapping Sub1 fills the second sub place (index 2) with gear 8, which raises the cost
			// from 14 to 20.
			Assert.Equal(new[] { 1, 3, 8, 0, 0 }, Ids(DeckOf(Detail)));
			Assert.Equal("20/24", Text(W + "DeckInfo/Cost"));
			Click(W + "SubGears/Sub2");
			// Waits for the selection frame to slide to y = -70 before the next cell is tapped.
			Assert.True(RunUntil(() => Mathf.Abs(Shown(W + "ChangeSubGear/SelectFrame").transform.localPosition.y + 70f) < 0.01f));
			Click(Cell(panel, 6));
			// Gear 9 adds 5 more, making 25, which is over the limit of 24. The warning then shows
			// and the Save button is hidden.
			Assert.Equal("25/24", Text(W + "DeckInfo/Cost"));
			Assert.True(Shown(panel + "CostWarning").activeSelf);
			Assert.Null(Shown(panel + "SaveButton"));
			Click(panel + "CancelButton");
			Assert.True(RunUntil(() => Shown(W + "ChangeSubGear") == null));
			// Cancel undoes both sub picks and the cost returns to 14.
			Assert.Equal(new[] { 1, 3, 0, 0, 0 }, Ids(DeckOf(Detail)));
			Assert.Equal("14/24", Text(W + "DeckInfo/Cost"));
		}

		/// <summary>The deck the screen edits.</summary>
		static System.Collections.Generic.List<UserGear> DeckOf(EquipmentWeaponDetailGUI gui)
		{
			// Reads the private m_selectedDeck field by reflection. The call fails if that field
			// is renamed or changes type.
			return ((UserDeck)typeof(EquipmentWeaponDetailGUI).GetField("m_selectedDeck", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gui)).AllGears;
		}

		[Fact]
		public void SortGearsFiltersByElementAndKindAndOrdersByTheKeyThenTheDefaultOrder()
		{
			Open();
			OpenSlot(0);
			string panel = OpenPanel("MainGear");
			Click(panel + "SortButton");
			string popup = Roots + "EquipmentSortGearPopup/DepthTransform/RootTransform/";
			// The Shield box is disabled on the main weapon panel.
			Assert.False(Shown(popup + "Shield").GetComponent<UICheckbox>().isEnabled);
			foreach (string box in new[] { "Slash", "Bash" }) Click(popup + box);
			// Unchecking Stab after Slash and Bash would leave no kind checked, so the popup warns
			// and Stab stays checked.
			Click(popup + "Stab");
			Assert.Equal(Localization.instance.Get("GEAR_EQUIP_CONFIRM_CHECKED_AT_LEAST_1_BOX_TXT"), Box().messageLabel.text);
			Answer(true);
			Assert.True(Shown(popup + "Stab").GetComponent<UICheckbox>().isChecked);
			Click(popup + "Orders/SORT_ATTACK");
			Click(popup + "ConfirmButton");
			Assert.Equal("Attack", Text(panel + "SortButton/Label"));
			// Attack order with only Stab checked gives four gears. Gear 8 drops out, and
			// Cell(panel, 4) is therefore null.
			Assert.Equal(new[] { 5, 3, 4, 9 }, Enumerable.Range(0, 4).Select(i => CellGear(panel, i)).ToArray());
			Assert.Null(Cell(panel, 4));
			Click(panel + "SortButton");
			Click(popup + "Slash");
			Click(popup + "Bash");
			Click(popup + "Orders/SORT_NEWEST");
			Click(popup + "ConfirmButton");
			// With Slash and Bash back on, gear 8 returns at the end of the list.
			Assert.Equal(new[] { 5, 3, 4, 9, 8 }, Enumerable.Range(0, 5).Select(i => CellGear(panel, i)).ToArray());
			Click(panel + "SortButton");
			Click(popup + "Water");
			Click(popup + "Orders/SORT_RARITY");
			Click(popup + "ConfirmButton");
			Assert.Equal(new[] { 5, 3, 4, 9 }, Enumerable.Range(0, 4).Select(i => CellGear(panel, i)).ToArray());
		}

		[Fact]
		public void AutoSetFillsFreeGearsWithinTheLimitAndSaveAllSendsTheDecks()
		{
			Open();
			OpenSlot(0);
			Click(W + "AutoButton");
			Answer(true);
			// Auto set puts the free gear 8 into the first sub place and moves gear 3 to the next
			// one, all within the limit.
			Assert.Equal(new[] { 1, 8, 3, 0, 0 }, Ids(DeckOf(Detail)));
			Assert.True(Shown(W + "SaveAll").activeSelf);
			Click(W + "SaveAll");
			Assert.True(Shown(W + "SaveAllDisable").activeSelf);
			// Polls the private isMainEdit flag, which clears once the save has finished.
			Assert.True(RunUntil(() => !(bool)typeof(EquipmentWeaponDetailGUI).GetField("isMainEdit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Detail)));
			// The server keeps the sub list padded with zeros to four entries.
			Assert.Equal(new[] { 8, 3, 0, 0 }, ServerPlayer()["Decks"].First(d => (int)d["AvatarId"] == 1 && (int)d["Slot"] == 0)["SubUserGearIds"].Select(x => (int)x).ToArray());
			Click(W + "AutoButton");
			Answer(true);
			// Running auto set again gives the same deck, so there is nothing new to save.
			Assert.True(Shown(W + "SaveAllDisable").activeSelf);
		}

		[Fact]
		public void AFailedSaveStaysUnsavedAndCancelAllRevertsAfterAConfirm()
		{
			// Makes the server answer every UpdateDecks call with error code 5.
			Open(data => data["Errors"] = JObject.Parse("{\"api/User/UpdateDecks\": {\"Code\": 5, \"Message\": \"refused\"}}"));
			OpenSlot(0);
			Click(W + "AutoButton");
			Answer(true);
			Click(W + "SaveAll");
			Assert.True(RunUntil(() => { lock (Server.Requests) return Server.Requests.Contains("POST /api/User/UpdateDecks"); }));
			// After the refused upload, SaveAll comes back because the edits are still unsaved.
			Assert.True(RunUntil(() => Shown(W + "SaveAll") != null));
			Click(W + "Right");
			// Leaving a deck with unsaved edits asks first. Answering no keeps slot 0 on screen.
			Answer(false);
			Assert.Equal("炎の剣", Text(W + "MainGear/GearInfo/Content/Name"));
			Click(W + "CancelAll");
			Answer(true);
			// CancelAll, once confirmed, restores the deck as it was at boot.
			Assert.Equal(new[] { 1, 3, 0, 0, 0 }, Ids(Deck(0).AllGears));
			Assert.True(Shown(W + "SaveAllDisable").activeSelf);
		}

		[Fact]
		public void GearDetailsOpenFromTheMainGearWithTheButtonsAsListed()
		{
			Open();
			OpenSlot(0);
			Click(W + "DescriptionButton");
			// The explanation fades in until the panel's alpha reaches 1, and then goes away by
			// itself.
			Assert.True(RunUntil(() => Shown(W + "Explanation").GetComponent<UIPanel>().alpha == 1f));
			Assert.Equal(Database.Instance.getGearData(1001).Description, Text(W + "Explanation/Description"));
			Assert.True(RunUntil(() => Shown(W + "Explanation") == null));
			string panel = OpenPanel("MainGear");
			// At tutorial status 7999, tapping the main gear opens no details popup. At 9000 it
			// does.
			UserData.Instance.Model.TutorialStatus = 7999;
			Click(W + "MainGear");
			Assert.Null(Shown(Roots + "GearDetailsPopup"));
			UserData.Instance.Model.TutorialStatus = 9000;
			Click(W + "MainGear");
			GearDetailsPopup popup = GUIManager.Instance.GetVisible<GearDetailsPopup>("GearDetailsPopup");
			// The popup's first two buttons are enabled and the third is not.
			Assert.Equal(new[] { true, true, false }, popup.Buttons.Select(b => b.isEnabled).ToArray());
			Assert.Equal("炎の剣", popup.GearInfo.nameLabel.text);
		}

		[Fact]
		public void TheAvatarBarSpringsBackVerticallyOnly()
		{
			var go = new GameObject("Bar");
			// The bar is clipped to a 100 by 100 area, and its only content is a 50 by 50 sprite.
			go.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 100f, 100f);
			var bar = go.AddComponent<UIDraggablePanelExtend2>();
			var cell = new GameObject("Cell");
			cell.transform.parent = go.transform;
			cell.AddComponent<UISprite>().transform.localScale = new Vector3(50f, 50f, 1f);
			bar.MoveRelative(new Vector3(200f, 300f, 0f));
			// The first call moves the bar back and returns true. Only y is pulled in, to 25,
			// while x stays at 200. The second call finds nothing to move and returns false.
			Assert.True(bar.RestrictWithinBounds(true));
			Assert.Equal(new Vector3(200f, 25f, 0f), go.transform.localPosition);
			Assert.False(bar.RestrictWithinBounds(true));
		}

		[Fact]
		public void CancelPutsBackTheSubGearsTakenFromEitherWeaponDeck()
		{
			Open();
			OpenSlot(0);
			string panel = OpenPanel("SubGears/Sub1");
			// Cell 4 is gear 4, a sub gear of deck 1, so taking it needs a confirm.
			Click(Cell(panel, 4));
			Answer(true);
			Click(panel + "CancelButton");
			Assert.True(RunUntil(() => Shown(W + "ChangeSubGear") == null));
			// Cancel returns gear 4 to deck 1.
			Assert.Equal(new[] { 5, 4, 0, 0, 0 }, Ids(Deck(1).AllGears));
			panel = OpenPanel("MainGear");
			Click(Cell(panel, 1));
			Answer(true);
			// Takes the deck's own sub gear 3 and then deck 1's sub gear 4, each with a confirm.
			// That leaves deck 1 with its main gear only.
			Click(Cell(panel, 2));
			Answer(true);
			Assert.Equal(new[] { 5, 0, 0, 0, 0 }, Ids(Deck(1).AllGears));
			Click(panel + "CancelButton");
			Assert.True(RunUntil(() => Shown(W + "ChangeMainGear") == null));
			// Cancel restores both this deck and deck 1.
			Assert.Equal(new[] { 1, 3, 0, 0, 0 }, Ids(DeckOf(Detail)));
			Assert.Equal(3, Detail.SubGearInfoUIs[0].UserGear.UserGearId);
			Assert.Equal(new[] { 5, 4, 0, 0, 0 }, Ids(Deck(1).AllGears));
		}

		[Fact]
		public void GearsThatLeaveThePlayerLeaveTheOpenPanelsListAndSlot()
		{
			Open();
			// Slot 4's main gear is gear 7, going by the decks the server sent for avatar 14.
			OpenSlot(4);
			string panel = OpenPanel("MainGear");
			Click(Cell(panel, 0));
			// Removing gear 7 from the open main panel leaves the gear count at 0/50.
			Detail.GOChangeMainGear.RemoveGears(new System.Collections.Generic.List<int> { 7 });
			Assert.Equal("0/50", Text(panel + "GearNum"));
			Click(panel + "CancelButton");
			Assert.True(RunUntil(() => Shown(W + "ChangeMainGear") == null));
			Click(W + "Right");
			panel = OpenPanel("SubGears/Sub0");
			// Removing sub gear 3 while its panel is open also clears it from the deck and from
			// the sub slot's display.
			Detail.GOChangeSubGear.RemoveGears(new System.Collections.Generic.List<int> { 3 });
			Assert.Equal(new[] { 1, 0, 0, 0, 0 }, Ids(DeckOf(Detail)));
			Assert.Null(Detail.SubGearInfoUIs[0].UserGear);
		}

		[Fact]
		public void AutoSetGivingTheSavedSubsAfterAnUnsavedMainGearChangeStaysUnsaved()
		{
			// Boots with deck 0 set to main gear 9 and subs 8 and 3.
			Open(data => { data["Player"]["Decks"][0]["MainUserGearId"] = 9; data["Player"]["Decks"][0]["SubUserGearIds"] = new JArray(8, 3); });
			OpenSlot(0);
			string panel = OpenPanel("MainGear");
			Click(Cell(panel, 4));
			Click(panel + "SaveButton");
			Assert.True(RunUntil(() => Shown(W + "ChangeMainGear") == null));
			Click(W + "AutoButton");
			Answer(true);
			// Auto set gives back the saved subs, but the main gear change is still unsaved, so
			// SaveAll stays shown.
			Assert.True(Shown(W + "SaveAll").activeSelf);
		}

		[Fact]
		public void ASortPopupReloadedAfterItsStartShowsTheAskedFiltersWithoutAWarning()
		{
			Open();
			OpenSlot(0);
			Click(OpenPanel("MainGear") + "SortButton");
			var popup = GUIManager.Instance.GetVisible<EquipmentSortGearPopup>(EquipmentSortGearPopup.POPUP_NAME);
			popup.ReloadData(true, false, false, false, false, true, false, false, true, true, SortGearType.SORT_RARITY, BackpackItem.EquipSlotType.WEAPON_START);
			// The second call wins. Only Water and Bash end up checked among the four boxes read,
			// and neither reload raises a warning box.
			popup.ReloadData(false, true, false, false, false, false, true, false, true, true, SortGearType.SORT_RARITY, BackpackItem.EquipSlotType.WEAPON_START);
			Assert.Null(Box());
			Assert.Equal(new[] { false, true, false, true }, new[] { popup.UICheckboxFire, popup.UICheckboxWater, popup.UICheckboxSlash, popup.UICheckboxBash }.Select(b => b.isChecked).ToArray());
		}
	}
}
