// Stand-in for the CRI ADX2 sound middleware's Unity API (CriAtom, CriAtomSource, CriAtomExPlayback,
// CriAtomEx). A device that plays nothing: it keeps the cue sheets that were added, which cue each
// source plays, the playbacks by id with their status, and logs each cue that starts.
using System.Collections.Generic;
using UnityEngine;

public static class CriAtom
{
	static readonly Dictionary<string, string> s_CueSheets = new Dictionary<string, string>();

	public static void AddCueSheet(string name, string acbFile, string awbFile)
	{
		s_CueSheets[name] = acbFile;
	}

	public static void RemoveCueSheet(string name)
	{
		s_CueSheets.Remove(name);
		CriAtomExPlayback.StopSheet(name);
	}

	internal static bool HasCueSheet(string name) { return name != null && s_CueSheets.ContainsKey(name); }
}

public static class CriAtomEx
{
	public enum ResumeMode { PausedPlayback }
}

public struct CriAtomExPlayback
{
	class State { public string sheet; public CriAtomSource.Status status; public bool paused; }
	static readonly Dictionary<uint, State> s_Playbacks = new Dictionary<uint, State>();
	static uint s_NextId;

	public uint id;

	internal static CriAtomExPlayback Start(string sheet, CriAtomSource.Status status)
	{
		var playback = new CriAtomExPlayback { id = ++s_NextId };
		s_Playbacks[playback.id] = new State { sheet = sheet, status = status };
		return playback;
	}

	internal static void StopSheet(string sheet)
	{
		foreach (State state in s_Playbacks.Values)
			if (state.sheet == sheet) state.status = CriAtomSource.Status.Stop;
	}

	State Get() { State state; return s_Playbacks.TryGetValue(id, out state) ? state : new State { status = CriAtomSource.Status.Stop }; }

	public CriAtomSource.Status status { get { return Get().status; } }
	public void Stop() { Get().status = CriAtomSource.Status.Stop; }
	public void Pause() { Get().paused = true; }
	public bool IsPaused() { return Get().paused; }
	public void Resume(CriAtomEx.ResumeMode mode) { Get().paused = false; }
}

public class CriAtomSource : MonoBehaviour
{
	public enum Status { Stop, Playing, Error }

	public string cueSheet;
	public string cueName;
	CriAtomExPlayback mPlayback = new CriAtomExPlayback();
	bool mPaused;

	public Status status { get { return mPaused ? Status.Playing : mPlayback.status; } }

	/// <summary>Plays cueName of cueSheet; a cue sheet that was not added gives an Error playback.</summary>
	public CriAtomExPlayback Play()
	{
		bool known = CriAtom.HasCueSheet(cueSheet);
		if (!known) Debug.LogError("[CRI] cue sheet " + cueSheet + " is not added");
		else Debug.Log("[CRI] " + name + " plays " + cueName + " (" + cueSheet + ")");
		mPaused = false;
		mPlayback = CriAtomExPlayback.Start(cueSheet, known ? Status.Playing : Status.Error);
		return mPlayback;
	}

	public void Stop()
	{
		mPlayback.Stop();
		mPaused = false;
	}

	public void Pause(bool sw)
	{
		mPaused = sw && mPlayback.status == Status.Playing;
		if (sw) mPlayback.Pause(); else mPlayback.Resume(CriAtomEx.ResumeMode.PausedPlayback);
	}
}
