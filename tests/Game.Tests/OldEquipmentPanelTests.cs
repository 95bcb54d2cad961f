/*
 * Drives the avatar change panel and the deck panel on the equipment top screen, starting from the
 * shipped player. Each test boots with the shipped data, optionally edited as JSON, then taps
 * objects by their paths under Roots. It checks the shown UI, UserData, and the requests the
 * server received. Synced reads RemoteWrapper's private s_running set by reflection, so that a
 * test ends only after its requests are answered.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Sydaza;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The old avatar and deck panels on the equipment top screen (src/Deprecated), on the shipped player (avatars 1, 13, 14).</summary>
	public class OldEquipmentPanelTests : PlayerLoop
	{
		/// <summary>
		/// Path prefix of the equipment top screen under the GUI roots.
		/// </summary>
		const string Top = Roots + "EquipmentTopGUI/DepthTransform/RootTransform/";

		static EquipmentTopGUI TopGUI { get { return GUIManager.Instance.GetVisible<EquipmentTopGUI>(EquipmentTopGUI.GUI_NAME); } }

		static UserAvatar Avatar(int id) { return UserData.Instance.Avatars.First(a => a.GetId() == id); }

		bool Requested(string entry) { lock (Server.Requests) return Server.Requests.Contains("POST /api/User/" + entry); }

		/// <summary>The decks were sent and no request is still waiting for its answer (a later test's would be refused).</summary>
		bool Synced()
		{
			// s_running holds the request types still waiting for an answer; an empty set means
			// none is pending.
			var running = (System.Collections.Generic.HashSet<Type>)typeof(RemoteWrapper).GetField("s_running", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			return Requested("UpdateDecks") && running.Count == 0;
		}

		/// <summary>Boots with the shipped data (changed), opens the equipment screen and clicks the top's arrow.</summary>
		Deprecated.ChangeAvatarPanel Open(Action<JObject> change = null)
		{
			BootToHome(change);
			Click(Roots + "HomeGUI/DepthTransform/RootTransform/EquipmentButton");
			Assert.True(RunUntil(() => Shown(Top + "PanelArrow") != null));
			Click(Top + "PanelArrow");
			return TopGUI.ChangeAvatarPanel;
		}

		static AvatarListItem[] Rows(Deprecated.ChangeAvatarPanel panel)
		{
			return panel.gridOfAvatarUIs.GetComponentsInChildren<AvatarListItem>();
		}

		[Fact]
		public void TheArrowShowsAvatarsByRankAndARowMakesThatAvatarMain()
		{
			Deprecated.ChangeAvatarPanel panel = Open();
			Assert.True(panel.gameObject.activeSelf);
			Assert.Equal(1, panel.currentAvatarItem.Avatar.GetId());
			// Rows list the avatars other than the main one, 14 before 13, and only the first row
			// shows a separator.
			Assert.Equal(new[] { 14, 13 }, Rows(panel).Select(r => r.Avatar.GetId()).ToArray());
			Assert.Equal(new[] { true, false }, Rows(panel).Select(r => r.separatorObj.activeSelf).ToArray());
			Click(Rows(panel)[1].gameObject);
			Assert.Equal(13, UserData.Instance.CurrentAvatar.GetId());
			Assert.Equal("Huntress", Shown(Top + "AvatarName").GetComponent<UILabel>().text);
			// After 13 becomes main, the list holds 14 and the former main avatar 1.
			Assert.Equal(new[] { 14, 1 }, Rows(panel).Select(r => r.Avatar.GetId()).ToArray());
			Assert.True(RunUntil(Synced));
			Assert.True(Requested("UpdateMainAvatar"));
			Click(Top + "PanelArrow");
			Assert.False(panel.gameObject.activeSelf);
			Assert.True(TopGUI.ChangeGearPanel.gameObject.activeSelf);
			Assert.Equal(13, UserData.Instance.CurrentAvatar.GetId());
		}

		[Fact]
		public void AnAvatarWithoutDecksGetsCopiesOfTheCurrentAvatarsDecks()
		{
			// The server answers the main avatar update with an error, yet the switch and the deck
			// copies are still checked locally.
			Deprecated.ChangeAvatarPanel panel = Open(data => data["Errors"] = JObject.Parse("{'api/User/UpdateMainAvatar': {'Code': 5, 'Message': 'down'}}"));
			UserAvatar from = Avatar(1);
			Click(Rows(panel)[0].gameObject);
			UserAvatar to = UserData.Instance.CurrentAvatar;
			Assert.Equal(14, to.GetId());
			// Slot 2 stays empty; every other slot gets a new deck object that shares the same
			// main gear, and the backpack's equipped items point at the new decks.
			Assert.Null(to.m_arrayDeck[2]);
			foreach (int slot in new[] { 0, 1, 3, 4 })
			{
				Assert.NotSame(from.m_arrayDeck[slot], to.m_arrayDeck[slot]);
				Assert.Same(from.m_arrayDeck[slot].MainGear, to.m_arrayDeck[slot].MainGear);
				Assert.Same(to.m_arrayDeck[slot], UserData.Instance.BackPack.m_equippedItems[slot]);
			}
			Assert.True(RunUntil(Synced));
		}

		[Fact]
		public void HidingThePanelBeforeAConfirmRestoresTheAvatarItStartedWith()
		{
			Deprecated.ChangeAvatarPanel panel = Open();
			UserAvatar picked = Avatar(13);
			// Sets the panel's private currentAvatar and switches UserData to 13 without a
			// confirm, so hiding the panel must put back avatar 1 and its decks.
			typeof(Deprecated.ChangeAvatarPanel).GetProperty("currentAvatar", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel, picked, null);
			UserData.Instance.BackPack.m_equippedItems = picked.m_arrayDeck.ToArray();
			UserData.Instance.SetAvatar(picked);
			Click(Top + "PanelArrow");
			Assert.Equal(1, UserData.Instance.CurrentAvatar.GetId());
			Assert.Same(Avatar(1).m_arrayDeck[3], UserData.Instance.BackPack.m_equippedItems[3]);
		}

		[Fact]
		public void ADeckOpensTheDeckScreenAndItsArrowsWalkTheDecksSkippingEmptyOnes()
		{
			// Removes avatar 1's deck in slot 1 from the data, so Deck1 shows the not-set text.
			Open(data => ((JArray)data["Player"]["Decks"]).First(d => (int)d["AvatarId"] == 1 && (int)d["Slot"] == 1).Remove());
			Click(Top + "PanelArrow");
			string gears = Top + "ChangeGearPanel/";
			Assert.Equal(new[] { "炎の剣", Localization.instance.Get("GEAR_EQUIP_NOT_SET_TXT"), "木の盾", "Silver Ring" },
				new[] { 0, 1, 3, 4 }.Select(i => Shown(gears + "Deck" + i + "/Name").GetComponent<UILabel>().text).ToArray());
			Click(gears + "Deck0");
			EquipmentWeaponDetailGUI detail = GUIManager.Instance.GetVisible<EquipmentWeaponDetailGUI>(EquipmentWeaponDetailGUI.GUI_NAME);
			string w = Roots + "EquipmentWeaponDetailGUI/DepthTransform/RootTransform/Window/";
			Assert.True(RunUntil(() => Shown(w + "MainGear") != null));
			Assert.NotNull(detail.eventDeckChanged);
			var seen = new System.Collections.Generic.List<string>();
			foreach (string arrow in new[] { "Right", "Right", "Right", "Left", "Left" })
			{
				Click(w + arrow);
				seen.Add(detail.MainGearInfoUI.nameLabel.text);
			}
			// Starting at slot 0, Right goes to slot 3 (skipping the empty slot 1 and slot 2),
			// then to 4, then wraps to 0; Left goes back to 4 and then 3.
			Assert.Equal(new[] { "木の盾", "Silver Ring", "炎の剣", "Silver Ring", "木の盾" }, seen);
		}
	}
}
