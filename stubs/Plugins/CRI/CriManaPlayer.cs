// Stand-in for the CRI Mana movie player component (CriManaPlayer): nothing is decoded or shown; it keeps the
// movie's state, with a play clock that advances with Time.deltaTime while it is enabled with a movie.
using UnityEngine;

public class CriManaPlayer : MonoBehaviour
{
	public string moviePath;
	public bool loop;
	/// <summary>What the device reads from the movie's header: frames per second × 1000, and the frame count.</summary>
	public uint framerate = 29970;
	public uint totalFrames;

	double m_Time;

	bool HasMovie { get { return !string.IsNullOrEmpty(moviePath) && framerate > 0; } }
	double Duration { get { return totalFrames * 1000.0 / framerate; } }

	void Update()
	{
		double duration = Duration;
		if (!HasMovie || (m_Time >= duration && !loop))
			return;
		m_Time += Time.deltaTime;
		if (m_Time >= duration)
			m_Time = loop && duration > 0 ? m_Time % duration : duration;
	}

	/// <summary>Play time in microseconds.</summary>
	public long GetTime() { return HasMovie ? (long)(m_Time * 1000000.0) : 0; }
	public uint GetFramerate() { return HasMovie ? framerate : 0; }
	public uint GetTotalFrames() { return HasMovie ? totalFrames : 0; }
}
