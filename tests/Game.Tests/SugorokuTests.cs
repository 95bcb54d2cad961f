/*
 * UI tests for the sugoroku board popup and for the ticket and avatar point popups on home, driven
 * by clicking buttons and waiting for named popups. The constructor clears a cached static by
 * reflection before each test. WaitFor waits until GUIManager shows the popup and then steps one
 * more frame. Tile returns a numbered tile's world position, compared with the piece's position to
 * follow its walk. The expected rolls, rewards, labels and the gem count of 50 follow from the
 * boot data.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Edge.Functions.Sugoroku;
using Newtonsoft.Json.Linq;
using Sydaza;
using UnityEngine;
using UnityEngine.Host;
using UserInfoRemote.Sugoroku;
using Xunit;

namespace Game.Tests
{
	public class SugorokuTests : PlayerLoop
	{
		public SugorokuTests()
		{
			// Reflection clears the private static _instance, so board data cached by an earlier
			// test does not carry over; xUnit builds a new instance of the class for every test,
			// so this runs before each one.
			typeof(SugorokuCachedData).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		static T Visible<T>(string name) where T : GUINode { return GUIManager.Instance.GetVisible<T>(name); }

		static T WaitFor<T>(string name) where T : GUINode
		{
			Assert.True(RunUntil(() => Visible<T>(name) != null));
			// One more 1/30 s frame runs after the popup appears, before it is returned.
			Engine.Step(1f / 30f);
			return Visible<T>(name);
		}

		SugorokuPopup OpenBoard()
		{
			Click(Home.sugorokuButton);
			return WaitFor<SugorokuPopup>("SugorokuPopup");
		}

		/// <summary>
		/// World position of the board child named by the index.
		/// </summary>
		static Vector3 Tile(SugorokuPopup board, int i) { return board.board.Find(i.ToString()).position; }

		static SugorokuReceiveRewardPopup Roll(SugorokuPopup board)
		{
			Click(board.playButton);
			return WaitFor<SugorokuReceiveRewardPopup>("SugorokuReceiveRewardPopup");
		}

		[Fact]
		public void HomeIconOpensTheBoardWhoseTitlePlaysOnceADay()
		{
			BootToHome();
			Assert.True(Home.sugorokuButton.activeSelf);
			Assert.Equal("2", Home.sugorokuFreeNumLabel.text);
			Assert.True(Home.sugorokuFreeMark.activeSelf);
			SugorokuPopup board = OpenBoard();
			// Only active children named 0 to 7 count as tiles; Piece and Get are left out.
			Assert.Equal(Enumerable.Range(0, 8).Select(i => i.ToString()), board.board.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name != "Piece" && t.name != "Get").Select(t => t.name));
			Assert.Equal(new Vector3(100, -150, 0), board.board.Find("3").localPosition);
			Assert.Equal("tile_3", board.board.Find("3").GetComponent<UITexture>().mainTexture.name);
			Assert.Equal(Tile(board, 0), board.characterObj.transform.position);
			Assert.Contains(" ~\n ", board.durationLabel.text);
			Assert.Equal("edge_gui_effect_title_animation", board.titleAnimation.clipName);
			// The touch blocker is on while the title plays and off after 2 s; reopening the same
			// day uses the idle clip without the blocker.
			Assert.True(board.preventTouchCollider.activeSelf);
			Run(2f);
			Assert.False(board.preventTouchCollider.activeSelf);

			Click(board.closeButton);
			board = OpenBoard();
			Assert.Equal("edge_gui_effect_title_animation_idle", board.titleAnimation.clipName);
			Assert.False(board.preventTouchCollider.activeSelf);
		}

		[Fact]
		public void FreeRollWalksToTheDiesTileAndShowsItsReward()
		{
			BootToHome();
			SugorokuPopup board = OpenBoard();
			SugorokuReceiveRewardPopup reward = Roll(board);
			// The die shows 3 and the piece stands on tile 3. Five more steps reach the goal,
			// since 3 + 5 = 8 wraps to tile 0.
			Assert.Equal("dice_3", board.diceNumberSprite.spriteName);
			Assert.Equal(Tile(board, 3), board.characterObj.transform.position);
			Assert.Equal("炎の剣 x 1を獲得！", reward.titleLabel.text);
			Assert.Equal("20[ff0000](+10)[-]/100", reward.avatarPointLabel.text);
			Assert.Equal("ゴールまであと5", reward.nextFreeLabel.text);
			Assert.Equal("もう一回無料！(残り1回)", reward.gemNeedLabel.text);
		}

		[Fact]
		public void PassingTheGoalStopsThereThenWalksOnAndPaidRollsCostTheirGems()
		{
			BootToHome();
			SugorokuPopup board = OpenBoard();
			// The first free roll lands on 3; the second stops on tile 7 and then offers a further
			// roll for 10 gems.
			Click(Roll(board).cancelButton);
			SugorokuReceiveRewardPopup reward = Roll(board);
			Assert.Equal(Tile(board, 7), board.characterObj.transform.position);
			Assert.Equal("ジェム10個でもう一回", reward.gemNeedLabel.text);
			Click(reward.cancelButton);

			// A paid roll goes through the consume popup, then the gear summon confirm popup
			// showing 10 gems.
			Click(board.playButton);
			var consume = WaitFor<SugorokuConsumeGemPopup>("SugorokuConsumeGemPopup");
			Assert.Equal("ジェム10個でもう一回遊びますか？", consume.contentLabel.text);
			Click(consume.onceMoreButton);
			var confirm = WaitFor<GearSummonPaidConfirmPopup>("GearSummonPaidConfirmPopup");
			Assert.Equal("10", confirm.gemLabel.text);
			Click(confirm.yesButton);

			reward = WaitFor<SugorokuReceiveRewardPopup>("SugorokuReceiveRewardPopup");
			// Rolling 2 from 7: the first step reaches tile 0, the goal, which shows the 1000 gold
			// prize with once more off. After cancel, the last step reaches tile 1 for 500 gold.
			Assert.Equal("dice_2", board.diceNumberSprite.spriteName);
			Assert.Equal(Tile(board, 0), board.characterObj.transform.position);
			Assert.Equal("ゴールド x 1000を獲得！", reward.titleLabel.text);
			Assert.False(reward.onceMoreButton.isEnabled);
			Assert.StartsWith("無料プレイまで", reward.nextFreeLabel.text);
			Click(reward.cancelButton);
			reward = WaitFor<SugorokuReceiveRewardPopup>("SugorokuReceiveRewardPopup");
			Assert.Equal(Tile(board, 1), board.characterObj.transform.position);
			Assert.Equal("ゴールド x 500を獲得！", reward.titleLabel.text);
			Assert.True(reward.onceMoreButton.isEnabled);
			Click(reward.cancelButton);
			Click(board.closeButton);
			// Gems drop from 50 to 40 and the free mark goes away.
			Assert.True(RunUntil(() => Home.gemLabel.text == "40"));
			Assert.False(Home.sugorokuFreeMark.activeSelf);
		}

		[Fact]
		public void OnceMoreWhileFreeRollsRemainCostsNoGems()
		{
			BootToHome();
			SugorokuPopup board = OpenBoard();
			// Once more while a free roll remains costs 0 gems, lands on 7 and leaves 50 gems; the
			// free count reads 0 afterwards.
			Click(Roll(board).onceMoreButton.gameObject);
			var confirm = WaitFor<GearSummonPaidConfirmPopup>("GearSummonPaidConfirmPopup");
			Assert.Equal("0", confirm.gemLabel.text);
			Click(confirm.yesButton);
			Click(WaitFor<SugorokuReceiveRewardPopup>("SugorokuReceiveRewardPopup").cancelButton);
			Assert.Equal(Tile(board, 7), board.characterObj.transform.position);
			Assert.Equal(50, UserData.Instance.Gems);
			Click(board.closeButton);
			Assert.True(RunUntil(() => Home.sugorokuFreeNumLabel.text == "0"));
			Assert.Equal("50", Home.gemLabel.text);
		}

		[Fact]
		public void NotFreeErrorClosesTheBoardAndOtherErrorsLeaveIt()
		{
			// Errors in the boot data make the Execute call fail with code 1001; the board then
			// closes and no reward shows.
			BootToHome(data => data["Errors"] = JObject.Parse("{\"api/Sugoroku/Execute\": {\"Code\": 1001, \"Message\": \"not free\"}}"));
			SugorokuPopup board = OpenBoard();
			Click(board.playButton);
			Assert.True(RunUntil(() => Visible<SugorokuPopup>("SugorokuPopup") == null));
			Assert.Null(Visible<SugorokuReceiveRewardPopup>("SugorokuReceiveRewardPopup"));
		}

		[Fact]
		public void IconShowsInsideTheCycleAndCountsWholeMinutesPlusTwoToTheFreeReset()
		{
			// Dates are on 1000 times the scale of now, so FromDate 1000000 matches now 1000, and
			// visibility holds from 1000 to 2000 inclusive. The reset is at now 4725, 3725 s after
			// 1000. That is 62 whole minutes plus 2, giving 01:04. With 59 s left it is 0 + 2 =
			// 00:02; at 60 s past it is -1 + 2 = 00:01; at 120 s past it is 0, shown as --.
			var cycle = new CycleModel { FromDate = 1000000, ToDate = 2000000, NextFreeResetDate = 1000000 + 3725000 };
			System.Func<long, SugorokuHomeIconViewModel> at = now => new SugorokuHomeIconViewModel(cycle, now);
			Assert.Equal(new[] { false, true, true, false }, new long[] { 999, 1000, 2000, 2001 }.Select(now => at(now).IsViewable));
			// A null cycle is not viewable and shows 0 free rolls.
			Assert.False(new SugorokuHomeIconViewModel(null, 1500).IsViewable);
			Assert.Equal("0", new SugorokuHomeIconViewModel(null, 1500).RemainFreeNumText);
			Assert.Equal(new[] { "01:04", "00:02", "00:01", "--" }, new long[] { 1000, 1000 + 3725 - 59, 1000 + 3725 + 60, 1000 + 3725 + 120 }.Select(now => at(now).NextFreeResetTimeText));
		}

		[Fact]
		public void TileRewardsShowTheirTileOrTheDeluxeRewardInEachCategory()
		{
			BootToHome();
			SugorokuPopup board = OpenBoard();
			// Tile 3 shows its own reward with gear card and avatar; the deluxe button shows the
			// gold prize with its description instead.
			Click(board.board.Find("3").gameObject);
			var content = WaitFor<SugorokuRewardContentPopup>("SugorokuRewardContentPopup");
			Assert.Equal(new[] { "このマスの報酬", "炎の剣 x 1", "対象アバター", "剣士" }, new[] { content.titleLabel.text, content.contentLabel.text, content.descTitleLabel.text, content.avatarNameLabel.text });
			Assert.True(content.gearCard.gameObject.activeSelf && content.avatarInfoObj.activeSelf && !content.descLabel.gameObject.activeSelf);
			Click(content.closeButton);
			Click(board.deluxeRewardButton);
			content = WaitFor<SugorokuRewardContentPopup>("SugorokuRewardContentPopup");
			Assert.Equal(new[] { "豪華報酬", "ゴールド x 1000", "The goal's prize." }, new[] { content.titleLabel.text, content.contentLabel.text, content.deluxeContentObj.GetComponentInChildren<UILabel>().text });
			Assert.True(content.goldSprite.gameObject.activeSelf && !content.normalContentObj.activeSelf);

			// Each category must show its own object, hide the gold sprite and show the normal
			// content. Evolution and ExchangeMaterial share one object, and the Avatar row uses id
			// 2.
			var shown = new Dictionary<DropCategory, GameObject> { { DropCategory.Gem, content.gemSprite.gameObject }, { DropCategory.FriendPoint, content.friendPointSprite.gameObject },
				{ DropCategory.Avatar, content.avatarTexture.gameObject }, { DropCategory.Evolution, content.evolutionMaterial.gameObject },
				{ DropCategory.ExchangeMaterial, content.evolutionMaterial.gameObject }, { DropCategory.GachaTicket, content.gachaTicketSprite.gameObject }, { DropCategory.Chest, content.chestSprite.gameObject } };
			var texts = new List<string>();
			foreach (var pair in shown)
			{
				content.Show(new RewardModel { EquipCategory = (int)pair.Key, EquipId = pair.Key == DropCategory.Avatar ? 2 : 1, EquipNum = 4 }, false);
				Assert.True(pair.Value.activeSelf && !content.goldSprite.gameObject.activeSelf && content.normalContentObj.activeSelf);
				texts.Add(content.contentLabel.text);
			}
			// The chest line carries no count, unlike the others.
			Assert.Equal(new[] { "ジェム x 4", "フレンドポイント x 4", "アーチャー x 4", "進化の石 x 4", "星のかけら x 4", "召喚チケット x 4", "謎の宝箱" }, texts);
		}

		[Fact]
		public void TicketsFillACellEachAndScrollACellAtATimeWithinTheirBounds()
		{
			BootToHome();
			Click(Home.ticketButton);
			var popup = WaitFor<GearSummonTicketNumPopup>(GearSummonTicketNumPopup.POPUP_NAME);
			// With four tickets, the window takes the over-three size and the view starts at x
			// -200 with only the right arrow shown.
			Assert.Equal(new[] { "3枚所持", "1枚所持", "2枚所持", "5枚所持" }, popup.Grid.GetComponentsInChildren<TicketCell>().Select(c => c.NumberOfTicket.text));
			Assert.Equal(popup.PopupWindowSizeForOverThreeItems, popup.BG.localScale);
			Assert.Equal(-200f, popup.ScrollView.transform.localPosition.x);
			Assert.False(popup.LeftButton.activeSelf);
			Assert.True(popup.RightButton.activeSelf);
			Click(popup.RightButton);
			Run(1f);
			// One step right moves the view by 200 to -400 and the clip range the other way to
			// 400. At that end the right arrow hides and ScrollRight does nothing, and the left
			// arrow brings the view back to -200.
			Assert.Equal(new[] { -400f, 400f }, new[] { popup.ScrollView.transform.localPosition.x, popup.ScrollView.GetComponent<UIPanel>().clipRange.x });
			Assert.True(popup.LeftButton.activeSelf);
			Assert.False(popup.RightButton.activeSelf);
			popup.ScrollRight();
			Run(1f);
			Assert.Equal(-400f, popup.ScrollView.transform.localPosition.x);
			Click(popup.LeftButton);
			Run(1f);
			Assert.Equal(-200f, popup.ScrollView.transform.localPosition.x);

			Click(popup.CloseButton.gameObject);
			// Loaded directly with two tickets, the view sits at -100 and uses the two-item
			// window.
			popup = GUIManager.Instance.LoadPopup<GearSummonTicketNumPopup, GearSummonTicketNumPopupLoader>(GearSummonTicketNumPopup.POPUP_NAME);
			popup.SetData(new List<GearSummonRemote.Ticket> { new GearSummonRemote.Ticket { TicketName = "A", FromTo = "" }, new GearSummonRemote.Ticket { TicketName = "B", FromTo = "" } });
			Assert.Equal(new[] { -100f, 100f }, new[] { popup.ScrollView.transform.localPosition.x, popup.ScrollView.GetComponent<UIPanel>().clipRange.x });
			Assert.Equal(popup.PopupWindowSizeForTwoItems, popup.BG.localScale);
		}

		[Fact]
		public void AvatarPointListPutsLockedFirstDropsAvatarsWithoutPointsAndShowsElevenOnOnePage()
		{
			BootToHome();
			Click(Home.avatarPointButton);
			var popup = WaitFor<GearSummonAvatarPointListPopup>(GearSummonAvatarPointListPopup.POPUP_NAME);
			AvatarPointList list = popup.avatarPointList;
			AvatarItems[] items = list.Page.GetComponentsInChildren<AvatarItems>();
			// Avatars 2 to 11 are locked and come first, with avatar 1 last; eleven fit on one
			// page, so the right arrow stays on page 0.
			Assert.Equal(Enumerable.Range(2, 10).Concat(new[] { 1 }), items.Select(i => i.entry.getNumber("AvatarId")));
			Assert.Equal(Enumerable.Repeat(true, 10).Concat(new[] { false }), items.Select(i => i.isLock));
			Assert.Equal(new Vector3(220f, 250f, -10f), items[10].transform.localPosition);
			Assert.Equal(1, list.pageCount);
			Click(list.rightArrow);
			Assert.Equal(0, list.pagingPoint.currentPage);

			// The first locked avatar's details show 0 of 20 points and the lock.
			Click(items[0].gameObject);
			var details = WaitFor<OtherAvatarDetailsPopup>("OtherAvatarDetailsPopup");
			Assert.Equal(new[] { "アーチャー", "0/20" }, new[] { details.nameLabel.text, details.pointLabel.text });
			Assert.True(details.lockObj.activeSelf);
			Click(details.closeButton);
			popup.OnClose();
			Assert.Null(Visible<GearSummonAvatarPointListPopup>(GearSummonAvatarPointListPopup.POPUP_NAME));
		}

		[Fact]
		public void AvatarPointListPagesByFifteen()
		{
			// Avatars 12 to 17 are added to a copy of master.json, cloned from avatar 1 when
			// missing, each with a gear series worth 10 points. The copy is written next to the
			// tests and named in MasterData.
			BootToHome(data => {
				string dir = System.AppDomain.CurrentDomain.BaseDirectory;
				JObject master = JObject.Parse(File.ReadAllText(Path.Combine(dir, "master.json")));
				for (int id = 12; id <= 17; id++)
				{
					master["tbl_avatar"][id.ToString()] = master["tbl_avatar"][id.ToString()] ?? master["tbl_avatar"]["1"].DeepClone();
					master["tbl_avatar"][id.ToString()]["AvatarId"] = id;
					master["tbl_gear_series"][id.ToString()] = new JObject { { "GearSeriesId", id }, { "AvatarId", id }, { "AvatarPoint", 10 } };
				}
				File.WriteAllText(Path.Combine(dir, "master-changed.json"), master.ToString());
				data["MasterData"] = "master-changed.json";
			});
			Click(Home.avatarPointButton);
			AvatarPointList list = WaitFor<GearSummonAvatarPointListPopup>(GearSummonAvatarPointListPopup.POPUP_NAME).avatarPointList;
			AvatarItems[] items = list.Page.GetComponentsInChildren<AvatarItems>();
			Assert.Equal(17, items.Length);
			Assert.Equal(2, list.pageCount);
			// Two right clicks still stop at page 1, the last page; after 2 s the page sits near x
			// -930, and items 15 and 16 share x 530.
			Click(list.rightArrow);
			Click(list.rightArrow);
			Run(2f);
			Assert.Equal(1, list.pagingPoint.currentPage);
			Assert.True(list.leftArrow.activeSelf && !list.rightArrow.activeSelf);
			Assert.InRange(list.Page.transform.localPosition.x, -930.2f, -929.8f);
			Assert.Equal(new[] { 530f, 530f }, items.Skip(15).Select(i => i.transform.localPosition.x));
			Click(list.leftArrow);
			Assert.Equal(0, list.pagingPoint.currentPage);
		}
	}
}
