using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sydaza;
using UnityEngine;
using UnityEngine.Host;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>A fresh player for each test: its own data folder, the Player's scenes, the server stand-in.</summary>
	public abstract class PlayerLoop : IDisposable
	{
		protected const float Step = 1f / 30f;
		protected const string Roots = "GameManagers/Sydaza.GUIManager/GUIRoots/";
		protected StubServer.Server Server;
		// One folder for the whole run, emptied for each test: the game keeps paths it read once.
		static readonly string s_Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected PlayerLoop()
		{
			if (Directory.Exists(s_Folder)) Directory.Delete(s_Folder, true);
			Directory.CreateDirectory(s_Folder);
			Environment.SetEnvironmentVariable("STUB_PERSISTENT_DATA_PATH", Path.Combine(s_Folder, "persistent"));
			Environment.SetEnvironmentVariable("STUB_TEMPORARY_CACHE_PATH", Path.Combine(s_Folder, "cache"));
			Engine.Reset();
			GameSetting.SubmissionInfo = null;
			// A request the last test left waiting would keep its class "running" in a fresh player.
			((System.Collections.Generic.HashSet<Type>)typeof(RemoteWrapper).GetField("s_running", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
			PlayerStart.Scenes.Register();
		}

		/// <summary>Starts the server stand-in on the given data and points the game's hosts at it.</summary>
		protected void StartServer(string data)
		{
			string file = Path.Combine(s_Folder, "data.json");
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

		/// <summary>The server stand-in on the data it ships, changed.</summary>
		protected void StartServer(Action<JObject> change)
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			JObject data = JObject.Parse(File.ReadAllText(Path.Combine(dir, "data.json")));
			change(data);
			// Beside the shipped data: the server serves media from the data file's folder.
			File.WriteAllText(Path.Combine(dir, "data-changed.json"), data.ToString());
			StartServerWith(Path.Combine(dir, "data-changed.json"));
		}

		/// <summary>Starts the game, with the shipped server data (changed, if asked), and runs it to the home screen.</summary>
		protected void BootToHome(Action<JObject> change = null)
		{
			if (change == null) StartServer();
			else StartServer(change);
			Engine.LoadScene("root");
			Xunit.Assert.True(RunUntil(() => Application.loadedLevelName == "home" && Home != null));
			Frames(3);
		}

		/// <summary>Taps the home screen's battle button and runs until the play scene has its BattleManager.</summary>
		protected static BattleManager EnterBattle()
		{
			Find(Roots + "HomeGUI/DepthTransform/RootTransform/BattleButton").SendMessage("OnClick");
			Xunit.Assert.True(RunUntil(() => Application.loadedLevelName == "play" && PlaySceneNode.BattleManager != null));
			return PlaySceneNode.BattleManager;
		}

		protected static HomeGUI Home { get { return (HomeGUI)GUIManager.Instance.GetVisible(HomeGUI.GUI_NAME); } }

		protected static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(Step); }

		protected static void Run(float seconds) { for (float t = 0; t < seconds; t += Step) Engine.Step(Step); }

		/// <summary>The object at the path, shown or not, else null.</summary>
		protected static GameObject Find(string path) { return PlayerStart.Program.Find(path); }

		/// <summary>The object at the path if it is shown, else null.</summary>
		protected static GameObject Shown(string path) { GameObject go = Find(path); return go != null && go.activeInHierarchy ? go : null; }

		protected static string Text(string path) { return Find(path).GetComponent<UILabel>().text; }

		/// <summary>A tap on the shown object, a frame after its behaviours started.</summary>
		protected static void Click(string path) { Click(Shown(path)); }

		/// <summary>A tap (press, release, click) and a frame; with settle, a frame first so that the object's behaviours have started.</summary>
		protected static void Click(GameObject go, bool settle = true)
		{
			if (settle) Engine.Step(Step);
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			Engine.Step(Step);
		}

		/// <summary>The message box on top, if one is shown.</summary>
		protected static MessageBoxUI Box() { return UnityEngine.Object.FindObjectsOfType<MessageBoxUI>().LastOrDefault(b => b.gameObject.activeInHierarchy); }

		protected static void Answer(bool ok) { Click(ok ? Box().okButton : Box().cancelButton); Engine.Step(Step); }

		/// <summary>The log lines written while the action runs.</summary>
		protected static string[] Log(Action action)
		{
			TextWriter console = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try { action(); }
			finally { Console.SetOut(console); }
			return log.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
		}

		/// <summary>The battle scene's effect of that name, if it is active.</summary>
		protected static GameObject Effect(string name)
		{
			Transform t = PlaySceneNode.BattleManager.sceneRoot.Find(name);
			return t != null && t.gameObject.activeSelf ? t.gameObject : null;
		}

		protected static string State(Character c) { return c.m_animator.stateName; }

		/// <summary>Runs frames of a fixed step until the condition holds; false after 30 s of real time (a loaded machine boots slowly).</summary>
		protected static bool RunUntil(Func<bool> condition)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.Elapsed.TotalSeconds > 30) return false;
				Engine.Step(Step);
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
