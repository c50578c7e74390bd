using UnityEngine;

public class CUILoading : CUIBaseLoading
{
    public Transform m_trLoadingImage;

    //  회전 값
    private float m_fRotateAngle;

    public bool m_CompleteLoading = true;

    // Use this for initialization
    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (m_trLoadingImage != null)
        {
            //  회전수치..
            m_fRotateAngle = Time.deltaTime * 200.0f;

            //  Z 축으로 회전        
            m_trLoadingImage.Rotate(new Vector3(0.0f, 0.0f, 1.0f), m_fRotateAngle);
        }
    }

    public void Initialize()
    {
        InitializeText();
    }

    private void InitializeText()
    {
    }

    /// <summary>
    /// SetProgress에서 1이 넘어올 경우에만 SetVisible(false)를 수행하도록 한다
    /// 현재 1프레임이 때때로 누락되기도 하는데 그로 인한 부가적인 문제들이 많아서 완전히 완료했을 때 까진 보이도록 한다
    /// </summary>
    /// <param name="Visible"></param>
    public override void SetVisible(bool Visible)
    {
        base.SetVisible(Visible);

        if (Visible == true)
        {
            Initialize();
            m_CompleteLoading = false;
        }
        else
        {
            // 이 녀석을 넣어줘야 어둠상태가 남지 않음
            m_CompleteLoading = true;
            // Cancels every pending Invoke on this component when it is hidden.
            CancelInvoke();
        }
    }

    public override void SetProgress(float progress)
    {
        // Only progress of 1 or more hides the screen. Smaller values change nothing, so the
        // screen stays until loading is fully done.
        if (1.0f <= progress)
        {
            SetVisible(false);
        }
    }
}
