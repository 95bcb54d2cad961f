/*
 * Runs the startup scene against a local HTTP server that answers the build-status check, stepping
 * frames until the scene changes or the alert dialog appears. A clean status loads the bootstrap
 * scene after the logo and stores the checked build version. An error status, a malformed status
 * or a port with nothing listening shows the alert instead, keeps the root scene and leaves the
 * stored version empty. The alert's button sends the check again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
	public class AppStartTests : PlayerLoop
	{
		/// <summary>
		/// Doubled braces come out of string.Format as literal JSON braces, so only {0} is filled:
		/// Format(Status, "false") gives HasError false, and "{{host}}" comes out as "{host}".
		/// </summary>
		const string Status = "{{\"SubmissionStatus\": {{\"HasError\": {0}, \"EnableSubmission\": false, " +
			"\"ApServerDomainName\": \"http://{{host}}/\", \"MediaServerDomainName\": \"http://{{host}}/\"}}}}";

		/// <summary>
		/// Find gives null until the dialog exists, so the null check has to come before the active
		/// check.
		/// </summary>
		static bool AlertShows()
		{
			GameObject title = PlayerStart.Program.Find("Root/AlertDialog(Clone)/Title");
			return title != null && title.activeInHierarchy;
		}

		[Fact]
		public void CleanCheckLoadsBootstrapAfterTheLogo()
		{
			StartServer(string.Format(Status, "false"));
			Engine.LoadScene("root");

			Assert.True(RunUntil(() => Application.loadedLevelName == "bootstrap"));
			Assert.True(Time.time >= 1.7f, "bootstrap loaded before the logo had gone: " + Time.time);
			Assert.Equal("1.0.0", PlayerPrefs.GetString("ServiceConnectionResolve.CheckedBuildVersionkey"));
			Assert.Single(Server.Requests);
		}

		[Theory]
		[InlineData("{\"SubmissionStatus\": {\"HasError\": true}}")]
		[InlineData("{\"SubmissionStatus\": \"not an object\"}")]
		public void FailedCheckShowsTheAlertAndItsButtonChecksAgain(string data)
		{
			StartServer(data);
			// Stored beforehand so the test can see the failed check clear it.
			PlayerPrefs.SetString("ServiceConnectionResolve.CheckedBuildVersionkey", "1.0.0");
			Engine.LoadScene("root");

			Assert.True(RunUntil(() => AlertShows()));
			string[] texts = new[] { "Title", "Message", "Button/Label" }
				.Select(p => PlayerStart.Program.Find("Root/AlertDialog(Clone)/" + p).GetComponent<UILabel>().text).ToArray();
			Assert.Equal(new[] { "通信エラー", "インターネットに接続できませんでした。", "リトライ" }, texts);
			Assert.Equal("", PlayerPrefs.GetString("ServiceConnectionResolve.CheckedBuildVersionkey"));
			Assert.Equal("root", Application.loadedLevelName);

			PlayerStart.Program.Find("Root/AlertDialog(Clone)/Button").SendMessage("OnClick");
			Assert.True(RunUntil(() => Server.Requests.Count == 2 && AlertShows()));
		}

		[Fact]
		public void UnreachableServerShowsTheAlert()
		{
			// Port 0 lets the OS pick a free port, and stopping the listener leaves nothing on it,
			// so the mapped request fails to connect. The variable is set for the whole process
			// and stays set after this test.
			var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			probe.Start();
			int closedPort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			System.Environment.SetEnvironmentVariable("STUB_HOSTS", "dev.build-server.example=127.0.0.1:" + closedPort);
			Engine.LoadScene("root");

			Assert.True(RunUntil(() => AlertShows()));
			Assert.True(RunUntil(() => Time.time > 3f));
			Assert.Equal("root", Application.loadedLevelName);
		}
	}
}
