/*
 * Plays cues on two CriAtomSource components. Any cue name containing bgm goes to the bgm source,
 * and everything else goes to the sfx source. bgmBuff holds the bgm cue now playing so that a
 * repeat request is ignored, and Stop clears it. Pause and Resume act on the bgm source only.
 */
using System;
using UnityEngine;

public class CriAtomManager : MonoBehaviour
{
    public CriAtomSource bgm;
    public CriAtomSource sfx;

    public bool dontDestroyOnLoad;

    private string bgmBuff = string.Empty;

    private void Awake()
    {
        if (dontDestroyOnLoad)
        {
            // Unity keeps the whole game object of this component across scene loads.
            UnityEngine.Object.DontDestroyOnLoad(this);
        }
    }

    public CriAtomExPlayback? Play(string cueSheet, string cueName)
    {
        //BGMは同じだったら再生しない
        if (cueName.Contains("bgm"))
        {
            // A request for the cue already held returns null and leaves the music playing.
            if (bgmBuff == cueName)
            {
                return null;
            }
            this.Stop();
            this.bgm.cueSheet = cueSheet;
            this.bgm.cueName = cueName;
            this.bgmBuff = cueName;

            return this.bgm.Play();
        }
        else
        {
            // The one sfx source is retargeted on every effect request.
            this.sfx.cueSheet = cueSheet;
            this.sfx.cueName = cueName;

            return this.sfx.Play();
        }
    }

    public void Pause()
    {
        this.bgm.Pause(true);
    }
    public void Resume()
    {
        this.bgm.Pause(false);
    }
    /// <summary>
    /// Stops the bgm and clears bgmBuff unless the source is already stopped. After that, the
    /// same bgm can start again.
    /// </summary>
    public void Stop()
    {
        if (bgm.status != CriAtomSource.Status.Stop)
        {
            this.bgm.Stop();
            this.bgmBuff = string.Empty;
        }
    }
}
