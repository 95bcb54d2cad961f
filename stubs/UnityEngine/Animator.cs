// Stand-in for the engine's Animator. Clips are art and are not here: a prefab lists the states
// ("states": name, length in seconds, loop, events). The first state plays; the frame loop advances
// it after Update and sends its events to the object as their times pass.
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
	public class AnimatorState
	{
		public string name;
		public float length;
		public bool loop;
		public List<AnimatorEvent> events = new List<AnimatorEvent>();
	}

	public class Animator : Behaviour
	{
		public List<AnimatorState> states = new List<AnimatorState>();

		AnimatorState m_State;
		float m_Time;

		/// <summary>Moves the state on: its events are sent as their times pass.</summary>
		internal void Advance(float deltaTime)
		{
			if (m_State == null && states.Count > 0) m_State = states[0];
			AnimatorState state = m_State;
			if (state == null || state.length <= 0f) return;
			float from = m_Time, to = m_Time + deltaTime;
			m_Time = to;
			int last = state.loop ? (int)Math.Floor(to / state.length) : 0;
			for (int cycle = (int)Math.Floor(from / state.length); cycle <= last; cycle++)
				foreach (AnimatorEvent e in state.events.ToList())
				{
					float t = cycle * state.length + e.time;
					if (t >= from && t < to) Messages.Send(gameObject, e.function, e.parameter);
				}
		}
	}
}
