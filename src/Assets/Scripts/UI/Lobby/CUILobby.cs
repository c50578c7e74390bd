/*
 * Drives the lobby screen: each time it becomes visible it rebuilds one stage slot per stage file
 * under an NGUI table, scrolls the list panel to the row of the stage to resume, and shows the
 * player's gold and a timed ad reward button. Each frame, Update turns the panel's vertical clip
 * offset into a node index and keeps only slots within two nodes of it active. While the network
 * flag is set, Update also rechecks about every ten seconds whether the ad reward may be offered.
 * Scroll placement is computed from the baseline position and clip offset captured in Awake, so
 * Awake must run before any Initialize. A finished reward ad adds gold and saves through a
 * coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class CUILobby : CUIBase
{
    [SerializeField]
    private GameObject          m_objMoreGame;
    [SerializeField]
    private GameObject          m_objLobbyBanner1;
    [SerializeField]
    private GameObject          m_objLobbyBanner2;

    [SerializeField]
    private UIButton            m_btnGold;
    [SerializeField]
    private UIButton            m_btnMoveMarket;
    [SerializeField]
    private UIButton            m_btnOption;
    [SerializeField]
    private UIButton            m_btnGameMore;
    [SerializeField]
    private UIButton            m_btnQuit;
    [SerializeField]
    private UIButton            m_btnTimeLimitAds;

    [SerializeField]
    private UILabel             m_labelGold;
    [SerializeField]
    private UILabel             m_labelTimeLimitAds;

    [SerializeField]
    private UITable             m_listTable;
    [SerializeField]
    private UIPanel             m_listPanel;
    [SerializeField]
    private UIGrid              m_gridObject;

    [SerializeField]
    private List<CUILobbyStageSlot>     m_listStageSlot;

    /// <summary>
    /// Panel local position captured in Awake; every scroll placement starts from this baseline, so
    /// repeated placements do not add up.
    /// </summary>
    public Vector2              m_listPanelPosition; 
    /// <summary>
    /// Clip offset captured in Awake; it is shifted by the opposite amount to the position when
    /// scrolling.
    /// </summary>
    public Vector2              m_listPanelOffset; 

    // 스테이지 전체 수
    [SerializeField]
    private int                 m_stageCount;
    // 마지막으로 플레이한 스테이지
    [SerializeField]
    private int                 m_lastPlayStage;
    // 현재 위치 노드 인덱스
    [SerializeField]
    private int                 m_nowNodeIndex;
    // 이전 위치 노드 인덱스
    [SerializeField]
    private int                 m_beforeNodeIndex;

    /// <summary>
    /// Gold granted per finished reward ad, set to 500 in Initialize and shown as "+500" on the ad
    /// button.
    /// </summary>
    [SerializeField]
    private int                 m_adsTimeLimitRewardValue;

    /// <summary>
    /// Seconds accumulated toward the next ad availability check; it only advances while
    /// NetworkConnect is set.
    /// </summary>
    [SerializeField]
    private float               m_nowAdsRewardTime;
    [SerializeField]
    private float               m_maxAdsRewardTime;


    /// <summary>
    /// Set when the node index changes so the slot visibility pass runs once, not every frame.
    /// </summary>
    [SerializeField]
    private bool                m_checkIndexState;
    /// <summary>
    /// Set after slots are created; Update consumes it in a later frame to toggle the grid.
    /// </summary>
    [SerializeField]
    private bool                m_checkReposition;

    //===============================================================

    void Awake()
    {
        // The baseline must be read before any placement moves the panel;
        // InitStageSlotPanelPosition offsets from these values.
        m_listPanelPosition = m_listPanel.transform.localPosition;
        m_listPanelOffset = m_listPanel.clipOffset;

        NGUITools.SetActive(m_objMoreGame, true);
        NGUITools.SetActive(m_objLobbyBanner1, true);
        NGUITools.SetActive(m_objLobbyBanner2, false);
    }

    // Use this for initialization
    void Start ( )
    {
    }

    // Update is called once per frame
    void Update ()
    {
        if(m_checkReposition)
        {
            // The flag is cleared before the toggle so the grid is toggled only once per rebuild.
            m_checkReposition = false;
            Debug.Log("m_checkReposition : " + m_checkReposition);

            ActiveGrid();
        }

        UpdateNodeIndexState();

        if (CGameDataManager.Get.NetworkConnect)
        {
            UpdateAdsTimeReward();
        }
    }

    //===============================================================

    public void UpdateGoldTween()
    {
        m_labelGold.text = string.Format("{0} G", CGameDataManager.Get.PlayerInfo.Gold);
    }

    private void UpdateLabelCounterTween(TweenLabelCounter target, int value)
    {
        target.from = target.Value;
        target.to = value;
        target.ResetToBeginning();
        target.Play(true);
    }

    /// <summary>
    /// A negative clip offset y means the list is scrolled down; its size divided by the node
    /// height (four cell heights) gives the node index. Example: cell height 100 gives node height
    /// 400, so an offset of -950 yields 950 / 400 = 2.
    /// </summary>
    private void UpdateNodeIndexState()
    {
        int nValue = 0;

        if (m_listPanel.clipOffset.y<0)
        {
            nValue = (int)Mathf.Abs(m_listPanel.clipOffset.y);

            m_nowNodeIndex = nValue / GetNodePanelHeight();

            // Only a change of node triggers a slot refresh, which keeps SetActive calls off most
            // frames.
            if (m_nowNodeIndex != m_beforeNodeIndex)
            {
                m_beforeNodeIndex = m_nowNodeIndex;

                m_checkIndexState = true;
            }
        }
        else
        {
            // At or above the top the index drops to 0, but the before index and the refresh flag
            // are left as they were.
            m_nowNodeIndex = 0;
        }

        if (m_checkIndexState)
        {
            UpdateNodeSlotState();

            m_checkIndexState = false;
        }
    }

    /// <summary>
    /// Called each frame from Update while connected; the accumulator is compared to
    /// m_maxAdsRewardTime, which Initialize sets to 10.
    /// </summary>
    public void UpdateAdsTimeReward()
    {
        m_nowAdsRewardTime += Time.deltaTime;

        if (m_nowAdsRewardTime >= m_maxAdsRewardTime)
        {
            // Subtracting 10 rather than zeroing keeps the leftover fraction, so with the max at
            // 10 the check runs about every 10 seconds; for example 10.02 leaves 0.02.
            m_nowAdsRewardTime -= 10.0f;

            if (CAdvertisingTimeManager.Get.CheckAdsRewardTime())
            {
                ActiveTimeLimitAdsReward(true);
            }
            else
            {
                ActiveTimeLimitAdsReward(false);
            }

        }
    }

    /// <summary>
    /// Keeps slots whose node index is within two of the current node active and deactivates the
    /// rest; with current node 3, slots in nodes 1 to 5 stay on, so at most five nodes of 16 slots
    /// each are active.
    /// </summary>
    private void UpdateNodeSlotState()
    {
        int nValue = 0;

        foreach (CUILobbyStageSlot item in m_listStageSlot)
        {
            nValue = item.m_nodeIndex;

            if (nValue >= m_nowNodeIndex - 2 && nValue <= m_nowNodeIndex + 2)
            {
                NGUITools.SetActive(item.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(item.gameObject, false);
            }
        }
    }

    public void ActiveTimeLimitAdsReward(bool bCheck)
    {
        NGUITools.SetActive(m_btnTimeLimitAds.gameObject, bCheck);
    }

    public void ActiveGrid()
    {
        Debug.Log("ActiveGrid()");

        // Turning the grid component off and then on runs Unity's OnDisable and OnEnable on it.
        m_gridObject.enabled = false;
        m_gridObject.enabled = true;
    }

    //===============================================================

    public void Initialize()
    {
        // Full rebuild run on every showing: resets indices, flags and the ad timer, decides
        // whether the ad button shows, picks the stage to scroll to, and destroys and recreates
        // every slot. ResetInitialize is the lighter path that keeps existing slots.
        Debug.Log("Initialize()");

        InitializeText();

        CAdmobManager.Get.TopBannerHide();
        CAdmobManager.Get.BottomBannerHide();

        // The stage count sets how many slots CreateStageSlot builds and bounds the target stage
        // in GetStageIndex.
        m_stageCount = CMapInfoManager.Get.StageFileCount;
        Debug.Log("CMapInfoManager.Get.StageFileCount : " + CMapInfoManager.Get.StageFileCount);

        m_nowNodeIndex = 0;
        m_beforeNodeIndex = 0;

        m_adsTimeLimitRewardValue = 500;

        m_nowAdsRewardTime = 0.0f;
        m_maxAdsRewardTime = 10.0f;

        m_checkIndexState = false;
        m_checkReposition = false;

        // The ad button shows only when connected and the ad time manager reports the reward time
        // reached; offline it is always hidden.
        if (CGameDataManager.Get.NetworkConnect)
        {
            if (CAdvertisingTimeManager.Get.CheckAdsRewardTime())
            {
                ActiveTimeLimitAdsReward(true);
            }
            else
            {
                ActiveTimeLimitAdsReward(false);
            }
        }
        else
        {
            ActiveTimeLimitAdsReward(false);
        }

        // 스테이지 슬롯 관련된 처리
        if (CGameDataManager.Get.CheckStageFirstSelect)
        {
            // When CheckStageFirstSelect is set the list scrolls to the stage last selected;
            // otherwise to the player's last played stage.
            m_lastPlayStage = CGameDataManager.Get.LastSelectStage;
        }
        else
        {
            m_lastPlayStage = CGameDataManager.Get.PlayerInfo.GetLastPlayStage();
        }


        SetTimeLimitRewardValue();

        UpdateGoldTween();

        // Old slots are destroyed before new ones are built, so each Initialize leaves one slot
        // per stage.
        ClearStageSlotList();
        CreateStageSlot();
    }

    /// <summary>
    /// Refreshes without rebuilding: rereads the stage count and target stage, resets each existing
    /// slot and scrolls the panel again.
    /// </summary>
    public void ResetInitialize()
    {
        Debug.Log("ResetInitialize()");

        CAdmobManager.Get.TopBannerHide();
        CAdmobManager.Get.BottomBannerHide();

        m_stageCount = CMapInfoManager.Get.StageFileCount;

        // 스테이지 슬롯 관련된 처리
        if (CGameDataManager.Get.CheckStageFirstSelect)
        {
            m_lastPlayStage = CGameDataManager.Get.LastSelectStage;
        }
        else
        {
            m_lastPlayStage = CGameDataManager.Get.PlayerInfo.GetLastPlayStage();
        }

        SetTimeLimitRewardValue();

        UpdateGoldTween();

        ResetLobbyInfo();
    }

    private void InitializeText()
    {
        m_labelGold.text = string.Empty;
        m_labelTimeLimitAds.text = string.Empty;
    }

    public void InitGrid()
    {
        if (m_listTable != null)
        {
            m_listTable.gameObject.active = true;
            m_listTable.GetComponent<UIGrid>().repositionNow = true;
        }
        else
            Debug.LogError("m_listTable == null");
    }

    /// <summary>
    /// Scrolls to the target row by moving the panel up by GetPanelHeight and the clip offset down
    /// by the same amount, both from the Awake baseline. Example: cell height 100 and row 20 move
    /// the panel up 2000 and set the clip offset to baseline minus 2000.
    /// </summary>
    private void InitStageSlotPanelPosition()
    {
        float pixelValue = GetPanelHeight();

        float targetValue = m_listPanelPosition.y + pixelValue;
        float targetValue2 = m_listPanelOffset.y - pixelValue;

        Vector2 targetVector = m_listPanelPosition;
        Vector2 targetVector2 = m_listPanelOffset;

        targetVector.y = targetValue;
        targetVector2.y = targetValue2;

        m_listPanel.transform.localPosition = targetVector;
        m_listPanel.clipOffset = targetVector2;

        // SetNodeIndexState makes the before index equal the new one, so UpdateNodeIndexState
        // would see no change; the slot pass is therefore run here directly.
        SetNodeIndexState();

        UpdateNodeSlotState();

        // A SpringPanel left enabled could keep moving the panel, so it is turned off after the
        // jump.
        SpringPanel tempSpring = m_listPanel.GetComponent<SpringPanel>();
        if (tempSpring != null)
        {
            tempSpring.enabled = false;
        }
    }

    private void ClearStageSlotList()
    {
        foreach (CUILobbyStageSlot item in m_listStageSlot)
        {
            // DestroyImmediate removes the slots at once instead of at end of frame, so they are
            // gone before CreateStageSlot adds new children to the same table.
            DestroyImmediate(item.gameObject);
        }

        m_listStageSlot.Clear();
    }

    public void ResetLobbyInfo()
    {
        ResetLobbySlotInfo();
        InitStageSlotPanelPosition();
    }

    public void ResetLobbySlotInfo()
    {
        foreach (CUILobbyStageSlot item in m_listStageSlot)
        {
            item.ResetLobbySlot();
        }
    }

    //===============================================================

    public override void SetVisible(bool visible)
    {
        // Becoming visible triggers a full Initialize; hiding only calls the base.
        base.SetVisible(visible);
        if (visible)
        {
            Debug.Log("CUILobby SetVisible()" + visible);
            Initialize();
        }
    }

    public void SetTimeLimitRewardValue()
    {
        m_labelTimeLimitAds.text = string.Format("+{0}", m_adsTimeLimitRewardValue);
    }

    /// <summary>
    /// Opens the stage start popup state; that popup reads its stage from
    /// CGameDataManager.LastSelectStage in its own Initialize.
    /// </summary>
    public void SetStageStartPopup(int nStageNum)
    {
        CStateManager.Get.InState(E_PositionState.eStageStartPopup, E_PositionState.eNone, true);
    }

    // 현 위치를 기준으로 노드 인덱스를 설정해주는 함수
    public void SetNodeIndexState()
    {
        // Unlike UpdateNodeIndexState, this takes the absolute offset whatever its sign.
        int nValue = (int)Mathf.Abs(m_listPanel.clipOffset.y);

        Debug.Log("nValue : " + nValue);
        m_nowNodeIndex = nValue / GetNodePanelHeight();
        m_beforeNodeIndex = m_nowNodeIndex;
    }

    //===============================================================

    public void SetResultAdmobReward()
    {
        // Run when a reward ad succeeds; the payout waits in a coroutine until the ad manager
        // reports the ad closed.
        Debug.Log("SetResultAdmobReward()");

        StartCoroutine(StartResultAdmobReward());
    }


    IEnumerator StartResultAdmobReward()
    {
        Debug.Log("1 - StartResultAdmobReward()");
        // Polls once per frame until CAdmobManager sets isRewardADShowClose.
        while (!CAdmobManager.Get.isRewardADShowClose)
            yield return null;

        Debug.Log("2 - StartResultAdmobReward()");
        // Cleared here so the next reward ad has to close again before its reward is paid.
        CAdmobManager.Get.isRewardADShowClose = false;

        ActiveTimeLimitAdsReward(false);

        CGameDataManager.Get.PlayerInfo.AddGold(m_adsTimeLimitRewardValue);

        UpdateGoldTween();

        // The reward time and the added gold are both persisted before the network recheck.
        CAdvertisingTimeManager.Get.SaveAdsRewardTime();

        CGameDataManager.Get.SaveAccountData();

        // Only a connected state is rechecked: if the device now reports no reachability the flag
        // drops to false; a false flag is never set back to true here.
        if (CGameDataManager.Get.NetworkConnect)
        {
            Debug.Log("CGameDataManager.Get.NetworkConnect : " + CGameDataManager.Get.NetworkConnect);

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
    }

    //===============================================================

    public int GetStageIndex()
    {
        int nValue = 0;

        // Clamps the target stage to the stage count and writes it back to the field, so later
        // calls see the clamped value.
        if (m_lastPlayStage >= m_stageCount)
        {
            m_lastPlayStage = m_stageCount;
        }

        // With at least four rows of stages, targets in the last three rows are pulled back three
        // rows; with fewer than four rows the stage count is used instead. Examples with
        // maxPerLine 4: 100 stages and stage 50 give (50 - 1) / 4 = 12; stage 95 exceeds 88, so
        // (83 - 1) / 4 = 20; 10 stages give (10 - 1) / 4 = 2.
        if (m_stageCount >= m_gridObject.maxPerLine * 4)
        {
            if (m_lastPlayStage > m_stageCount - m_gridObject.maxPerLine * 3)
            {
                nValue = m_lastPlayStage - m_gridObject.maxPerLine * 3;
            }
            else
            {
                nValue = m_lastPlayStage;
            }
        }
        else
        {
            nValue = m_stageCount;
        }

        // Turns a 1-based stage number into a 0-based row; with maxPerLine above 1, a value of 0
        // gives row 0 because integer division truncates toward zero.
        nValue = (nValue - 1) / m_gridObject.maxPerLine;

        return nValue;
    }

    /// <summary>
    /// Pixel distance to scroll: cell height times the row from GetStageIndex.
    /// </summary>
    public float GetPanelHeight()
    {
        if (m_lastPlayStage > m_stageCount)
        {
            m_lastPlayStage = m_stageCount;
        }

        return m_gridObject.cellHeight * GetStageIndex();
    }

    /// <summary>
    /// A node spans four cell heights; both node index methods divide the scroll offset by this.
    /// </summary>
    public int GetNodePanelHeight()
    {
        return (int)(m_gridObject.cellHeight * 4);
    }

    public void CreateStageSlot()
    {
        Debug.Log("CreateStageSlot()");

        GameObject _StageSlotPrefab = CUIManager.Get.CreateSubUI("UILobbyStageSlot");
        // A missing prefab is only logged; the loop below still runs with it.
        if (_StageSlotPrefab == null)
            Debug.LogError("_StageSlotPrefab is null");

        int nIndexNode = 0;
        for (int i = 0; i < m_stageCount; i++)
        {
            GameObject _Slot = NGUITools.AddChild(m_listTable.gameObject, _StageSlotPrefab);
            CUILobbyStageSlot Slot = _Slot.GetComponent<CUILobbyStageSlot>();
            Slot.transform.localPosition = Vector3.zero;
            Slot.transform.localRotation = Quaternion.identity;
            Slot.transform.localScale = Vector3.one;

            // Slots get 1-based stage numbers and node indices that advance after every 16th slot:
            // stages 1 to 16 are node 0, 17 to 32 are node 1.
            Slot.SetLobbyStageSlotInfo(this, (i + 1), nIndexNode);

            if ((i % 16) == 15)
            {
                nIndexNode++;
            }

            m_listStageSlot.Add(Slot);

            m_listTable.repositionNow = true;
        }

        // The grid toggle is deferred to Update through this flag.
        m_checkReposition = true;

        m_listTable.repositionNow = true;

        InitStageSlotPanelPosition();

        // The waiting UI is removed only after the slots are built and the panel placed.
        CUIManager.Get.RemoveWaitingUI();
    }

    //===============================================================

    public void OnClickClose()
    {
        Debug.Log("OnClickClose()");

        // Taps made with more than one finger on screen are ignored; every click handler here
        // shares this guard.
        if (Input.touchCount > 1)
            return;

        SetVisible(false);
    }

    public void OnClickBtnGold()
    {
        Debug.Log("OnClickBtnGold()");

        if (Input.touchCount > 1)
            return;
        CStateManager.Get.InState(E_PositionState.eAdvertiseRewardPopup, E_PositionState.eNone, true);

    }

    public void OnClickBtnMoveMarket()
    {
        Debug.Log("OnClickBtnMoveMarket()");

        if (Input.touchCount > 1)
            return;
        OpenURL();
    }

    public void OnClickBtnOption()
    {
        Debug.Log("OnClickBtnOption()");

        if (Input.touchCount > 1)
            return;
        CStateManager.Get.InState(E_PositionState.eOption, E_PositionState.eNone, true);
    }

    public void OnClickBtnGameMore()
    {
        Debug.Log("OnClickBtnGameMore()");
        
        if (Input.touchCount > 1)
            return;
        OpenURL();
    }

    public void OnClickBtnQuit()
    {
        Debug.Log("OnClickBtnQuit()");

        if (Input.touchCount > 1)
            return;
        CStateManager.Get.InState(E_PositionState.eGameEndManager, E_PositionState.eNone, true);
    }

    public void OnClickBtnTimeLimitAdsReward()
    {
        Debug.Log("OnClickBtnTimeLimitAdsReward()");

        if (Input.touchCount > 1)
            return;

        // Starts a reward ad; the gold is paid only through SetResultAdmobReward.
        CAdmobManager.Get.RewardShow();
    }

    public void OnClickBtnTest()
    {
        Debug.Log("OnClickBtnTest()");

        if (Input.touchCount > 1)
            return;

        // Marks the first ten stages completed with their random reward flags cleared, saves, and
        // refreshes the existing slots without rebuilding them.
        for (int i = 0; i < 10; i++)
        {
            StageInfo stageInfo = CGameDataManager.Get.PlayerInfo.GameStageInfo[i];
            if (i < 10)
            {
                stageInfo.CompletionState = true;
                stageInfo.RandonRewardItemState = false;
            }
        }

        CGameDataManager.Get.SaveAccountData();

        ResetLobbyInfo();
    }

    //===============================================================

    private void OpenURL()
    {
        // The market and more-games buttons both open the configured Android download address and
        // do nothing when it is empty.
        if (CProjectSettingManager.Get.m_strAndroidDownLoadHttp != string.Empty)
        {
            Application.OpenURL(CProjectSettingManager.Get.m_strAndroidDownLoadHttp);
        }
    }

    //===============================================================
}
