// Stand-in for NGUI's UITweener, TweenScale, TweenAlpha and TweenPosition (NGUI 3.x is not rebuilt): a linear tween over `duration` seconds of game time, run in Update; when it ends it disables itself and executes onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private bool m_bTweenStarted = false;
    private float m_fStartTime = 0f;
    private float m_fFactor = 0f;
    private float m_fDirection = 1f;


    #region Unity
    protected virtual void Start()
    {
        Update();
    }

    protected virtual void Update()
    {
        float fDelta = Time.deltaTime;
        if (!m_bTweenStarted)
        {
            fDelta = 0f;
            m_bTweenStarted = true;
            // Time.time sets the start and Time.deltaTime the step, so a Time.timeScale of 0 holds
            // the tween still; NGUI's tweens, by default (ignoreTimeScale), count unscaled real
            // time instead.
            m_fStartTime = Time.time + delay;
        }
        if (Time.time < m_fStartTime) return;

        m_fFactor += (duration == 0f) ? m_fDirection : m_fDirection * fDelta / duration;

        if (style == Style.Loop)
        {
            if (m_fFactor > 1f) m_fFactor -= Mathf.Floor(m_fFactor);
        }
        else if (style == Style.PingPong)
        {
            if (m_fFactor > 1f)
            {
                m_fFactor = 1f - (m_fFactor - Mathf.Floor(m_fFactor));
                m_fDirection = -m_fDirection;
            }
            else if (m_fFactor < 0f)
            {
                m_fFactor = -m_fFactor;
                m_fFactor -= Mathf.Floor(m_fFactor);
                m_fDirection = -m_fDirection;
            }
        }

        if (style == Style.Once && (duration == 0f || m_fFactor > 1f || m_fFactor < 0f))
        {
            m_fFactor = Mathf.Clamp01(m_fFactor);
            Sample(m_fFactor, true);
            enabled = false;

            // as NGUI: the list is swapped out while it runs, so that a callback may add to it
            List<EventDelegate> listFinished = onFinished;
            onFinished = new List<EventDelegate>();
            EventDelegate.Execute(listFinished);
            listFinished.AddRange(onFinished);
            onFinished = listFinished;
        }
        else Sample(m_fFactor, false);
    }
    #endregion

    #region Play
    public void Play(bool forward)
    {
        m_fDirection = forward ? 1f : -1f;
        if (!enabled)
        {
            enabled = true;
            m_bTweenStarted = false;
        }
        Update();
    }

    public void Play() { Play(true); }
    public void PlayForward() { Play(true); }

    public void ResetToBeginning()
    {
        m_bTweenStarted = false;
        m_fFactor = (m_fDirection < 0f) ? 1f : 0f;
        Sample(m_fFactor, false);
    }
    #endregion

    public void Sample(float factor, bool isFinished)
    {
        // The clamped factor goes to OnUpdate unchanged, so every tween here is linear; NGUI also
        // passes it through the tween's method and animationCurve, which this class lacks.
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localScale = from * (1f - factor) + to * factor;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.zero;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = from * (1f - factor) + to * factor;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // as NGUI: the widget or panel on this object, else the first one below it
        UIRect pRect = GetComponent<UIRect>();
        if (pRect == null) pRect = GetComponentInChildren<UIRect>();
        if (pRect != null) pRect.alpha = Mathf.Lerp(from, to, factor);
    }
}
