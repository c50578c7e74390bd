/*
 * Shows the popup before a stage starts and offers a plain start or a start with an item.
 * Initialize shows the stage number and picks one of two button groups from the network flag, the
 * stage number and the tutorial check. Both play paths set m_eRandomItemState and the interstitial
 * ad flag on CAdmobManager, then call SetResultAdmobReward. That call copies the item choice into
 * InGameRewardItem, rechecks reachability, shows the loading UI and moves to the next scene.
 */
using UnityEngine;

public sealed class CUIStageStartPopup : CUIBase
{
    [SerializeField]
    public UIButton m_btnBack;
    [SerializeField]
    public UIButton m_btnPlay;
    [SerializeField]
    public UIButton m_btnPlayWithItem;
    [SerializeField]
    public GameObject m_keyImage;
    [SerializeField]
    public GameObject PlayBtnMng;
    [SerializeField]
    public GameObject PlayItemBtnMng;
    [SerializeField]
    public TweenScale m_MainTweenScale;
    [SerializeField]
    public UILabel m_labelStageNum;
    [SerializeField]
    public int m_stageNumber;
    [SerializeField]
    public bool m_checkInterstitialReward;

    /// <summary>
    /// The chosen play path; SetResultAdmobReward reads it and resets it to eNone, so a choice
    /// lasts for one start.
    /// </summary>
    public E_RandomItemOpenState m_eRandomItemState = E_RandomItemOpenState.eNone;

    public bool InterstitialReward
    {
        get { return m_checkInterstitialReward; }
        set { m_checkInterstitialReward = value; }
    }

    //===============================================================

    // Use this for initialization
    void Awake()
    {
        
    }

    // Use this for initialization
    void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {

    }

    //===============================================================

    public void Initialize()
    {
        Debug.Log("CUIStageStartPopup::Initialize()");

        InitializeText();

        m_MainTweenScale.PlayForward();
        m_MainTweenScale.ResetToBeginning();

        // The plain play group shows only when connected, the stage is above 10 and
        // CheckTutorialStage is false; every other case shows the item group and the key image.
        // Example: stage 11 online with the tutorial check false shows PlayBtnMng, while stage 10
        // never does.
        if (CGameDataManager.Get.NetworkConnect)
        {
            Debug.Log("CGameDataManager.Get.LastSelectStage : " + CGameDataManager.Get.LastSelectStage);

            if (CGameDataManager.Get.LastSelectStage > 10)
            {
                if (CTutorialManager.Get.CheckTutorialStage())
                {
                    ActiveBtnManager(false);
                    ActiveKeyImage(true);
                }
                else
                {
                    ActiveBtnManager(true);
                    ActiveKeyImage(false);
                }
            }
            else
            {
                ActiveBtnManager(false);
                ActiveKeyImage(true);
            }
        }
        else
        {
            ActiveBtnManager(false);
            ActiveKeyImage(true);
        }

        m_eRandomItemState = E_RandomItemOpenState.eNone;

        m_stageNumber = CGameDataManager.Get.LastSelectStage;
    }

    private void InitializeText()
    {
        m_labelStageNum.text = CGameDataManager.Get.LastSelectStage.ToString();
    }

    public void ActiveBtnManager(bool bCheck)
    {
        // Both groups are hidden first so exactly one ends up active: true shows PlayBtnMng, false
        // shows PlayItemBtnMng.
        NGUITools.SetActive(PlayBtnMng, false);
        NGUITools.SetActive(PlayItemBtnMng, false);

        if (bCheck)
        {
            NGUITools.SetActive(PlayBtnMng, true);
        }
        else
        {
            NGUITools.SetActive(PlayItemBtnMng, true);
        }
    }

