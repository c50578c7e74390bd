/*
 * Single shared message box. Awake registers the instance, OnDestroy clears it, and Get asks
 * CUIManager to generate the unit when none exists. SetText and SetText_NotOutState choose which
 * button set is visible, store the three callbacks and show the message. The OK and Cancel
 * handlers then optionally leave the current position state before calling their callback.
 */
using UnityEngine;

public sealed class CUISystemMessage : CUIBase
{
    public enum eState
    {
        None = 0,
        OK = 1,
        OKCancel = 2,
    }

    /// <summary>
    /// Set only by Awake and cleared in OnDestroy, so Get returns null unless generating the unit
    /// has created a live CUISystemMessage.
    /// </summary>
    private static CUISystemMessage instance = null;

    public static CUISystemMessage Get
    {
        get
        {
            if (instance == null)
            {
                CUIManager.Get.GenerateUIUnit("UISystemMessage", null);
            }
            return instance;
        }
    }

    public GameObject okCancelNode;

    public GameObject okNode;

    public UILabel messageLabel;

    System.Action okCallBack;

    System.Action cancelCallBack;
    System.Action hideCallBack;

    /// <summary>
    /// When true, OK and Cancel call OutState(eNone) before their callback. SetText sets it, and
    /// SetText_NotOutState clears it so the caller keeps control of the state.
    /// </summary>
    private bool m_bUserOutState = true;

    void Awake()
    {
        instance = this;

        InitializeText();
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
    }

    public void InitializeText()
    {
    }

    void OnDestroy()
    {
        instance = null;
    }

    // 유저가 종료한거 아니면.. OUT 되지 않음 (사용해야 함)
    public void SetText(eState state, string message, System.Action okCallBack = null, System.Action cancelCallBack = null, System.Action hideCallBack = null)
    {
        Debug.Log("SetText()::message : " + message);

        InitializeText();

        SetAlpha(1.0f);

        m_bUserOutState = true;

        // eState.None leaves both button nodes as they were from the previous message.
        if (state == eState.OK)
        {
            NGUITools.SetActive(okCancelNode, false);
            NGUITools.SetActive(okNode, true);
        }

        else if (state == eState.OKCancel)
        {
            NGUITools.SetActive(okCancelNode, true);
            NGUITools.SetActive(okNode, false);
        }

        // Callbacks are replaced on every call, so an omitted one clears what an earlier message
        // registered.
        this.okCallBack = okCallBack;
        this.cancelCallBack = cancelCallBack;
        this.hideCallBack = hideCallBack;
        messageLabel.text = message;
        SetVisible(true);
    }

    /// <summary>
    /// Same as SetText, except that it keeps the position state on button presses and does not
    /// reset the alpha.
    /// </summary>
    public void SetText_NotOutState(eState state, string message, System.Action okCallBack = null, System.Action cancelCallBack = null, System.Action hideCallBack = null)
    {
        InitializeText();
        m_bUserOutState = false;

        if (state == eState.OK)
        {
            NGUITools.SetActive(okCancelNode, false);
            NGUITools.SetActive(okNode, true);
        }

        else if (state == eState.OKCancel)
        {
            NGUITools.SetActive(okCancelNode, true);
            NGUITools.SetActive(okNode, false);
        }

        this.okCallBack = okCallBack;
        this.cancelCallBack = cancelCallBack;
        this.hideCallBack = hideCallBack;
        messageLabel.text = message;
        SetVisible(true);
    }

    public void OnOK()
    {
        Debug.Log("LorlariaUISystemMessage::OnOK()");

        if (Input.touchCount > 1)
        {
            return;
        }

        Debug.Log("okCallBack = " + okCallBack);

        if (okCallBack != null)
        {
            Debug.Log("okCallBack.ToString() = " + okCallBack.ToString());

            // The state is left before the callback runs, so a callback that enters a new state is
            // not undone by this OutState.
            if (m_bUserOutState == true)
            {
                CStateManager.Get.OutState(E_PositionState.eNone);
            }

            okCallBack();
        }
        else
        {
            if (m_bUserOutState == true)
            {
                CStateManager.Get.OutState(E_PositionState.eNone);
            }            
        }
    }

    public void OnCancel()
    {
        Debug.Log("LorlariaUISystemMessage::OnCancel()");

        if (Input.touchCount > 1)
        {
            return;
        }

        if (cancelCallBack != null)
        {
            if (m_bUserOutState == true)
            {
                CStateManager.Get.OutState(E_PositionState.eNone);
            }

            cancelCallBack();
        }
        else
        {
            if (m_bUserOutState == true)
            {
                CStateManager.Get.OutState(E_PositionState.eNone);
            }
        }
    }

    public void OnHide()
    {
        Debug.Log("LorlariaUISystemMessage::OnHide()");
        // Hides first and then runs hideCallBack, which is not cleared after use.
        SetVisible(false);

        if (hideCallBack != null)
        {
            hideCallBack();
        }
    }
}
