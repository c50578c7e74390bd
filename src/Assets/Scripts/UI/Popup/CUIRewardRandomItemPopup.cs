/*
 * Runs the popup that offers a random item in return for watching a reward ad. Showing it replays
 * the scale tween, loads three texts, and shows the main panel with the receipt popup hidden. Open
 * starts a reward ad only when connected; after success a coroutine waits for the ad to close,
 * marks the selected reward stage's random item as received, saves, and swaps the main panel for
 * the receipt popup. Skip goes to the stage start popup in the lobby scene and leaves the popup
 * state elsewhere.
 */
using UnityEngine;
using System.Collections;

public sealed class CUIRewardRandomItemPopup : CUIBase
{
    [SerializeField]
    public GameObject m_pMainObject;
    [SerializeField]
    public CUIReceiptItemPopup m_pReceiptItemPopup;
    [SerializeField]
    public UIButton m_btnOpen;
    [SerializeField]
    public UIButton m_btnSkip;
    [SerializeField]
    public UILabel m_labelDescription;
    [SerializeField]
    public UILabel m_labelBtnOpen;
    [SerializeField]
    public UILabel m_labelBtnSkip;
    [SerializeField]
    public TweenScale m_MainTweenScale;

    [SerializeField]
    public E_RandomItemOpenState m_eItemOpenStateType;

    //===============================================================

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

    //===============================================================

    public void Initialize()
    {
        Debug.Log("Initialize()");

        InitializeText();

        // PlayForward starts the tween and ResetToBeginning returns it to its start, so each
        // showing replays the scale-in from the beginning.
        m_MainTweenScale.PlayForward();
        m_MainTweenScale.ResetToBeginning();

        // Each showing starts closed until a reward ad succeeds.
        m_eItemOpenStateType = E_RandomItemOpenState.eRandomItemClose;

        ActiveMainObject(true);
        ActiveReceiptItemPopup(false);
    }


    private void InitializeText()
    {
        m_labelDescription.text = string.Empty;
        m_labelBtnOpen.text = string.Empty;
        m_labelBtnSkip.text = string.Empty;

        m_labelDescription.text = CDataScriptManager.Get.GetText(1004);
        m_labelBtnOpen.text = CDataScriptManager.Get.GetText(1005);
        m_labelBtnSkip.text = CDataScriptManager.Get.GetText(1006);
    }

    public void ActiveMainObject(bool bCheck)
    {
        NGUITools.SetActive(m_pMainObject, bCheck);
    }

    public void ActiveReceiptItemPopup(bool bCheck)
    {
        NGUITools.SetActive(m_pReceiptItemPopup.gameObject, bCheck);

        // The receipt popup fills its contents only when it is being shown.
        if (bCheck)
        {
            m_pReceiptItemPopup.SetReceiptItemPopupInfo();
        }
    }

    //===============================================================

    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);
        if (visible)
        {
            Initialize();
        }
    }

    //===============================================================

    public void SetResultAdmobRandomItemReward()
    {
        Debug.Log("SetResultAdmobRandomItemReward()");
        StartCoroutine(StartResultAdmobRandomItemReward());
    }

    IEnumerator StartResultAdmobRandomItemReward()
    {
        Debug.Log("1 - StartResultAdmobRandomItemReward()");
        // Waits frame by frame for the ad manager's close flag, then clears it so the next ad must
        // close again.
        while (!CAdmobManager.Get.isRewardADShowClose)
            yield return null;

        Debug.Log("2 - StartResultAdmobRandomItemReward()");
        CAdmobManager.Get.isRewardADShowClose = false;
        Debug.Log("CSceneManager.Get.CurrentScene.SceneType : " + CSceneManager.Get.CurrentScene.SceneType);

        m_eItemOpenStateType = E_RandomItemOpenState.eRandomItemOpen;

        // The reward is saved before the receipt popup is shown.
        SavePlayerInfo();

        ActiveMainObject(false);
        ActiveReceiptItemPopup(true);

        // The reachability recheck can only lower a set NetworkConnect flag, never raise a cleared
        // one.
        if (CGameDataManager.Get.NetworkConnect)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                CGameDataManager.Get.NetworkConnect = false;
            }
            else
            {
                CGameDataManager.Get.NetworkConnect = true;
            }
        }

        yield return null;
    }


    public void FaileAdmobReward()
    {
        Debug.Log("FaileAdmobReward()");
        Debug.Log("CSceneManager.Get.CurrentScene.SceneType : " + CSceneManager.Get.CurrentScene.SceneType);

        m_eItemOpenStateType = E_RandomItemOpenState.eRandomItemClose;
    }

    //===============================================================

    public void SavePlayerInfo()
    {
        // Marks the random reward as taken for the stage in SelectRewardStage; a missing stage is
        // logged and the account is still saved.
        StageInfo stageInfo = CGameDataManager.Get.PlayerInfo.FindStage(CGameDataManager.Get.SelectRewardStage);
        if (stageInfo != null)
        {
            stageInfo.RandonRewardItemState = true;
        }
        else
        {
            Debug.LogError("m_stageInfo == null");
        }

        CGameDataManager.Get.SaveAccountData();
    }

    //===============================================================    

    public void OnClickClose()
    {
        Debug.Log("OnClickClose()");

        if (Input.touchCount > 1)
            return;

        //=================================================

        CStateManager.Get.OutState(E_PositionState.eNone);
    }

    public void OnClickOpen()
    {
        Debug.Log("OnClickOpen()");

        if (Input.touchCount > 1)
            return;

        //=================================================

        if(!CGameDataManager.Get.NetworkConnect)
        {
            return;
        }

        CAdmobManager.Get.RewardShow();
    }

    public void OnClickSkip()
    {
        Debug.Log("OnClickSkip()");

        if (Input.touchCount > 1)
            return;

        //=================================================
        if (CSceneManager.Get.CurrentScene.SceneType == E_SceneType.eLobby)
        {
            // In the lobby scene the stage start popup opens with the current position state
            // passed as InState's second argument; in other scenes the popup state is left.
            CStateManager.Get.InState(E_PositionState.eStageStartPopup, CStateManager.Get.m_pPositionState.m_eNowState, true);
        }
        else
        {
            CStateManager.Get.OutState(E_PositionState.eNone);
        }
    }

    //===============================================================
}
