/*
 * A map-tile obstacle is set up from list data and picks its sprite from its type and level.
 * Callers can compare its depth and type, and each hit lowers its level until it is removed
 * through CMapInfoManager. Update runs three flows: a pulse-and-remove when IsDestoryShow is set,
 * a grow-in scale after creation, and a deferred destruction. SetChangeStartObstacle sets
 * m_bIsDestroy, and the next Update consumes it. m_nLevel is shared by the image lookup and the
 * destroy effect.
 */
using UnityEngine;

public class CObstacleEntity : CEntityBase
{
    [SerializeField]
    private int m_nLevel;
    [SerializeField]
    private int m_nDepth;
    /// <summary>
    /// Set when a hit brings the level to zero; Update consumes it once, then plays the effect,
    /// updates the quest count and removes the entity.
    /// </summary>
    private bool m_bIsDestroy;
    
    [SerializeField]
    private E_EntityObjectType m_eCreateEntityObjectType = E_EntityObjectType.eNone;

    /// <summary>
    /// Set only when the obstacle is a goal-in point.
    /// </summary>
    private bool m_bArrideQuest;
    public E_EntityObjectType CreateEntityObjectType { get { return m_eCreateEntityObjectType; } }

    public bool IsArrideQuest
    {
        get { return m_bArrideQuest; }
    }

    /// <summary>
    /// Grow-in animation: m_fScaleTick rises at 3 per second until it reaches m_fScaleTarget. For
    /// example, a start of 0.4 reaches 1 after 0.2 seconds.
    /// </summary>
    private bool m_bScaleChange;
    private float m_fScaleTarget = 1f;
    private float m_fScaleTick = 1f;

    /// <summary>
    /// While true, Update runs only the pulse animation and returns before the grow-in and destroy
    /// checks.
    /// </summary>
    private bool m_bDestroyShow = false;

    public bool IsDestoryShow
    {
        get { return m_bDestroyShow; }
        set { m_bDestroyShow = value; }
    }

    /// <summary>
    /// The pulse rises to 1.2 at 1 per second, then falls back to 1, which takes about 0.4 seconds
    /// in total.
    /// </summary>
    private bool m_bDestroyUp = true;
    private float m_fDestoryScaleTick = 1f;

    public int Depth
    {
        get { return m_nDepth; }
    }

    private void Start()
    {
    }

    /// <summary>
    /// A nDepth of -1 keeps the sorting depth chosen from the data. A fStartScale other than 1
    /// starts the grow-in animation from that scale.
    /// </summary>
    public void InitObstacleEntity(CObstacleListData pObListData, int AreaIndex, int TileIndex, int nDepth = -1, float fStartScale = 1f)
    {
        m_eEntityKind = E_EntityKind.eObstacle;
        m_nAreaIndex = AreaIndex;
        m_nTileIndex = TileIndex;

        m_eCreateEntityObjectType = pObListData.CreateEntityObjectType;
        m_nLevel = pObListData.Level;
        // m_nDepth always comes from the list data. The nDepth parameter only overrides the
        // sprite's sorting depth further down.
        m_nDepth = pObListData.Depth;

        InitSprite();

        if (m_pMainSprite == null)
        {
            Debug.LogError("m_pMainSprite == null");
            // Returning here also skips the start-scale setup below.
            return;
        }

        int nImageIndex = GetImageIndex();
        DImage pDImage = CDataScriptManager.Get.ImageTable.GetData(nImageIndex);

        if (pDImage != null)
        {
            SetItemImage(pDImage.AtlasName, pDImage.FileName, m_pMainSprite);
            Vector3 vPos = m_pMainSprite.transform.localPosition;
            // The layer number is negated into z, so depth 2 gives z = -2.
            vPos.z = -m_nDepth;

            m_pMainSprite.transform.localPosition = vPos;

            // The sorting-depth assignments run in order, so a later one wins. The near-depth
            // threshold comes first, then the goal and ice-floor overrides, and last an explicit
            // nDepth.
            if (m_nDepth >= (int)E_ObstacleDepth.eFright)
            {
                m_pMainSprite.depth = (int)E_Depth.eObstacleNearDepth;
            }

            if (pObListData.CreateEntityObjectType == E_EntityObjectType.eGoalInPoint)
            {
                m_pMainSprite.depth = (int)E_Depth.eObstacleTileDepth;
                m_bArrideQuest = true;
            }

            if (pObListData.CreateEntityObjectType == E_EntityObjectType.eInfectionIceFloor)
            {
                m_pMainSprite.depth = (int)E_Depth.eObstacleTileDepth;
            }

            if (nDepth != -1)
            {
                m_pMainSprite.depth = nDepth;
            }
        }
        else
        {
            Debug.LogError("pDImage == null : nImageIndex = " + nImageIndex);
        }

        // If fStartScale is above 1, the first Update clamps the scale straight to 1, because the
        // tick is already past the target.
        if (fStartScale != 1f)
        {
            m_bScaleChange = true;
            m_fScaleTick = fStartScale;
        }
    }

