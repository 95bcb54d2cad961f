/*
 * Checks how the player's data reaches the game and how remote requests report their outcome. One
 * test boots and compares UserData and the home labels with the shipped data, and another makes
 * the user request fail and checks that the boot shows a message box and stays in the bootstrap
 * scene. Other tests send exchange requests directly to cover success, a server error, a refused
 * second request of the same type, and an unreadable answer, and check that ItemFactory builds the
 * right item type and name for each drop category.
 */
using System.Linq;
using Edge.Core.Item;
using Edge.Functions.Item;
using Newtonsoft.Json.Linq;
using Sydaza;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class PlayerDataTests : PlayerLoop
	{
		/// <summary>
		/// Turns the callback into a blocking call: it asserts that the request was accepted, runs
		/// frames until the callback sets a status, and returns the answer.
		/// </summary>
		static T Request<TSend, T>(DataRetrieveRemoteFeature<TSend, T> request, TSend send, out RemoteFeatureAnswerStatus status)
		{
			RemoteFeatureAnswerStatus result = null;
			T answer = default(T);
			Assert.True(RemoteWrapper.PerformRequest(request, send, (s, a) => { result = s; answer = a; }));
			Assert.True(RunUntil(() => result != null));
			status = result;
			return answer;
		}

		[Fact]
		public void BootLoadsThePlayerAndHomeShowsIt()
		{
			BootToHome();
			UserData user = UserData.Instance;
			Assert.Equal(1200, user.Gold);
			Assert.Equal("剣士", user.CurrentAvatar.Data.Name);
			// The slot index WEAPON_END holds the shield.
			Assert.Equal("木の盾", user.CurrentAvatar.m_arrayDeck[(int)BackpackItem.EquipSlotType.WEAPON_END].MainGear.Data.Name);
			Assert.Equal(6, user.CountExchangeItem(DropCategory.ExchangeMaterial, 1));
			Assert.Equal(3, user.CountExchangeItem(DropCategory.Item, 1));

			Assert.Equal(new[] { "剣士", "1200", "50" }, new[] { Home.avatarLabel.text, Home.goldLabel.text, Home.gemLabel.text });
		}

		[Fact]
		public void PlayerRequestErrorIsShownAndTheBootDoesNotGoHome()
		{
			StartServer(data => data["Errors"] = JObject.Parse("{\"api/User/Get\": {\"Code\": 1, \"Message\": \"maintenance\"}}"));
			Engine.LoadScene("root");

			// The message box shows error code 1, and 30 frames later the game is still in the
			// bootstrap scene.
			Assert.True(RunUntil(() => Object.FindObjectOfType<MessageBoxUI>() != null));
			Assert.Contains("1", Object.FindObjectOfType<MessageBoxUI>().messageLabel.text);
			Frames(30);
			Assert.Equal("bootstrap", Application.loadedLevelName);
		}

		[Fact]
		public void RequestsReportSuccessServerErrorsAndUnreadableAnswers()
		{
			BootToHome();
			RemoteFeatureAnswerStatus status;
			var list = Request(new ItemExchangeRemote.GetList.Request(), new ItemExchangeRemote.GetList.Send(), out status);
			Assert.True(status.success);
			Assert.Equal(3, list.ItemExchangeMaster.First().EventExchange.Single().ExchangeNum);

			// Two exchanges at once at 2 material each: 6 - 4 = 2 left, and the 3 allowed become 1
			// remaining.
			var send = new ItemExchangeRemote.ExecuteExchange.Send { ExchangeEventId = 1, ExchangeId = 1, ExchangeNum = 2 };
			var done = Request(new ItemExchangeRemote.ExecuteExchange.Request(), send, out status);
			Assert.True(status.success);
			Assert.Equal(2, done.UserExchangeMaterials.Single().ItemNum);
			Assert.Equal(1, done.ItemExchangeRemain.Single().RemainCount);
			Assert.Equal(DropCategory.Gem, done.Reward.ItemCategory);

			// Repeating the same request needs 4 material with 2 held and 1 remaining, so the
			// server refuses it.
			Request(new ItemExchangeRemote.ExecuteExchange.Request(), send, out status);
			Assert.False(status.success);
			Assert.Equal(RemoteFeaturesCodes.SERVER_ERROR, status.code);

			// A second request of the same type is refused while the first is pending; RunUntil
			// retries until it is accepted.
			Assert.True(RemoteWrapper.PerformRequest(new ItemExchangeRemote.GetList.Request(), null, (s, a) => { }));
			Assert.False(RemoteWrapper.PerformRequest(new ItemExchangeRemote.GetList.Request(), null, (s, a) => { }));
			bool listed = false;
			Assert.True(RunUntil(() => RemoteWrapper.PerformRequest(new ItemExchangeRemote.GetList.Request(), null, (s, a) => listed = true)));
			Assert.True(RunUntil(() => listed));

			// A GET to an entry that is not an API gives an answer that cannot be read as
			// UserInfo, so it fails as INVALID_ANSWER.
			var notAnApi = new DataRetrieveRemoteFeature<object, UserInfoRemote.UserInfo> { entryPoint = "Japanese.txt" };
			notAnApi.config.requestType = HttpRequest.RequestTypes.GET;
			Request(notAnApi, null, out status);
			Assert.False(status.success);
			Assert.Equal(RemoteFeaturesCodes.INVALID_ANSWER, status.code);
		}

		[Fact]
		public void ItemFactoryMakesEachCategoryFromItsMasterRow()
		{
			BootToHome();
			var expected = new[] {
				new { Category = DropCategory.Item, Id = 1, Type = typeof(ItemConsumption), Name = "回復薬" },
				new { Category = DropCategory.Gold, Id = 0, Type = typeof(ItemGold), Name = "ゴールド" },
				new { Category = DropCategory.Gem, Id = 0, Type = typeof(ItemGem), Name = "ジェム" },
				new { Category = DropCategory.FriendPoint, Id = 0, Type = typeof(ItemFriendPoint), Name = "フレンドポイント" },
				new { Category = DropCategory.Gear, Id = 1001, Type = typeof(ItemGear), Name = "炎の剣" },
				new { Category = DropCategory.Avatar, Id = 1, Type = typeof(ItemAvatar), Name = (string)null },
				new { Category = DropCategory.Chest, Id = 1, Type = typeof(ItemChest), Name = "Bronze Chest" },
				new { Category = DropCategory.Evolution, Id = 1, Type = typeof(ItemEvolutionMaterial), Name = "進化の石" },
				new { Category = DropCategory.GachaTicket, Id = 1, Type = typeof(ItemGachaTicket), Name = "召喚チケット" },
				new { Category = DropCategory.ExchangeMaterial, Id = 1, Type = typeof(ItemExchangeMaterial), Name = "星のかけら" },
			};
			// Each category yields its own item class, its master row's name, and its category;
			// the avatar item has a null name.
			foreach (var e in expected)
			{
				AbstractItemModel item = ItemFactory.GetItem(e.Category, e.Id);
				Assert.IsType(e.Type, item);
				Assert.Equal(e.Name, item.Name);
				Assert.Equal(e.Category, item.EquipCategory);
			}
			Assert.NotNull(ItemFactory.GetItem(DropCategory.Item, 1).ImageSpriteInfo.Asset);
			// An id with no master row yields null.
			Assert.Null(ItemFactory.GetItem(DropCategory.Item, 999));
		}
	}
}
