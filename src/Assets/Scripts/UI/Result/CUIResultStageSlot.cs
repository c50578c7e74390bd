/*
 * Shows one stage in the result screen's group of five: its number, star grade, completion marker,
 * a treasure icon on every fifth stage, and an alpha pulse on the stage that is next to play.
 * SetResultStageSlot resets the slot, works out the stage number from LastSelectStage and this
 * slot's index, and looks up that StageInfo. It then runs the state setters in order, or hides the
 * slot if the stage is missing. Clicking the treasure opens the random reward popup when the stage
 * is cleared and its reward not yet taken.
 */
using UnityEngine;
using CommonDefine;
using StageManagementSystem;
using MapInformationSystem;
using ListInformationSystem;
using GameInfoSystem;
using PlayerInfoSystem;
using CashInfoSystem;

public sealed class CUIResultStageSlot : MonoBehaviour
{
    [SerializeField]    private CUIResultManager m_mainParent;

    [SerializeField]    private UILabel m_labelStageNo;                    // 스테이지 라벨
    [SerializeField]    private UISprite m_spriteSelect;                    // 스테이지 선택 이미지

    [SerializeField]    private GameObject m_iconTreasure;                  // 보석 아이콘
    [SerializeField]    private GameObject m_completeState;                // 완료 상태
    [SerializeField]    private GameObject[] m_starGrade;                  // 별 등급

    /// <summary>
    /// Position of this slot within its group of five. Initialize does not reset it.
    /// </summary>
    [SerializeField]    private int m_stageIndex = 0;
    [SerializeField]    private int m_nowSelectStageNo = 0;
    [SerializeField]    private StageInfo m_stageInfo = null;

    [SerializeField]    private TweenAlpha m_tweenAlphaMain;

    private void Awake()
    {
    }

	private void Start ()
    {
	}
	
	private void Update ()
    {
	}

    /// <summary>
    /// Clears the label and the stage reference, and stops the alpha pulse.
    /// </summary>
    public void Initialize()
    {
        Debug.Log("Initialize()");

        InitializeText();

        m_nowSelectStageNo = 0;
        m_stageInfo = null;

        SetConsumeItemAlarmState(false);
    }

    private void InitializeText()   // ui 텍스트 초기화
    {
        m_labelStageNo.text = string.Empty;
    }

    public void SetResultStageSlot()
    {
        Initialize();

        SetCalculationNowStageNo();

        // The setters below read m_stageInfo without null checks, so they run only after this
        // check passes.
        m_stageInfo = CGameDataManager.Get.PlayerInfo.FindStage(m_nowSelectStageNo);
        if (m_stageInfo != null)
        {
            SetNowStageNo();
            SetNextStagePlayState();
            SetGameCompleteState();
            SetStarGradeState();
            SetTreasureImage();
        }
        else 
        {
            Debug.LogError("m_stageInfo == null");
            NGUITools.SetActive(gameObject, false);
        }
    }

    public void SetCalculationNowStageNo()  // 스테이지 번호 계산
    {
        // Example: LastSelectStage 7 gives (6/5)*5 = 5, and m_stageIndex 3 then gives stage 8.
        // LastSelectStage 5 gives (4/5)*5 = 0, so a multiple of five still belongs to the group
        // that ends at it.
        m_nowSelectStageNo = ((CGameDataManager.Get.LastSelectStage-1)/5)*5 + m_stageIndex;
    }

    public void SetNowStageNo()             // 스테이지 번호 적용
    {
        m_labelStageNo.text = string.Empty;
        m_labelStageNo.text = m_nowSelectStageNo.ToString();
    }

    /// <summary>
    /// Only stages that are multiples of five can show the treasure. The icon is shown while the
    /// random reward is unclaimed, whether the stage is cleared or not, and hidden once it is
    /// claimed.
    /// </summary>
    public void SetTreasureImage()
    {
        NGUITools.SetActive(m_iconTreasure, false);

        int nRemainder = m_nowSelectStageNo % 5;
        Debug.Log("nRemainder : " + nRemainder);

        if (( m_nowSelectStageNo % 5 ) == 0)
        {
            Debug.Log("m_stageInfo.CompletionState : " + m_stageInfo.CompletionState);

            Debug.Log("m_stageInfo.RandonRewardItemState : " + m_stageInfo.RandonRewardItemState);

            if (m_stageInfo.CompletionState && (!m_stageInfo.RandonRewardItemState))
            {
                    Debug.Log("m_stageInfo.CompletionState : " + m_stageInfo.CompletionState);
                NGUITools.SetActive(m_iconTreasure, true);

                // When the cleared treasure stage is the one just played, it is recorded as the
                // reward stage and the manager is asked to set up the reward item.
                if (CGameDataManager.Get.LastSelectStage == m_nowSelectStageNo)
                {
                    CGameDataManager.Get.SelectRewardStage = m_nowSelectStageNo;
                    m_mainParent.SetTreasureRewardItem();
                }

            }
            else
            {
                    Debug.Log("m_stageInfo.CompletionState : " + m_stageInfo.CompletionState);

                if((!m_stageInfo.CompletionState) && (!m_stageInfo.RandonRewardItemState))
                {
                    NGUITools.SetActive(m_iconTreasure, true);
                }
                else
                {
                    NGUITools.SetActive(m_iconTreasure, false);
                }
            }
        }
        else
        {
            NGUITools.SetActive(m_iconTreasure, false);
        }
    }