    /// <summary>
    /// The image index is the obstacle space, plus a base for the type, plus the current level, so
    /// each lost level moves the image index down by one. Types not listed return 0.
    /// </summary>
    public int GetImageIndex()
    {
        int nImageIndex = 0;

        switch (m_eCreateEntityObjectType)
        {
            case E_EntityObjectType.eLowFloor: nImageIndex = (int)E_ImageIndexSpaceType.eObstacle_Space + (int)E_ImageIndexType.eBlockingLow_Index + m_nLevel; break;
            case E_EntityObjectType.eBlockingFloor: nImageIndex = (int)E_ImageIndexSpaceType.eObstacle_Space + (int)E_ImageIndexType.eBlockingHigth_Index + m_nLevel; break;
            case E_EntityObjectType.eSpiderWeb: nImageIndex = (int)E_ImageIndexSpaceType.eObstacle_Space + (int)E_ImageIndexType.eSpider_Index + m_nLevel; break;
            case E_EntityObjectType.eHigthTent: nImageIndex = (int)E_ImageIndexSpaceType.eObstacle_Space + (int)E_ImageIndexType.eTent_Index + m_nLevel; break;
            case E_EntityObjectType.eStarItem: nImageIndex = (int)E_ImageIndexSpaceType.eObstacle_Space + (int)E_ImageIndexType.eStarItem_Index + m_nLevel; break;
            case E_EntityObjectType.eInfectionIceFloor: nImageIndex = (int)E_ImageIndexSpaceType.eObstacle_Space + (int)E_ImageIndexType.eIceFloor_Index + m_nLevel; break;
            case E_EntityObjectType.eInfectionBlockingFloor: nImageIndex = (int)E_ImageIndexSpaceType.eObstacle_Space + (int)E_ImageIndexType.eBlockingInfection_Index + m_nLevel; break;
            case E_EntityObjectType.eBlockingMoveAbleStone: nImageIndex = (int)E_ImageIndexSpaceType.eObstacle_Space + (int)E_ImageIndexType.eBlockingMoveAble_Index + m_nLevel; break;
            case E_EntityObjectType.eFillFloor: nImageIndex = (int)E_ImageIndexSpaceType.eObstacle_Space + (int)E_ImageIndexType.eFillFloor_Index + m_nLevel; break;
            case E_EntityObjectType.eMovingItem: nImageIndex = (int)E_ImageIndexSpaceType.eObstacle_Space + (int)E_ImageIndexType.eMoveItem_Index + m_nLevel; break;
            case E_EntityObjectType.eGoalInPoint: nImageIndex = (int)E_ImageIndexSpaceType.eObstacle_Space + (int)E_ImageIndexType.eGoalInPoint_Index + m_nLevel; break;
        }
        return nImageIndex;
    }

    /// <summary>
    /// Compares this obstacle's depth with nCheckLayer in the requested direction. Any other
    /// eEqualState returns false.
    /// </summary>
    public bool IsCheckLayer(int nCheckLayer, E_EqualState eEqualState)
    {
        bool bReturn = false;

        switch (eEqualState)
        {
            case E_EqualState.eLowThanEqual:
                if (m_nDepth <= nCheckLayer)
                {
                    bReturn = true;
                }
                break;
            case E_EqualState.eEqual:
                if (m_nDepth == nCheckLayer)
                {
                    bReturn = true;
                }
                break;
            case E_EqualState.eGreatThanEqual:
                if (m_nDepth >= nCheckLayer)
                {
                    bReturn = true;
                }
                break;
        }
        return bReturn;
    }

    /// <summary>
    /// The less-than and greater-than modes compare enum values, so the result depends on the
    /// declaration order of E_EntityObjectType.
    /// </summary>
    public bool IsCheckEntityType(E_EntityObjectType eCheckEntityType, E_EqualState eEqualState)
    {
        bool bReturn = false;

        switch (eEqualState)
        {
            case E_EqualState.eLowThanEqual:
                if (m_eCreateEntityObjectType <= eCheckEntityType)
                {
                    bReturn = true;
                }
                break;
            case E_EqualState.eEqual:
                if (m_eCreateEntityObjectType == eCheckEntityType)
                {
                    bReturn = true;
                }
                break;
            case E_EqualState.eGreatThanEqual:
                if (m_eCreateEntityObjectType >= eCheckEntityType)
                {
                    bReturn = true;
                }
                break;
        }
        return bReturn;
    }

