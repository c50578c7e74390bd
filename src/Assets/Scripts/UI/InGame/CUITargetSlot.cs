/*
 * Shows one quest target in the in-game UI as an icon, a counter label and a scale tween that
 * pulses the icon. SetTargetSlotInfo resets the slot and stores the manager, quest and optional
 * destroy info. It then derives the goal value, draws the label, and picks the icon through
 * GetImageIndex and the image table. SetTargetCount adds progress, raises the completion flag and
 * redraws. The label format follows the current quest held by CMapInfoManager, not the stored
 * quest. Each redraw restarts the icon tween, and OnFinishTweenScale stops it again.
 */
using UnityEngine;
using CommonDefine;
using MapInformationSystem;
using ListInformationSystem;

public sealed class CUITargetSlot : MonoBehaviour
{
    [SerializeField] private CUIInGameManager m_mainParent;

    [SerializeField] private UILabel m_labelTargetCount;
    [SerializeField] private UISprite m_spriteTargetIcon;

    [SerializeField] private TweenScale m_tweenScaleTarget;

    [SerializeField] private DItem m_itemData;
    [SerializeField] private CQuestData m_questData;
    /// <summary>
    /// When set, this overrides the quest for both the goal value and the icon. Initialize does not
    /// clear it, but SetTargetSlotInfo overwrites it on every call.
    /// </summary>
    [SerializeField] private CEntityDestroyInfo m_entityDestroyInfo;

    /// <summary>
    /// Progress and goal are shown either as "now/max" or as max minus now, depending on the
    /// current map quest.
    /// </summary>
    [SerializeField] private int m_nowPointValue = 0;
    [SerializeField] private int m_maxPointValue = 0;
    /// <summary>
    /// Becomes true once progress reaches the goal in SetTargetCount. Only Initialize clears it.
    /// </summary>
    [SerializeField] private bool m_checkComplete = false;

    /// <summary>
    /// Start and end scales of the icon pulse. The start scale is also the resting scale applied
    /// when the tween is stopped.
    /// </summary>
    [SerializeField] private Vector3 m_vecTweenScaleFrom;
    [SerializeField] private Vector3 m_vecTweenScaleTo;

    public int TestValue = 1;

    public CEntityDestroyInfo EntityDestroyInfo { get { return m_entityDestroyInfo; } }
    public int NowPointValue { get { return m_nowPointValue; } set { m_nowPointValue = value; } }
    public int MaxPointValue { get { return m_maxPointValue; } set { m_maxPointValue = value; } }

    public Vector3 GetSpriteTargetPosition { get { return m_spriteTargetIcon.gameObject.transform.position; } }

    private void Awake()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Returns the slot to an empty state: blank label, cleared references and counters, no
    /// completion flag, and the tween stopped at the resting scale. m_entityDestroyInfo is left as
    /// it was.
    /// </summary>
    public void Initialize()
    {
        Debug.Log("Initialize()");

        InitializeText();

        m_mainParent = null;

        m_itemData = null;
        m_questData = null;

        m_nowPointValue = 0;
        m_maxPointValue = 0;

        m_checkComplete = false;

        SetTargetIconTweenScale(false);
    }

    private void InitializeText()   // ui 텍스트 초기화
    {
        m_labelTargetCount.text = string.Empty;
    }

    public void SetTargetSlotInfo(CUIInGameManager mainParent, CEntityDestroyInfo entityDestroyInfo, CQuestData questData)
    {
        // Resetting first keeps values from an earlier quest from carrying over. After this,
        // progress is 0 unless the fill-floor branch below sets it.
        Initialize();

        m_mainParent = mainParent;
        m_questData = questData;
        m_entityDestroyInfo = entityDestroyInfo;

        if (m_mainParent != null && m_questData != null)
        {
            // Destroy info takes priority, so its Count becomes the goal even when the quest
            // condition is an obstacle one.
            if (m_entityDestroyInfo != null)
            {
                m_maxPointValue = entityDestroyInfo.Count;
            }
            else if ((m_questData.QuestCondition == E_QuestCondition.eObstacleMove) ||
                     (m_questData.QuestCondition == E_QuestCondition.eObstacleDestroy))
            {
                m_maxPointValue = m_questData.SuccessMaxValue;
                // For fill-floor obstacle quests, progress starts from the quest's SuccessValue
                // instead of 0, so the slot shows progress that already exists.
                if (m_questData.TargetEntityObjType == E_EntityObjectType.eFillFloor)
                {
                    m_nowPointValue = m_questData.SuccessValue;
                }
            }
            else
            {
                // Every other quest condition uses the quest's Value as the goal.
                m_maxPointValue = m_questData.Value;
            }

            // Passing 0 keeps the progress value that was just set above.
            SetTargetInfo(0);
            SetTargetIconImage();
        }
        else
        {
            // On this path the slot keeps its reset state: an empty label and an unchanged icon.
            Debug.LogError("m_mainParent == null or m_questData == null");
        }
    }

