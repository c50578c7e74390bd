// The game's own NGUI tween (not stock NGUI): counts an int from `from` to `to` and shows it as the text of the UILabel on its object.
using UnityEngine;

public class TweenLabelCounter : UITweener
{
    public int from = 0;
    public int to = 0;

    private int m_nValue = 0;

    public int Value
    {
        get { return m_nValue; }
        set
        {
            m_nValue = value;
            UILabel pLabel = GetComponent<UILabel>();
            if (pLabel != null) pLabel.text = m_nValue.ToString();
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Value = Mathf.RoundToInt(Mathf.Lerp(from, to, factor));
    }
}
