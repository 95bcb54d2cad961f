/*
 * Advances a float timer every frame, counting down toward zero after SetTimer or counting up
 * without limit after StartTimer. Frames are skipped while the pause counter is above zero. A
 * countdown that reaches zero clamps to zero, sends finishFunctionName to finishTarget and then
 * pauses itself.
 */
using UnityEngine;

public class TimerComponent : MonoBehaviour
{
    public delegate void OnTimerUpdated(float prevTimer, float timer);

    public OnTimerUpdated onTimerUpdated = null;
    public GameObject finishTarget = null;
    public string finishFunctionName = "OnCountDownFinish";
    bool isCountdown = true;
    public float timer;
    float maxTime;

    [HideInInspector] public bool canPause = true;

    /// <summary>
    /// Nested pause count: each Pause adds one, each Continue removes one, and the timer runs only
    /// at zero.
    /// </summary>
    private int pauseCnt = 0;

    public void AddTimer(float time)
    {
        timer += time;
        if (timer < 0f) timer = 0f;
    }

    public void StartTimer()
    {
        pauseCnt = 0;
        isCountdown = false;
    }

    public void ResetTimer() { timer = 0f; }

    public void SetTimer(float time)
    {
        pauseCnt = 0;
        isCountdown = true;
        timer = time;
        maxTime = time;
    }

    /// <summary>
    /// Also true when timer exceeds maxTime, for example after AddTimer or while counting up past
    /// it.
    /// </summary>
    public bool IsEnd() { return (timer > 0f && timer <= maxTime) ? false : true; }
    public float GetTimeRatio() { return Mathf.Clamp01(timer / maxTime); }
    public float GetTimeLeftPct() { return Mathf.Clamp((timer * 100f) / maxTime, 0f, 100f); }
    public float GetTimeElapsed() { return Mathf.Max(maxTime - timer, 0f); }
    public float GetTimeLeft() { return timer; }

    public void Pause() { Pause(true); }
    /// <summary>
    /// An unforced pause counts only when canPause is set or the timer is exactly zero.
    /// </summary>
    public void Pause(bool forced) { if (canPause || timer == 0f || forced) ++pauseCnt; }
    public void Continue() { if (pauseCnt > 0) --pauseCnt; }
    public void Zero() { pauseCnt = 0; }
    public bool IsPaused() { return pauseCnt > 0; }

    void Update()
    {
        if (pauseCnt > 0) return;

        float prevTime = timer;
        if (isCountdown)
        {
            if (timer > 0f)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                timer = 0f;
                if (finishTarget != null) finishTarget.SendMessage(finishFunctionName);
                Pause();
            }
        }
        else timer += Time.deltaTime;

        if (onTimerUpdated != null) onTimerUpdated(prevTime, timer);
    }
}
