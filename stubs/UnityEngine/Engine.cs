// Stand-in for the game engine's player loop: lifecycle messages, the frame loop, coroutines,
// SendMessage and scene loading. The Player (and the tests) register scenes and drive Step().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Host
{
	public static class Engine
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static string s_PendingScene;
		static AsyncOperation s_PendingAsync;
		internal static bool MakingAsset;

		public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }
		public static string LoadedLevelName { get; private set; }

		/// <summary>Destroys every object and clears timers and scenes: a fresh player.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.Where(o => !o.m_IsAsset && o.transform.parent == null).ToList()) DestroyImmediate(go);
			s_Objects.RemoveAll(o => !o.m_IsAsset);
			s_DestroyQueue.Clear();
			s_Scenes.Clear();
			s_PendingScene = null;
			s_PendingAsync = null;
			LoadedLevelName = null;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reload();
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); }
		internal static IEnumerable<GameObject> AllObjects() { return s_Objects.Where(o => !o.m_IsAsset && !o.m_Destroyed).ToList(); }
		public static IEnumerable<GameObject> Roots() { return AllObjects().Where(o => o.transform.parent == null); }

		/// <summary>Sends Awake/OnEnable/OnDisable to the behaviours under go whose live state changed.</summary>
		internal static void Refresh(GameObject go)
		{
			if (go.m_IsAsset || go.m_Destroyed) return;
			bool active = go.activeInHierarchy;
			foreach (Component c in go.m_Components.ToList())
			{
				if (!active && c is Animator) ((Animator)c).Rewind();
				MonoBehaviour mb = c as MonoBehaviour;
				Behaviour b = c as Behaviour;
				if (mb == null && b != null)
				{
					bool on = active && b.m_Enabled;
					if (on && !b.m_WasLive) b.OnLive();
					b.m_WasLive = on;
				}
				if (mb == null || mb.m_Destroyed) continue;
				if (active && !mb.m_Awoken)
				{
					mb.m_Awoken = true;
					Messages.Call(mb, "Awake");
				}
				bool live = active && mb.m_Enabled && mb.m_Awoken && !mb.m_Destroyed;
				if (live == mb.m_Live) continue;
				mb.m_Live = live;
				if (!active) Coroutines.Stop(mb, r => true);
				Messages.Call(mb, live ? "OnEnable" : "OnDisable");
			}
			foreach (Transform child in go.transform.m_Children.ToList()) Refresh(child.gameObject);
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyImmediate(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = obj as Component;
				if (c == null) { obj.m_Destroyed = true; return; }
				if (c is MonoBehaviour) DestroyBehaviour((MonoBehaviour)c);
				c.m_Destroyed = true;
				c.gameObject.m_Components.Remove(c);
				return;
			}
			foreach (Transform child in go.transform.m_Children.ToList()) DestroyImmediate(child.gameObject);
			foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList()) DestroyBehaviour(mb);
			foreach (Component c in go.m_Components) c.m_Destroyed = true;
			if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
			go.m_Destroyed = true;
			s_Objects.Remove(go);
		}

		static void DestroyBehaviour(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			Coroutines.Stop(mb, r => true);
			if (mb.m_Live) { mb.m_Live = false; Messages.Call(mb, "OnDisable"); }
			if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
			mb.m_Destroyed = true;
		}

		internal static void LoadLevel(string name) { s_PendingScene = name; }
		internal static AsyncOperation LoadLevelAsync(string name)
		{
			s_PendingAsync = new AsyncOperation(name);
			return s_PendingAsync;
		}

		/// <summary>Loads a scene now: every object not kept with DontDestroyOnLoad goes, the scene's objects come.</summary>
		public static void LoadScene(string name)
		{
			Action build;
			if (!s_Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in Roots().Where(o => !o.m_KeepOnLoad).ToList()) DestroyImmediate(go);
			LoadedLevelName = name;
			build();
		}

		/// <summary>One frame: Start, Update, coroutines, LateUpdate, destruction, end of frame, scene loads.</summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour mb in live.Where(b => !b.m_Started))
			{
				if (!mb.m_Live) continue;
				mb.m_Started = true;
				IEnumerator routine = Messages.Call(mb, "Start") as IEnumerator;
				if (routine != null) Coroutines.Start(mb, routine, null);
			}
			foreach (MonoBehaviour mb in LiveBehaviours().Where(b => b.m_Started)) if (mb.m_Live) Messages.Call(mb, "Update");
			Coroutines.Resume(false);
			// Progress jumps straight to 0.9 in the first Step after LoadLevelAsync, where the
			// engine's progress rises as the scene loads. When allowSceneActivation is true, the
			// scene then switches later in this same Step.
			if (s_PendingAsync != null && s_PendingAsync.m_Progress < 0.9f) s_PendingAsync.m_Progress = 0.9f;
			foreach (Animator animator in AllObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Animator>()).ToList())
				if (animator.enabled && animator.gameObject.activeInHierarchy) animator.Advance(deltaTime);
			foreach (Animation animation in AllObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Animation>()).ToList())
				if (animation.enabled && animation.gameObject.activeInHierarchy) animation.Advance(deltaTime);
			foreach (MonoBehaviour mb in LiveBehaviours().Where(b => b.m_Started)) if (mb.m_Live) Messages.Call(mb, "LateUpdate");
			foreach (GameObject go in AllObjects().Where(o => o.activeInHierarchy && o.GetComponents<Camera>().Any(c => c.enabled)))
				Messages.Send(go, "OnPreRender", null);
			foreach (var entry in s_DestroyQueue.Where(e => e.Value <= Time.time).ToList())
			{
				s_DestroyQueue.Remove(entry);
				DestroyImmediate(entry.Key);
			}
			Coroutines.Resume(true);
			if (s_PendingAsync != null && s_PendingAsync.allowSceneActivation && s_PendingAsync.m_Progress >= 0.9f)
			{
				AsyncOperation op = s_PendingAsync;
				s_PendingAsync = null;
				LoadScene(op.m_Scene);
				op.m_Progress = 1f;
				op.m_IsDone = true;
			}
			if (s_PendingScene != null)
			{
				string scene = s_PendingScene;
				s_PendingScene = null;
				LoadScene(scene);
			}
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			return AllObjects().SelectMany(o => o.m_Components.OfType<MonoBehaviour>()).Where(b => b.m_Live).ToList();
		}

		/// <summary>Sends OnApplicationQuit to every behaviour and saves PlayerPrefs, as the player does at exit.</summary>
		public static void Quit()
		{
			foreach (GameObject go in AllObjects()) Messages.Send(go, "OnApplicationQuit", null);
			PlayerPrefs.Save();
		}
	}

	/// <summary>Finds and calls the engine's named messages, private methods included.</summary>
	public static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		static MethodInfo Find(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (s_Cache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			s_Cache[key] = m;
			return m;
		}

		/// <summary>Calls a lifecycle message with no argument; exceptions are logged as the engine does.</summary>
		internal static object Call(MonoBehaviour target, string name) { return Invoke(target, name, null, false); }

		internal static object Invoke(Component target, string name, object value, bool throwMissing)
		{
			MethodInfo m = Find(target.GetType(), name);
			if (m == null) return null;
			ParameterInfo[] parameters = m.GetParameters();
			// An animation event's parameter arrives as text: it is read as the number the method takes.
			if (parameters.Length == 1 && value is string && parameters[0].ParameterType.IsPrimitive)
				value = Convert.ChangeType(value, parameters[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
			object[] args = parameters.Length == 0 ? new object[0] : new object[] { value };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		/// <summary>SendMessage: calls the method on every behaviour of an active object; false when none has it.</summary>
		public static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool received = false;
			foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList())
			{
				if (mb.m_Destroyed || Find(mb.GetType(), name) == null) continue;
				received = true;
				Invoke(mb, name, value, false);
			}
			return received;
		}
	}

	/// <summary>Runs coroutines: yield null, WaitForSeconds, WaitForEndOfFrame, WWW, AsyncOperation, Coroutine, nested IEnumerator.</summary>
	internal static class Coroutines
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { m_Owner = owner, m_Name = methodName };
			c.m_Stack.Push(routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.m_Done = true;
				return c;
			}
			s_Running.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in s_Running.Where(r => r.m_Owner == (object)owner && which(r)).ToList())
			{
				c.m_Done = true;
				s_Running.Remove(c);
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.m_ResumeAt;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			return c.m_StartFrame < Time.frameCount;
		}

		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in s_Running.ToList())
				if (!c.m_Done && Ready(c, endOfFrame)) Advance(c);
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				bool more;
				IEnumerator top = c.m_Stack.Peek();
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; c.m_Stack.Clear(); }
				if (c.m_Done) return;
				if (!more)
				{
					if (c.m_Stack.Count > 0) c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) { c.m_Done = true; s_Running.Remove(c); return; }
					continue;
				}
				object w = top.Current;
				if (w is IEnumerator) { c.m_Stack.Push((IEnumerator)w); continue; }
				c.m_Wait = w;
				c.m_StartFrame = Time.frameCount;
				if (w is WaitForSeconds) c.m_ResumeAt = Time.time + ((WaitForSeconds)w).m_Seconds;
				return;
			}
		}
	}

	/// <summary>Makes Instantiate's deep copy of an object tree, remapping references inside it.</summary>
	internal static class Cloner
	{
		internal static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject clone = CopyTree(source, map);
			clone.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
			{
				if (!(pair.Key is Component)) continue;
				if (pair.Key is Behaviour) ((Behaviour)pair.Value).m_Enabled = ((Behaviour)pair.Key).m_Enabled;
				CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
			}
			Engine.Refresh(clone);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, false);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_Components)
				if (!(c is Transform)) map[c] = go.AddComponentSilently(c.GetType());
			foreach (Transform child in source.transform.m_Children)
			{
				GameObject copy = CopyTree(child.gameObject, map);
				copy.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(copy.transform);
			}
			return go;
		}

		/// <summary>As the engine's serializer does, a new component's serialized lists and arrays start empty.</summary>
		internal static void InitSerializedFields(Component c)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || f.GetValue(c) != null) continue;
					if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) f.SetValue(to, Copy(f.GetValue(from), map, depth));
		}

		static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			Object obj = value as Object;
			if (!ReferenceEquals(obj, null)) { Object mapped; return map.TryGetValue(obj, out mapped) ? mapped : obj; }
			if (depth > 7) return value;
			Array arr = value as Array;
			if (arr != null)
			{
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Copy(arr.GetValue(i), map, depth + 1), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Copy(item, map, depth + 1));
				return copy;
			}
			// A value of a class not marked Serializable keeps the same reference in the clone
			// here, whereas the engine's Instantiate does not copy such a field and the clone
			// keeps its own initial value.
			if (!value.GetType().IsSerializable) return value;
			object result = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, result, value.GetType(), map, depth + 1);
			return result;
		}
	}
}

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal MonoBehaviour m_Owner;
		internal string m_Name;
		internal object m_Wait;
		internal float m_ResumeAt;
		internal int m_StartFrame;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal readonly string m_Scene;
		internal float m_Progress;
		internal bool m_IsDone;
		internal AsyncOperation(string scene) { m_Scene = scene; }
		public bool isDone { get { return m_IsDone; } }
		/// <summary>Stops at 0.9 while allowSceneActivation is false, as the engine does.</summary>
		public float progress { get { return m_Progress; } }
		public bool allowSceneActivation { get; set; } = true;
	}
}
