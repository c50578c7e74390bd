using UnityEngine;
using System.Collections;

// Base of every UI unit that CUIManager creates from the UI table.
public class CUIBase : MonoBehaviour
{
    [SerializeField]
    private bool m_bIsDontDestroy = false;   // kept by CUIManager.ClearUI and FadeIn

    private bool m_bVisible = false;
    protected bool m_bIgnoreFadeIn = false;

    public DUI Data { get; set; }
    public bool Visible { get { return m_bVisible; } }
    public bool IsDontDestroy { get { return m_bIsDontDestroy; } }

    /// <summary>
    /// Visible changes only through this call. FadeIn's direct SetActive(true) leaves Visible false
    /// until the fade has ended.
    /// </summary>
    public virtual void SetVisible(bool visible)
    {
        m_bVisible = visible;
        gameObject.SetActive(visible);
    }

    public void SetAlpha(float fAlpha)
    {
        UIRect pRect = GetComponent<UIRect>();
        if (pRect != null)
        {
            pRect.alpha = fAlpha;
        }
    }

    #region Fade
    public IEnumerator FadeIn(float fTime)
    {
        // A zero or negative time skips the fade, which also avoids dividing by zero below. The
        // ignore flag is used once and then cleared, so the next FadeIn fades again.
        if (m_bIgnoreFadeIn || fTime <= 0f)
        {
            m_bIgnoreFadeIn = false;
            SetAlpha(1f);
            SetVisible(true);
            yield break;
        }

        // shown at once and faded in; it ends in SetVisible(true) (the UI's Initialize) the frame after the fade,
        // so after what the caller does when its own wait of the fade time is over (CSceneInGame.ProcessStart: InitQuest)
        SetAlpha(0f);
        gameObject.SetActive(true);

        float fTick = 0f;
        while (fTick < fTime)
        {
            yield return null;
            fTick += Time.deltaTime;
            SetAlpha(Mathf.Clamp01(fTick / fTime));
        }
        yield return null;
        SetAlpha(1f);
        SetVisible(true);
    }

    public IEnumerator FadeOut(float fTime)
    {
        float fTick = 0f;
        // With fTime of zero or less this loop never runs, so the UI is hidden at once with alpha
        // 0.
        while (fTick < fTime)
        {
            SetAlpha(1f - Mathf.Clamp01(fTick / fTime));
            yield return null;
            fTick += Time.deltaTime;
        }
        SetAlpha(0f);
        SetVisible(false);
    }
    #endregion
}

// A loading screen: shown at once (no fade) and told the loading progress.
public class CUIBaseLoading : CUIBase
{
    public void IgnoreFadeIn()
    {
        // Read by the next FadeIn, which then shows this UI at full alpha without waiting.
        m_bIgnoreFadeIn = true;
        SetAlpha(1f);
    }

    public virtual void SetProgress(float fProgress)
    {
    }
}