    public void ActiveKeyImage(bool bCheck)
    {
        Debug.Log("bCheck : " + bCheck);

        NGUITools.SetActive(m_keyImage, bCheck);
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

    public void SetResultAdmobReward()
    {
        // For eNone, InGameRewardItem keeps its previous value.
        switch(m_eRandomItemState)
        {
            case E_RandomItemOpenState.eRandomItemOpen:
                CGameDataManager.Get.InGameRewardItem = true;
                break;
            case E_RandomItemOpenState.eRandomItemClose:
                CGameDataManager.Get.InGameRewardItem = false;
                break;
        }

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

        m_eRandomItemState = E_RandomItemOpenState.eNone;

        // The loading UI is created and UIResultManager removed before SetNextScene is called.
        CUIManager.Get.GenerateUIUnit("UILoading");
        CUIManager.Get.RemoveUI("UIResultManager");
        CUIManager.Get.SetNextScene();
    }

    public void FaileAdmobReward()
    {
        Debug.Log("FaileAdmobReward()");

        // After a failed ad the interstitial reward and item reward are cleared and the choice
        // reset, so a later start begins with no item.
        InterstitialReward = false;
        CGameDataManager.Get.InGameRewardItem = false;

        m_eRandomItemState = E_RandomItemOpenState.eNone;
    }

    //===============================================================

    public bool CheckInterstitialADState()
    {
        bool bReturn = false;

        // True when the stage's last digit is 2, 4, 7 or 9: stage 24 gives 4 and is true, stage 25
        // gives 5 and is false.
        int nValue = CGameDataManager.Get.LastSelectStage % 10;
        if (nValue == 2 || nValue == 4 || nValue == 7 || nValue == 9)
        {
            bReturn = true;
        }

        return bReturn;
    }

    //===============================================================

    public void OnClickBack()
    {
        Debug.Log("OnClickBack()");

        if (Input.touchCount > 1)
            return;

        CStateManager.Get.OutState(E_PositionState.eNone);
    }

    public void OnClickPlay()
    {
        Debug.Log("OnClickPlay()");

        if (Input.touchCount > 1)
            return;

        //=================================================
        if (CGameDataManager.Get.LastSelectStage <= CMapInfoManager.Get.StageFileCount)
        {
            // Nothing happens when the selected stage is beyond the stage file count; otherwise
            // the plain path is recorded.
            m_eRandomItemState = E_RandomItemOpenState.eRandomItemClose;
            // Below stage 21 an interstitial is flagged on every second play while connected: the
            // count goes from 0 to 1 with no ad, then to 2, which resets it to 0 and sets the
            // flag.
            if (CGameDataManager.Get.LastSelectStage < 21)
            {
                CGameDataManager.Get.StagePlayCount++;
                if (CGameDataManager.Get.StagePlayCount >= 2)
                {
                    CGameDataManager.Get.StagePlayCount = 0;
                    if (CGameDataManager.Get.NetworkConnect)
                    {
                        CAdmobManager.Get.m_checkShowInterstitialADState = true;
                    }
                    else
                    {
                        CAdmobManager.Get.m_checkShowInterstitialADState = false;
                    }
                    
                    SetResultAdmobReward();
                }
                else
                {
                    CAdmobManager.Get.m_checkShowInterstitialADState = false;
                    SetResultAdmobReward();
                }
            }
            else
            {
                // From stage 21 on, the interstitial flag is cleared whatever
                // CheckInterstitialADState returns.
                if (CheckInterstitialADState())
                {
                    CAdmobManager.Get.m_checkShowInterstitialADState = false;
                    SetResultAdmobReward();
                }
                else
                {
                    CAdmobManager.Get.m_checkShowInterstitialADState = false;
                    SetResultAdmobReward();
                }
            }
        }
    }

    public void OnClickPlayWithItem()
    {
        Debug.Log("OnClickPlayWithItem()");

        if (Input.touchCount > 1)
            return;

        //=================================================

        m_eRandomItemState = E_RandomItemOpenState.eRandomItemOpen;

        // The item path flags an interstitial on every start while connected and does not check
        // the stage against the stage file count.
        if (CGameDataManager.Get.NetworkConnect)
        {
            CAdmobManager.Get.m_checkShowInterstitialADState = true;
        }
        else
        {
            CAdmobManager.Get.m_checkShowInterstitialADState = false;
        }

        SetResultAdmobReward();
    }

    //===============================================================
}
