// Stand-in for NGUI's widgets (NGUI 3.x is not rebuilt): UIRect, UIWidget, UISprite, UILabel, UIPanel, UIAtlas and UIRoot keep their state; nothing is drawn.
using UnityEngine;

public class UIRect : MonoBehaviour
{
    private float m_fAlpha = 1f;

    public virtual float alpha { get { return m_fAlpha; } set { m_fAlpha = value; } }
}

public class UIWidget : UIRect
{
    [SerializeField] protected Color m_color = Color.white;
    [SerializeField] protected int m_nDepth = 0;
    [SerializeField] protected int m_nWidth = 100;
    [SerializeField] protected int m_nHeight = 100;

    public Color color { get { return m_color; } set { m_color = value; } }
    public override float alpha { get { return m_color.a; } set { m_color.a = value; } }
    public int depth { get { return m_nDepth; } set { m_nDepth = value; } }
    public int width { get { return m_nWidth; } set { m_nWidth = value; } }
    public int height { get { return m_nHeight; } set { m_nHeight = value; } }
}

public class UIBasicSprite : UIWidget
{
}

public class UISprite : UIBasicSprite
{
    [SerializeField] private UIAtlas m_atlas;
    [SerializeField] private string m_strSpriteName = "";

    public UIAtlas atlas { get { return m_atlas; } set { m_atlas = value; } }
    public string spriteName { get { return m_strSpriteName; } set { m_strSpriteName = value; } }
}

public class UILabel : UIWidget
{
    [SerializeField] private string m_strText = "";

    public string text { get { return m_strText; } set { m_strText = value; } }
}

public class UIAtlas : MonoBehaviour
{
}

public class UIPanel : UIRect
{
    [SerializeField] private Vector2 m_vClipOffset = Vector2.zero;

    public Vector2 clipOffset { get { return m_vClipOffset; } set { m_vClipOffset = value; } }
}

// the stand-in's screen is 720x1280: the root's height is fixed
public class UIRoot : MonoBehaviour
{
    public int manualHeight = 1280;

    /// <summary>
    /// activeHeight always returns manualHeight here, unlike NGUI, where UIRoot derives its height
    /// from the scaling style and, for a flexible root, from the screen height.
    /// </summary>
    public int activeHeight { get { return manualHeight; } }
}