    /// <summary>
    /// The pulse marks the next playable stage, meaning the previous stage is cleared and this one
    /// is not. Stage 1 has no previous stage, so an error is logged and no pulse plays.
    /// </summary>
    public void SetNextStagePlayState() // 다음 스테이지 적용
    {
        StageInfo beforeStageInfo = CGameDataManager.Get.PlayerInfo.FindStage(m_nowSelectStageNo - 1);
        if (beforeStageInfo != null)
        {
            if (beforeStageInfo.CompletionState && (!m_stageInfo.CompletionState))
            {
                SetConsumeItemAlarmState(true);
            }
        }
        else
        {
            Debug.LogError("beforeStageInfo == null");
        }
    }

    /// <summary>
    /// The marker is shown for cleared stages and for the next playable one. With no previous
    /// stage, it is shown only for a cleared stage 1, and the error is logged either way.
    /// </summary>
    public void SetGameCompleteState()
    {
        NGUITools.SetActive(m_completeState, false);

        StageInfo beforeStageInfo = CGameDataManager.Get.PlayerInfo.FindStage(m_nowSelectStageNo - 1);
        if (beforeStageInfo != null)
        {
            if (beforeStageInfo.CompletionState && (!m_stageInfo.CompletionState))
            {
                NGUITools.SetActive(m_completeState, true);
            }
            else if (m_stageInfo.CompletionState)
            {
                NGUITools.SetActive(m_completeState, true);
            }
        }
        else
        {
            if ((m_stageInfo.StageNo == 1) && m_stageInfo.CompletionState)
            {
                NGUITools.SetActive(m_completeState, true);
            }
            Debug.LogError("beforeStageInfo == null");
        }
    }

    public void SetStarGradeState()     // 별 상태
    {
        for (int i = 0; i < m_starGrade.Length; i++)
        {
            NGUITools.SetActive(m_starGrade[i], false);
        }

        // Only one star object is activated per grade, chosen by StageGrid 1 to 3. Any other value
        // leaves all stars hidden.
        switch (m_stageInfo.StageGrid)
        {
            case 1: NGUITools.SetActive(m_starGrade[0], true); break;
            case 2: NGUITools.SetActive(m_starGrade[1], true); break;
            case 3: NGUITools.SetActive(m_starGrade[2], true); break;
        }
    }

    /// <summary>
    /// With true, an alpha tween from 1 to 0.5 is enabled and restarted from its beginning. With
    /// false, the tween is disabled, both ends are set to 1, and the select sprite is reset to
    /// opaque white.
    /// </summary>
    public void SetConsumeItemAlarmState(bool bCheck)   // 소비 아이템
    {
        if (bCheck)
        {
            Debug.Log("bCheck : " + bCheck);

            m_tweenAlphaMain.enabled = bCheck;
            m_tweenAlphaMain.from = 1f;
            m_tweenAlphaMain.to = 0.5f;

            m_tweenAlphaMain.PlayForward();
            m_tweenAlphaMain.ResetToBeginning();
        }
        else
        {
            m_tweenAlphaMain.enabled = bCheck;

            m_tweenAlphaMain.from = 1f;
            m_tweenAlphaMain.to = 1f;

            m_spriteSelect.color = new Color(1f, 1f, 1f, 1f); 
        }
    }

    public void OnClickTreasureSlot()
    {
        Debug.Log("OnClickTreasureSlot()");
        if (Input.touchCount > 1) return;

        if ((m_nowSelectStageNo % 5 ) == 0)
        {
            Debug.Log("m_nowSelectStageNo : " + m_nowSelectStageNo);
            Debug.Log("m_stageInfo.CompletionState : " + m_stageInfo.CompletionState);
            Debug.Log("m_stageInfo.RandonRewardItemState : " + m_stageInfo.RandonRewardItemState);
            // Same rule as the treasure icon's cleared case. An unclaimed icon on an uncleared
            // stage is visible, but clicking it does nothing.
            if (m_stageInfo.CompletionState && ( !m_stageInfo.RandonRewardItemState ))
            {
                CGameDataManager.Get.SelectRewardStage = m_nowSelectStageNo;
                Debug.Log("CGameDataManager.Get.SelectRewardStage : " + CGameDataManager.Get.SelectRewardStage);
                CStateManager.Get.InState(E_PositionState.eRewardRandomItemPopup, E_PositionState.eNone, true);
            }
        }
    }
}
