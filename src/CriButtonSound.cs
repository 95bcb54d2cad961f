/*
 * Plays one chosen sound effect when a UI event matches the configured trigger. The hover, press
 * and click handlers return at once when effects are disabled in PersistantSetting. Otherwise they
 * call Play, which passes the enum name of se to CriSoundManager. Trigger.None matches no event.
 */
using UnityEngine;

public class CriButtonSound : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, None }

    public CriSoundManager.SFX se;

    public Trigger trigger;

    void OnHover(bool isOver)
    {
        if (!PersistantSetting.Instance.SEEnable)
        {
            return;
        }

        // isOver true fires an OnMouseOver trigger, and false fires an OnMouseOut trigger.
        if (isOver && trigger == Trigger.OnMouseOver ||
            !isOver && trigger == Trigger.OnMouseOut)
        {
            Play();
        }
    }

    void OnPress(bool isPressed)
    {
        if (!PersistantSetting.Instance.SEEnable)
        {
            return;
        }

        if (isPressed && trigger == Trigger.OnPress ||
            !isPressed && trigger == Trigger.OnRelease)
        {
            Play();
        }
    }

    void OnClick()
    {
        if (!PersistantSetting.Instance.SEEnable)
        {
            return;
        }

        if (trigger == Trigger.OnClick)
        {
            Play();
        }
    }

    /// <summary>
    /// Public Play skips the handlers' SEEnable check; CriSoundManager.Play checks it again.
    /// </summary>
    public void Play()
    {
        CriSoundManager.Instance.Play(se.ToString());
    }
}
