// Stand-in for NGUI's UIButtonColor, UIButton and UIProgressBar (NGUI 3.x is not rebuilt): a button keeps its sprites and onClick list and swaps the UISprite on its object; a progress bar keeps its value.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
}

public class UIButton : UIButtonColor
{
    [SerializeField] private string m_strNormalSprite = "";
    public string hoverSprite = "";
    public string disabledSprite = "";
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public string normalSprite
    {
        get { return m_strNormalSprite; }
        set
        {
            m_strNormalSprite = value;
            SetSprite(value);
        }
    }

    private void SetSprite(string strSprite)
    {
        UISprite pSprite = GetComponent<UISprite>();
        if (pSprite != null && !string.IsNullOrEmpty(strSprite)) pSprite.spriteName = strSprite;
    }

    // NGUI's touch message: runs onClick when the button is usable
    protected virtual void OnClick()
    {
        if (isActiveAndEnabled) EventDelegate.Execute(onClick);
    }
}

public class UIProgressBar : UIWidgetContainer
{
    [SerializeField] private float m_fValue = 1f;

    public float value { get { return m_fValue; } set { m_fValue = Mathf.Clamp01(value); } }

    // NGUI redraws the foreground here; the stand-in draws nothing
    public void ForceUpdate()
    {
    }
}