    /// <summary>
    /// One hit on the obstacle. At level 2 it drops to 1, swaps the image and plays the effect at
    /// once. At level 1 it drops to 0 and only flags destruction, which Update finishes. At level 0
    /// it stays at 0 and flags destruction again.
    /// </summary>
    public void SetChangeStartObstacle()
    {
        if(m_nLevel > 0)
        {
            m_nLevel--;
        }
            
        if (m_nLevel > 0)
        {
            int nNextImageIndex = GetImageIndex();
            DImage pDImage = CDataScriptManager.Get.ImageTable.GetData(nNextImageIndex);

            if (pDImage != null)
            {
                SetItemImage(pDImage.AtlasName, pDImage.FileName, m_pMainSprite);
            }

            PlayDestroyEffect();
        }
        else
        {
            m_bIsDestroy = true;
        }

        // The break sound plays in every case. Types without a case below pass an empty sound
        // name.
        string sSoundName = string.Empty;

        switch (m_eCreateEntityObjectType)
        {
            case E_EntityObjectType.eInfectionIceFloor: sSoundName = "IceBreak"; break;
            case E_EntityObjectType.eInfectionBlockingFloor: sSoundName = "LiveStoneBreak"; break;
            case E_EntityObjectType.eLowFloor: case E_EntityObjectType.eBlockingFloor: sSoundName = "FloorBreak"; break;
            case E_EntityObjectType.eSpiderWeb: sSoundName = "SpiderWebBreak"; break;
            case E_EntityObjectType.eHigthTent: sSoundName = "HigthTent"; break;
        }

        CSoundManager.Get.PlaySound(Vector3.zero, sSoundName, 0f);
    }

    /// <summary>
    /// The level is forced to Lv1 before the effect, so the effect starts with that level. Removal
    /// then goes through the no-quest-check path.
    /// </summary>
    public void SetNextAreaMoveTmp(GameObject pEntityMain)
    {
        m_nLevel = (int)E_ObstacleLevel.eLv1;

        CEffectEntity pEffectEntity = PlayDestroyEffect();

        if (pEffectEntity != null)
        {
            pEffectEntity.SetMoveCameraInfo(pEntityMain);
        }

        CMapInfoManager.Get.RemoveNoQuestCheckObstacleEntity(m_nAreaIndex, m_nTileIndex, this);
    }

    /// <summary>
    /// Takes an effect entity from the map manager, resets it and starts it at this obstacle's
    /// position with its type and current level. Reset is called directly on the result, so the
    /// manager must supply an entity.
    /// </summary>
    public CEffectEntity PlayDestroyEffect()
    {
        CEffectEntity pReturn = CMapInfoManager.Get.GetEffectEntity();
        pReturn.Reset();
        pReturn.InitStart(m_eCreateEntityObjectType, transform.localPosition, m_nLevel);

        return pReturn;
    }

    /// <summary>
    /// Scales the whole object's transform, whereas the grow-in animation scales only the main
    /// sprite.
    /// </summary>
    void SetScale(float fScale)
    {
        Vector3 vScale = new Vector3(fScale, fScale, fScale);
        transform.localScale = vScale;
    }

    private void Update()
    {
        if (m_bDestroyShow)
        {
            if (m_bDestroyUp)
            {
                // Rises at 1 per second, scaled by frame time.
                m_fDestoryScaleTick += Time.deltaTime * 1f;

                if (m_fDestoryScaleTick >= 1.2f)
                {
                    m_fDestoryScaleTick = 1.2f;
                    m_bDestroyUp = false;
                }

                SetScale(m_fDestoryScaleTick);
            }
            else
            {
                m_fDestoryScaleTick -= Time.deltaTime * 1f;

                // Once the pulse is back at 1, the entity is removed from its area and tile.
                if (m_fDestoryScaleTick <= 1f)
                {
                    m_fDestoryScaleTick = 1f;
                    SetScale(m_fDestoryScaleTick);
                    CMapInfoManager.Get.RemoveObstacleEntity(m_nAreaIndex, m_nTileIndex, this);
                }
                else
                {
                    SetScale(m_fDestoryScaleTick);
                }
            }
            return;
        }

        if (m_bScaleChange)
        {
            // m_pMainSprite is used here without a check, so this path relies on
            // InitObstacleEntity having found a sprite.
            m_fScaleTick += Time.deltaTime * 3f;

            if(m_fScaleTick >= m_fScaleTarget)
            {
                m_bScaleChange = false;
                m_fScaleTick = m_fScaleTarget;
            }

            Vector3 vScale = new Vector3(m_fScaleTick, m_fScaleTick, m_fScaleTick);
            m_pMainSprite.transform.localScale = vScale;
        }

        if (m_bIsDestroy)
        {
            // Cleared first, so the effect and the removal run only once per flag.
            m_bIsDestroy = false;

            PlayDestroyEffect();

            // The quest count increases only when the current quest is obstacle destruction and
            // targets an infection type, and this obstacle is one of the two infection types.
            // Either infection type counts toward either target.
            if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy)
            {
                if (CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionIceFloor || CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionBlockingFloor)
                {
                    if (m_eCreateEntityObjectType == E_EntityObjectType.eInfectionIceFloor || m_eCreateEntityObjectType == E_EntityObjectType.eInfectionBlockingFloor)
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).DestroyObstacleQuestCount++;
                    }
                }
            }
            // Removal runs whether or not the quest count changed.
            CMapInfoManager.Get.RemoveObstacleEntity(m_nAreaIndex, m_nTileIndex, this);
        }
    }
}
