// Stand-in for the TouchScript plug-in's gestures: a gesture on an object reads the presses and drags
// that reach it; a FlickGesture ends (StateChanged, GestureState.Ended) when a press is released after
// a drag of at least MinDistance, with the drag's sum as ScreenFlickVector.
using System;
using UnityEngine;

namespace TouchScript.Events
{
	public class GestureStateChangeEventArgs : EventArgs
	{
		public TouchScript.Gestures.Gesture.GestureState State { get; private set; }

		public GestureStateChangeEventArgs(TouchScript.Gestures.Gesture.GestureState state)
		{
			State = state;
		}
	}
}

namespace TouchScript.Gestures
{
	public class Gesture : MonoBehaviour
	{
		public enum GestureState { Possible, Ended, Failed }

		public event EventHandler<TouchScript.Events.GestureStateChangeEventArgs> StateChanged;

		public GestureState State { get; private set; }

		protected void SetState(GestureState state)
		{
			State = state;
			if (StateChanged != null) StateChanged(this, new TouchScript.Events.GestureStateChangeEventArgs(state));
		}
	}

	public class FlickGesture : Gesture
	{
		public float MinDistance = 50f;
		public Vector2 ScreenFlickVector { get; private set; }
		Vector2 m_sum;

		void OnPress(bool pressed)
		{
			if (pressed) { m_sum = Vector2.zero; SetState(GestureState.Possible); return; }
			if (m_sum.magnitude < MinDistance) { SetState(GestureState.Failed); return; }
			ScreenFlickVector = m_sum;
			SetState(GestureState.Ended);
		}

		void OnDrag(Vector2 delta) { m_sum += delta; }
	}
}
