// Stand-in for the engine's Animator. Clips are art and are not here: a prefab lists the states
// ("states": name, length in seconds, loop, events, active keys, sprite keys, root motion, cycle offset parameter)
// and the transitions that parameters start. The frame loop advances it after Update.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
	[Serializable]
	public class AnimatorEvent
	{
		public float time;
		public string function;
		public string parameter;
	}

	[Serializable]
	public class AnimatorActiveKey
	{
		public float time;
		public string path;
		public bool active;
	}

	/// <summary>A sprite curve's key: at its time the child's SpriteRenderer shows the sprite.</summary>
	[Serializable]
	public class AnimatorSpriteKey
	{
		public float time;
		public string path;
		public Sprite sprite;
	}

	[Serializable]
	public class AnimatorState
	{
		public string name;
		public float length;
		public bool loop;
		public List<AnimatorEvent> events = new List<AnimatorEvent>();
		public List<AnimatorActiveKey> active = new List<AnimatorActiveKey>();
		public List<AnimatorSpriteKey> sprites = new List<AnimatorSpriteKey>();
		/// <summary>The displacement over the whole state.</summary>
		public Vector3 rootMotion;
		/// <summary>A float parameter: the state starts at that fraction of its cycle.</summary>
		public string cycleOffset;
	}

	[Serializable]
	public class AnimatorTransition
	{
		public string to;
		public string param;
		public float value;
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime;
		public float length;
		public int nameHash;
		public bool loop;
	}

	public class Animator : Behaviour
	{
		public List<AnimatorState> states = new List<AnimatorState>();
		public List<AnimatorTransition> transitions = new List<AnimatorTransition>();

		readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();
		AnimatorState m_State;
		string m_StateName;
		int m_Hash;
		float m_Time;
		float m_Speed = 1f;
		Vector3 m_DeltaPosition;

		public float speed { get { return m_Speed; } set { m_Speed = value; } }
		/// <summary>The root motion of the last advance.</summary>
		public Vector3 deltaPosition { get { return m_DeltaPosition; } }
		/// <summary>The playing state's name (null before any).</summary>
		public string stateName { get { Begin(); return m_StateName; } }

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = (int)2166136261;
				foreach (char c in name) hash = (hash ^ c) * 16777619;
				return hash;
			}
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			AnimatorState state = states.FirstOrDefault(s => StringToHash(s.name) == stateNameHash);
			m_State = state;
			m_StateName = state != null ? state.name : null;
			m_Hash = stateNameHash;
			float offset = 0f;
			if (!float.IsNegativeInfinity(normalizedTime)) offset = normalizedTime;
			else if (state != null && !string.IsNullOrEmpty(state.cycleOffset)) offset = GetFloat(state.cycleOffset);
			m_Time = state != null ? offset * state.length : 0f;
		}
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(int stateNameHash, float transitionDuration) { Play(stateNameHash); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }
		public void CrossFade(int stateNameHash, float transitionDuration, int layer, float normalizedTime) { Play(stateNameHash, layer, normalizedTime); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Begin();
			float length = m_State != null ? m_State.length : 0f;
			return new AnimatorStateInfo {
				nameHash = m_Hash, length = length, loop = m_State != null && m_State.loop,
				normalizedTime = length > 0 ? m_Time / length : (m_Hash != 0 ? 1f : 0f),
			};
		}
		/// <summary>Transitions are instant: there is never a next state.</summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

		public void SetFloat(string name, float value) { Set(name, value); }
		public float GetFloat(string name) { float v; return m_Params.TryGetValue(name, out v) ? v : 0f; }
		public void SetInteger(string name, int value) { Set(name, value); }
		public int GetInteger(string name) { return (int)GetFloat(name); }
		public void SetBool(string name, bool value) { Set(name, value ? 1f : 0f); }
		public void SetTrigger(string name) { Set(name, 1f); }

		void Set(string name, float value)
		{
			m_Params[name] = value;
			AnimatorTransition t = transitions.FirstOrDefault(x => x.param == name && x.value == value);
			if (t != null) Play(t.to);
		}

		/// <summary>Enabled again, it goes back to its default state.</summary>
		internal override void OnLive()
		{
			if (m_Hash != 0 && states.Count > 0) Play(states[0].name);
		}

		/// <summary>Deactivated, it forgets its state: enabled again, it starts from the default one.</summary>
		internal void Rewind() { m_Hash = 0; m_State = null; m_StateName = null; m_Time = 0f; }

		/// <summary>The first state plays when nothing has been played yet.</summary>
		void Begin()
		{
			if (m_Hash == 0 && states.Count > 0) Play(states[0].name);
		}

		/// <summary>Moves the state on: its events are sent and its keys applied as their times pass.</summary>
		internal void Advance(float deltaTime)
		{
			Begin();
			m_DeltaPosition = Vector3.zero;
			AnimatorState state = m_State;
			if (state == null) return;
			// Read back from the field, so that one step's end is exactly the next one's start.
			float from = m_Time;
			m_Time = m_Time + deltaTime * m_Speed;
			float to = m_Time;
			float length = state.length;
			if (length <= 0f) return;
			float moved = state.loop ? to - from : Mathf.Min(to, length) - Mathf.Min(from, length);
			m_DeltaPosition = state.rootMotion * (moved / length);
			int last = state.loop ? (int)Math.Floor(to / length) : 0;
			int first = state.loop ? (int)Math.Floor(from / length) : 0;
			for (int cycle = first; cycle <= last && state == m_State; cycle++)
			{
				foreach (AnimatorActiveKey key in state.active)
				{
					float t = cycle * length + key.time;
					if (t < from || t >= to) continue;
					Transform child = transform.Find(key.path);
					if (child != null) child.gameObject.SetActive(key.active);
				}
				foreach (AnimatorSpriteKey key in state.sprites)
				{
					float t = cycle * length + key.time;
					if (t < from || t >= to) continue;
					Transform child = transform.Find(key.path);
					SpriteRenderer renderer = child != null ? child.GetComponent<SpriteRenderer>() : null;
					if (renderer != null) renderer.sprite = key.sprite;
				}
				foreach (AnimatorEvent e in state.events.ToList())
				{
					float t = cycle * length + e.time;
					if (t < from || t >= to || state != m_State) continue;
					Messages.Send(gameObject, e.function, e.parameter);
				}
			}
		}
	}
}
