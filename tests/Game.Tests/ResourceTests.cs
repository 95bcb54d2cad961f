/*
 * Exercises resource downloading end to end. Most tests boot the game against the stub server,
 * then check what ExtraResourcesLoader fetched, cached and can load back. They count the requests
 * the server recorded to tell a fresh download from a cache hit. Later tests delete cached files,
 * stop the server or cut answers short to force new downloads and errors. The last tests read
 * master data rows and round-trip a package meta CSV line.
 */
using System.IO;
using System.Linq;
using Sydaza;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class ResourceTests : PlayerLoop
	{
		/// <summary>
		/// Counts recorded request paths ending with the given name. The request list is locked for
		/// the whole count so the enumeration runs while the list is held under that lock.
		/// </summary>
		static int Downloads(StubServer.Server server, string name)
		{
			lock (server.Requests) return server.Requests.Count(r => r.EndsWith(name));
		}

		/// <summary>
		/// Starts a download with argument 1 and steps the loop until the callback stores a result.
		/// -1 means no answer yet, so any code of zero or more ends the wait. If no code arrives,
		/// the asserted RunUntil fails the test.
		/// </summary>
		static int RunDownload()
		{
			int error = -1;
			ExtraResourcesLoader.DownloadResources(1, result => error = result);
			Assert.True(RunUntil(() => error >= 0));
			return error;
		}

		[Fact]
		public void BootDownloadsTheResourcesAndLoadsThemFromTheCache()
		{
			// After boot, all four paths must already be available. The loads that follow read
			// them from the local cache.
			BootToHome();
			Assert.True(ExtraResourcesLoader.CheckAlreadyAvailable(new[] { "UI/Home/HomeBanner", "Texts/Notice", "Texts/Credits", "Texts/Terms" }, true));

			// Each accessor is tried once: a prefab instance, a raw stream, a bundle's main asset
			// and a file path on disk.
			GameObject banner = (GameObject)ExtraResourcesLoader.Load("UI/Home/HomeBanner");
			Assert.Equal("Welcome", banner.GetComponent<UILabel>().text);
			Assert.StartsWith("Made by the game team", new StreamReader(ExtraResourcesLoader.GetResourceStream("Texts/Credits")).ReadLine());
			Assert.StartsWith("Maintenance is planned", ((TextAsset)ExtraResourcesLoader.LoadBundle("Texts/Notice").mainAsset).text);
			Assert.True(File.Exists(ExtraResourcesLoader.GetResourceDirectPath("Texts/Terms")));
			Assert.NotNull(ExtraResourcesLoader.Load<GameObject>("UI/Home/HomeGUI"));

			bool deleted = false;
			// DeleteAllDownloadedResources is a coroutine. It must be started on the coroutine
			// manager and the loop stepped until its callback sets the flag, and only then is the
			// file checked as gone.
			CoroutineManager.instance.StartCoroutine(ExtraResourcesLoader.DeleteAllDownloadedResources(() => deleted = true));
			Assert.True(RunUntil(() => deleted));
			Assert.False(File.Exists(ExtraResourcesLoader.GetResourceDirectPath("Texts/Terms")));
		}

		[Fact]
		public void OnlyEntriesThatChangedOrWentMissingAreDownloadedAgain()
		{
			BootToHome();
			// Only the file name is kept, because Downloads matches request paths by suffix.
			string terms = Path.GetFileName(ExtraResourcesLoader.GetResourceDirectPath("Texts/Terms"));
			Assert.Equal(1, Downloads(Server, terms));
			Assert.Equal(1, Downloads(Server, "pack1.zip"));

			// A second run with nothing changed gives no error and a required size of 0. The terms
			// file is not requested again.
			Assert.Equal(ExtraResourcesLoader.ERROR_NONE, RunDownload());
			Assert.Equal(0, ExtraResourcesLoader.CurrentRequiredDownloadSize());
			Assert.Equal(1, Downloads(Server, terms));

			// Deleting one loose file and the pack archive marks exactly those two as missing. The
			// next run fetches each a second time, while the banner file, still on disk, stays at
			// one request.
			File.Delete(ExtraResourcesLoader.GetResourceDirectPath("Texts/Terms"));
			File.Delete(Path.Combine(Application.persistentDataPath, "pack1.zip"));
			Assert.Equal(ExtraResourcesLoader.ERROR_NONE, RunDownload());
			Assert.Equal(2, Downloads(Server, terms));
			Assert.Equal(2, Downloads(Server, "pack1.zip"));
			Assert.Equal(1, Downloads(Server, Path.GetFileName(ExtraResourcesLoader.GetResourceDirectPath("UI/Home/HomeBanner"))));
		}

		[Fact]
		public void WaitForAvailabilityDownloadsJustTheAssetsAsked()
		{
			BootToHome();
			string terms = ExtraResourcesLoader.GetResourceDirectPath("Texts/Terms");
			File.Delete(terms);
			// The background download is stopped first, so the only new fetch of the deleted file
			// comes from WaitForAvailability.
			ExtraResourcesLoader.StopDownloadResources();
			float progress = 0f;
			// The last progress value must reach 1 once the single asked asset is in. The pack
			// archive is not fetched again, so its count stays at 1.
			Assert.True(ExtraResourcesLoader.WaitForAvailability(new[] { "Texts/Terms" }, (status, p) => progress = p, true));
			Assert.True(RunUntil(() => !ExtraResourcesLoader.IsDownloading()));
			Assert.Equal(1f, progress);
			Assert.True(File.Exists(terms));
			Assert.Equal(2, Downloads(Server, Path.GetFileName(terms)));
			Assert.Equal(1, Downloads(Server, "pack1.zip"));
		}

		[Fact]
		public void FailedDownloadIsReportedAndOkTriesAgain()
		{
			// The stub is started with only this body. Boot is expected to stop at two visible
			// popups, and the message box text must contain 1.
			StartServer("{\"SubmissionStatus\": {\"HasError\": false}}");
			Engine.LoadScene("bootstrap");
			Assert.True(RunUntil(() => GUIManager.Instance != null && GUIManager.Instance.NumberOfVisiblePopups == 2));
			Engine.Step(1f / 30f);
			MessageBoxUI box = Object.FindObjectOfType<MessageBoxUI>();
			Assert.Contains("1", box.messageLabel.text);
			// The index request count before pressing OK is the baseline. OK must cause a further
			// request for files.bin while the game stays in the bootstrap scene.
			int indexRequests = Downloads(Server, "files.bin");

			box.okButton.SendMessage("OnClick");
			Assert.True(RunUntil(() => Downloads(Server, "files.bin") > indexRequests));
			Assert.Equal("bootstrap", Application.loadedLevelName);
		}

		[Fact]
		public void MasterDataRowsComeFromTheDownloadedTables()
		{
			BootToHome();
			// Row 1001 comes from the downloaded tables, joined to its rarity, its exactly one
			// passive skill and its special skill.
			GearData sword = Database.Instance.getGearData(1001);
			Assert.Equal("炎の剣", sword.Name);
			Assert.Equal(1.5f, sword.RarityData.RarityFactor);
			Assert.Equal("攻撃アップ", sword.PassiveSkills.Single().name);
			Assert.Equal(30, sword.SpecialSkill.spCost);
			Assert.Equal(150, sword.SpecialSkill.activeSkillValues[0]);
			// A second lookup returns the same object, so rows are cached. An unknown id returns
			// null.
			Assert.Same(sword, Database.Instance.getGearData(1001));
			Assert.Null(Database.Instance.getGearData(9999));

			DataEntry gem = Database.Instance.database.FindEntry("tbl_item", 13);
			Assert.Equal("ジェム", gem.getLocalizedText("Name"));
			// Missing columns read as 0 and as an empty string instead of failing.
			Assert.Equal(0, gem.getNumber("NoSuchColumn"));
			Assert.Equal("", gem.getText("NoSuchColumn"));
			Assert.Equal(new[] { 101 }, Database.Instance.database.FindEntry("tbl_avatar", 1).getNumbers("SlashSkills"));
			Assert.Equal(240, sword.MaxAttack[1]);
		}

		[Fact]
		public void LoadingTipShowsAStartupTipOnlyWhenEnabled()
		{
			BootToHome();
			LoadingTipController tips = LoadingViewController.Instance.tipController;
			// Show obeys isEnabled. When it is on, the tips object turns active with one of the
			// two startup tips. When it is off, the object stays inactive.
			tips.isEnabled = true;
			tips.Show();
			Assert.True(tips.gameObject.activeSelf);
			Assert.Contains(tips.tipLabel.text, new[] { "Swipe to dodge an attack.", "Gears grow stronger when you evolve them." });

			tips.isEnabled = false;
			tips.Show();
			Assert.False(tips.gameObject.activeSelf);
		}

		[Fact]
		public void FailedDownloadsAreReportedAsErrors()
		{
			BootToHome();
			// With downloading stopped and the server shut down, waiting on an asset reports
			// STATUS_ERROR through the callback's first argument.
			ExtraResourcesLoader.StopDownloadResources();
			Server.Stop();
			int status = -1;
			ExtraResourcesLoader.WaitForAvailability(new[] { "Texts/Terms" }, (s, p) => status = s, true);
			Assert.True(RunUntil(() => !ExtraResourcesLoader.IsDownloading()));
			Assert.Equal(ExtraResourcesLoader.STATUS_ERROR, status);

			// Every answer breaks off in the middle of the archive.
			var cut = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			// The listener reads each request's headers up to the blank line. It answers with a
			// chunked 200 whose first chunk announces 0x64 (100) bytes but sends only two, then
			// closes the connection. The thread is a background thread, and the catch ends its
			// loop quietly once the listener is stopped.
			cut.Start();
			new System.Threading.Thread(() => {
				try { while (true) using (var c = cut.AcceptTcpClient()) {
					var stream = c.GetStream();
					for (var reader = new StreamReader(stream); reader.ReadLine() != "";) { }
					byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n64\r\nPK");
					stream.Write(answer, 0, answer.Length);
				} } catch (System.Exception) { }
			}) { IsBackground = true }.Start();
			// A fresh stub server is started and all web requests go through the cutting listener
			// as their proxy. With the pack archive deleted, the download must end with
			// ERROR_DOWNLOADING_BUNDLE.
			StartServer();
			System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:" + ((System.Net.IPEndPoint)cut.LocalEndpoint).Port);
			File.Delete(Path.Combine(Application.persistentDataPath, "pack1.zip"));
			Assert.Equal(ExtraResourcesLoader.ERROR_DOWNLOADING_BUNDLE, RunDownload());
			cut.Stop();
		}

		[Fact]
		public void AMissingBundleLoadsAsNothing()
		{
			BootToHome();
			// With the pack archive gone, a packed asset loads as null. The batch Load still calls
			// back for each path: the loose banner loads, and the packed notice comes back null.
			File.Delete(Path.Combine(Application.persistentDataPath, "pack1.zip"));
			Assert.Null(ExtraResourcesLoader.Load("Texts/Notice"));
			var loaded = new System.Collections.Generic.Dictionary<string, Object>();
			ExtraResourcesLoader.Load(new[] { "UI/Home/HomeBanner", "Texts/Notice" }, (path, asset, last) => loaded[path] = asset);
			Assert.NotNull(loaded["UI/Home/HomeBanner"]);
			Assert.Null(loaded["Texts/Notice"]);
		}

		[Fact]
		public void MonsterRankAndPackageMetaLineReadBack()
		{
			BootToHome();
			Assert.Equal("E", Database.Instance.getMonsterData(1).RankName);
			// A meta with id, version and starting flag is written as a CSV line and parsed into
			// an empty instance. All three fields must come back equal.
			var meta = new Sydaza.ResourcesManagement.DataEntities.ContentPackageMeta("maps", "2.0") { IsStartingPack = true };
			var back = new Sydaza.ResourcesManagement.DataEntities.ContentPackageMeta();
			back.DeserializeCSV(meta.SerializeCSV());
			Assert.Equal(new object[] { "maps", "2.0", true }, new object[] { back.ResourceId, back.Version, back.IsStartingPack });
		}
	}
}
