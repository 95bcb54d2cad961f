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
		readonly string m_Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected PlayerLoop()
		{
			Directory.CreateDirectory(m_Folder);
			Environment.SetEnvironmentVariable("STUB_PERSISTENT_DATA_PATH", Path.Combine(m_Folder, "persistent"));
			Environment.SetEnvironmentVariable("STUB_TEMPORARY_CACHE_PATH", Path.Combine(m_Folder, "cache"));
			Engine.Reset();
			GameSetting.SubmissionInfo = null;
			Player.Scenes.Register();
		}

		/// <summary>Starts the server stand-in on the given data and points the resolver's host at it.</summary>
		protected void StartServer(string data)
		{
			string file = Path.Combine(m_Folder, "data.json");
			File.WriteAllText(file, data);
			Server = new StubServer.Server(file);
			Environment.SetEnvironmentVariable("STUB_HOSTS", "dev.build-server.example=127.0.0.1:" + Server.Start(0));
		}

		/// <summary>Runs frames of a fixed step until the condition holds; false after 10 s of real time.</summary>
		protected static bool RunUntil(Func<bool> condition)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.Elapsed.TotalSeconds > 10) return false;
				Engine.Step(1f / 30f);
			}
			return true;
		}

		public void Dispose()
		{
			Engine.Reset();
			if (Server != null) Server.Stop();
			Environment.SetEnvironmentVariable("STUB_HOSTS", null);
			Directory.Delete(m_Folder, true);
		}
	}
}
