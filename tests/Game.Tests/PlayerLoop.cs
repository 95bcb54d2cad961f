using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Host;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>A fresh player for each test: its own data folder, the Player's scenes, the server stand-in.</summary>
	public abstract class PlayerLoop : IDisposable
	{
		protected StubServer.Server Server;
		// One folder for the whole run, emptied for each test: the game keeps paths it read once.
		static readonly string m_Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected PlayerLoop()
		{
			if (Directory.Exists(m_Folder)) Directory.Delete(m_Folder, true);
			Directory.CreateDirectory(m_Folder);
			Environment.SetEnvironmentVariable("STUB_PERSISTENT_DATA_PATH", Path.Combine(m_Folder, "persistent"));
			Environment.SetEnvironmentVariable("STUB_TEMPORARY_CACHE_PATH", Path.Combine(m_Folder, "cache"));
			Engine.Reset();
			GameSetting.SubmissionInfo = null;
			// A request the last test left waiting would keep its class "running" in a fresh player.
			((System.Collections.Generic.HashSet<Type>)typeof(RemoteWrapper).GetField("s_running", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
			PlayerStart.Scenes.Register();
		}

		/// <summary>Starts the server stand-in on the given data and points the game's hosts at it.</summary>
		protected void StartServer(string data)
		{
			string file = Path.Combine(m_Folder, "data.json");
			File.WriteAllText(file, data);
			StartServerWith(file);
		}

		/// <summary>The server stand-in on the data it ships.</summary>
		protected void StartServer()
		{
			StartServerWith(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
		}

		protected void StartServerWith(string file)
		{
			Server = new StubServer.Server(file);
			int port = Server.Start(0);
			Environment.SetEnvironmentVariable("STUB_HOSTS", "dev.build-server.example=127.0.0.1:" + port + ",cdn.example=127.0.0.1:" + port);
			System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:" + port);
		}

		/// <summary>Starts the game, with the shipped server data, and runs it to the home screen.</summary>
		protected void BootToHome()
		{
			StartServer();
			Engine.LoadScene("root");
			Xunit.Assert.True(RunUntil(() => Application.loadedLevelName == "home" && Sydaza.GUIManager.Instance.GetVisible(HomeGUI.GUI_NAME) != null));
			for (int i = 0; i < 3; i++) Engine.Step(1f / 30f);
		}

		/// <summary>Runs frames of a fixed step until the condition holds; false after 30 s of real time (a loaded machine boots slowly).</summary>
		protected static bool RunUntil(Func<bool> condition)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.Elapsed.TotalSeconds > 30) return false;
				Engine.Step(1f / 30f);
			}
			return true;
		}

		public void Dispose()
		{
			Engine.Reset();
			if (Server != null) Server.Stop();
			Environment.SetEnvironmentVariable("STUB_HOSTS", null);
		}
	}
}
