/*
 * Drives the item exchange shop of the booted player on the shipped server data. Tests open the
 * shop from the home screen, then check how its material and event sections are stacked, the icons
 * and overlays of reward cells, the item detail popup, and exchanges that spend materials or gold.
 * Later tests build single cells from their prefabs and call Setup directly, which returns each
 * section's height, or change a cell's model and call Refresh to check its overlays. The last test
 * checks GUIHelper.MakeWidgetFitFrame on plain scaled sprites.
 */
using System;
using System.Linq;
using Sydaza;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class ItemExchangeTests : PlayerLoop
	{
		/// <summary>
		/// Set only inside OpenShop's RunUntil condition; At reads it, so At works only after
		/// OpenShop.
		/// </summary>
		ItemExchangeGUI m_Shop;

		GameObject At(string path) { return m_Shop.panelObj.transform.Find(path).gameObject; }

		static string Label(GameObject go, string path) { return go.transform.Find(path).GetComponent<UILabel>().text; }

		void OpenShop()
		{
			BootToHome();
			var home = (HomeGUI)GUIManager.Instance.GetVisible(HomeGUI.GUI_NAME);
			Click(home.exchangeButton);
			// Frames run until the shop is visible and its last section, Event2, exists, because
			// the sections appear after the shop is shown.
			Assert.True(RunUntil(() => (m_Shop = (ItemExchangeGUI)GUIManager.Instance.GetVisible(ItemExchangeGUI.GUI_NAME)) != null && m_Shop.panelObj.transform.Find("Event2") != null));
			Engine.Step(1f / 30f);
		}

		static T Make<T>(string prefab) where T : Component
		{
			// Instantiates the prefab from Resources/UI/ItemExchange as a child of a new "Parent"
			// object, outside the shop, and returns its component.
			return NGUITools.AddChild(new GameObject("Parent"), (GameObject)Resources.Load("UI/ItemExchange/" + prefab)).GetComponent<T>();
		}

		[Fact]
		public void ShopStacksEachEventsMaterialsAndRewardsByTheirHeights()
		{
			OpenShop();
			// The shipped player holds one exchange material, with 6 of it.
			Assert.Equal(6, UserData.Instance.ExchangeMaterials.Single().ItemNum);
			Assert.Equal(new[] { "Materials1", "Event1", "Materials2", "Event2" }, m_Shop.panelObj.transform.Cast<Transform>().Select(t => t.name));
			// Each section starts where the one above ends: Materials1 is 140 tall (0 to -140),
			// Event1 is 220, and Materials2 is 140.
			Assert.Equal(new[] { 0f, -140f, -360f, -500f }, m_Shop.panelObj.transform.Cast<Transform>().Select(t => t.localPosition.y));
			Assert.Equal("所持素材", Label(At("Materials1"), "Title"));
			Assert.Equal("6", Label(At("Materials1/Grid/ExchangeMaterial_1"), "Num"));
			Assert.Equal("Star Exchange", Label(At("Event1"), "Title"));
			Assert.Equal(new[] { "Gold_0", "ExchangeMaterial_1", "FriendPoint_0" }, At("Materials2/Grid").transform.Cast<Transform>().Select(t => t.name));
			// The second of the three tiles sits at x 200.
			Assert.Equal(new Vector3(200f, 0f, 0f), At("Materials2/Grid/ExchangeMaterial_1").transform.localPosition);
		}

		[Fact]
		public void RewardCellsShowTheIconOfTheirCategoryAndTheirOverlays()
		{
			OpenShop();
			// In Event2 the cells are a texture icon, a gold ticket sprite with a restock overlay,
			// a gear card, and a texture icon.
			ExchangeItemCell[] cells = At("Event2/Grid").GetComponentsInChildren<ExchangeItemCell>();
			ExchangeItemCell gem = At("Event1/Grid").GetComponentInChildren<ExchangeItemCell>();
			Assert.Equal("gem_2", gem.UISpriteIcon.spriteName);
			Assert.Equal(new Vector3(120f, 120f, 1f), gem.UISpriteIcon.transform.localScale);
			Assert.Equal("1", cells[0].UITextureIcon.mainTexture.name);
			Assert.Equal("ticket_gold", cells[1].UISpriteIcon.spriteName);
			Assert.True(cells[1].GOOverlayStockCount.activeSelf);
			// The restock text is built from the time left of the second exchange in the second
			// event cell.
			Assert.Equal(string.Format("{0}後に再入荷", m_Shop.GetComponentsInChildren<ExchangeEventCell>()[1].m_eventData.EventExchange[1].GetTimeLeftString()), cells[1].UILabelStockCount.text);
			// A gear reward hides the plain item tile and shows a gear card whose texture is named
			// after the gear id.
			Assert.False(cells[2].GOItem.activeSelf);
			Assert.Equal("1002", cells[2].GOGearCard.cardTexture.mainTexture.name);
			Assert.True(cells[2].GOOverlayMaterial.activeSelf);
			Assert.Equal("1", cells[3].UITextureIcon.mainTexture.name);
			Assert.False(gem.GOOverlayMaterial.activeSelf || gem.GOOverlayOutOfStock.activeSelf || gem.GOOverlayStockCount.activeSelf);
		}

		[Fact]
		public void TappingATileShowsTheItemDetailsWhichCloseOnceReady()
		{
			OpenShop();
			Click(At("Materials1/Grid/ExchangeMaterial_1/ImageItemFrame"));
			var popup = (ItemDetailsPopup)GUIManager.Instance.GetVisible("ItemDetailsPopup");
			Assert.Equal("星のかけら", popup.Title.text);
			Assert.Equal("交換所で使う。", popup.Description.text);
			Edge.UI.ItemImageViewController view = popup.ItemImageView;
			Assert.True(view.ImageTexture.gameObject.activeSelf && view.Frame.gameObject.activeSelf && view.FrameBg.gameObject.activeSelf);
			Assert.Equal("1", view.ImageTexture.mainTexture.name);
			Assert.Equal(new Vector3(0.7f, 0.7f, 1f), view.ImageTexture.transform.localScale);
			// The close button gets its listener only after a while, so the test runs frames until
			// it exists before tapping it.
			Assert.Null(popup.closeButon.GetComponent<UIEventListener>());
			Assert.True(RunUntil(() => popup.closeButon.GetComponent<UIEventListener>() != null));
			Click(popup.closeButon);
			Assert.Null(GUIManager.Instance.GetVisible("ItemDetailsPopup"));
		}

		[Fact]
		public void ExchangingUpdatesThePlayerTheCountsAndTheCells()
		{
			OpenShop();
			ExchangeItemCell cell = At("Event1/Grid").GetComponentInChildren<ExchangeItemCell>();
			// Each exchange needs 2 of the material, and the player holds 6, 4, then 2 before the
			// first, second and third exchange; the remaining count goes 2, 1, 0, and the 0 is
			// shown in the dc0000 red.
			for (int i = 0; i < 3; i++)
			{
				Click(cell.GOItem);
				ExchangeMaterialItemIcon icon = m_Shop.confirmIconGrid.GetComponentsInChildren<ExchangeMaterialItemIcon>().Last();
				Assert.Equal(new[] { "必要数 2", "所持数 " + (6 - 2 * i) }, new[] { icon.NeedLabel.text, icon.HaveLabel.text });
				Click(m_Shop.exchangeButton);
				Assert.True(RunUntil(() => !m_Shop.confirmPanel.activeSelf));
				Assert.Equal("残り[" + (i < 2 ? "ffffff" : "dc0000") + "]" + (2 - i) + "[-]個", cell.UILabelExchangeNum.text);
				// Both material sections show the same new count after each exchange.
				Assert.Equal((4 - 2 * i).ToString(), Label(At("Materials1/Grid/ExchangeMaterial_1"), "Num"));
				Assert.Equal((4 - 2 * i).ToString(), Label(At("Materials2/Grid/ExchangeMaterial_1"), "Num"));
			}
			// Against the 50 gems on the home label in PlayerDataTests, the three exchanges add 30
			// gems.
			Assert.Equal(80, UserData.Instance.Gems);
			Assert.True(cell.GOOverlayOutOfStock.activeSelf);
			Assert.False(cell.GOOverlayMaterial.activeSelf);
			Click(cell.GOItem);
			ExchangeMaterialItemIcon last = m_Shop.confirmIconGrid.GetComponentsInChildren<ExchangeMaterialItemIcon>().Last();
			Assert.True(last.GOOverlayNotEnough.activeSelf);
			// 220 / 255 is the dc red channel used for the zero remaining count.
			Assert.Equal(220f / 255f, last.NeedLabel.color.r);

			// With no stock and no material left, pressing exchange leaves the confirm panel open
			// and changes nothing.
			Click(m_Shop.exchangeButton);
			Frames(30);
			Assert.True(m_Shop.confirmPanel.activeSelf);
			Assert.Equal(80, UserData.Instance.Gems);
			Assert.Equal("0", Label(At("Materials1/Grid/ExchangeMaterial_1"), "Num"));
		}

		[Fact]
		public void ExchangingForGoldTakesTheGoldFromThePlayer()
		{
			OpenShop();
			Click(At("Event2/Grid").GetComponentInChildren<ExchangeItemCell>().GOItem);
			Click(m_Shop.exchangeButton);
			Assert.True(RunUntil(() => !m_Shop.confirmPanel.activeSelf));
			// The first reward of Event2 costs 100 gold: 1200 becomes 1100 in both the player data
			// and the label.
			Assert.Equal(1100, UserData.Instance.Gold);
			Assert.Equal("1100", Label(At("Materials2/Grid/Gold_0"), "Num"));
		}

		[Fact]
		public void SectionHeightsFollowTheRowsOfRewardsAndMaterials()
		{
			BootToHome();
			var ev = new ItemExchangeEventModel { ExchangeEventName = "E" };
			// Setup returns the section height: 40 with no rewards. Event1 is 220 with one row, so
			// a row adds 180, and seven rewards fill two rows: 40 + 2 × 180 = 400.
			Assert.Equal(40, Make<ExchangeEventCell>("ExchangeEventCell").Setup(1, ev, null));
			for (int i = 0; i < 7; i++) ev.EventExchange.Add(new ItemExchangeDetailModel { ExchangeId = i, ExchangeNum = 0, Reward = { EquipCategory = DropCategory.Gold } });
			Assert.Equal(400, Make<ExchangeEventCell>("ExchangeEventCell").Setup(1, ev, null));

			var materials = new[] { DropCategory.Gold, DropCategory.Gem, DropCategory.FriendPoint, DropCategory.ExchangeMaterial }
				.Select(c => new ItemMaterial { EquipCategory = c, EquipId = c == DropCategory.ExchangeMaterial ? 1 : 0 }).ToArray();
			var section = Make<ExchangeMaterialItemCell>("ExchangeMaterialItemCell");
			// Materials sections add 100 a row: three materials make 140 in the shop, and four
			// make 40 + 2 × 100 = 240.
			Assert.Equal(240, section.Setup(1, materials, "X", null));
			Assert.Equal(4, section.UIGridItem.transform.childCount);
			var empty = Make<ExchangeMaterialItemCell>("ExchangeMaterialItemCell");
			// An empty material list still returns the 40 height but hides the section.
			Assert.Equal(40, empty.Setup(1, new ItemMaterial[0], "X", null));
			Assert.False(empty.gameObject.activeSelf);
		}

		[Fact]
		public void OverlaysTextsAndTitleFollowTheStateOfTheExchange()
		{
			BootToHome();
			var need = new ItemExchangeMaterialRequireModel { NeedItemEquipCategory = DropCategory.Gold, NeedItemNum = 5000 };
			var cell = Make<ExchangeItemCell>("ExchangeItemCell");
			var detail = new ItemExchangeDetailModel { ExchangeNum = 2, RemainCount = 0, ExchangeItems = { need } };
			// Out of stock (2 allowed, none remaining) shows only the out-of-stock overlay, even
			// though 5000 gold is needed.
			cell.Setup(detail, 0);
			Assert.True(cell.GOOverlayOutOfStock.activeSelf);
			Assert.False(cell.GOOverlayMaterial.activeSelf);
			// Once a reset cycle is set, the stock count overlay replaces the out-of-stock one.
			detail.ResetCycle = 7;
			cell.Refresh();
			Assert.True(cell.GOOverlayStockCount.activeSelf && !cell.GOOverlayOutOfStock.activeSelf && !cell.GOOverlayMaterial.activeSelf);
			// With ExchangeNum 0 the label reads 無制限, and only the material overlay remains.
			detail.ExchangeNum = 0;
			cell.Refresh();
			Assert.True(cell.GOOverlayMaterial.activeSelf && !cell.GOOverlayStockCount.activeSelf);
			Assert.Equal("無制限", cell.UILabelExchangeNum.text);

			// To is milliseconds since 1970, two days ahead; the label shows it in seconds as M/d
			// HH:mm after the event name, and the running event gets the red background.
			long to = (long)(DateTime.UtcNow.AddDays(2) - new DateTime(1970, 1, 1)).TotalMilliseconds;
			var ev = Make<ExchangeEventCell>("ExchangeEventCell");
			ev.Setup(2, new ItemExchangeEventModel { ExchangeEventName = "Fes", From = 1000, To = to }, null);
			Assert.True(ev.BackgroundRed.activeSelf && !ev.BackgroundGray.activeSelf);
			Assert.Equal(string.Format("Fes（{0:M/d HH:mm}まで）", new DateTime(1970, 1, 1).AddSeconds(to / 1000)), ev.UILabelEventName.text);
		}

		[Fact]
		public void MakeWidgetFitFrameKeepsTheAspectWithinTheScaledFrame()
		{
			var widget = new GameObject("W").AddComponent<UISprite>();
			var frame = new GameObject("F").AddComponent<UISprite>();
			widget.transform.localScale = new Vector3(40f, 20f, 1f);
			frame.transform.localScale = new Vector3(100f, 100f, 1f);
			// A 40x20 widget fitted to half of a 100x100 frame keeps its 2:1 shape within 50x50,
			// giving 50x25; with no ratio it fills the full frame, giving 100x50.
			GUIHelper.MakeWidgetFitFrame(widget, frame, 0.5f);
			Assert.Equal(new Vector3(50f, 25f, 1f), widget.transform.localScale);
			GUIHelper.MakeWidgetFitFrame(widget, frame);
			Assert.Equal(new Vector3(100f, 50f, 1f), widget.transform.localScale);
		}
	}
}