    /// <summary>
    /// An argument of 0 means "keep current progress", so progress can't be set to 0 through this
    /// method; the NowPointValue setter is the way to do that.
    /// </summary>
    public void SetTargetInfo(int nNowPoint = 0)
    {
        m_labelTargetCount.text = string.Empty;

        if (nNowPoint != 0)
        {
            m_nowPointValue = nNowPoint;
        }
 

        // bSame becomes true only when the current map quest is destroying infection-ice or
        // infection-blocking floors. Those quests show a remaining count instead of a fraction.
        bool bSame = false;
        if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy)
        {
            if(( CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionIceFloor) 
            || (CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionBlockingFloor))
            {
                bSame = true;
            }
        }

        if (bSame == false)
        {
            // Example: progress 3 and goal 10 give "3/10".
            m_labelTargetCount.text = string.Format("{0}/{1}", m_nowPointValue, m_maxPointValue);
        }
        else
        {

            // Example: progress 3 and goal 10 give "7", the number still left to destroy.
            m_labelTargetCount.text = string.Format("{0}", m_maxPointValue - m_nowPointValue);
        }
        SetTargetIconTweenScale(true);
    }

    /// <summary>
    /// Adds nCount to progress and redraws. The completion flag is set once progress reaches the
    /// goal and is never cleared here. Example: goal 10, progress 8, nCount 3 gives progress 11,
    /// flag true, and a label of "11/10".
    /// </summary>
    public void SetTargetCount(int nCount)
    {
        {
            m_nowPointValue += nCount;
            if (m_nowPointValue >= m_maxPointValue)
            {
                m_checkComplete = true;
            }
        }

        SetTargetInfo(0);
        SetTargetIconTweenScale(true);
    }

    /// <summary>
    /// With true, the tween is enabled, its endpoints are reassigned, and it is played forward and
    /// then reset, so the pulse restarts from the start scale even mid-play. With false, it is
    /// disabled and the icon snaps to the start scale.
    /// </summary>
    public void SetTargetIconTweenScale(bool bCheck)
    {
        if (bCheck)
        {
            m_tweenScaleTarget.enabled = bCheck;
            m_tweenScaleTarget.from = m_vecTweenScaleFrom;
            m_tweenScaleTarget.to = m_vecTweenScaleTo;

            m_tweenScaleTarget.PlayForward();
            m_tweenScaleTarget.ResetToBeginning();
        }
        else
        {
            m_tweenScaleTarget.enabled = bCheck;

            m_tweenScaleTarget.from = m_vecTweenScaleFrom;
            m_tweenScaleTarget.to = m_vecTweenScaleTo;
            // The scale is written directly because disabling the tween leaves the object at
            // whatever scale it had reached.
            m_tweenScaleTarget.gameObject.transform.localScale = m_vecTweenScaleFrom;
        }
    }

    /// <summary>
    /// Looks up the image table entry for the icon id. If the entry is missing, an error is logged
    /// and the previous sprite stays.
    /// </summary>
    public void SetTargetIconImage()
    {
        int nImageIndex = GetImageIndex();

        DImage pDImage = CDataScriptManager.Get.ImageTable.GetData(nImageIndex);

        if (pDImage != null)
        {
            SetItemImage(pDImage.AtlasName, pDImage.FileName, m_spriteTargetIcon);
        }
        else
        {
            Debug.LogError("pDImage != null");
        }
    }

    /// <summary>
    /// Loads the atlas by name through CResourceManager, then selects the named sprite in it.
    /// </summary>
    public void SetItemImage(string filePath, string fileName, UISprite pSprite)
    {
        pSprite.atlas = CResourceManager.Get.GetAtlas(filePath);
        pSprite.spriteName = fileName;
    }

    /// <summary>
    /// Checks sources in order: the destroy info kind, then the score condition, then the quest's
    /// target entity type. Any case that no branch matches returns 0, which is still passed to the
    /// image table lookup.
    /// </summary>
    public int GetImageIndex()
    {
        int nResult = 0;

        if (m_entityDestroyInfo != null)
        {
            switch (m_entityDestroyInfo.Destroykind)
            {
                case E_EntityDestroyKind.eJewel_1: nResult = 10000101; break;
                case E_EntityDestroyKind.eJewel_2: nResult = 10000102; break;
                case E_EntityDestroyKind.eJewel_3: nResult = 10000103; break;
                case E_EntityDestroyKind.eJewel_4: nResult = 10000104; break;
                case E_EntityDestroyKind.eJewel_5: nResult = 10000105; break;
                case E_EntityDestroyKind.eJewel_6: nResult = 10000106; break;
                case E_EntityDestroyKind.eHorizontalBomb: nResult = 10000207; break;
                case E_EntityDestroyKind.eVerticalBomb: nResult = 10000307; break;
                case E_EntityDestroyKind.e3x3Bomb: nResult = 10000407; break;
                case E_EntityDestroyKind.eFlyingBomb: nResult = 10000601; break;
                case E_EntityDestroyKind.eSuperBomb: nResult = 10000501; break;
            }
        }
        else if (m_questData.QuestCondition == E_QuestCondition.eScore)
        {
            nResult = 10200101;
        }
        else
        {
            switch (m_questData.TargetEntityObjType)
            {
                case E_EntityObjectType.eJewel_1:           nResult = 10000101; break;
                case E_EntityObjectType.eJewel_2:           nResult = 10000102; break;
                case E_EntityObjectType.eJewel_3:           nResult = 10000103; break;
                case E_EntityObjectType.eJewel_4:           nResult = 10000104; break;
                case E_EntityObjectType.eJewel_5:           nResult = 10000105; break;
                case E_EntityObjectType.eJewel_6:           nResult = 10000106; break;
                // All six horizontal variants share one id, and so do the vertical variants below,
                // while each B variant has its own id.
                case E_EntityObjectType.eJewel_H1:          nResult = 10000207; break;
                case E_EntityObjectType.eJewel_H2:          nResult = 10000207; break;
                case E_EntityObjectType.eJewel_H3:          nResult = 10000207; break;
                case E_EntityObjectType.eJewel_H4:          nResult = 10000207; break;
                case E_EntityObjectType.eJewel_H5:          nResult = 10000207; break;
                case E_EntityObjectType.eJewel_H6:          nResult = 10000207; break;
                case E_EntityObjectType.eJewel_V1:          nResult = 10000307; break;
                case E_EntityObjectType.eJewel_V2:          nResult = 10000307; break;
                case E_EntityObjectType.eJewel_V3:          nResult = 10000307; break;
                case E_EntityObjectType.eJewel_V4:          nResult = 10000307; break;
                case E_EntityObjectType.eJewel_V5:          nResult = 10000307; break;
                case E_EntityObjectType.eJewel_V6:          nResult = 10000307; break;
                case E_EntityObjectType.eJewel_B1:          nResult = 10000401; break;
                case E_EntityObjectType.eJewel_B2:          nResult = 10000402; break;
                case E_EntityObjectType.eJewel_B3:          nResult = 10000403; break;
                case E_EntityObjectType.eJewel_B4:          nResult = 10000404; break;
                case E_EntityObjectType.eJewel_B5:          nResult = 10000405; break;
                case E_EntityObjectType.eJewel_B6:          nResult = 10000406; break;
                case E_EntityObjectType.eJewel_SB:          nResult = 10000501; break;
                case E_EntityObjectType.eTargetBomb:        nResult = 10000601; break;
                case E_EntityObjectType.eLowFloor:          nResult = 10010101; break;
                case E_EntityObjectType.eBlockingFloor:     nResult = 10020101; break;
                case E_EntityObjectType.eSpiderWeb:         nResult = 10030101; break;
                case E_EntityObjectType.eHigthTent:         nResult = 10040101; break;
                case E_EntityObjectType.eStarItem:          nResult = 10050100; break;
                case E_EntityObjectType.eInfectionIceFloor: nResult = 10060100; break;
                case E_EntityObjectType.eInfectionBlockingFloor:    nResult = 10070100; break;
                case E_EntityObjectType.eBlockingMoveAbleStone:     nResult = 10080100; break;
                case E_EntityObjectType.eFillFloor:                 nResult = 10090100; break;
                case E_EntityObjectType.eMovingItem:                nResult = 10100100; break;
                case E_EntityObjectType.eGoalInPoint:               nResult = 10110100; break;

            }
        }
        return nResult;
    }

    /// <summary>
    /// Stops the pulse and restores the resting scale. It is public and takes no arguments, so a
    /// tween's finish event can call it.
    /// </summary>
    public void OnFinishTweenScale()
    {
        SetTargetIconTweenScale(false);
    }

    public void OnClickTest()
    {
        Debug.Log("OnClickTest()");
        // Multi-touch taps return early, and nothing else happens beyond the log line.
        if (Input.touchCount > 1) return;
    }
}
