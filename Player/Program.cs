// The start: plays the part of the engine's player executable. Loads the first scene, runs the frame
// loop at 30 frames a second, and reads the typed commands of README.md from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Host;

namespace PlayerStart
{
	public static class Program
	{
		/// <summary>
		/// Target length of one frame, about 0.0333 s; the first frame also uses it as its step,
		/// since no earlier frame exists to measure from.
		/// </summary>
		const float FrameTime = 1f / 30f;
		static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		/// <summary>
		/// Clock time of the last frame; zero means no frame has run yet.
		/// </summary>
		static double s_LastFrame;

		public static int Main(string[] args)
		{
			Console.OutputEncoding = new System.Text.UTF8Encoding(false);
			string scene = "root";
			// A later "--scene" wins over an earlier one, and a trailing "--scene" with no value
			// is ignored because the loop needs i + 1 inside args.
			for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--scene") scene = args[i + 1];
			// Scene builders must be registered before LoadScene can find the name.
			Scenes.Register();
			Engine.LoadScene(scene);

			var commands = new BlockingCollection<string>();
			// ReadLine blocks, so input is read on its own thread and the main loop keeps running
			// frames while nothing is typed. At end of input CompleteAdding marks the queue
			// finished. Being a background thread, it does not keep the process alive.
			new Thread(() => {
				string line;
				while ((line = Console.In.ReadLine()) != null) commands.Add(line);
				commands.CompleteAdding();
			}) { IsBackground = true }.Start();

			while (true)
			{
				string line;
				// Each pass runs one queued command if there is one, else a frame. IsCompleted is
				// only true once input has ended and the queue is empty, so every typed command
				// runs before the loop stops.
				if (commands.TryTake(out line)) { if (!Run(line.Trim())) break; }
				else if (commands.IsCompleted) break;
				else Frame();
			}
			Engine.Quit();
			return 0;
		}

		/// <summary>One frame, paced to real time.</summary>
		static void Frame()
		{
			double now = s_Clock.Elapsed.TotalSeconds;
			// Time left until a full FrameTime has passed since the last frame. Example: last
			// frame at 1.000 s, now 1.010 s, so it sleeps about 0.0233 s.
			double wait = s_LastFrame + FrameTime - now;
			if (wait > 0) { Thread.Sleep(TimeSpan.FromSeconds(wait)); now = s_Clock.Elapsed.TotalSeconds; }
			// The step is the real time elapsed, capped at 0.25 s, so a long pause between frames
			// gives a 0.25 s step rather than one huge jump.
			float step = s_LastFrame == 0 ? FrameTime : (float)Math.Min(now - s_LastFrame, 0.25);
			s_LastFrame = now;
			Engine.Step(step);
		}

		static bool Run(string line)
		{
			// Repeated spaces give no empty words, and a blank line is ignored without being
			// echoed.
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return true;
			Console.WriteLine("> " + line);
			try
			{
				switch (words[0])
				{
					case "wait":
						// Counts real seconds, and each Frame sleeps to keep pace, so "wait 1"
						// runs about 30 frames. The invariant culture makes "0.5" parse the same
						// in every locale.
						double until = s_Clock.Elapsed.TotalSeconds + double.Parse(words[1], CultureInfo.InvariantCulture);
						while (s_Clock.Elapsed.TotalSeconds < until) Frame();
						break;
					case "frames":
						// Zero or a negative count runs no frames.
						for (int i = int.Parse(words[1]); i > 0; i--) Frame();
						break;
					case "show":
						Show(words.Length > 1 ? words[1] : null);
						break;
					case "click":
						Touch(words[1], go => {
							go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
							go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
							go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
						});
						break;
					case "drag":
						// The delta is parsed before Touch, so a bad number is reported as a bad
						// command and nothing is delivered.
						var delta = new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
						Touch(words[1], go => {
							go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
							go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
							go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
						});
						break;
					case "key":
						// The key name is matched ignoring case, and one frame runs so the press
						// can be seen.
						Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
						Frame();
						break;
					case "quit":
						return false;
					default:
						Console.WriteLine("unknown command: " + words[0] + " (wait, frames, show, click, drag, key, quit)");
						break;
				}
			}
			catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
			{
				// A missing word (IndexOutOfRange), an unparsable number (Format) or an unknown
				// key name (Argument, from Enum.Parse) only prints this line; the loop goes on.
				Console.WriteLine("bad command: " + line);
			}
			return true;
		}

