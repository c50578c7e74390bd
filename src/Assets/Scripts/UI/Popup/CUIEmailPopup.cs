/*
 * Runs a simple confirmation popup: making it visible restarts its scale-in tween from the first
 * frame, and the OK button, which ignores taps made with more than one finger, leaves the current
 * UI state through the state manager.
 */
using UnityEngine;

public sealed class CUIEmailPopup : CUIBase
{
    [SerializeField]
    TweenScale m_MainTweenScale;

    void Awake()
    {

    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void Initialize()
    {
        Debug.Log("Initialize()");

        InitializeText();

        m_MainTweenScale.PlayForward();
        m_MainTweenScale.ResetToBeginning();
    }

    void InitializeText()
    {
    }

    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);

        if (visible == true)
        {
            Initialize();
        }
    }

    public void OnClickBtnOK()
    {
        Debug.Log("OnClickBtnOK()");

        if (Input.touchCount > 1)
        {
            return;
        }

        CStateManager.Get.OutState(E_PositionState.eNone);
    }
}
