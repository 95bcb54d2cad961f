// Stand-in for the CRI Mana movie player component (CriManaPlayer): nothing is decoded or shown; it keeps the
// movie's state, with a play clock that advances with Time.deltaTime while playing.
using UnityEngine;

public class CriManaPlayer : MonoBehaviour
{
	public string moviePath;
	public bool loop;
	/// <summary>What the device reads from the movie's header: frames per second × 1000, and the frame count.</summary>
	public uint framerate = 29970;
	public uint totalFrames;

	bool m_Playing;
	double m_Time;

	bool HasMovie { get { return !string.IsNullOrEmpty(moviePath) && framerate > 0; } }
	double Duration { get { return totalFrames * 1000.0 / framerate; } }

	public bool isPlaying { get { return m_Playing; } }

	public void Play()
	{
		m_Playing = HasMovie;
	}

	public void Stop()
	{
		m_Playing = false;
		m_Time = 0;
	}

	void Update()
	{
		if (!m_Playing)
			return;
		m_Time += Time.deltaTime;
		double duration = Duration;
		if (m_Time < duration)
			return;
		if (loop && duration > 0)
		{
			m_Time %= duration;
		}
		else
		{
			m_Time = duration;
			m_Playing = false;
		}
	}

	/// <summary>Play time in microseconds.</summary>
	public long GetTime() { return HasMovie ? (long)(m_Time * 1000000.0) : 0; }
	public uint GetFramerate() { return HasMovie ? framerate : 0; }
	public uint GetTotalFrames() { return HasMovie ? totalFrames : 0; }
}