		/// <summary>The object at a "/"-separated path from a scene root.</summary>
		public static GameObject Find(string path)
		{
			// Slashes at either end are dropped. The first part picks the first scene root with
			// that name, for example "Root" in "Root/CriWareLogo".
			string[] parts = path.Trim('/').Split('/');
			GameObject root = Engine.Roots().FirstOrDefault(r => r.name == parts[0]);
			Transform t = root == null ? null : root.transform;
			// A part "Name[i]" takes the i-th (from 0) child of that name.
			foreach (string part in parts.Skip(1))
			{
				if (t == null) return null;
				// "Item[2]" takes the third child named "Item"; a part with no index takes the
				// first child of that name.
				var m = System.Text.RegularExpressions.Regex.Match(part, @"^(.*)\[(\d+)\]$");
				string name = m.Success ? m.Groups[1].Value : part;
				t = t.Cast<Transform>().Where(c => c.name == name).Skip(m.Success ? int.Parse(m.Groups[2].Value) : 0).FirstOrDefault();
			}
			return t == null ? null : t.gameObject;
		}

		/// <summary>
		/// Delivers input as the UI toolkit's camera does: only to an active object whose collider is
		/// enabled, on a layer that an active UICamera's camera draws and its eventReceiverMask admits
		/// (a TouchScript gesture's object on any layer).
		/// </summary>
		static void Touch(string path, Action<GameObject> deliver)
		{
			GameObject go = Find(path);
			if (go == null) { Console.WriteLine("no object " + path); return; }
			Collider collider = go.GetComponent<Collider>();
			if (!go.activeInHierarchy || collider == null || !collider.enabled) { Console.WriteLine(path + " cannot be touched (inactive or no enabled collider)"); return; }
			// The object's layer as a mask bit; layer 5 gives 32.
			int bit = 1 << go.layer;
			// A TouchScript gesture takes its touches itself, whatever the UI camera's layers.
			if (go.GetComponent<TouchScript.Gestures.Gesture>() == null
				&& !UnityEngine.Object.FindObjectsOfType<UICamera>().Any(c => (c.eventReceiverMask & bit) != 0 && (c.GetComponent<Camera>() == null || (c.GetComponent<Camera>().cullingMask & bit) != 0)))
			{
				Console.WriteLine(path + " cannot be touched (no UI camera takes its layer's input)");
				return;
			}
			deliver(go);
			// One frame runs after delivery, so the object's response is visible to the next
			// command.
			Frame();
		}

		static void Show(string path)
		{
			Console.WriteLine("scene " + Application.loadedLevelName);
			if (path != null)
			{
				GameObject go = Find(path);
				if (go == null) Console.WriteLine("no object " + path);
				else Show(go, 0);
				return;
			}
			foreach (GameObject root in Engine.Roots()) Show(root, 0);
		}

		static void Show(GameObject go, int depth)
		{
			// An inactive object is skipped together with its whole subtree.
			if (!go.activeInHierarchy) return;
			// Each depth level indents by two spaces.
			Console.WriteLine(new string(' ', depth * 2) + go.name + Describe(go));
			foreach (Transform child in go.transform) Show(child.gameObject, depth + 1);
		}

		/// <summary>
		/// Pairs of a property name to look for and the label printed for it.
		/// </summary>
		static readonly string[][] s_Displays = {
			new[] { "text", "label" }, new[] { "spriteName", "sprite" }, new[] { "mainTexture", "texture" },
			new[] { "isChecked", "checked" }, new[] { "isEnabled", "button enabled" }, new[] { "sliderValue", "slider" },
		};

		/// <summary>What the object's widgets display, read from their members by name.</summary>
		static string Describe(GameObject go)
		{
			string result = "";
			foreach (Component c in go.GetComponents<Component>())
				foreach (string[] display in s_Displays)
				{
					PropertyInfo p = c.GetType().GetProperty(display[0], BindingFlags.Instance | BindingFlags.Public);
					// Properties declared in the engine's own assembly are skipped, so only
					// component types from outside it are described.
					if (p == null || p.DeclaringType.Assembly == typeof(Component).Assembly) continue;
					object value = p.GetValue(c, null);
					if (value is UnityEngine.Object) value = ((UnityEngine.Object)value).name;
					// Strings are quoted and bools lowercased; for example isChecked true prints
					// as "checked true".
					result += "  " + display[1] + " " + (value is string ? "\"" + value + "\"" : value is bool ? value.ToString().ToLowerInvariant() : "" + value);
				}
			SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
			if (sprite != null) result += "  sprite \"" + (sprite.sprite != null ? sprite.sprite.name : "") + "\"";
			UnityEngine.UI.Text text = go.GetComponent<UnityEngine.UI.Text>();
			if (text != null) result += "  text \"" + text.text + "\"";
			Animator animator = go.GetComponent<Animator>();
			if (animator != null) result += "  animation \"" + animator.stateName + "\"  at " + go.transform.position;
			if (go.GetComponent<UIDraggablePanel>() != null) result += "  offset " + go.transform.localPosition;
			if (go.transform.parent != null && go.transform.parent.GetComponent<UIDraggablePanel>() != null)
				result += "  at " + go.transform.localPosition + "  scale " + go.transform.localScale.x.ToString("F2", CultureInfo.InvariantCulture);
			Animation animation = go.GetComponent<Animation>();
			if (animation != null) result += "  clip \"" + animation.clipName + "\"  at " + go.transform.position;
			return result;
		}
	}
}
