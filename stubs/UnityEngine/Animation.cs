// Stand-in for the engine's legacy Animation component. Clips are art and are not here: a prefab lists
// them in "states" (the Animator's state data: name, length, loop, events, active keys). The first clip
// plays when the component comes to work (enabled on an active object); the frame loop advances it
// after Update and sends the clip's events by name at their times.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public List<AnimatorState> states = new List<AnimatorState>();

		AnimatorState m_State;
		float m_Time;

		/// <summary>The playing clip's name (null when none plays).</summary>
		public string clipName { get { return m_State != null ? m_State.name : null; } }

		public bool Play() { return states.Count > 0 && Play(states[0].name); }

		public bool Play(string name)
		{
			m_State = states.FirstOrDefault(s => s.name == name);
			m_Time = 0f;
			return m_State != null;
		}

		internal override void OnLive() { Play(); }

		internal void Advance(float deltaTime)
		{
			AnimatorState state = m_State;
			if (state == null || state.length <= 0f) return;
			float from = m_Time, to = m_Time + deltaTime;
			m_Time = to;
			if (!state.loop && from >= state.length) return;
			float length = state.length;
			int last = state.loop ? (int)System.Math.Floor(to / length) : 0;
			for (int cycle = (int)System.Math.Floor(from / length); cycle <= last && state == m_State; cycle++)
			{
				foreach (AnimatorActiveKey key in state.active)
				{
					float t = cycle * length + key.time;
					if (t < from || t >= to) continue;
					Transform child = transform.Find(key.path);
					if (child != null) child.gameObject.SetActive(key.active);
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
