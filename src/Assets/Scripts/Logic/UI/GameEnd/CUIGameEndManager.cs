/*
 * Quit-confirmation popup. Showing it shows the bottom banner, confirming hides both banners and
 * quits the application, and cancelling hides the bottom banner and leaves the current position
 * state.
 */
using UnityEngine;

public sealed class CUIGameEndManager : CUIBase
{
    //  게임 종료 버튼
    [SerializeField]
    private UIButton m_btnGameEnd;

    //  취소버튼
    [SerializeField]
    private UIButton m_btnCancel;    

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
    }

    public void Initialize()
    {
        Debug.Log("Initialize()");

        CAdmobManager.Get.BottomBannerShow();

        InitializeText();
    }

    private void InitializeText()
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

    public void OnClickEnd()
    {
        Debug.Log("OnClickEnd()");

        // Multi-touch presses are ignored, so a second finger does not trigger the quit.
        if (Input.touchCount > 1)
        {
            return;
        }

        CAdmobManager.Get.TopBannerHide();
        CAdmobManager.Get.BottomBannerHide();

        CProjectManager.Get.ApplicationQuit();
    }

    public void OnClickCancel()
    {
        Debug.Log("OnClickCancel()");

        if (Input.touchCount > 1)
        {
            return;
        }

        // Only the bottom banner is hidden here, matching the one Initialize showed.
        CAdmobManager.Get.BottomBannerHide();

        CStateManager.Get.OutState(E_PositionState.eNone);
    }
}
