/*
 * Holds the live state of a tile-matching board in one MonoBehaviour. It loads every stage JSON
 * from Resources at start, then for the chosen stage builds the CStageData and the quest, and
 * stores the tile, jewel and obstacle entities of each 9x9 area by area and tile index. Jewels
 * moved in an action sit in m_lstActEntity, directly or queued through m_lstAddActEntity, and
 * CheckSuccess tests each one for lines of 3 to 5 and 2x2 boxes. SetActSuccessEntity then merges
 * or explodes the jewels, adds score and quest progress, and RemoveObstacle breaks obstacles on
 * and beside the match. The GamePlayEvent value picks the phase that Update and
 * Update_SuccessLineCheck run. Many obstacle queries read the shared list
 * m_pLastCheckingObstacleEntity, which GetTileInObstacleList refills, so that lookup has to come
 * right before the query.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using System.Xml.XPath;
using SimpleJSON;

/// <summary>
/// Callers reach this through the static Get property, which returns the instance CProjectManager
/// holds, so every method here acts on that one shared board state.
/// </summary>
public class CMapInfoManager : MonoBehaviour
{
    public static class ObjectName
    {
        public const string Owner = "MapInfoManager";
    }

    /// <summary>
    /// When true, an obstacle-destroy quest picks its random tile through GetTestModeTile. That
    /// method only returns tiles that are empty or hold a movable stone.
    /// </summary>
    public bool m_bTestMode = false;

    /// <summary>
    /// Quest of the stage in play. GetQuestData(int) assigns it. GetQuestAbleRandomTileEntity,
    /// SetActSuccessEntity and the quest checks read it without a null test, so it has to be set
    /// before play starts.
    /// </summary>
    public CQuestData m_pNowQuest = null;

    /// <summary>
    /// Parsed root of each stage file, keyed by the file's Info.Stage number. Initialize logs a
    /// repeated number and then lets the later file overwrite the earlier one.
    /// </summary>
    public Dictionary<int, JSONNode> m_dicAllStageInfo_list = new Dictionary<int, JSONNode>();
    [SerializeField] private float m_fTileScale = 1.0f;
    /// <summary>
    /// InitializeStageInfo builds this for the chosen stage and Clear sets it to null. Star
    /// thresholds, random jewel weights, jewel creators and the current play area are read from it.
    /// </summary>
    [SerializeField]
    private CStageData m_StageData;
    // key : 스테이지 번호, value : 퀘스트 데이터
    private Dictionary<int, CQuestData> m_dicStageQuestInfo = new Dictionary<int, CQuestData>();
    /// <summary>
    /// InitializeStageInfo stores the number here before it validates it, so a rejected negative
    /// number still ends up in this field.
    /// </summary>
    private int m_nStageIndex = 0;
    /// <summary>
    /// Number of stage TextAssets that Initialize found, counted whether or not their stage numbers
    /// were distinct.
    /// </summary>
    [SerializeField]
    private int m_nStageFileCount = 0;

    /// <summary>
    /// Projectiles still in flight. While the event is eProjectTilePlaying, Update goes back to
    /// eNone once this count drops to zero or below.
    /// </summary>
    private int m_nActProjectileCount = 0;

    /// <summary>
    /// Set when Update_JewelChange starts the 3x3 line projectile sequence; Clear resets it.
    /// </summary>
    public bool m_bSpecialAnimationPlaying = false;
    /// <summary>
    /// SetUseLineProjectileDelay sets this. Update clears it and its tick once 0.5 seconds have
    /// passed.
    /// </summary>
    public bool m_bUseDelay = false;
    public float m_fUseDelayTick = 0.0f;

    /// <summary>
    /// Tile columns run from -4 to 4 and rows from 4 down to -4, in tile units around the area
    /// centre. With a tile size of 78, tile 0 sits at (-312, 312), tile 40 at the origin and tile
    /// 80 at (312, -312).
    /// </summary>
    private int m_nTileStartIndexX = -4;
    private int m_nTileStartIndexY = 4;

    /// <summary>
    /// An area is 9 by 9 tiles, giving 81 tile indices 0..80 read row by row from the top. Several
    /// checks below use the literal 80 as the last index.
    /// </summary>
    private int m_nTileLength = 9;
    private int m_nTileCount = 81;

    /// <summary>
    /// Local distance between tile centres. It turns tile offsets into positions and back.
    /// </summary>
    private float m_fTileSize = 78;

    /// <summary>
    /// Set elsewhere to ask for a special removal once the swapped jewels stop moving.
    /// Update_JewelChange handles it once and puts it back to eNone.
    /// </summary>
    public E_SpecialRemoveState m_eSpecialRemoveState = E_SpecialRemoveState.eNone;

    private float m_fAreaMoveTickX = 0.0f;
    private float m_fAreaMoveTickY = 0.0f;
    /// <summary>
    /// 9 tiles of 78 give 702, the width of a whole area.
    /// </summary>
    private float m_fAreaMoveLength = 702;

    /// <summary>
    /// One entry per area of the stage, indexed by area number. InitializeStageInfo clears and
    /// refills it; Clear leaves it alone.
    /// </summary>
    [SerializeField]
    private List<CAreaMoveInfo> m_lstAreaMoveInfo = new List<CAreaMoveInfo>();

    [SerializeField]
    private E_GameAreaPlay m_eGameAreaPlay = E_GameAreaPlay.eNone;

    /// <summary>
    /// Update_JewelReturn sets this to true once a failed swap has been fully undone.
    /// </summary>
    [SerializeField]
    private bool m_bGamePlayAct = false;

    /// <summary>
    /// Phase of the board. Update picks its work from this value, and Update_SuccessLineCheck acts
    /// when it is eEntityRefreshCheing.
    /// </summary>
    public E_GamePlayEvent m_eGamePlayEvent = E_GamePlayEvent.eNone;

    /// <summary>
    /// Maps an area index to every entity registered with AddEntity in that area, such as tiles and
    /// projectiles. Jewels and obstacles are kept in their own stores below.
    /// </summary>
    private Dictionary<int, List<CEntityBase>> m_dicEntitys = new Dictionary<int, List<CEntityBase>>();
    /// <summary>
    /// Every jewel on the board, across all areas. Lookups by area and tile scan this list in order
    /// and take the first hit.
    /// </summary>
    private List<CEntityBase> m_lstJewelEntity = new List<CEntityBase>();
    /// <summary>
    /// Jewel entities of the movable-stone type. RemoveSideObstacleEntity takes one out of here
    /// once that stone's change starts.
    /// </summary>
    private List<CJewelEntity> m_lstBlockingMoveAbleStoneJewelEntity = new List<CJewelEntity>();

    // key : areaIndex, value : obstacle
    // key : tileIndex, value : obstacle
    private Dictionary<int, Dictionary<int, List<CObstacleEntity>>> m_dicObstacleEntitys = new Dictionary<int, Dictionary<int, List<CObstacleEntity>>>();

    // 마지막 체킹된 타일 엔티티
    private CEntityBase m_pLastCheckingEntity = null;

    /// <summary>
    /// Scratch list that GetTileInObstacleList clears and refills with one tile's obstacles.
    /// IsHigherLevelObstacle, GetLastCheckingObstacleToHigher and the other last-checked queries
    /// read whichever tile was looked up most recently. GetTileInObstacleList also returns this
    /// same list object.
    /// </summary>
    private List<CObstacleEntity> m_pLastCheckingObstacleEntity = new List<CObstacleEntity>();

    /// <summary>
    /// Jewels moved in the current action. CheckSuccess tests each of them as a match centre, and
    /// the update methods empty this list when a phase ends.
    /// </summary>
    [SerializeField] private List<CEntityBase> m_lstActEntity = new List<CEntityBase>();
    /// <summary>
    /// Jewels queued for a later check, such as a jewel freed when its obstacle is removed.
    /// Update_SuccessLineCheck moves them into m_lstActEntity.
    /// </summary>
    private List<CEntityBase> m_lstAddActEntity = new List<CEntityBase>();

    /// <summary>
    /// Run found by the latest IsLineStraightSuccess_H call. Each call clears it first, so it only
    /// holds the result for the last centre tested.
    /// </summary>
    private List<CJewelEntity> lstSuccessLine_H = new List<CJewelEntity>();
    /// <summary>
    /// Run found by the latest IsLineStraightSuccess_V call, cleared the same way at the start of
    /// every call.
    /// </summary>
    private List<CJewelEntity> lstSuccessLine_V = new List<CJewelEntity>();
    /// <summary>
    /// The four jewels of the box that IsBox2x2Success found. CheckSuccess clears it before each
    /// box test.
    /// </summary>
    private List<CJewelEntity> lstSuccessLine_2x2 = new List<CJewelEntity>();

    /// <summary>
    /// Distinct tile indices of the current match, filled by MakeSideSuccessIndex. RemoveObstacle
    /// breaks on-tile floor obstacles on these tiles.
    /// </summary>
    private List<int> m_lstAllInSuccess = new List<int>();
    /// <summary>
    /// Tiles next to the match in the four straight directions that are not in the match.
    /// RemoveObstacle tries side obstacles on them.
    /// </summary>
    private List<int> m_lstSideSuccess = new List<int>();
    /// <summary>
    /// Tile of the jewel the others merge into. It is kept out of m_lstAllInSuccess and is -1 when
    /// the match has no such jewel.
    /// </summary>
    private int m_CopulSuccessMainIndex = -1;
    // 성공 타일 중에 주변에 스파이더가 있는 타일 리스트
    private List<int> m_lstSpiderWebIndex = new List<int>();

    /// <summary>
    /// Latched to true the first time a match turns on fill mode, and kept until ResetFillMode.
    /// Later combo matches use it to keep fill mode going.
    /// </summary>
    private bool m_bOneTimeFillState = false;
    /// <summary>
    /// Fill mode for the current match only. SetActSuccessEntity turns it off at the start of each
    /// match and back on if a matched tile sits on fill floor.
    /// </summary>
    private bool m_bFillState = false;
    /// <summary>
    /// Fill mode carried across a combo. It is cleared when a match happens while no combo is
    /// running.
    /// </summary>
    private bool m_bSideFillState = false;
    /// <summary>
    /// Reset to zero whenever a match turns fill mode on.
    /// </summary>
    private float m_fFillDelayTick = 0.0f;
    private float m_fFillDelayTime = 0.1f;

    /// <summary>
    /// While true, IsDestroyEntityTime reports the 0.2 second delay that SetActDelayTime started.
    /// </summary>
    private bool m_bDestroyEntity = false;
    private float m_fDestroyEntityDelayTick = 0.0f;
    private float m_fDestroyEntityDelayTime = 0.2f;

    
    /// <summary>
    /// Released effects waiting for reuse. GetEffectEntity takes from here before it asks the scene
    /// for a new effect.
    /// </summary>
    private Queue<CEffectEntity> m_QueEffectEntity = new Queue<CEffectEntity>();
    /// <summary>
    /// The same kind of pool for score popups, used by GetScoreUI and ReleaseScoreUI.
    /// </summary>
    private Queue<CUIGetPoint> m_QueScoreUI = new Queue<CUIGetPoint>();
    
    /// <summary>
    /// When true, a swap that makes no match stays in place instead of being sent back.
    /// </summary>
    private bool m_bIsIgnoreMove = false;

    /// <summary>
    /// Returns the instance registered with CProjectManager, not a field of this class. That
    /// instance can differ from this in a second copy of the component.
    /// </summary>
    public static CMapInfoManager Get
    {
        get
        {
            return CProjectManager.Get.MapInfoManager;
        }
    }
    public bool IsIgnoreMove
    {
        set
        {
            m_bIsIgnoreMove = value;
        }

        get
        {
            return m_bIsIgnoreMove;
        }
    }
    public E_GamePlayEvent GamePlayEvent
    {
        set
        {
            m_eGamePlayEvent = value;
        }

        get
        {
            return m_eGamePlayEvent;
        }
    }

    public E_GameAreaPlay GameAreaPlay
    {
        set
        {
            m_eGameAreaPlay = value;
        }

        get
        {
            return m_eGameAreaPlay;
        }
    }

    public CStageData CurrentStageData
    {
        get
        {
            return m_StageData;
        }

        set
        {
            m_StageData = value;
        }
    }

    public int StageIndex
    {
        get
        {
            return m_nStageIndex;
        }
    }

    public int StageFileCount
    {
        get
        {
            return m_nStageFileCount;
        }
    }

    public int TileStartIndexX
    {
        get
        {
            return m_nTileStartIndexX;
        }
    }

    public int TileStartIndexY
    {
        get
        {
            return m_nTileStartIndexY;
        }
    }

    public int TileLength
    {
        get
        {
            return m_nTileLength;
        }
    }

    public float TileSize
    {
        get
        {
            return m_fTileSize;
        }
    }

    public CEntityBase LastCheckingEntity
    {
        get
        {
            return m_pLastCheckingEntity;
        }
    }

    public List<CObstacleEntity> LastCheckObstacleEntity
    {
        get
        {
            return m_pLastCheckingObstacleEntity;
        }
    }

    /// <summary>
    /// Update_JewelReturn sets this to true after an undone swap; outside code may read it to allow
    /// the next action.
    /// </summary>
    public bool IsGamePlayAct
    {
        get
        {
            return m_bGamePlayAct;
        }
        set
        {
            m_bGamePlayAct = value;
        }
    }

    /// <summary>
    /// True while any jewel is waiting in m_lstActEntity to be checked.
    /// </summary>
    public bool IsActEntityCount
    {
        get
        {
            return m_lstActEntity.Count > 0 ? true : false;
        }
    }

    public int ActProjectileCount
    {
        get
        {
            return m_nActProjectileCount;
        }
        set
        {
            m_nActProjectileCount = value;
        }
    }

    public List<CJewelEntity> BlockingMoveAbleStoneJewelEntity
    {
        get
        {
            return m_lstBlockingMoveAbleStoneJewelEntity;
        }
        set
        {
            m_lstBlockingMoveAbleStoneJewelEntity = value;
        }
    }

    /// <summary>
    /// The setter changes only the per-match flag. The getter is also true while the combo flag
    /// m_bSideFillState is set, so assigning false alone does not make IsFillState false.
    /// </summary>
    public bool IsFillState
    {
        set
        {
            m_bFillState = value;
        }

        get
        {
            // Either flag is enough. The checks after this one can only return false.
            if(m_bFillState == true || m_bSideFillState == true)
            {
                return true;
            }
            if(m_bFillState == false)
            {
                return false;
            }
            return false;
        }
    }

    // Use this for initialization
    void Start ()
    {
		
	}
	
    // 스테이지 정보 파싱해서 스테이지가 가지고 있는 블럭, 오브젝트 정보 넣기
	public void Initialize()
    {
        // Every TextAsset under Resources/ProjectData/Stage is one stage. All of them are parsed
        // here, so later stage loads only read from the two dictionaries.
        string strPath = "ProjectData/Stage";
        var pStage = Resources.LoadAll<TextAsset>(strPath);
        UnityEngine.Debug.LogError("CMapInfoManager::Initialize()::pStage.Length = " + pStage.Length);
        if (pStage == null || pStage.Length <= 0)
        {
            UnityEngine.Debug.LogError("Stage File Load Failed");
            return;
        }

        // Counts files, not distinct stage numbers.
        m_nStageFileCount = pStage.Length;

        foreach (var pTxTAsset in pStage)
        {
            JSONNode pRoot = JSON.Parse(pTxTAsset.text);
            // The stage number comes from the file's Info.Stage value, not from the file name or
            // the load order.
            int nStageIndex = int.Parse(pRoot["Info"]["Stage"].Value);
            // A repeated number is only logged. The assignment below overwrites the earlier root.
            if (m_dicAllStageInfo_list.ContainsKey(nStageIndex))
            {
                UnityEngine.Debug.LogError("Error - Already Added Data");
            }
            m_dicAllStageInfo_list[nStageIndex] = pRoot;

            // Quest rules are parsed once per stage and kept, so GetQuestData(int) can hand back
            // the same object, along with any progress recorded on it.
            CQuestData pQuestData = new CQuestData();
            GetQuestData(pRoot, pQuestData, nStageIndex);
            m_dicStageQuestInfo[nStageIndex] = pQuestData;
        }
    }

    /// <summary>
    /// Only clears the in-game UI. Unlike Clear, it leaves the board state untouched.
    /// </summary>
    public void InGameClear()
    {
        UnityEngine.Debug.LogError("CSceneManager.Get.CurrentScene = " + CSceneManager.Get.CurrentScene);
        if (CSceneManager.Get.CurrentScene != null)
        {
            UnityEngine.Debug.LogError("(CSceneInGame)CSceneManager.Get.CurrentScene = " + (CSceneInGame)CSceneManager.Get.CurrentScene);
            if ((CSceneInGame)CSceneManager.Get.CurrentScene != null)
            {
                UnityEngine.Debug.LogError("((CSceneInGame)CSceneManager.Get.CurrentScene).UIInGameManager = " + ((CSceneInGame)CSceneManager.Get.CurrentScene).UIInGameManager);
                if (((CSceneInGame)CSceneManager.Get.CurrentScene).UIInGameManager != null)
                {
                    ((CSceneInGame)CSceneManager.Get.CurrentScene).UIInGameManager.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Resets everything tied to the stage in play before a new stage loads. That covers the UI,
    /// the event, the entity stores, the success lists, the counters and the score. It also
    /// destroys pooled effects and popups and sets the area play state to none.
    /// </summary>
    public void Clear()
    {
        if (CSceneManager.Get.CurrentScene != null)
        {
            if ((CSceneInGame)CSceneManager.Get.CurrentScene != null)
            {
                if (((CSceneInGame)CSceneManager.Get.CurrentScene).UIInGameManager != null)
                {
                    ((CSceneInGame)CSceneManager.Get.CurrentScene).UIInGameManager.Clear();
                }
            }
        }
        // Going back to eNone stops Update from running a swap or return phase for the old board.
        GamePlayEvent = E_GamePlayEvent.eNone;
        if (m_StageData != null)
        {
            m_StageData = null;
        }
        // Only drops references. This method does not destroy the entity GameObjects in these
        // stores.
        m_dicEntitys.Clear();
        m_lstJewelEntity.Clear();
        // Only the current act list is emptied here. InitNextAreaMoving empties both the current
        // and the pending list.
        ClearActEntity();
        lstSuccessLine_H.Clear();
        lstSuccessLine_V.Clear();
        lstSuccessLine_2x2.Clear();
        m_dicObstacleEntitys.Clear();
        m_pLastCheckingObstacleEntity.Clear();
        m_nActProjectileCount = 0;
        m_eSpecialRemoveState = E_SpecialRemoveState.eNone;
        m_bSpecialAnimationPlaying = false;
        m_lstBlockingMoveAbleStoneJewelEntity.Clear();
        // The score is reset together with the board, so a restarted stage begins at zero.
        CGameDataManager.Get.m_pScoreInfo.InitScoreInfo();

        
        // Only pooled, inactive objects are destroyed. Effects and popups still handed out are not
        // tracked by the queues.
        foreach (CEffectEntity pEffect in m_QueEffectEntity)
        {
            if (pEffect != null)
            {
                Destroy(pEffect.gameObject);
            }
        }
        m_QueEffectEntity.Clear();
        foreach (CUIGetPoint pScoreUI in m_QueScoreUI)
        {
            if (pScoreUI != null)
            {
                Destroy(pScoreUI.gameObject);
            }
        }
        m_QueScoreUI.Clear();

        GameAreaPlay = E_GameAreaPlay.eNone;

    }

    public void ClearActEntity()
    {
        m_lstActEntity.Clear();
    }

    /// <summary>
    /// Returns null, after logging, for a stage number that no file declared.
    /// </summary>
    public JSONNode GetStageNode(int nIndex)
    {
        if(m_dicAllStageInfo_list.ContainsKey(nIndex) == false)
        {
            UnityEngine.Debug.LogError("m_dicAllStageInfo_list.ContainsKey(nIndex) == false : nIndex = " + nIndex);
            return null;
        }
        return m_dicAllStageInfo_list[nIndex];
    }

    /// <summary>
    /// Besides returning the quest, this makes it the current quest in m_pNowQuest, which the
    /// board's quest checks read.
    /// </summary>
    public CQuestData GetQuestData(int nStageIndex)
    {
        if(m_dicStageQuestInfo.ContainsKey(nStageIndex) == false)
        {
            UnityEngine.Debug.LogError("m_dicStageQuestInfo.ContainsKey(nStageIndex) == false : nStageIndex = " + nStageIndex);
            return null;
        }
        // The stored object is shared, so progress counted on it stays with the stage entry.
        m_pNowQuest = m_dicStageQuestInfo[nStageIndex];
        return m_dicStageQuestInfo[nStageIndex];
    }

    // 최대 점수당 프로그래스 비율 계산
    public float GetStarProgressRate(int nTotalScore, out int nStarCount)
    {
        // Splits the bar into thirds: 0 to 0.333 before star 1, 0.333 to 0.666 up to star 2, and
        // 0.666 to 1.0 up to star 3. With thresholds 1000, 2000 and 3000, a score of 1500 gives
        // 0.333 + 0.5 * 0.333 = 0.4995 with one star. A score of 2500 gives 0.666 + 0.5 * 0.334 =
        // 0.833 with two stars.
        float fResult = 0.0f;
        nStarCount = 0;
        int nPoint = nTotalScore;
        // The clamped nPoint is only used for the zero test below. The brackets use the unclamped
        // total.
        if(nPoint > m_StageData.m_nStar3_Score)
        {
            nPoint = m_StageData.m_nStar3_Score;
        }
        // A score of zero returns 0 with zero stars, before any division.
        if(nPoint == 0)
        {
            return 0;
        }
        int nStar_1_Score = m_StageData.m_nStar1_Score;
        int nStar_2_Score = m_StageData.m_nStar2_Score;
        int nStar_3_Score = m_StageData.m_nStar3_Score;
        float fPoint = 0;
        float fLength = 0;
        float fMaxRate = 0;
        if (nTotalScore >= 0 && nTotalScore < nStar_1_Score)
        {
            fMaxRate = 0;
            fPoint = nTotalScore - fMaxRate;
            fLength = nStar_1_Score- fMaxRate;
            fResult = (fPoint / fLength) * 0.333f;
            nStarCount = 0;
        }
        else if (nTotalScore >= nStar_1_Score && nTotalScore < nStar_2_Score)
        {
            // Within a bracket, progress is the share of the distance from the lower threshold to
            // the upper one.
            fMaxRate = nStar_1_Score;
            fPoint = nTotalScore - fMaxRate;
            fLength = nStar_2_Score - fMaxRate;
            fResult = (fPoint / fLength) * 0.333f + 0.333f;
            nStarCount = 1;
        }
        else if (nTotalScore >= nStar_2_Score && nTotalScore < nStar_3_Score)
        {
            fMaxRate = nStar_2_Score;
            fPoint = nTotalScore - fMaxRate;
            fLength = nStar_3_Score - fMaxRate;
            fResult = (fPoint / fLength) * 0.334f + 0.666f;
            nStarCount = 2;
        }
        else if (nTotalScore >= nStar_3_Score)
        {
            // At or above the third threshold the bar is full and all three stars are earned.
            fResult = 1.0f;
            nStarCount = 3;
        }
        return fResult;
    }

    /// <summary>
    /// Reports whether a local position rounds to a tile column or row outside -4..4. For example x
    /// = 400 rounds to column 5, so it lies outside this area.
    /// </summary>
    public bool IsOtherArea(Vector3 vPosition)
    {
        bool bOtherArea = false;
        int nStartX = Mathf.RoundToInt(vPosition.x / m_fTileSize);
        // Reads the same start index through Get instead of the field.
        if (nStartX < CMapInfoManager.Get.TileStartIndexX)
        {
            bOtherArea = true;
        }
        else
        {
            if (nStartX > m_nTileStartIndexX * -1)
            {
                bOtherArea = true;
            }
        }

        int nStartY = Mathf.RoundToInt(vPosition.y / m_fTileSize);
        if (nStartY > m_nTileStartIndexY)
        {
            bOtherArea = true;
        }
        else
        {
            if (nStartY < m_nTileStartIndexY * -1)
            {
                bOtherArea = true;
            }
        }
        return bOtherArea;
    }

    /// <summary>
    /// Converts a local position to a tile index by rounding to tile units, clamping into the grid
    /// and taking row * 9 + column. (78, 156) gives column 5 and row 2, so index 23, and
    /// TileIndexToLocalPosition(23) gives the position back.
    /// </summary>
    public int LocalPositionToTileIndex(Vector3 vPosition)
    {
        int nResultTileIndex = -1;
        int nStartX = Mathf.RoundToInt(vPosition.x / m_fTileSize);
        // A position outside the grid clamps to the nearest edge tile instead of failing, so the
        // result is always in 0..80.
        if (nStartX < m_nTileStartIndexX)
        {
            nStartX = m_nTileStartIndexX;
        }
        else
        {
            if (nStartX > m_nTileStartIndexX * -1)
            {
                nStartX = m_nTileStartIndexX * -1;
            }
        }

        int nStartY = Mathf.RoundToInt(vPosition.y / m_fTileSize);
        if (nStartY > m_nTileStartIndexY)
        {
            nStartY = m_nTileStartIndexY;
        }
        else
        {
            if (nStartY < m_nTileStartIndexY * -1)
            {
                nStartY = m_nTileStartIndexY * -1;
            }
        }

        int nArrayX = nStartX - m_nTileStartIndexX;
        // The row index grows downward because rows are counted from the top (y = 4) towards y =
        // -4.
        int nArrayY = m_nTileStartIndexY - nStartY;
        nResultTileIndex = nArrayY * m_nTileLength + nArrayX;
        return nResultTileIndex;
    }

    /// <summary>
    /// Inverse of LocalPositionToTileIndex: column = index % 9 - 4 and row = 4 - index / 9, each
    /// multiplied by 78. Index 80 gives (312, -312). The index is not range-checked.
    /// </summary>
    public Vector3 TileIndexToLocalPosition(int nTileIndex)
    {
        int nReturnX = (nTileIndex % m_nTileLength) + m_nTileStartIndexX;
        int nReturnY = m_nTileStartIndexY - (nTileIndex / m_nTileLength);

        float fPositionX = nReturnX * m_fTileSize;
        float fPositionY = nReturnY * m_fTileSize;
        Vector3 vResult = new Vector3(fPositionX, fPositionY, 0);

        return vResult;
    }

    public int GetAreaSize()
    {
        return m_lstAreaMoveInfo.Count;
    }

    /// <summary>
    /// Only the upper bound is checked; an index at or past the end returns null.
    /// </summary>
    public CAreaMoveInfo GetAreaMoveInfo(int nAreaIndex)
    {
        if (nAreaIndex >= m_lstAreaMoveInfo.Count)
        {
            return null;
        }
        return m_lstAreaMoveInfo[nAreaIndex];
    }

    public List<CAreaMoveInfo> GetAreaMoveInfoList()
    {
        return m_lstAreaMoveInfo;
    }

    /// <summary>
    /// Moves every registered entity, jewel and obstacle, plus every jewel creator's spawn
    /// position, by the same offset, so the board keeps its layout while an area slides into view.
    /// </summary>
    public void AllPositionReset(Vector3 vMovePos)
    {
        foreach (List<CEntityBase> pEntityList in m_dicEntitys.Values)
        {
            foreach (CEntityBase pEntity in pEntityList)
            {
                pEntity.transform.localPosition += vMovePos;
            }
        }

        foreach (CEntityBase pEntity in m_lstJewelEntity)
        {
            pEntity.transform.localPosition += vMovePos;
        }
        foreach (Dictionary<int, List<CObstacleEntity>> dicObstacles in m_dicObstacleEntitys.Values)
        {
            foreach (List<CObstacleEntity> pEntityList in dicObstacles.Values)
            {
                foreach (CObstacleEntity pEntity in pEntityList)
                {
                    pEntity.transform.localPosition += vMovePos;
                }
            }
        }
        
        // 퍼센테이지 UI 소환 위치 이동
        Dictionary<int, List<CJewelCreator>> dicJewelCreator = CMapInfoManager.Get.CurrentStageData.GetAllJewelCreator();
        // Creator positions are stored values, not objects in the scene, so they have to be
        // shifted here as well.
        foreach (List<CJewelCreator> lstUse in dicJewelCreator.Values)
        {
            foreach(CJewelCreator pCreator in lstUse)
            {
                pCreator.CreatorWorldPos += vMovePos;
            }
        }
    }

    /// <summary>
    /// Hides the jewel images of every area except nCheckArea. Tiles and obstacles are not touched.
    /// </summary>
    public void AllAreaHide(int nCheckArea)
    {
        foreach (CAreaMoveInfo pAreaInfo in m_lstAreaMoveInfo)
        {
            if(pAreaInfo.m_nAreaIndex == nCheckArea)
            {
                continue;
            }
            OneAreaHide(pAreaInfo.m_nAreaIndex);
        }
    }

    /// <summary>
    /// bActive false hides the image. A non-jewel found in the jewel list is logged and skipped.
    /// </summary>
    private void OneAreaHide(int nHideArea, bool bActive = false)
    {
        List<CEntityBase> pListJewelEntity = GetJewelEntityList(nHideArea);
        foreach (CEntityBase pEntityBase in pListJewelEntity)
        {
            CJewelEntity pJewelEntity = pEntityBase as CJewelEntity;
            if (pJewelEntity == null)
            {
                UnityEngine.Debug.LogError("pJewelEntity == null");
                continue;
            }
            pJewelEntity.SetActiveImage(bActive);
        }
    }

    /// <summary>
    /// Reuses a released effect when one is waiting; otherwise the in-game scene creates a new
    /// random effect. Either way it is activated before it is returned.
    /// </summary>
    public CEffectEntity GetEffectEntity()
    {
        CEffectEntity pResult = null;
        if (m_QueEffectEntity.Count > 0)
        {
            pResult = m_QueEffectEntity.Dequeue();
        }
        else
        {
            pResult = ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateRandomEffect();
        }
        pResult.gameObject.SetActive(true);
        return pResult;
    }

    /// <summary>
    /// Deactivates the effect and queues it for GetEffectEntity. The caller should not keep using
    /// it after this.
    /// </summary>
    public void ReleaseEffect(CEffectEntity pEffect)
    {
        pEffect.gameObject.SetActive(false);
        m_QueEffectEntity.Enqueue(pEffect);
    }

    /// <summary>
    /// Same pooling as GetEffectEntity, but the scene creates a score popup when the queue is
    /// empty.
    /// </summary>
    public CUIGetPoint GetScoreUI()
    {
        CUIGetPoint pResult = null;
        if (m_QueScoreUI.Count > 0)
        {
            pResult = m_QueScoreUI.Dequeue();
        }
        else
        {
            pResult = ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateScoreUI();
        }
        pResult.gameObject.SetActive(true);
        return pResult;
    }

    /// <summary>
    /// Deactivates the popup and queues it for GetScoreUI.
    /// </summary>
    public void ReleaseScoreUI(CUIGetPoint pScoreUI)
    {
        pScoreUI.gameObject.SetActive(false);
        m_QueScoreUI.Enqueue(pScoreUI);
    }

    // jewelEntity 제거
    public void RemoveJewelEntity(int nBlockArea, int nTileIndex)
    {
        // Removes and destroys the first jewel at this area and tile. The break right after Remove
        // ends the loop, so the changed list is not walked further. Nothing happens if no jewel is
        // there.
        foreach (CEntityBase pEntityBase in m_lstJewelEntity)
        {
            if (pEntityBase.AreaIndex == nBlockArea && pEntityBase.TileIndex == nTileIndex)
            {
                m_lstJewelEntity.Remove(pEntityBase);
                Destroy(pEntityBase.transform.gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// The entity is passed in directly, so nBlockArea plays no part in the removal.
    /// </summary>
    public void RemoveJewelEntity(int nBlockArea, CEntityBase pEntity)
    {
        m_lstJewelEntity.Remove(pEntity);
        Destroy(pEntity.transform.gameObject);
    }

	/// <summary>
	/// Finds the first entity of the given kind at the tile, then removes it from its area list and
	/// destroys it. Logs and stops when there is none.
	/// </summary>
	public void RemoveEntity(E_EntityKind eRemoveType, int nBlockArea, int nTileIndex)
    {
        CEntityBase pEntityBase = GetEntity(eRemoveType, nBlockArea, nTileIndex);
        if (pEntityBase == null)
        {
            UnityEngine.Debug.LogError("RemoveEntity()::pEntityBase == null");
            return;
        }
        RemoveEntity(nBlockArea, pEntityBase);
    }

    /// <summary>
    /// Removes from m_dicEntitys only. A jewel or obstacle kept in the other stores stays there.
    /// </summary>
    public void RemoveEntity(int nBlockArea, CEntityBase pEntity)
    {
        if (m_dicEntitys.ContainsKey(nBlockArea) == false)
        {
            UnityEngine.Debug.LogError("m_dicEntitys.ContainsKey(nBlockArea) == false : nBlockArea = " + nBlockArea);
            return;
        }
        if(pEntity == null)
        {
            UnityEngine.Debug.LogError("pEntity = null");
            return;
        }

        m_dicEntitys[nBlockArea].Remove(pEntity);
        Destroy(pEntity.transform.gameObject);
    }

    /// <summary>
    /// Unlike RemoveJewelEntity, this leaves the GameObject alive and only drops it from the jewel
    /// list. It stops after the first match.
    /// </summary>
    public void RemoveOnlyJewelEntity(int nBlockArea, int nTileIndex)
    {
        int nArea = -1;
        int nTile = -1;
        foreach (CEntityBase pEntityBase in m_lstJewelEntity)
        {
            nArea = (pEntityBase as CJewelEntity).AreaIndex;
            nTile = (pEntityBase as CJewelEntity).TileIndex;

            if (nArea == nBlockArea && nTile == nTileIndex)
            {
                UnityEngine.Debug.LogError("Remove Success : m_lstJewelEntity.Count = " + m_lstJewelEntity.Count);
                m_lstJewelEntity.Remove(pEntityBase);
                UnityEngine.Debug.LogError("m_lstJewelEntity.Count = " + m_lstJewelEntity.Count);
                return;
            }
        }
    }

    /// <summary>
    /// Builds a new flat list of every obstacle in every area and tile. Changing the returned list
    /// does not change the store.
    /// </summary>
    public List<CObstacleEntity> GetObstacleEntityList()
    {
        List<CObstacleEntity> pResult = new List<CObstacleEntity>();
        foreach (Dictionary<int, List<CObstacleEntity>> pAreaObstacle in m_dicObstacleEntitys.Values)
        {
            foreach (List<CObstacleEntity> pObstacleEntity in pAreaObstacle.Values)
            {
                foreach (CObstacleEntity pEntity in pObstacleEntity)
                {
                    pResult.Add(pEntity);
                }
            }
        }
        return pResult;
    }

    /// <summary>
    /// Same flattening for one area. An area with no obstacles gives an empty list, not null.
    /// </summary>
    public List<CObstacleEntity> GetAreaObstacleEntityList(int nAreaIndex)
    {
        List<CObstacleEntity> pResult = new List<CObstacleEntity>();

        if(m_dicObstacleEntitys.ContainsKey(nAreaIndex) == false)
        {
            return pResult;
        }
        foreach (List<CObstacleEntity> pObstacleEntity in m_dicObstacleEntitys[nAreaIndex].Values)
        {
            foreach (CObstacleEntity pEntity in pObstacleEntity)
            {
                pResult.Add(pEntity);
            }
        }
        return pResult;
    }

    /// <summary>
    /// Runs after an obstacle leaves a tile. If another obstacle remains and the highest one,
    /// ignoring goal points, fill floors and moving items, ranks above the movable stone, the jewel
    /// stays locked. Otherwise the jewel on the tile is queued for a match check and the destroy
    /// delay restarts.
    /// </summary>
    private void CheckRemoveObstacleToSuccessJewel(int nAreaIndex, int nTileIndex)
    {
        // 사라진 장애물 타일에 지워지지 않은 장애물 리스트에 존재할 경우 패스
        bool bNextActiveCheck = true;
        // This lookup refills m_pLastCheckingObstacleEntity, which the next line reads.
        if (Get.GetTileInObstacleList(nAreaIndex, nTileIndex).Count > 0)
        {
            CObstacleEntity pCheckObstacle = Get.GetLastCheckingObstacleToHigher(false, E_EntityObjectType.eMovingItem);
            if(pCheckObstacle != null && pCheckObstacle.CreateEntityObjectType > E_EntityObjectType.eBlockingMoveAbleStone)
            {
                bNextActiveCheck = false;
            }
        }

        if (bNextActiveCheck)
        {
            CEntityBase pJewelEntity = Get.GetJewelEntity(nAreaIndex, nTileIndex);
            if (pJewelEntity != null)
            {
                // The jewel is queued rather than added to m_lstActEntity directly.
                // Update_SuccessLineCheck moves it over on its next pass.
                AddNextActEntity(pJewelEntity);
                Get.SetActDelayTime();
            }
        }
    }

    /// <summary>
    /// Removes one obstacle from its tile list, re-checks the freed jewel and the obstacle quest,
    /// destroys the object, then checks the star quest on what is left of the tile.
    /// </summary>
    public void RemoveObstacleEntity(int nAreaIndex, int nTileIndex, CObstacleEntity pEntity)
    {
        if(m_dicObstacleEntitys.ContainsKey(nAreaIndex) == false)
        {
            UnityEngine.Debug.LogError("RemoveObstacleEntity()::m_dicObstacleEntitys.ContainsKey(nAreaIndex) == false");
            UnityEngine.Debug.Log("nAreaIndex = " + nAreaIndex);
            return;
        }
        if (m_dicObstacleEntitys[nAreaIndex].ContainsKey(nTileIndex) == false)
        {
            UnityEngine.Debug.LogError("RemoveObstacleEntity()::m_dicObstacleEntitys[nAreaIndex].ContainsKey(nTileIndex) == false");
            UnityEngine.Debug.Log("nTileIndex = " + nTileIndex);
            return;
        }

        // The obstacle leaves the store before the quest check, so CheckDestroyObstacleQuest no
        // longer sees it on the board.
        m_dicObstacleEntitys[nAreaIndex][nTileIndex].Remove(pEntity);        
        // Uses the entity's own area and tile rather than the arguments; callers pass the same
        // values.
        CheckRemoveObstacleToSuccessJewel(pEntity.AreaIndex, pEntity.TileIndex);
        CheckDestroyObstacleQuest(pEntity.CreateEntityObjectType);

        Destroy(pEntity.transform.gameObject);

        // 스타 아이템 - 파괴 가능 아이템 퀘스트 수행중인 경우 - 퀘스트 스타 아이템이 있는 경우 - 단일 스타 아이템 위에 장애물이 있는 경우
        CheckSearchStarQuest(nAreaIndex, nTileIndex);
    }

    /// <summary>
    /// Same removal, without the obstacle and star quest checks.
    /// </summary>
    public void RemoveNoQuestCheckObstacleEntity(int nAreaIndex, int nTileIndex, CObstacleEntity pEntity)
    {
        if (m_dicObstacleEntitys.ContainsKey(nAreaIndex) == false)
        {
            UnityEngine.Debug.LogError("RemoveObstacleEntity()::m_dicObstacleEntitys.ContainsKey(nAreaIndex) == false");
            UnityEngine.Debug.Log("nAreaIndex = " + nAreaIndex);
            return;
        }

        if (m_dicObstacleEntitys[nAreaIndex].ContainsKey(nTileIndex) == false)
        {
            UnityEngine.Debug.LogError("RemoveObstacleEntity()::m_dicObstacleEntitys[nAreaIndex].ContainsKey(nTileIndex) == false");
            UnityEngine.Debug.Log("nTileIndex = " + nTileIndex);
            return;
        }
        m_dicObstacleEntitys[nAreaIndex][nTileIndex].Remove(pEntity);
        CheckRemoveObstacleToSuccessJewel(pEntity.AreaIndex, pEntity.TileIndex);

        Destroy(pEntity.transform.gameObject);
    }

    /// <summary>
    /// A non-jewel is logged but still added.
    /// </summary>
    public void AddJewelEntity(int nBlockArea, CEntityBase pEntity)
    {
        if ((pEntity as CJewelEntity) == null)
        {
            UnityEngine.Debug.LogError("(pEntity as CJewelEntity) == null");
        }
        m_lstJewelEntity.Add(pEntity);
    }

    /// <summary>
    /// Creates the area's list the first time that area gets an entity.
    /// </summary>
    public void AddEntity(int nBlockArea, CEntityBase pEntity)
    {
        List<CEntityBase> pNowEntityInfo = null;
        if (m_dicEntitys.ContainsKey(nBlockArea) == false)
        {
            pNowEntityInfo = new List<CEntityBase>();
            pNowEntityInfo.Add(pEntity);
            m_dicEntitys[nBlockArea] = pNowEntityInfo;
        }
        else
        {
            pNowEntityInfo = m_dicEntitys[nBlockArea];
            pNowEntityInfo.Add(pEntity);
        }
    }

    /// <summary>
    /// Creates the nested area and tile containers on first use. Several obstacles can stack on one
    /// tile, kept in the order they were added.
    /// </summary>
    public void AddObstacleEntity(int nBlockArea, int nTileIndex, CObstacleEntity pObstacleEntity)
    {
        Dictionary<int, List<CObstacleEntity>> pAreaObstacleInfo = null;
        List<CObstacleEntity> pTileObstacleInfo = null;
        if (m_dicObstacleEntitys.ContainsKey(nBlockArea) == false)
        {
            pAreaObstacleInfo = new Dictionary<int, List<CObstacleEntity>>();
            pTileObstacleInfo = new List<CObstacleEntity>();
            pTileObstacleInfo.Add(pObstacleEntity);
            pAreaObstacleInfo[nTileIndex] = pTileObstacleInfo;
            m_dicObstacleEntitys[nBlockArea] = pAreaObstacleInfo;
        }
        else
        {
            pAreaObstacleInfo = m_dicObstacleEntitys[nBlockArea];
            if (pAreaObstacleInfo.ContainsKey(nTileIndex) == false)
            {
                pTileObstacleInfo = new List<CObstacleEntity>();
                pTileObstacleInfo.Add(pObstacleEntity);
                m_dicObstacleEntitys[nBlockArea][nTileIndex] = pTileObstacleInfo;
            }
            else
            {
                pTileObstacleInfo = pAreaObstacleInfo[nTileIndex];
                pTileObstacleInfo.Add(pObstacleEntity);
            }
        }
    }

    /// <summary>
    /// Returns the live list, so changes made by the caller change the store. An unknown area gives
    /// null after a log.
    /// </summary>
    public List<CEntityBase> GetEntityList(int nBlockArea)
    {
        if (m_dicEntitys.ContainsKey(nBlockArea) == false)
        {
            UnityEngine.Debug.LogError("Error : m_dicEntitys.ContainsKey(nBlockArea) == false : nBlockArea = " + nBlockArea);
            return null;
        }
        return m_dicEntitys[nBlockArea];
    }

    /// <summary>
    /// Builds a new list of the jewels in one area, in jewel-list order.
    /// </summary>
    public List<CEntityBase> GetJewelEntityList(int nBlockArea)
    {
        List<CEntityBase> pListReturn = new List<CEntityBase>();
        foreach (CEntityBase pEntityBase in m_lstJewelEntity)
        {
            if (pEntityBase.AreaIndex == nBlockArea)
            {
                pListReturn.Add(pEntityBase);
            }
        }
        return pListReturn;
    }

    /// <summary>
    /// Chooses a random tile other than nTileIndex, fitted to the quest. Score quests avoid tiles
    /// holding a movable stone, and block-removal quests prefer tiles with a quest jewel.
    /// Obstacle-removal quests prefer tiles with the target obstacle, and move quests avoid tiles
    /// holding a moving item. Returns null for an unknown area or a condition not listed.
    /// </summary>
    public CTileEntity GetQuestAbleRandomTileEntity(int nAreaIndex, int nTileIndex)
    {
        if (m_dicEntitys.ContainsKey(nAreaIndex) == false)
        {
            UnityEngine.Debug.LogError("Error : m_dicEntitys.ContainsKey(nAreaIndex) == false : nAreaIndex = " + nAreaIndex);
            return null;
        }

        CTileEntity pResult = null;
        // m_pNowQuest must already have been set by GetQuestData(int).
        switch (m_pNowQuest.QuestCondition)
        {
            case E_QuestCondition.eNoen:
            case E_QuestCondition.eScore:
                {
                    pResult = GetActiveRandomTile(nAreaIndex, nTileIndex, E_EntityObjectType.eBlockingMoveAbleStone);
                }
                break;
            case E_QuestCondition.eEntityDestroy:
                {
                    pResult = GetEntityDestroyQuestTile(nAreaIndex, nTileIndex);
                }
                break;
            case E_QuestCondition.eObstacleDestroy:
                {
                    if (m_bTestMode)
                    {
                        pResult = GetTestModeTile(nAreaIndex, nTileIndex, E_EntityObjectType.eNone);
                    }
                    else
                    {
                        pResult = GetObstacleDestroyQuestTile(nAreaIndex, nTileIndex);
                    }
                }
                break;
            case E_QuestCondition.eObstacleMove:
                {
                    pResult = GetActiveRandomTile(nAreaIndex, nTileIndex, E_EntityObjectType.eMovingItem);
                }
                break;
        }
        return pResult;
    }

    /// <summary>
    /// For a fill-floor target, the candidates are active tiles with no obstacle at all. For any
    /// other target, they are tiles holding an obstacle of the target type. With no candidate, it
    /// falls back to GetActiveRandomTile.
    /// </summary>
    private CTileEntity GetObstacleDestroyQuestTile(int nAreaIndex, int nTileIndex)
    {
        if (m_dicEntitys.ContainsKey(nAreaIndex) == false)
        {
            UnityEngine.Debug.LogError("Error : m_dicEntitys.ContainsKey(nAreaIndex) == false : nAreaIndex = " + nAreaIndex);
            return null;
        }

        List<CTileEntity> pResult = new List<CTileEntity>();
        // A fill-floor quest wants empty ground, so obstacle-free tiles are the targets.
        if (m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor)
        {
            List<CTileEntity> lstTileEntities = GetTileEntityAreaList(nAreaIndex);
            foreach (CTileEntity pTileEntity in lstTileEntities)
            {
                if (CMapInfoManager.Get.GetTileInObstacleList(pTileEntity.AreaIndex, pTileEntity.TileIndex).Count <= 0)
                {
                    pResult.Add(pTileEntity);
                }
            }
        }
        else
        {
            // An area with no obstacles goes straight to the fallback.
            List<CObstacleEntity> lstEntities = GetAreaObstacleEntityList(nAreaIndex);
            if (lstEntities.Count <= 0)
            {
                return GetActiveRandomTile(nAreaIndex, nTileIndex);
            }
            // Adds one entry per matching obstacle, so a tile holding two target obstacles is
            // twice as likely to be picked.
            foreach (CObstacleEntity pObstacle in lstEntities)
            {
                if (pObstacle.CreateEntityObjectType == m_pNowQuest.TargetEntityObjType)
                {
                    CTileEntity pGetTileEntity = GetTileEntity(pObstacle.AreaIndex, pObstacle.TileIndex);
                    // Missing or inactive tiles are skipped.
                    if (pGetTileEntity == null || (pGetTileEntity != null && pGetTileEntity.IsActive == false))
                    {
                        UnityEngine.Debug.LogError("pGetTileEntity == null");
                        continue;
                    }
                    if (pObstacle.AreaIndex == nAreaIndex && pObstacle.TileIndex == nTileIndex)
                    {
                        continue;
                    }
                    // 2중 지형의 갯수 다름으로 검사!
                    if (m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eStarItem)
                    {
                        int nStarEntityCount = CMapInfoManager.Get.GetTileInObstacleList(pObstacle.AreaIndex, pObstacle.TileIndex).Count;
                        if (nStarEntityCount > 0)
                        {
                            CObstacleEntity pCheckObstacle = CMapInfoManager.Get.GetLastCheckingObstacleToHigher(false, E_EntityObjectType.eStarItem);
                            if (pCheckObstacle != null)
                            {
                                if(pCheckObstacle.CreateEntityObjectType == E_EntityObjectType.eStarItem)
                                {
                                    continue;
                                }
                            }
                        }
                    }
                    
                    pResult.Add(pGetTileEntity);
                }
            }
        }

        if (pResult.Count <= 0)
        {
            return GetActiveRandomTile(nAreaIndex, nTileIndex);
        }
        // Random.Range with int bounds excludes the upper bound, so every index from 0 to Count-1
        // can be drawn.
        int nMaxcount = pResult.Count;
        int nRandIndex = UnityEngine.Random.Range(0, nMaxcount);
        return pResult[nRandIndex];
    }

    /// <summary>
    /// Candidates are tiles holding a jewel whose destroy kind appears in the quest list. A
    /// horizontal line jewel counts toward a horizontal-bomb entry, and a timer jewel toward its
    /// normal number. The source tile is excluded, and an empty result falls back to
    /// GetActiveRandomTile.
    /// </summary>
    private CTileEntity GetEntityDestroyQuestTile(int nAreaIndex, int nTileIndex)
    {
        if (m_dicEntitys.ContainsKey(nAreaIndex) == false)
        {
            UnityEngine.Debug.LogError("Error : m_dicEntitys.ContainsKey(nAreaIndex) == false : nAreaIndex = " + nAreaIndex);
            return null;
        }

        List<CTileEntity> pResult = new List<CTileEntity>();
        List<CEntityDestroyInfo> pListCheck = m_pNowQuest.EntityDestroyListInfo;

        List<CEntityBase> pJewelList = GetJewelEntityList(nAreaIndex);
        foreach (CEntityBase pEntityBase in pJewelList)
        {
            CJewelEntity pJewelEntity = (pEntityBase as CJewelEntity);
            bool bQuestTargetJewel = false;
            // The loop keeps going after a hit; it only sets the flag.
            foreach (CEntityDestroyInfo pInfo in pListCheck)
            {
                E_EntityDestroyKind eKind = ChangeEntityObjectTypeToEntityDestroyKind(pJewelEntity.EntityObjectType);
                if (pInfo.Destroykind != eKind)
                {
                    continue;
                }
                bQuestTargetJewel = true;
            }
            if (bQuestTargetJewel == false)
            {
                continue;
            }
            if (pJewelEntity.AreaIndex == nAreaIndex && pJewelEntity.TileIndex == nTileIndex)
            {
                continue;
            }

            CTileEntity pGetTileEntity = GetTileEntity(pJewelEntity.AreaIndex, pJewelEntity.TileIndex);
            if (pGetTileEntity == null)
            {
                UnityEngine.Debug.LogError("pGetTileEntity == null");
                continue;
            }
            pResult.Add(pGetTileEntity);
        }


        if (pResult.Count <= 0)
        {
            return GetActiveRandomTile(nAreaIndex, nTileIndex);
        }
        int nMaxcount = pResult.Count;
        int nRandIndex = UnityEngine.Random.Range(0, nMaxcount);
        return pResult[nRandIndex];
    }

    /// <summary>
    /// Collects active tiles, leaving out the source tile and, when eOutJewelType is given, tiles
    /// whose jewel is of that type. Tiles whose jewel is not active also go into a second list.
    /// That second list wins whenever it is non-empty; otherwise any collected tile can be picked.
    /// </summary>
    private CTileEntity GetActiveRandomTile(int nAreaIndex, int nTileIndex, E_EntityObjectType eOutJewelType = E_EntityObjectType.eNone)
    {
        if (m_dicEntitys.ContainsKey(nAreaIndex) == false)
        {
            UnityEngine.Debug.LogError("Error : m_dicEntitys.ContainsKey(nAreaIndex) == false : AreaIndex = " + nAreaIndex);
            return null;
        }

        List<CTileEntity> pListReturn = new List<CTileEntity>();
        List<CTileEntity> pListHide = new List<CTileEntity>();
        foreach (CEntityBase pEntityBase in m_dicEntitys[nAreaIndex])
        {
            if (pEntityBase as CTileEntity != null && (pEntityBase as CTileEntity).IsActive)
            {
                if ((pEntityBase as CTileEntity).AreaIndex == nAreaIndex && (pEntityBase as CTileEntity).TileIndex == nTileIndex)
                {
                    continue;
                }
                CJewelEntity pNextJewelEntity = GetJewelEntity((pEntityBase as CTileEntity).AreaIndex, (pEntityBase as CTileEntity).TileIndex) as CJewelEntity;
                if (eOutJewelType != E_EntityObjectType.eNone && pNextJewelEntity != null && pNextJewelEntity.EntityObjectType == eOutJewelType)
                {
                    continue;
                }

                // A tile with no jewel only goes into the general list.
                if (pNextJewelEntity != null)
                {
                    if(pNextJewelEntity.IsActive == false)
                    {
                        pListHide.Add(pEntityBase as CTileEntity);
                    }
                }

                pListReturn.Add(pEntityBase as CTileEntity);
            }
        }

        int nMaxcount = 0;
        int nRandIndex = 0;
        CTileEntity pRandomreturn = null;

        if(pListHide.Count > 0)
        {
            nMaxcount = pListHide.Count;
            nRandIndex = UnityEngine.Random.Range(0, nMaxcount);
            pRandomreturn = pListHide[nRandIndex];
        }
        else
        {
            nMaxcount = pListReturn.Count;
            nRandIndex = UnityEngine.Random.Range(0, nMaxcount);
            pRandomreturn = pListReturn[nRandIndex];
        }
        return pRandomreturn;
    }

    /// <summary>
    /// Picks among active tiles other than the source that are empty or hold a movable stone.
    /// Returns null when no tile qualifies.
    /// </summary>
    private CTileEntity GetTestModeTile(int nAreaIndex, int nTileIndex, E_EntityObjectType eOutJewelType = E_EntityObjectType.eNone)
    {
        if (m_dicEntitys.ContainsKey(nAreaIndex) == false)
        {
            UnityEngine.Debug.LogError("Error : m_dicEntitys.ContainsKey(nAreaIndex) == false : AreaIndex = " + nAreaIndex);
            return null;
        }

        List<CTileEntity> pListReturn = new List<CTileEntity>();

        foreach (CEntityBase pEntityBase in m_dicEntitys[nAreaIndex])
        {
            if (pEntityBase as CTileEntity != null && (pEntityBase as CTileEntity).IsActive)
            {
                if ((pEntityBase as CTileEntity).AreaIndex == nAreaIndex && (pEntityBase as CTileEntity).TileIndex == nTileIndex)
                {
                    continue;
                }
                CJewelEntity pNextJewelEntity = GetJewelEntity((pEntityBase as CTileEntity).AreaIndex, (pEntityBase as CTileEntity).TileIndex) as CJewelEntity;
                if (eOutJewelType != E_EntityObjectType.eNone && pNextJewelEntity != null && pNextJewelEntity.EntityObjectType == eOutJewelType)
                {
                    continue;
                }

                // Any jewel other than a movable stone rules the tile out.
                if (pNextJewelEntity != null)
                {
                    if (pNextJewelEntity.EntityObjectType != E_EntityObjectType.eBlockingMoveAbleStone)
                    {
                        continue;
                    }
                }

                pListReturn.Add(pEntityBase as CTileEntity);
            }
        }

        if (pListReturn.Count <= 0)
        {
            return null;
        }

        int nMaxcount = pListReturn.Count;
        int nRandIndex = UnityEngine.Random.Range(0, nMaxcount);
        return pListReturn[nRandIndex];
    }

    /// <summary>
    /// Returns the live jewel list, not a copy.
    /// </summary>
    public List<CEntityBase> GetJewelEntityAllList()
    {
        return m_lstJewelEntity;
    }

    /// <summary>
    /// The continue inside each case skips to the next entity, so only entities of the requested
    /// kind reach Add. A kind not listed in the switch lets every entity through.
    /// </summary>
    public List<CEntityBase> GetEntityList(E_EntityKind eEntityKind)
    {
        List<CEntityBase> pResult = new List<CEntityBase>();
        foreach (List<CEntityBase> pEntityBases in m_dicEntitys.Values)
        {
            foreach (CEntityBase pEntityBase in pEntityBases)
            {
                switch (eEntityKind)
                {
                    case E_EntityKind.eJewel:
                        {
                            CJewelEntity pJewelEntity = pEntityBase as CJewelEntity;
                            if (pJewelEntity == null)
                            {
                                continue;
                            }
                        }
                        break;
                    case E_EntityKind.eObstacle:
                        {
                            CObstacleEntity pObstacle = pEntityBase as CObstacleEntity;
                            if (pObstacle == null)
                            {
                                continue;
                            }
                        }
                        break;
                    case E_EntityKind.eTile:
                        {
                            CTileEntity pTileEntity = pEntityBase as CTileEntity;
                            if (pTileEntity == null)
                            {
                                continue;
                            }
                        }
                        break;
                    case E_EntityKind.eProjectile:
                        {
                            CProjectileEntity pProjectileEntity = pEntityBase as CProjectileEntity;
                            if (pProjectileEntity == null)
                            {
                                continue;
                            }
                        }
                        break;
                }
                pResult.Add(pEntityBase);
            }
        }
        return pResult;
    }

    /// <summary>
    /// Linear scan of the jewel list; the first jewel with this area and tile wins. Returns null
    /// when the tile is empty.
    /// </summary>
    public CEntityBase GetJewelEntity(int nArea, int nTile)
    {
        CEntityBase pResultEntityBase = null;
        foreach (CEntityBase pEntityBase in m_lstJewelEntity)
        {
            if (pEntityBase.AreaIndex == nArea && pEntityBase.TileIndex == nTile)
            {
                pResultEntityBase = pEntityBase;
                break;
            }
        }
        return pResultEntityBase;
    }

    /// <summary>
    /// Searches the area's entity list for the first entity of the given kind on the tile, using
    /// the same filtering rule as GetEntityList(E_EntityKind).
    /// </summary>
    public CEntityBase GetEntity(E_EntityKind eEntityKind, int nArea, int nTile)
    {
        if (m_dicEntitys.ContainsKey(nArea) == false)
        {
            UnityEngine.Debug.LogError("IsTileInJewel() : nArea = " + nArea);
            return null;
        }
        List<CEntityBase> pEntityList = GetEntityList(nArea);
        foreach (CEntityBase pEntityBase in pEntityList)
        {
            switch (eEntityKind)
            {
                case E_EntityKind.eJewel:
                    {
                        CJewelEntity pJewelEntity = pEntityBase as CJewelEntity;
                        if (pJewelEntity == null)
                        {
                            continue;
                        }
                    }
                    break;
                case E_EntityKind.eObstacle:
                    {
                        CObstacleEntity pObstacle = pEntityBase as CObstacleEntity;
                        if (pObstacle == null)
                        {
                            continue;
                        }
                    }
                    break;
                case E_EntityKind.eTile:
                    {
                        CTileEntity pTileEntity = pEntityBase as CTileEntity;
                        if (pTileEntity == null)
                        {
                            continue;
                        }
                    }
                    break;
                case E_EntityKind.eProjectile:
                    {
                        CProjectileEntity pProjectileEntity = pEntityBase as CProjectileEntity;
                        if (pProjectileEntity == null)
                        {
                            continue;
                        }
                    }
                    break;
            }
            if (pEntityBase.TileIndex == nTile)
            {
                return pEntityBase;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null quietly for an unknown area, unlike the lookups that log.
    /// </summary>
    public CTileEntity GetTileEntity(int nBlockArea, int nTileIndex)
    {
        if (m_dicEntitys.ContainsKey(nBlockArea) == false)
        {
            return null;
        }

        List<CEntityBase> pEntityList = GetEntityList(nBlockArea);
        foreach (CEntityBase pEntityBase in pEntityList)
        {
            CTileEntity pTileEntity = pEntityBase as CTileEntity;
            if (pTileEntity == null)
            {
                continue;
            }
            if (pEntityBase.TileIndex == nTileIndex)
            {
                return pTileEntity;
            }
        }
        return null;
    }

    /// <summary>
    /// With bGetActiveTile false, inactive tiles are returned as well.
    /// </summary>
    public List<CTileEntity> GetTileEntityAreaList(int nBlockArea, bool bGetActiveTile = true)
    {
        if (m_dicEntitys.ContainsKey(nBlockArea) == false)
        {
            UnityEngine.Debug.LogError("IsTileInJewel() : nBlockArea = " + nBlockArea);
            return null;
        }
        List<CTileEntity> pResultList = new List<CTileEntity>();
        foreach (CEntityBase pEntityBase in m_dicEntitys[nBlockArea])
        {
            CTileEntity pTileEntity = pEntityBase as CTileEntity;
            if (pTileEntity == null)
            {
                continue;
            }
            if (bGetActiveTile)
            {
                if (pTileEntity.IsActive)
                {
                    pResultList.Add(pTileEntity);
                }
            }
            else
            {
                pResultList.Add(pTileEntity);
            }
        }
        return pResultList;
    }

    /// <summary>
    /// With pEqualCheckEntity set, this is a compare-and-set: the owner changes only if that jewel
    /// still owns the tile, so a jewel leaving a tile cannot wipe out a newer owner. Without it,
    /// the owner is set outright, and the tile has to exist.
    /// </summary>
    public void ResetTileOwner(int nAreaIndex, int nTileIndex, CJewelEntity pOwnerJewelEntity = null, CJewelEntity pEqualCheckEntity = null)
    {
        CTileEntity pTileEntity = CMapInfoManager.Get.GetTileEntity(nAreaIndex, nTileIndex);
        if (pEqualCheckEntity != null)
        {
            if (pTileEntity != null && pTileEntity.OwnerJewelEntity == pEqualCheckEntity)
            {
                pTileEntity.OwnerJewelEntity = pOwnerJewelEntity;
            }
        }
        else
        {
            pTileEntity.OwnerJewelEntity = pOwnerJewelEntity;
        }
    }

    /// <summary>
    /// Also records the jewel found, or null when there is none, in m_pLastCheckingEntity for
    /// LastCheckingEntity.
    /// </summary>
    public bool IsTileInJewel(int nBlockArea, int nTileIndex)
    {
        m_pLastCheckingEntity = null;
        foreach (CEntityBase pEntityBase in m_lstJewelEntity)
        {
            CJewelEntity pJewelEntity = pEntityBase as CJewelEntity;
            if (pJewelEntity == null)
            {
                continue;
            }
            if (pEntityBase.AreaIndex == nBlockArea && pEntityBase.TileIndex == nTileIndex)
            {
                m_pLastCheckingEntity = pEntityBase;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first obstacle on the tile that passes the equality test for movable stone or
    /// for moving item, or null.
    /// </summary>
    public CObstacleEntity GetMoveAbleObstacle(int nAreaIndex, int nTileIndex)
    {
        CObstacleEntity pReturn = null;
        if (CMapInfoManager.Get.GetTileInObstacleList(nAreaIndex, nTileIndex).Count > 0)
        {
            UnityEngine.Debug.Log("m_pLastCheckingObstacleEntity.Count = " + m_pLastCheckingObstacleEntity.Count);
            if (m_pLastCheckingObstacleEntity.Count <= 0)
            {
                return pReturn;
            }
            foreach (CObstacleEntity pObstacle in m_pLastCheckingObstacleEntity)
            {
                if (pObstacle.IsCheckEntityType(E_EntityObjectType.eBlockingMoveAbleStone, E_EqualState.eEqual) == true)
                {
                    pReturn = pObstacle;
                    break;
                }
                if (pObstacle.IsCheckEntityType(E_EntityObjectType.eMovingItem, E_EqualState.eEqual) == true)
                {
                    pReturn = pObstacle;
                    break;
                }
            }
        }
        return pReturn;
    }

    /// <summary>
    /// Returns the obstacle with the greatest CreateEntityObjectType in the last-checked list. Goal
    /// points and fill floors are skipped unless bIgnore is true, and eSpecialIgnore is always
    /// skipped. Ties go to the later entry because the comparison is &gt;=. Returns null when
    /// nothing is left.
    /// </summary>
    public CObstacleEntity GetLastCheckingObstacleToHigher(bool bIgnore = false, E_EntityObjectType eSpecialIgnore = E_EntityObjectType.eNone)
    {
        CObstacleEntity pReturn = null;
        int nCountIndex = 0;
        foreach (CObstacleEntity pObstacle in m_pLastCheckingObstacleEntity)
        {
            if (bIgnore == false)
            {
                if (pObstacle.CreateEntityObjectType == E_EntityObjectType.eGoalInPoint || pObstacle.CreateEntityObjectType == E_EntityObjectType.eFillFloor)
                {
                    continue;
                }
            }
            // 퀘스트 체크중만
            if (eSpecialIgnore != E_EntityObjectType.eNone && pObstacle.CreateEntityObjectType == eSpecialIgnore)
            {
                continue;
            }
            
            // nCountIndex counts accepted entries, so the first accepted obstacle becomes the
            // starting pick even if earlier entries were skipped.
            if(nCountIndex == 0)
            {
                pReturn = pObstacle;
            }
            else
            {
                // When two obstacles share a type, the one added later to the tile is returned.
                if (pObstacle.CreateEntityObjectType >= pReturn.CreateEntityObjectType)
                {
                    pReturn = pObstacle;
                }
            }
            nCountIndex++;
        }
        return pReturn;
    }

    /// <summary>
    /// Clears the shared scratch list and copies this tile's obstacles into it. The same list
    /// object is returned every time, so a later lookup changes what an earlier caller is holding.
    /// </summary>
    public List<CObstacleEntity> GetTileInObstacleList(int nBlockArea, int nTileIndex)
    {
        m_pLastCheckingObstacleEntity.Clear();
        if (m_dicObstacleEntitys.ContainsKey(nBlockArea) == false)
        {
            return m_pLastCheckingObstacleEntity;
        }
        if (m_dicObstacleEntitys[nBlockArea].ContainsKey(nTileIndex) == false)
        {
            return m_pLastCheckingObstacleEntity;
        }

        foreach (CObstacleEntity pEntityBase in m_dicObstacleEntitys[nBlockArea][nTileIndex])
        {
            m_pLastCheckingObstacleEntity.Add(pEntityBase);
        }
        return m_pLastCheckingObstacleEntity;
    }

    /// <summary>
    /// True when the obstacle passes the equality test for any listed type.
    /// </summary>
    private bool IsOutTypeChecking(List<E_EntityObjectType> lstOutType, CObstacleEntity pEntity)
    {
        foreach (E_EntityObjectType eCheckType in lstOutType)
        {
            if (pEntity.IsCheckEntityType(eCheckType, E_EqualState.eEqual))
            {
                return true;
            }
        }
        return false;
    }

    // 제이엘 생성 가능여부
    public bool IsJewelCreateAble(List<E_EntityObjectType> lstOutType = null)
    {
        // An empty last-checked list answers false, so the tile's obstacles have to be looked up
        // first.
        if (m_pLastCheckingObstacleEntity.Count <= 0)
        {
            return false;
        }
        // An obstacle passing the layer test against 10 blocks creation unless its type is in
        // lstOutType. An obstacle passing the moving-item or star-item test blocks it unless it
        // was created as a goal point. Otherwise creation is allowed.
        foreach (CObstacleEntity pEntity in m_pLastCheckingObstacleEntity)
        {
            if (pEntity.IsCheckLayer(10, E_EqualState.eGreatThanEqual) == true)
            {
                if (lstOutType != null && IsOutTypeChecking(lstOutType, pEntity))
                {
                    continue;
                }
                return false;
            }
            if (pEntity.IsCheckEntityType(E_EntityObjectType.eMovingItem, E_EqualState.eEqual) == true)
            {
                // 골인 - 이동하는 아이템
                if (pEntity.CreateEntityObjectType == E_EntityObjectType.eGoalInPoint)
                {
                    continue;
                }
                return false;
            }
            if(pEntity.IsCheckEntityType(E_EntityObjectType.eStarItem, E_EqualState.eEqual) == true)
            {
                // 골인 - 이동하는 아이템
                if (pEntity.CreateEntityObjectType == E_EntityObjectType.eGoalInPoint)
                {
                    continue;
                }
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when any last-checked obstacle passes the layer test.
    /// </summary>
    public bool IsLastCheckObstacleToEqualLayer(int nCheckLayer, E_EqualState eCheckState = E_EqualState.eGreatThanEqual)
    {
        if (m_pLastCheckingObstacleEntity.Count <= 0)
        {
            return false;
        }
        foreach (CObstacleEntity pEntity in m_pLastCheckingObstacleEntity)
        {
            if(pEntity.IsCheckLayer(nCheckLayer, eCheckState) == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Looks at obstacles that pass the type test or are infectious blocking floor. Without
    /// eIgnoreType, any such obstacle other than a goal point makes the answer true. If an obstacle
    /// of eIgnoreType is among them, the answer becomes whether the highest matching type, goal
    /// points aside, ranks above eIgnoreType. An ignored obstacle on its own therefore never
    /// counts.
    /// </summary>
    public bool IsLastCheckObstacleToGreatThanKind(E_EntityObjectType eCheckEntityType, E_EqualState eCheckState, E_EntityObjectType eIgnoreType = E_EntityObjectType.eNone)
    {
        if (m_pLastCheckingObstacleEntity.Count <= 0)
        {
            return false;
        }
        bool bResult = false;
        bool bIgnoreCheck = false;
        E_EntityObjectType eHigherType = E_EntityObjectType.eNone;
        foreach (CObstacleEntity pEntity in m_pLastCheckingObstacleEntity)
        {
            if (pEntity.IsCheckEntityType(eCheckEntityType, eCheckState) == true || pEntity.IsCheckEntityType(E_EntityObjectType.eInfectionBlockingFloor, E_EqualState.eEqual))
            {
                // Goal points never raise eHigherType.
                if(pEntity.CreateEntityObjectType >= eHigherType && pEntity.CreateEntityObjectType != E_EntityObjectType.eGoalInPoint)
                {
                    eHigherType= pEntity.CreateEntityObjectType;
                }

                if (eIgnoreType != E_EntityObjectType.eNone)
                {
                    if(eIgnoreType == pEntity.CreateEntityObjectType)
                    {
                        bIgnoreCheck = true;
                    }
                }
                if(pEntity.CreateEntityObjectType == E_EntityObjectType.eGoalInPoint)
                {
                    continue;
                }
                bResult = true;
            }
        }
        // The ignore rule replaces the earlier answer entirely.
        if(bIgnoreCheck)
        {
            if(eHigherType > eIgnoreType)
            {
                bResult = true;
            }
            else
            {
                bResult = false;
            }
        }
        return bResult;
    }

    /// <summary>
    /// True when any last-checked obstacle passes the test.
    /// </summary>
    public bool IsEqualObstacleType(E_EntityObjectType eCheckEntityType, E_EqualState eCheckState)
    {
        if (m_pLastCheckingObstacleEntity.Count <= 0)
        {
            return false;
        }
        foreach (CObstacleEntity pEntity in m_pLastCheckingObstacleEntity)
        {
            if (pEntity.IsCheckEntityType(eCheckEntityType, eCheckState) == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds straight to the list that CheckSuccess walks.
    /// </summary>
    public void AddActEntity(CEntityBase pEntityBase)
    {
        m_lstActEntity.Add(pEntityBase);
    }

    /// <summary>
    /// Queued until Update_SuccessLineCheck merges it into the act list.
    /// </summary>
    private void AddNextActEntity(CEntityBase pEntityBase)
    {
        m_lstAddActEntity.Add(pEntityBase);
    }

    /// <summary>
    /// Draws from the weighted ranges that InitializeStageInfo built from the stage's Gacha data.
    /// </summary>
    public E_EntityObjectType GetStageRandomJewel()
    {
        return m_StageData.m_pRandomCreateMng.GetRandomJewel();
    }

    // 생성 즉시 성공(라인, 2x2)이 되지 않는 랜덤 제이엘 얻기
    public E_EntityObjectType GetRandomJewelAndNotSuccess(int nAreaBlock, int nTileIndex, bool bAliveJewel = false)
    {
        int nCnt = 0;
        E_EntityObjectType eResult = E_EntityObjectType.eJewel_1;
        E_JewelSuccessType eSuccess = E_JewelSuccessType.eNone;
        E_EntityObjectType ePrevJewel = E_EntityObjectType.eNone;
        // Redraws up to 2000 times until the jewel would complete no line of three in its row or
        // column and no 2x2 box around the tile. After 2000 failures it logs and keeps the last
        // draw.
        while (nCnt < 2000)
        {
            // The previous draw is passed to the random manager on each retry.
            eResult = m_StageData.m_pRandomCreateMng.GetAliveRandomJewel(ePrevJewel);
            ePrevJewel = eResult;

            // nInSize 3 makes the tile itself count as part of the run, so two matching neighbours
            // in a row are enough to reject a draw. For example, jewels at 38 and 39 reject a
            // matching candidate for tile 40.
            eSuccess = IsLineStraightSuccess_H(E_JewelSuccessType.eLine5Length, nAreaBlock, nTileIndex, eResult, 3);
            if (eSuccess != E_JewelSuccessType.eNone)
            {
                nCnt++;
                continue;
            }

            eSuccess = IsLineStraightSuccess_V(E_JewelSuccessType.eLine5Length, nAreaBlock, nTileIndex, eResult, 3);
            if (eSuccess != E_JewelSuccessType.eNone)
            {
                nCnt++;
                continue;
            }

            bool b2x2Success = false;
            int nAccountLength = 1;
            int nAccountEndLength = 0;
            int nSizeX = 1;
            int nSizeY = 0;
            // The four cases put the tile at the bottom-right, bottom-left, top-right and top-left
            // corner of the box. For tile 40 they test 30-31-39-40, 31-32-40-41, 39-40-48-49 and
            // 40-41-49-50.
            for (int nCheck = 0; nCheck < 4; ++nCheck)
            {
                switch (nCheck)
                {
                    case 0:
                        {
                            nAccountLength = 1;
                            nAccountEndLength = 0;
                            nSizeX = 1;
                            nSizeY = 0;
                        }
                        break;
                    case 1:
                        {
                            nAccountLength = 1;
                            nAccountEndLength = 0;
                            nSizeX = 0;
                            nSizeY = 1;
                        }
                        break;
                    case 2:
                        {
                            nAccountLength = 0;
                            nAccountEndLength = 1;
                            nSizeX = 1;
                            nSizeY = 0;
                        }
                        break;
                    case 3:
                        {
                            nAccountLength = 0;
                            nAccountEndLength = 1;
                            nSizeX = 0;
                            nSizeY = 1;
                        }
                        break;
                }
                b2x2Success = IsSuccess2x2Line(eResult, nAreaBlock, nTileIndex, nAccountLength, nAccountEndLength, nSizeX, nSizeY, bAliveJewel);
                if (b2x2Success)
                {
                    break;
                }
            }

            if (b2x2Success)
            {
                nCnt++;
                continue;
            }
            // Reached only when neither line nor box forms.
            break;
        }

        // The loop stops at 2000, so this marks that every draw failed.
        if (nCnt >= 2000)
        {
            UnityEngine.Debug.LogError("nCnt >= 2000");
        }
        return eResult;
    }

    // 방향 인덱스(0:왼쪽, 1:오른쪽, 2:위, 3:아래)의 이웃 타일이 지역 안에 있는지 검사
    public bool IsInAreaTile(int nTileIndex, out int nOutTileIndex, int nDirectionIndex = -1)
    {
        // Direction codes are 0 left, 1 right, 2 up (previous row) and 3 down (next row). Any
        // other value leaves the tile where it is.
        nOutTileIndex = -1;
        int nMoveX = 0;
        int nMoveY = 0;
        switch (nDirectionIndex)
        {
            case 0:
                {
                    nMoveX = -1;
                }
                break;
            case 1:
                {
                    nMoveX = 1;
                }
                break;
            case 2:
                {
                    nMoveY = -1;
                }
                break;
            case 3:
                {
                    nMoveY = 1;
                }
                break;
        }

        // Works in row and column, so moving left from tile 9 (row 1, column 0) fails instead of
        // wrapping to tile 8.
        int nCheckX = nTileIndex % m_nTileLength + nMoveX;
        int nCheckY = nTileIndex / m_nTileLength + nMoveY;
        if (nCheckX < 0 || nCheckX >= m_nTileLength)
        {
            return false;
        }
        if (nCheckY < 0 || nCheckY >= m_nTileLength)
        {
            return false;
        }
        nOutTileIndex = nCheckY * m_nTileLength + nCheckX;
        return true;
    }

    /// <summary>
    /// True when any tile in this tile's row has fill floor as its highest obstacle, with goal
    /// points counted in the ranking. Row 4, for example, covers tiles 36 to 44.
    /// </summary>
    public bool IsFillFloorLineH(int nAreaIndex, int nTileIndex)
    {
        int nRow = nTileIndex / m_nTileLength;
        for (int nX = 0; nX < m_nTileLength; ++nX)
        {
            int nCheckIndex = nRow * m_nTileLength + nX;
            if (GetTileInObstacleList(nAreaIndex, nCheckIndex).Count > 0)
            {
                CObstacleEntity pCheckObstacle = GetLastCheckingObstacleToHigher(true);
                if (pCheckObstacle != null && pCheckObstacle.CreateEntityObjectType == E_EntityObjectType.eFillFloor)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same test down the column. Column 4 visits 4, 13, 22 and on to 76.
    /// </summary>
    public bool IsFillFloorLineV(int nAreaIndex, int nTileIndex)
    {
        int nColumn = nTileIndex % m_nTileLength;
        // Steps one row at a time while staying below 81.
        for (int nRowStart = 0; nRowStart < m_nTileLength * m_nTileLength; nRowStart += m_nTileLength)
        {
            int nCheckIndex = nRowStart + nColumn;
            if (GetTileInObstacleList(nAreaIndex, nCheckIndex).Count > 0)
            {
                CObstacleEntity pCheckObstacle = GetLastCheckingObstacleToHigher(true);
                if (pCheckObstacle != null && pCheckObstacle.CreateEntityObjectType == E_EntityObjectType.eFillFloor)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // nKind - 0(가로), 1(세로), 2(2x2)
    private bool IsEqualsSuccessLineIndex(int nKind, int nTileIndex, int nDirectionIndex = -1)
    {
        // Looks up the neighbour in direction nDirectionIndex, coded as in IsInAreaTile, in the H
        // (0), V (1) or box (2) success list.
        List<CJewelEntity> lstCheckLine = null;
        switch (nKind)
        {
            case 0:
                {
                    lstCheckLine = lstSuccessLine_H;
                }
                break;
            case 1:
                {
                    lstCheckLine = lstSuccessLine_V;
                }
                break;
            case 2:
                {
                    lstCheckLine = lstSuccessLine_2x2;
                }
                break;
        }

        int nMoveX = 0;
        int nMoveY = 0;
        switch (nDirectionIndex)
        {
            case 0:
                {
                    nMoveX = -1;
                }
                break;
            case 1:
                {
                    nMoveX = 1;
                }
                break;
            case 2:
                {
                    nMoveY = -1;
                }
                break;
            case 3:
                {
                    nMoveY = 1;
                }
                break;
        }

        // The neighbour index is built from row and column and compared as it is.
        int nCheckX = nTileIndex % m_nTileLength + nMoveX;
        int nCheckY = nTileIndex / m_nTileLength + nMoveY;
        int nCheckIndex = nCheckY * m_nTileLength + nCheckX;
        foreach (CJewelEntity item in lstCheckLine)
        {
            if (item.TileIndex == nCheckIndex)
            {
                return true;
            }
        }
        return false;
    }

    // 성공 타일 목록과 그 주변 타일 목록 만들기
    private void MakeSideSuccessIndex(bool b2x2BombCheck, int nMainCopulingIndex = -1)
    {
        // Rebuilds both index lists from the current success lists. dicInSuccessIndex keeps a tile
        // found in both the H and V lists once.
        m_lstAllInSuccess.Clear();
        m_lstSideSuccess.Clear();
        m_CopulSuccessMainIndex = -1;
        Dictionary<int, int> dicSideIndex = new Dictionary<int, int>();
        Dictionary<int, int> dicInSuccessIndex = new Dictionary<int, int>();

        List<List<CJewelEntity>> lstCheckLines = new List<List<CJewelEntity>>();
        lstCheckLines.Add(lstSuccessLine_H);
        lstCheckLines.Add(lstSuccessLine_V);
        // The box list only counts when b2x2BombCheck is set, which the box branches of
        // SetActSuccessEntity pass.
        if (b2x2BombCheck)
        {
            lstCheckLines.Add(lstSuccessLine_2x2);
        }

        foreach (List<CJewelEntity> lstLine in lstCheckLines)
        {
            foreach (CJewelEntity item in lstLine)
            {
                if (dicInSuccessIndex.ContainsKey(item.TileIndex))
                {
                    continue;
                }
                // The merge-target tile goes into m_CopulSuccessMainIndex instead of
                // m_lstAllInSuccess, so RemoveObstacle does not run on-tile removal for it.
                if (nMainCopulingIndex != -1 && nMainCopulingIndex == item.TileIndex)
                {
                    m_CopulSuccessMainIndex = nMainCopulingIndex;
                    continue;
                }
                dicInSuccessIndex[item.TileIndex] = item.TileIndex;
                m_lstAllInSuccess.Add(item.TileIndex);
            }
        }

        // Side tiles are gathered around the merge target as well as around the other success
        // tiles.
        List<int> lstSideBase = new List<int>(m_lstAllInSuccess);
        if (m_CopulSuccessMainIndex != -1)
        {
            lstSideBase.Add(m_CopulSuccessMainIndex);
        }

        foreach (int nTileIndex in lstSideBase)
        {
            for (int nDirection = 0; nDirection < 4; ++nDirection)
            {
                int nSideIndex = -1;
                // The merge target is not in dicInSuccessIndex, so it can itself be listed as a
                // side tile of a neighbouring success tile. With success tiles 39 and 41 and main
                // tile 40, tile 40 becomes a side tile of 39.
                if (IsInAreaTile(nTileIndex, out nSideIndex, nDirection) && !dicSideIndex.ContainsKey(nSideIndex) && !dicInSuccessIndex.ContainsKey(nSideIndex))
                {
                    dicSideIndex[nSideIndex] = nSideIndex;
                    m_lstSideSuccess.Add(nSideIndex);
                }
            }
        }
    }

    /// <summary>
    /// Tests one 2x2 box through nNextTile. The start is the box's top-left, nNextTile minus
    /// nAccountLength rows and nSizeX columns, and the end is its bottom-right. All four cells must
    /// count. Another cell counts if its jewel's group matches. nNextTile counts when empty, or
    /// when its jewel's group matches or bAliveJewel is false.
    /// </summary>
    public bool IsSuccess2x2Line(E_EntityObjectType eCenterEntity, int nNextArea, int nNextTile, int nAccountLength, int nAccountEndLength, int nSizeX, int nSizeY, bool bAliveJewel)
    {
        int nStartIndex = nNextTile - nAccountLength * m_nTileLength - nSizeX;
        int nEndIndex = nNextTile + nAccountEndLength * m_nTileLength + nSizeY;
        // Tile 18 with the box to its upper left would start at 8, the last column of row 0, so it
        // is refused.
        if (nStartIndex < 0 || nStartIndex % m_nTileLength == m_nTileLength - 1)   // the box would wrap to the other edge
        {
            return false;
        }
        // The bottom-right cell must stay within index 80.
        if (nEndIndex > 80)
        {
            return false;
        }

        int nEqualCount = 0;
        for (int nY = 0; nY < 2; ++nY)
        {
            for (int nX = 0; nX < 2; ++nX)
            {
                int nCheckIndex = nStartIndex + (m_nTileLength * nY + nX);
                CJewelEntity pJewelEntity = GetJewelEntity(nNextArea, nCheckIndex) as CJewelEntity;
                if (pJewelEntity != null)
                {
                    if (nCheckIndex == nNextTile)
                    {
                        // bAliveJewel true means the jewel already on the centre tile has to match
                        // as well.
                        if (bAliveJewel == false || pJewelEntity.GroupObjectType == eCenterEntity)
                        {
                            nEqualCount++;
                        }
                    }
                    else if (pJewelEntity.GroupObjectType == eCenterEntity)
                    {
                        nEqualCount++;
                    }
                }
                else if (nCheckIndex == nNextTile)
                {
                    nEqualCount++;
                }
            }
        }
        // Four out of four cells must count.
        return nEqualCount >= 4;
    }

    /// <summary>
    /// Looks at the 3x3 neighbourhood of nTileIndex, numbered 0 to 8 row by row with slot 4 at the
    /// centre. It marks slots holding a free matching jewel not blocked by an obstacle. It then
    /// takes the first of the four 2x2 boxes containing slot 4 whose slots are all marked.
    /// </summary>
    private E_JewelSuccessType IsBox2x2Success(int nAreaBlock, int nTileIndex, E_EntityObjectType eCenterEntity, List<CJewelEntity> lstResult)
    {
        E_JewelSuccessType eResult = E_JewelSuccessType.eNone;
        // Movable stones and moving items never form a box.
        if (eCenterEntity == E_EntityObjectType.eBlockingMoveAbleStone || eCenterEntity == E_EntityObjectType.eMovingItem)
        {
            return eResult;
        }

        // 주변 3x3 칸 번호(0~8) 중 같은 제이엘이 있는 칸
        List<int> lstEqualSlot = new List<int>();
        Dictionary<int, CJewelEntity> dicEqualJewel = new Dictionary<int, CJewelEntity>();
        int nCenterX = nTileIndex % m_nTileLength;
        int nCenterY = nTileIndex / m_nTileLength;
        int nSlot = 0;
        for (int nY = -1; nY <= 1; ++nY)
        {
            for (int nX = -1; nX <= 1; ++nX)
            {
                int nCheckX = nCenterX + nX;
                int nCheckY = nCenterY + nY;
                // Off-grid cells still advance nSlot, so the slot numbering stays fixed near the
                // edges.
                if (nCheckX < 0 || nCheckX >= m_nTileLength || nCheckY < 0 || nCheckY >= m_nTileLength)
                {
                    nSlot++;
                    continue;
                }

                int nCheckIndex = nCheckY * m_nTileLength + nCheckX;
                CJewelEntity pJewelEntity = Get.GetJewelEntity(nAreaBlock, nCheckIndex) as CJewelEntity;
                // IsActive has to be false. SetActSuccessEntity sets IsActive on the jewels it
                // uses, so one jewel is not counted by two matches in the same pass.
                if (pJewelEntity != null
                    && pJewelEntity.EntityObjectType != E_EntityObjectType.eBlockingMoveAbleStone
                    && pJewelEntity.EntityObjectType != E_EntityObjectType.eMovingItem
                    && pJewelEntity.IsActive == false
                    && pJewelEntity.GroupObjectType == eCenterEntity)
                {
                    bool bBlocked = false;
                    // A spider web on its own never blocks; see
                    // IsLastCheckObstacleToGreatThanKind.
                    if (Get.GetTileInObstacleList(nAreaBlock, nCheckIndex).Count > 0 && Get.IsLastCheckObstacleToGreatThanKind(E_EntityObjectType.eBlockingFloor, E_EqualState.eGreatThanEqual, E_EntityObjectType.eSpiderWeb))
                    {
                        bBlocked = true;
                    }
                    if (bBlocked == false)
                    {
                        lstEqualSlot.Add(nSlot);
                        dicEqualJewel[nSlot] = pJewelEntity;
                    }
                }
                nSlot++;
            }
        }

        // Fewer than four marks cannot fill a box.
        if (lstEqualSlot.Count < 4)
        {
            return eResult;
        }

        // With matching jewels at 30, 31 and 39 around centre 40, slots 0, 1, 3 and 4 are marked
        // and the first box is taken.
        int[][] arrBoxSlots =
        {
            new int[] { 0, 1, 3, 4 },
            new int[] { 1, 2, 4, 5 },
            new int[] { 3, 4, 6, 7 },
            new int[] { 4, 5, 7, 8 },
        };
        foreach (int[] arrSlots in arrBoxSlots)
        {
            bool bAllEqual = true;
            foreach (int nCheckSlot in arrSlots)
            {
                if (IsListDataToCheckIndex(nCheckSlot, lstEqualSlot) == false)
                {
                    bAllEqual = false;
                    break;
                }
            }
            if (bAllEqual == false)
            {
                continue;
            }
            foreach (int nCheckSlot in arrSlots)
            {
                // The centre slot is in every box, so the centre jewel always ends up in
                // lstResult.
                lstResult.Add(dicEqualJewel[nCheckSlot]);
            }
            eResult = E_JewelSuccessType.eBox2x2;
            break;
        }
        return eResult;
    }

    private bool IsListDataToCheckIndex(int nCheckIndex, List<int> lstCheckIndex)
    {
        foreach (int nIndex in lstCheckIndex)
        {
            if (nIndex == nCheckIndex)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Looks for a run of matching jewels along the row of nTileIndex. The window reaches nRange
    /// tiles each way and needs nRange+1 in a row, so any run it finds covers nTileIndex. For a
    /// 3-line around tile 40 the window is 38 to 42, and every run of three in it includes 40.
    /// </summary>
    public E_JewelSuccessType IsLineStraightSuccess_H(E_JewelSuccessType eCheckKind, int nAreaBlock, int nTileIndex, E_EntityObjectType eCenterEntity, int nInSize = 0)
    {
        lstSuccessLine_H.Clear();
        E_JewelSuccessType eResult = E_JewelSuccessType.eNone;
        // Movable stones and moving items never start a line.
        if (eCenterEntity == E_EntityObjectType.eBlockingMoveAbleStone || eCenterEntity == E_EntityObjectType.eMovingItem)
        {
            return eResult;
        }

        int nRange = 4;
        int nNeedCount = 5;
        switch (eCheckKind)
        {
            case E_JewelSuccessType.eLine3Length:
                {
                    nRange = 2;
                    nNeedCount = 3;
                }
                break;
            case E_JewelSuccessType.eLine4Length:
                {
                    nRange = 3;
                    nNeedCount = 4;
                }
                break;
            case E_JewelSuccessType.eLine5Length:
                {
                    nRange = 4;
                    nNeedCount = 5;
                }
                break;
        }

        // Only the last index of the grid is checked here; the row is enforced just below.
        int nStartIndex = nTileIndex - nRange;
        int nEndIndex = nTileIndex + nRange;
        if (nStartIndex < 0)
        {
            nStartIndex = 0;
        }
        if (nEndIndex > 80)
        {
            nEndIndex = 80;
        }
        // 같은 줄 안으로 범위 맞추기
        int nRow = nTileIndex / m_nTileLength;
        // Tile 9 with range 4 would start at 5, which is in row 0, so the start is moved up to 9.
        // The window never crosses into another row.
        while (nStartIndex / m_nTileLength != nRow)
        {
            nStartIndex++;
        }
        while (nEndIndex / m_nTileLength != nRow)
        {
            nEndIndex--;
        }

        int nCount = 0;
        int nCheckIndex = nStartIndex;
        // Walks left to right counting consecutive free matching jewels. A blocked or non-matching
        // cell resets the count and clears the list.
        while (nCount < nNeedCount)
        {
            CJewelEntity pJewelEntity = Get.GetJewelEntity(nAreaBlock, nCheckIndex) as CJewelEntity;
            if (pJewelEntity != null
                && pJewelEntity.EntityObjectType != E_EntityObjectType.eBlockingMoveAbleStone
                && pJewelEntity.EntityObjectType != E_EntityObjectType.eMovingItem
                && pJewelEntity.GroupObjectType == eCenterEntity
                && pJewelEntity.IsActive == false)
            {
                bool bBlocked = false;
                if (GetTileInObstacleList(nAreaBlock, nCheckIndex).Count > 0 && IsLastCheckObstacleToGreatThanKind(E_EntityObjectType.eBlockingFloor, E_EqualState.eGreatThanEqual, E_EntityObjectType.eSpiderWeb))
                {
                    bBlocked = true;
                }
                if (bBlocked == false)
                {
                    nCount++;
                    lstSuccessLine_H.Add(pJewelEntity);
                }
                else
                {
                    nCount = 0;
                    lstSuccessLine_H.Clear();
                }
            }
            else if (nInSize > 0 && nTileIndex == nCheckIndex)
            {
                // With nInSize set, nTileIndex counts even when it is empty or holds a different
                // jewel, because it stands for the jewel about to be placed. It is not added to
                // the list.
                nCount++;
            }
            else
            {
                nCount = 0;
                lstSuccessLine_H.Clear();
            }

            // In nInSize mode the method returns as soon as the count reaches nInSize, naming the
            // length after nInSize rather than eCheckKind.
            if (nInSize != 0 && nCount >= nInSize)
            {
                switch (nInSize)
                {
                    case 3:
                        {
                            eResult = E_JewelSuccessType.eLine3Length;
                        }
                        break;
                    case 4:
                        {
                            eResult = E_JewelSuccessType.eLine4Length;
                        }
                        break;
                    case 5:
                        {
                            eResult = E_JewelSuccessType.eLine5Length;
                        }
                        break;
                }
                return eResult;
            }

            // In normal mode the walk stops once nNeedCount is reached, and lstSuccessLine_H then
            // holds exactly that run.
            if (nCount >= nNeedCount)
            {
                eResult = eCheckKind;
                break;
            }
            // Reaching the end of the window without a run clears the list and returns eNone.
            if (nCheckIndex >= nEndIndex)
            {
                eResult = E_JewelSuccessType.eNone;
                lstSuccessLine_H.Clear();
                break;
            }
            nCheckIndex++;
        }
        return eResult;
    }

    /// <summary>
    /// Column version of IsLineStraightSuccess_H. The window reaches nRange rows above and below
    /// and steps by 9.
    /// </summary>
    public E_JewelSuccessType IsLineStraightSuccess_V(E_JewelSuccessType eCheckKind, int nAreaBlock, int nTileIndex, E_EntityObjectType eCenterEntity, int nInSize = 0)
    {
        lstSuccessLine_V.Clear();
        E_JewelSuccessType eResult = E_JewelSuccessType.eNone;
        if (eCenterEntity == E_EntityObjectType.eBlockingMoveAbleStone || eCenterEntity == E_EntityObjectType.eMovingItem)
        {
            return eResult;
        }

        int nRange = 4;
        int nNeedCount = 5;
        switch (eCheckKind)
        {
            case E_JewelSuccessType.eLine3Length:
                {
                    nRange = 2;
                    nNeedCount = 3;
                }
                break;
            case E_JewelSuccessType.eLine4Length:
                {
                    nRange = 3;
                    nNeedCount = 4;
                }
                break;
            case E_JewelSuccessType.eLine5Length:
                {
                    nRange = 4;
                    nNeedCount = 5;
                }
                break;
        }

        // For a 5-line around tile 40 the window is 4, 13, and on down to 76.
        int nStartIndex = nTileIndex - nRange * m_nTileLength;
        int nEndIndex = nTileIndex + nRange * m_nTileLength;
        // A window that would start above row 0 starts at the top of the column instead; tile 13
        // with range 4 starts at 4.
        if (nStartIndex < 0)
        {
            nStartIndex = nTileIndex % m_nTileLength;
        }
        // A window past the bottom ends at 80 minus the column. For tile 67 in column 4 that is
        // 76, the column's last tile. The walk stops at the first visited index at or above the
        // end.
        if (nEndIndex > 80)
        {
            nEndIndex = 80 - nTileIndex % m_nTileLength;
        }

        int nCount = 0;
        int nCheckIndex = nStartIndex;
        // Same counting and reset rules as the row scan.
        while (nCount < nNeedCount)
        {
            CJewelEntity pJewelEntity = Get.GetJewelEntity(nAreaBlock, nCheckIndex) as CJewelEntity;
            if (pJewelEntity != null
                && pJewelEntity.EntityObjectType != E_EntityObjectType.eBlockingMoveAbleStone
                && pJewelEntity.EntityObjectType != E_EntityObjectType.eMovingItem
                && pJewelEntity.GroupObjectType == eCenterEntity
                && pJewelEntity.IsActive == false)
            {
                bool bBlocked = false;
                if (GetTileInObstacleList(nAreaBlock, nCheckIndex).Count > 0 && IsLastCheckObstacleToGreatThanKind(E_EntityObjectType.eBlockingFloor, E_EqualState.eGreatThanEqual, E_EntityObjectType.eSpiderWeb))
                {
                    bBlocked = true;
                }
                if (bBlocked == false)
                {
                    nCount++;
                    lstSuccessLine_V.Add(pJewelEntity);
                }
                else
                {
                    nCount = 0;
                    lstSuccessLine_V.Clear();
                }
            }
            else if (nInSize > 0 && nTileIndex == nCheckIndex)
            {
                nCount++;
            }
            else
            {
                nCount = 0;
                lstSuccessLine_V.Clear();
            }

            if (nInSize != 0 && nCount >= nInSize)
            {
                switch (nInSize)
                {
                    case 3:
                        {
                            eResult = E_JewelSuccessType.eLine3Length;
                        }
                        break;
                    case 4:
                        {
                            eResult = E_JewelSuccessType.eLine4Length;
                        }
                        break;
                    case 5:
                        {
                            eResult = E_JewelSuccessType.eLine5Length;
                        }
                        break;
                }
                return eResult;
            }

            if (nCount >= nNeedCount)
            {
                eResult = eCheckKind;
                break;
            }
            if (nCheckIndex >= nEndIndex)
            {
                eResult = E_JewelSuccessType.eNone;
                lstSuccessLine_V.Clear();
                break;
            }
            nCheckIndex += m_nTileLength;
        }
        return eResult;
    }

    /// <summary>
    /// 4- and 5-lines gather at the main jewel's position, and a box gathers at the average of its
    /// four jewels: (0,0), (78,0), (0,78) and (78,78) give (39,39). Other types give the zero
    /// vector.
    /// </summary>
    private Vector3 GetSuccessTargetPosition(E_JewelSuccessType eSuccessType, CJewelEntity pMain, List<CJewelEntity> lstSuccessLine)
    {
        Vector3 vResult = Vector3.zero;
        if (eSuccessType == E_JewelSuccessType.eLine4Length || eSuccessType == E_JewelSuccessType.eLine5Length)
        {
            vResult = pMain.transform.localPosition;
        }
        else if (eSuccessType == E_JewelSuccessType.eBox2x2)
        {
            foreach (CJewelEntity item in lstSuccessLine)
            {
                vResult += item.transform.localPosition;
            }
            // Always divides by 4, so the list has to hold exactly the four box jewels.
            vResult /= 4.0f;
        }
        return vResult;
    }

    // Stage Infomation - 스테이지 정보
    public CStageData InitializeStageInfo(int nStage)
    {
        // 0. 스테이지 번호 부여
        m_nStageIndex = nStage;
        // A negative number returns null before Clear, leaving the old board in place.
        if(m_nStageIndex < 0)
        {
            UnityEngine.Debug.LogError("m_nStageIndex Error : " + m_nStageIndex);
            return null;
        }
        // 1. 초기화
        Clear();

        // 2. 스테이지 데이터 생성
        m_StageData = new CStageData();

        m_StageData.IsJewelCreatorActive = false;

        // 3. 스테이지 데이터 읽기
        // 3.1 전체 스테이지 데이터의 루트(원본) 읽기
        JSONNode pStageNode = GetStageNode(m_nStageIndex);

        // 3.2 스테이지 정보 읽기
        m_StageData.m_nStage = int.Parse(pStageNode["Info"]["Stage"].Value);
        // MoveCount becomes the stage's action count.
        m_StageData.m_nActCount = int.Parse(pStageNode["Info"]["MoveCount"].Value);
        m_StageData.m_nStar1_Score = int.Parse(pStageNode["Info"]["StarCondition"]["Star_1"].Value);
        m_StageData.m_nStar2_Score = int.Parse(pStageNode["Info"]["StarCondition"]["Star_2"].Value);
        m_StageData.m_nStar3_Score = int.Parse(pStageNode["Info"]["StarCondition"]["Star_3"].Value);
        // [Jewel] -> 스테이지 제이엄 정보 읽기
        int nGachaLength = pStageNode["Info"]["Gacha"].Count;
        // Each Gacha entry nb_k gives enum value k-1 a slice of an accumulated range. Values 30, 0
        // and 20 give value 0 the range 0 to 30 and value 2 the range 30 to 50; zero entries are
        // skipped.
        int nGachaOrder = 0;

        for (int i = 0; i < nGachaLength; ++i)
        {
            string strGachaKey = "nb_" + (i + 1);
            int nGachaValue = int.Parse(pStageNode["Info"]["Gacha"][strGachaKey].Value);
            if (nGachaValue > 0)
            {
                // Casting i to E_EntityObjectType ties the nb_1, nb_2, ... order to the first
                // values of that enum.
                m_StageData.m_pRandomCreateMng.AddRandomCreateData((E_EntityObjectType)i, nGachaOrder, nGachaOrder + nGachaValue);
                nGachaOrder += nGachaValue;
            }
        }

        // 3.4 Block 리스트 읽기
        int nBlockLength = pStageNode["Block"].Count;
        // 월드 포지션을 결정해준다.
        m_lstAreaMoveInfo.Clear();
        // Each Block entry is one area. Areas are chained, each one placed one grid step from the
        // previous area in its own Direction.
        for (int nBlockIndex = 0; nBlockIndex < nBlockLength; ++nBlockIndex)
        {
            CBlockAreaData pBlockArea = new CBlockAreaData();

            pBlockArea.BlockAreaIndex = nBlockIndex;
            string strDirection = pStageNode["Block"][nBlockIndex]["Direction"].Value;
            pBlockArea.Direction = GetStringToEnumDirection(strDirection); ;
            // This has to run before the area is added, because it reads the previous area from
            // m_lstAreaBlock.
            InitAreaStartPos(pBlockArea, nBlockIndex, pBlockArea.Direction);

            CAreaMoveInfo pAreaMoveInfo = new CAreaMoveInfo();
            pAreaMoveInfo.m_nAreaIndex = nBlockIndex;
            pAreaMoveInfo.m_vStartPosition = pBlockArea.AreaPosition;
            // The first area has no previous one, so its target position keeps its default.
            if (nBlockIndex > 0)
            {
                CBlockAreaData pPrevBlockAreaData = m_StageData.m_lstAreaBlock[nBlockIndex - 1];
                pAreaMoveInfo.m_vTargetPosition = pPrevBlockAreaData.AreaPosition;
            }
            // The area move info is sized with the 9-tile side and 78 tile size used everywhere
            // else.
            pAreaMoveInfo.Init(m_nTileLength, m_fTileSize);
            m_lstAreaMoveInfo.Add(pAreaMoveInfo);


            // Every area holds all 81 tiles, active or not, under the keys tile_0 to tile_80.
            for (int nTileIndex = 0; nTileIndex < m_nTileCount; ++nTileIndex)
            {
                string strTileKey = "tile_" + nTileIndex;
                CTileData pTileData = new CTileData(pBlockArea.AreaPosition, nTileIndex);
                pTileData.m_nAreaIndex = nBlockIndex;
                pTileData.m_nTileIndex = nTileIndex;

                pTileData.m_bIsActive = bool.Parse(pStageNode["Block"][nBlockIndex][strTileKey]["IsActive"].Value);

                // Active and inactive tiles get different fixed image indices; an Etc entry
                // further down can replace either.
                if (pTileData.m_bIsActive)
                {
                    pTileData.m_nImageIndex = 10000801;
                }
                else
                {
                    pTileData.m_nImageIndex = 10000802;
                }

                // 포탈 생성
                List<int> lstSplit = GetStringUnderbarToIntList(pStageNode["Block"][nBlockIndex][strTileKey]["Output"].Value);
                // Output is split on underscores: the first number is the exit area counted from
                // 1, the second the exit tile. "2_40" gives area 1, tile 40.
                int nPortalAreaIndex = 0;
                nPortalAreaIndex = lstSplit[0] - 1;
                int nPortalTileIndex = 0;
                // With only one number, reading the tile throws. The catch records no portal (-1)
                // and shows a map error in a message box.
                try
                {
                    nPortalTileIndex = lstSplit[1];
                }
                catch(Exception e)
                {
                    UnityEngine.Debug.LogError("Error : e.Message = " + e.Message);

                    nPortalTileIndex = -1;
                    CStateManager.Get.InState(E_PositionState.eMessageBox);
                    CUISystemMessage.Get.SetText(CUISystemMessage.eState.OK, "맵툴 포탈지역 배치 에러! 포탈 시작지역값만 설정되있습니다.(출구값 없음)");
                }
                pTileData.m_lstObjectMoveDirection.Add(GetStringToEnumDirection(pStageNode["Block"][nBlockIndex][strTileKey]["Direc_1st"].Value));
                pTileData.m_lstObjectMoveDirection.Add(GetStringToEnumDirection(pStageNode["Block"][nBlockIndex][strTileKey]["Direc_2nd"].Value));

                // A portal exists only when there is an exit tile. An exit area written as 0
                // becomes -1 above, is reported, and is then clamped to area 0.
                if(nPortalTileIndex >= 0)
                {
                    if (nPortalAreaIndex < 0)
                    {
                        CStateManager.Get.InState(E_PositionState.eMessageBox);
                        CUISystemMessage.Get.SetText(CUISystemMessage.eState.OK, "맵툴 포탈지역 배치 에러! 포탈 시작지역값은 1부터 시작되어야 합니다.");

                        nPortalAreaIndex = 0;
                    }
                    pTileData.m_pPortal = new CAreaInfo();
                    pTileData.m_pPortal.m_nAreaIndex = nPortalAreaIndex;
                    pTileData.m_pPortal.m_nTileIndex = nPortalTileIndex;
                    // The portal uses the first move direction that is set, falling back to the
                    // second.
                    if(pTileData.m_lstObjectMoveDirection[0] != E_Direction.eNone)
                    {
                        pTileData.m_pPortal.m_eDirection = pTileData.m_lstObjectMoveDirection[0];

                    }
                    else if(pTileData.m_lstObjectMoveDirection[1] != E_Direction.eNone)
                    {
                        pTileData.m_pPortal.m_eDirection = pTileData.m_lstObjectMoveDirection[1];
                    }
                }
                string strDirection_Create = pStageNode["Block"][nBlockIndex][strTileKey]["Direc_Create"].Value;
                E_Direction eCreatorDirection = GetStringToEnumDirection(strDirection_Create);
                // A spawn direction on an active tile makes it a spawn point. Its creator sits one
                // tile outward in that direction.
                if (pTileData.m_bIsActive && eCreatorDirection != E_Direction.eNone)
                {
                    pTileData.m_bDirectCreateOwner = true;
                    CJewelCreator pJewelCreator = new CJewelCreator(nBlockIndex, nTileIndex, eCreatorDirection);
                    pJewelCreator.CreatorWorldPos = GetCreatorPosition(pTileData.TileWorldPos, eCreatorDirection);
                    m_StageData.AddJewelCreator(nBlockIndex, pJewelCreator);
                }
                // 타일에 붙어있는 이펙트 이미지 설정
                if (pStageNode["Block"][nBlockIndex][strTileKey]["Etc"].Count > 0)
                {
                    // Etc gives the tile a different image and a rotation angle, replacing the
                    // image chosen from IsActive.
                    pTileData.m_bUseEtc = true;
                    int nEtcImageIndex = GetImageNameToIndex(pStageNode["Block"][nBlockIndex][strTileKey]["Etc"]["Type"].Value);
                    float fAngle = float.Parse(pStageNode["Block"][nBlockIndex][strTileKey]["Etc"]["Angle"].Value);
                    pTileData.m_nImageIndex = nEtcImageIndex;
                    pTileData.m_fEtcImageAngle = fAngle;
                }
                // 시작 아이템 생성
                if (pStageNode["Block"][nBlockIndex][strTileKey]["Block"].Count > 0)
                {
                    // A Block entry puts a starting jewel on this tile with the given type and
                    // Timer turn count. It reuses the spawn direction read above.
                    CJewelCreator pJewelCreator = new CJewelCreator(nBlockIndex, nTileIndex, eCreatorDirection);
                    pJewelCreator.CreatorWorldPos = pTileData.TileWorldPos;
                    string strJewelType = pStageNode["Block"][nBlockIndex][strTileKey]["Block"]["Type"].Value;
                    pJewelCreator.TurnCount = int.Parse(pStageNode["Block"][nBlockIndex][strTileKey]["Block"]["Timer"].Value);
                    pJewelCreator.CreateEntityObjectType = GetStringToCreateEntity(strJewelType);
                    m_StageData.AddFirstJewelCreator(pJewelCreator);
                }

                // Obstacle_1 is only read if Obstacle_0 exists, and Obstacle_2 only if Obstacle_1
                // does, so up to three obstacles stack in that order.
                if (pStageNode["Block"][nBlockIndex][strTileKey]["Obstacle_0"].Count > 0)
                {
                    string strObstacleType = pStageNode["Block"][nBlockIndex][strTileKey]["Obstacle_0"]["Type"].Value;
                    int nDepth = int.Parse(pStageNode["Block"][nBlockIndex][strTileKey]["Obstacle_0"]["Depth"].Value);

                    CObstacleCreator pObstacleCreate = new CObstacleCreator(nBlockIndex, nTileIndex);
                    pObstacleCreate.CreatorWorldPos = pTileData.TileWorldPos;

                    int nLevel = 0;
                    // The level is the third underscore part of the type name: ob_2_3 gives 3, and
                    // names without one give 0.
                    IsObstacleLevel(strObstacleType, out nLevel);
                    pObstacleCreate.AddInitObstacle(GetStringToCreateEntity(strObstacleType), nDepth, nLevel);

                    if (pStageNode["Block"][nBlockIndex][strTileKey]["Obstacle_1"].Count > 0)
                    {
                        strObstacleType = pStageNode["Block"][nBlockIndex][strTileKey]["Obstacle_1"]["Type"].Value;
                        nDepth = int.Parse(pStageNode["Block"][nBlockIndex][strTileKey]["Obstacle_1"]["Depth"].Value);
                        nLevel = 0;
                        IsObstacleLevel(strObstacleType, out nLevel);
                        pObstacleCreate.AddInitObstacle(GetStringToCreateEntity(strObstacleType), nDepth, nLevel);

                        if (pStageNode["Block"][nBlockIndex][strTileKey]["Obstacle_2"].Count > 0)
                        {
                            strObstacleType = pStageNode["Block"][nBlockIndex][strTileKey]["Obstacle_2"]["Type"].Value;
                            nDepth = int.Parse(pStageNode["Block"][nBlockIndex][strTileKey]["Obstacle_2"]["Depth"].Value);
                            nLevel = 0;
                            IsObstacleLevel(strObstacleType, out nLevel);
                            pObstacleCreate.AddInitObstacle(GetStringToCreateEntity(strObstacleType), nDepth, nLevel);
                        }
                    }
                    m_StageData.AddFirstObstacleCreator(pObstacleCreate);
                }
                pBlockArea.m_lstTile.Add(pTileData);
            }
            m_StageData.m_lstAreaBlock.Add(pBlockArea);
        }

        // Every area of the stage counts as playable.
        m_StageData.m_nMaxPlayBlockCount = m_lstAreaMoveInfo.Count;
        return m_StageData;
    }

    /// <summary>
    /// Returns true with the level when the name has three or more underscore parts. A non-number
    /// third part throws.
    /// </summary>
    private bool IsObstacleLevel(string strName, out int nLevel)
    {
        nLevel = 0;
        string[] arrSplit = strName.Split('_');
        if(arrSplit.Length > 2)
        {
            nLevel = int.Parse(arrSplit[2]);
            return true;
        }
        return false;
    }

    // 이벤트 퀘스트의 타겟이 되는 장애물
    private E_EntityObjectType GetStringToTargetObstacle(string strTarget)
    {
        // Maps the quest target string to an obstacle type. Quest targets use the base name
        // without a level suffix, and unknown strings give eNone.
        E_EntityObjectType eType = E_EntityObjectType.eNone;
        switch (strTarget)
        {
            case "ob_1":
                {
                    // 낮은 땅
                    eType = E_EntityObjectType.eLowFloor;
                }
                break;
            case "ob_2":
                {
                    // 높은 땅
                    eType = E_EntityObjectType.eBlockingFloor;
                }
                break;
            case "ob_3":
                {
                    // 스파이더 위브
                    eType = E_EntityObjectType.eSpiderWeb;
                }
                break;
            case "ob_4":
                {
                    // 망
                    eType = E_EntityObjectType.eHigthTent;
                }
                break;
            case "ob_5":
                {
                    // 스타 아이템
                    eType = E_EntityObjectType.eStarItem;
                }
                break;
            case "ob_6":
                {
                    // 전염 얼음
                    eType = E_EntityObjectType.eInfectionIceFloor;
                }
                break;
            case "ob_7":
                {
                    // 전염 땅
                    eType = E_EntityObjectType.eInfectionBlockingFloor;
                }
                break;
            case "ob_8":
                {
                    // 이동 가능 돌 - 보석 장애물
                    eType = E_EntityObjectType.eBlockingMoveAbleStone;
                }
                break;
            case "ob_9":
                {
                    // 채우기 땅
                    eType = E_EntityObjectType.eFillFloor;
                }
                break;
            case "ob_10":
                {
                    // 이동하는 아이템 - 날아서 스폰위치로 이동하는 아이템
                    eType = E_EntityObjectType.eMovingItem;
                }
                break;
        }
        return eType;
    }
    

    // 퀘스트 정보
    private void GetQuestData(JSONNode pStageNode, CQuestData pQuestData, int nStageIndex)
    {
        // Fills pQuestData from the Quest node. Score keeps a target value, and Block_Remove adds
        // one destroy entry per count above zero. The two obstacle types keep a target obstacle,
        // and an unknown type leaves the quest at its default condition.
        string strQuestType = pStageNode["Quest"]["Type"].Value;
        if (nStageIndex == 2)
        {
            UnityEngine.Debug.LogError("GetQuestData()::nStageIndex = " + nStageIndex);
            UnityEngine.Debug.LogError("strQuestType = " + strQuestType);
        }
        switch (strQuestType)
        {
            case "Score":
                {
                    pQuestData.QuestCondition = E_QuestCondition.eScore;
                    pQuestData.Value = int.Parse(pStageNode["Quest"]["Value"].Value);

                } break;
            case "Block_Remove":
                {
                    pQuestData.QuestCondition = E_QuestCondition.eEntityDestroy;

                    // Every key is parsed with int.Parse. nb_1 to nb_6 map to the six normal jewel
                    // kinds, and the qb keys map to the bomb kinds.
                    int nQuestCount = int.Parse(pStageNode["Quest"]["Value"]["nb_1"].Value);
                    if(nQuestCount > 0)
                    {
                        CEntityDestroyInfo pEntityDestroyInfo = new CEntityDestroyInfo();
                        pEntityDestroyInfo.Destroykind = E_EntityDestroyKind.eJewel_1;
                        pEntityDestroyInfo.Count = nQuestCount;
                        pQuestData.AddEntityDestroyInfo(pEntityDestroyInfo);
                    }

                    nQuestCount = int.Parse(pStageNode["Quest"]["Value"]["nb_2"].Value);
                    if (nQuestCount > 0)
                    {
                        CEntityDestroyInfo pEntityDestroyInfo = new CEntityDestroyInfo();
                        pEntityDestroyInfo.Destroykind = E_EntityDestroyKind.eJewel_2;
                        pEntityDestroyInfo.Count = nQuestCount;
                        pQuestData.AddEntityDestroyInfo(pEntityDestroyInfo);
                    }

                    nQuestCount = int.Parse(pStageNode["Quest"]["Value"]["nb_3"].Value);
                    if (nQuestCount > 0)
                    {
                        CEntityDestroyInfo pEntityDestroyInfo = new CEntityDestroyInfo();
                        pEntityDestroyInfo.Destroykind = E_EntityDestroyKind.eJewel_3;
                        pEntityDestroyInfo.Count = nQuestCount;
                        pQuestData.AddEntityDestroyInfo(pEntityDestroyInfo);
                    }

                    nQuestCount = int.Parse(pStageNode["Quest"]["Value"]["nb_4"].Value);
                    if (nQuestCount > 0)
                    {
                        CEntityDestroyInfo pEntityDestroyInfo = new CEntityDestroyInfo();
                        pEntityDestroyInfo.Destroykind = E_EntityDestroyKind.eJewel_4;
                        pEntityDestroyInfo.Count = nQuestCount;
                        pQuestData.AddEntityDestroyInfo(pEntityDestroyInfo);
                    }

                    nQuestCount = int.Parse(pStageNode["Quest"]["Value"]["nb_5"].Value);
                    if (nQuestCount > 0)
                    {
                        CEntityDestroyInfo pEntityDestroyInfo = new CEntityDestroyInfo();
                        pEntityDestroyInfo.Destroykind = E_EntityDestroyKind.eJewel_5;
                        pEntityDestroyInfo.Count = nQuestCount;
                        pQuestData.AddEntityDestroyInfo(pEntityDestroyInfo);
                    }

                    nQuestCount = int.Parse(pStageNode["Quest"]["Value"]["nb_6"].Value);
                    if (nQuestCount > 0)
                    {
                        CEntityDestroyInfo pEntityDestroyInfo = new CEntityDestroyInfo();
                        pEntityDestroyInfo.Destroykind = E_EntityDestroyKind.eJewel_6;
                        pEntityDestroyInfo.Count = nQuestCount;
                        pQuestData.AddEntityDestroyInfo(pEntityDestroyInfo);
                    }

                    nQuestCount = int.Parse(pStageNode["Quest"]["Value"]["qb_h"].Value);
                    if (nQuestCount > 0)
                    {
                        CEntityDestroyInfo pEntityDestroyInfo = new CEntityDestroyInfo();
                        pEntityDestroyInfo.Destroykind = E_EntityDestroyKind.eHorizontalBomb;
                        pEntityDestroyInfo.Count = nQuestCount;
                        pQuestData.AddEntityDestroyInfo(pEntityDestroyInfo);
                    }

                    nQuestCount = int.Parse(pStageNode["Quest"]["Value"]["qb_v"].Value);
                    if (nQuestCount > 0)
                    {
                        CEntityDestroyInfo pEntityDestroyInfo = new CEntityDestroyInfo();
                        pEntityDestroyInfo.Destroykind = E_EntityDestroyKind.eVerticalBomb;
                        pEntityDestroyInfo.Count = nQuestCount;
                        pQuestData.AddEntityDestroyInfo(pEntityDestroyInfo);
                    }

                    nQuestCount = int.Parse(pStageNode["Quest"]["Value"]["qb_b"].Value);
                    if (nQuestCount > 0)
                    {
                        CEntityDestroyInfo pEntityDestroyInfo = new CEntityDestroyInfo();
                        pEntityDestroyInfo.Destroykind = E_EntityDestroyKind.e3x3Bomb;
                        pEntityDestroyInfo.Count = nQuestCount;
                        pQuestData.AddEntityDestroyInfo(pEntityDestroyInfo);
                    }

                    nQuestCount = int.Parse(pStageNode["Quest"]["Value"]["qb_1"].Value);
                    if (nQuestCount > 0)
                    {
                        CEntityDestroyInfo pEntityDestroyInfo = new CEntityDestroyInfo();
                        pEntityDestroyInfo.Destroykind = E_EntityDestroyKind.eFlyingBomb;
                        pEntityDestroyInfo.Count = nQuestCount;
                        pQuestData.AddEntityDestroyInfo(pEntityDestroyInfo);
                    }

                    nQuestCount = int.Parse(pStageNode["Quest"]["Value"]["qb_2"].Value);
                    if (nQuestCount > 0)
                    {
                        CEntityDestroyInfo pEntityDestroyInfo = new CEntityDestroyInfo();
                        pEntityDestroyInfo.Destroykind = E_EntityDestroyKind.eSuperBomb;
                        pEntityDestroyInfo.Count = nQuestCount;
                        pQuestData.AddEntityDestroyInfo(pEntityDestroyInfo);
                    }
                }
                break;
            case "Obstacle_Remove":
                {
                    // For obstacle quests Value is a type name, not a number.
                    pQuestData.QuestCondition = E_QuestCondition.eObstacleDestroy;
                    pQuestData.TargetEntityObjType = GetStringToTargetObstacle(pStageNode["Quest"]["Value"].Value);
                } break;
            case "Obstacle_Move":
                {
                    pQuestData.QuestCondition = E_QuestCondition.eObstacleMove;
                    pQuestData.TargetEntityObjType = GetStringToTargetObstacle(pStageNode["Quest"]["Value"].Value);
                } break;
        }
    }

    /// <summary>
    /// Places an area one unit from the previous one, or from (0,0) for the first area, in the
    /// given direction; a first area facing right lands at (1,0). Only the first area on a grid
    /// cell is recorded in m_dicAreaBlockKey.
    /// </summary>
    private void InitAreaStartPos(CBlockAreaData pBlockAreaData, int nNowAreaIndex, E_Direction eNowDirection)
    {
        Vector3 vNowAreaStartPos = Vector3.zero;
        Vector2 vPreArea = Vector2.zero;
        if (nNowAreaIndex > 0)
        {
            CBlockAreaData pPreBlockAreaData = m_StageData.m_lstAreaBlock[nNowAreaIndex - 1];
            vPreArea = pPreBlockAreaData.AreaPosition;
        }

        switch (eNowDirection)
        {
            case E_Direction.eLeft:
                {
                    vNowAreaStartPos.x = vPreArea.x - 1;
                    vNowAreaStartPos.y = vPreArea.y;
                }
                break;
            case E_Direction.eRight:
                {
                    vNowAreaStartPos.x = vPreArea.x + 1;
                    vNowAreaStartPos.y = vPreArea.y;
                }
                break;
            case E_Direction.eUp:
                {
                    vNowAreaStartPos.y = vPreArea.y + 1;
                    vNowAreaStartPos.x = vPreArea.x;
                }
                break;
            case E_Direction.eDown:
                {
                    vNowAreaStartPos.y = vPreArea.y - 1;
                    vNowAreaStartPos.x = vPreArea.x;
                }
                break;
        }

        Vector2 vBlockKey = new Vector2(vNowAreaStartPos.x, vNowAreaStartPos.y);
        // A later area on an already claimed cell does not replace the earlier entry.
        if(m_StageData.m_dicAreaBlockKey.ContainsKey(vBlockKey) == false)
        {
            m_StageData.m_dicAreaBlockKey[vBlockKey] = nNowAreaIndex;
        }

        pBlockAreaData.AreaPosition = vNowAreaStartPos;
    }

    /// <summary>
    /// Moves a spawn position one tile outward from its tile; up adds 78 to y and left subtracts 78
    /// from x.
    /// </summary>
    private Vector3 GetCreatorPosition(Vector3 vTilePos, E_Direction eCreatorDirect)
    {
        Vector3 vResult = vTilePos;
        switch (eCreatorDirect)
        {
            case E_Direction.eLeft:
                {
                    vResult.x -= m_fTileSize;
                }
                break;
            case E_Direction.eRight:
                {
                    vResult.x += m_fTileSize;
                }
                break;
            case E_Direction.eUp:
                {
                    vResult.y += m_fTileSize;
                }
                break;
            case E_Direction.eDown:
                {
                    vResult.y -= m_fTileSize;
                }
                break;
        }
        return vResult;
    }

    /// <summary>
    /// Maps map-file names to entity types. Obstacle names that differ only in level suffix share
    /// one type, so ob_4_1 to ob_4_4 all give eHigthTent. Unknown names give eNone.
    /// </summary>
    private E_EntityObjectType GetStringToCreateEntity(string Type)
    {
        E_EntityObjectType eType = E_EntityObjectType.eNone;
        switch (Type)
        {
            case "none":
                {
                    eType = E_EntityObjectType.eNone;
                }
                break;
            case "nb_1":
                {
                    eType = E_EntityObjectType.eJewel_1;
                }
                break;
            case "nb_2":
                {
                    eType = E_EntityObjectType.eJewel_2;
                }
                break;
            case "nb_3":
                {
                    eType = E_EntityObjectType.eJewel_3;
                }
                break;
            case "nb_4":
                {
                    eType = E_EntityObjectType.eJewel_4;
                }
                break;
            case "nb_5":
                {
                    eType = E_EntityObjectType.eJewel_5;
                }
                break;
            case "nb_6":
                {
                    eType = E_EntityObjectType.eJewel_6;
                }
                break;
            case "sb_h_1":
                {
                    eType = E_EntityObjectType.eJewel_H1;
                }
                break;
            case "sb_h_2":
                {
                    eType = E_EntityObjectType.eJewel_H2;
                }
                break;
            case "sb_h_3":
                {
                    eType = E_EntityObjectType.eJewel_H3;
                }
                break;
            case "sb_h_4":
                {
                    eType = E_EntityObjectType.eJewel_H4;
                }
                break;
            case "sb_h_5":
                {
                    eType = E_EntityObjectType.eJewel_H5;
                }
                break;
            case "sb_h_6":
                {
                    eType = E_EntityObjectType.eJewel_H6;
                }
                break;
            case "sb_v_1":
                {
                    eType = E_EntityObjectType.eJewel_V1;
                }
                break;
            case "sb_v_2":
                {
                    eType = E_EntityObjectType.eJewel_V2;
                }
                break;
            case "sb_v_3":
                {
                    eType = E_EntityObjectType.eJewel_V3;
                }
                break;
            case "sb_v_4":
                {
                    eType = E_EntityObjectType.eJewel_V4;
                }
                break;
            case "sb_v_5":
                {
                    eType = E_EntityObjectType.eJewel_V5;
                }
                break;
            case "sb_v_6":
                {
                    eType = E_EntityObjectType.eJewel_V6;
                }
                break;
            case "sb_b_1":
                {
                    eType = E_EntityObjectType.eJewel_B1;
                }
                break;
            case "sb_b_2":
                {
                    eType = E_EntityObjectType.eJewel_B2;
                }
                break;
            case "sb_b_3":
                {
                    eType = E_EntityObjectType.eJewel_B3;
                }
                break;
            case "sb_b_4":
                {
                    eType = E_EntityObjectType.eJewel_B4;
                }
                break;
            case "sb_b_5":
                {
                    eType = E_EntityObjectType.eJewel_B5;
                }
                break;
            case "sb_b_6":
                {
                    eType = E_EntityObjectType.eJewel_B6;
                }
                break;
            case "tb_1":
                {
                    eType = E_EntityObjectType.eJewel_TB1;
                }
                break;
            case "tb_2":
                {
                    eType = E_EntityObjectType.eJewel_TB2;
                }
                break;
            case "tb_3":
                {
                    eType = E_EntityObjectType.eJewel_TB3;
                }
                break;
            case "tb_4":
                {
                    eType = E_EntityObjectType.eJewel_TB4;
                }
                break;
            case "tb_5":
                {
                    eType = E_EntityObjectType.eJewel_TB5;
                }
                break;
            case "tb_6":
                {
                    eType = E_EntityObjectType.eJewel_TB6;
                }
                break;
            case "sb_7":
                {
                    eType = E_EntityObjectType.eJewel_SB;
                }
                break;
            case "ob_1_1":
            case "ob_1_2":
            case "ob_1_3":
                {
                    // 낮은 땅
                    eType = E_EntityObjectType.eLowFloor;
                }
                break;
            case "ob_2_1":
            case "ob_2_2":
            case "ob_2_3":
            case "ob_2_4":
                {
                    // 높은 땅
                    eType = E_EntityObjectType.eBlockingFloor;
                }
                break;
            case "ob_3_1":
            case "ob_3_2":
                {
                    // 스파이더 위브
                    eType = E_EntityObjectType.eSpiderWeb;
                }
                break;
            case "ob_4_1":
            case "ob_4_2":
            case "ob_4_3":
            case "ob_4_4":
                {
                    // 망
                    eType = E_EntityObjectType.eHigthTent;
                }
                break;
            case "ob_5":
                {
                    // 스타 아이템
                    eType = E_EntityObjectType.eStarItem;
                }
                break;
            case "ob_6":
                {
                    // 전염 얼음
                    eType = E_EntityObjectType.eInfectionIceFloor;
                }
                break;
            case "ob_7":
                {
                    // 전염 땅
                    eType = E_EntityObjectType.eInfectionBlockingFloor;
                }
                break;
            case "ob_8_1":
            case "ob_8_2":
            case "ob_8_3":
                {
                    // 이동 가능 돌 - 보석 장애물
                    eType = E_EntityObjectType.eBlockingMoveAbleStone;
                }
                break;
            case "ob_9":
                {
                    // 채우기 땅
                    eType = E_EntityObjectType.eFillFloor;
                }
                break;
            case "ob_10":
                {
                    // 이동하는 아이템 - 날아서 스폰위치로 이동하는 아이템
                    eType = E_EntityObjectType.eMovingItem;
                }
                break;
            case "ob_11":
                {
                    // 골인 포인트
                    eType = E_EntityObjectType.eGoalInPoint;
                }
                break;
        }
        return eType;
    }

    /// <summary>
    /// True only for the six timer jewels.
    /// </summary>
    public bool IsTimer(E_EntityObjectType eCheckType)
    {
        bool bResult = false;
        switch(eCheckType)
        {
            case E_EntityObjectType.eJewel_TB1:
                {
                    bResult = true;
                } break;
            case E_EntityObjectType.eJewel_TB2:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_TB3:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_TB4:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_TB5:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_TB6:
                {
                    bResult = true;
                }
                break;
        }
        return bResult;
    }

    /// <summary>
    /// True only for the six horizontal line jewels.
    /// </summary>
    public bool IsLine4_H(E_EntityObjectType eCheckType)
    {
        bool bResult = false;
        switch (eCheckType)
        {
            case E_EntityObjectType.eJewel_H1:
                {
                    bResult = true;
                } break;
            case E_EntityObjectType.eJewel_H2:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H3:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H4:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H5:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H6:
                {
                    bResult = true;
                }
                break;
        }
        return bResult;
    }

    /// <summary>
    /// True only for the six vertical line jewels.
    /// </summary>
    public bool IsLine4_V(E_EntityObjectType eCheckType)
    {
        bool bResult = false;
        switch (eCheckType)
        {
            case E_EntityObjectType.eJewel_V1:
                {
                    bResult = true;
                } break;
            case E_EntityObjectType.eJewel_V2:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V3:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V4:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V5:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V6:
                {
                    bResult = true;
                }
                break;
        }
        return bResult;
    }

    /// <summary>
    /// True for any of the twelve horizontal or vertical line jewels.
    /// </summary>
    public bool IsLine4_HorV(E_EntityObjectType eCheckType)
    {
        bool bResult = false;
        switch (eCheckType)
        {
            case E_EntityObjectType.eJewel_H1:
                {
                    bResult = true;
                } break;
            case E_EntityObjectType.eJewel_H2:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H3:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H4:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H5:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H6:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V1:
                {
                    bResult = true;
                } break;
            case E_EntityObjectType.eJewel_V2:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V3:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V4:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V5:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V6:
                {
                    bResult = true;
                }
                break;
        }
        return bResult;
    }

    /// <summary>
    /// Swaps a horizontal line jewel for the vertical one of the same number, and back. With
    /// bUseRandom the swap happens half the time, because Random.Range(0, 100) &lt; 50 hits 50 of
    /// its 100 values. Without it the swap always happens. Other types come back unchanged.
    /// </summary>
    public E_EntityObjectType RandomChangeLine_HV(E_EntityObjectType eCheckType, bool bUseRandom = true)
    {
        if(bUseRandom)
        {
            bool bChange = false;
            if (UnityEngine.Random.Range(0, 100) < 50)
            {
                bChange = true;
            }
            if (bChange == false)
            {
                return eCheckType;
            }
        }
        
        E_EntityObjectType eResult = eCheckType;
        switch (eCheckType)
        {
            case E_EntityObjectType.eJewel_V1:
                {
                    eResult = E_EntityObjectType.eJewel_H1;
                }
                break;
            case E_EntityObjectType.eJewel_V2:
                {
                    eResult = E_EntityObjectType.eJewel_H2;
                }
                break;
            case E_EntityObjectType.eJewel_V3:
                {
                    eResult = E_EntityObjectType.eJewel_H3;
                }
                break;
            case E_EntityObjectType.eJewel_V4:
                {
                    eResult = E_EntityObjectType.eJewel_H4;
                }
                break;
            case E_EntityObjectType.eJewel_V5:
                {
                    eResult = E_EntityObjectType.eJewel_H5;
                }
                break;
            case E_EntityObjectType.eJewel_V6:
                {
                    eResult = E_EntityObjectType.eJewel_H6;
                }
                break;
            case E_EntityObjectType.eJewel_H1:
                {
                    eResult = E_EntityObjectType.eJewel_V1;
                }
                break;
            case E_EntityObjectType.eJewel_H2:
                {
                    eResult = E_EntityObjectType.eJewel_V2;
                }
                break;
            case E_EntityObjectType.eJewel_H3:
                {
                    eResult = E_EntityObjectType.eJewel_V3;
                }
                break;
            case E_EntityObjectType.eJewel_H4:
                {
                    eResult = E_EntityObjectType.eJewel_V4;
                }
                break;
            case E_EntityObjectType.eJewel_H5:
                {
                    eResult = E_EntityObjectType.eJewel_V5;
                }
                break;
            case E_EntityObjectType.eJewel_H6:
                {
                    eResult = E_EntityObjectType.eJewel_V6;
                }
                break;
        }
        return eResult;
    }
    /// <summary>
    /// True only for the six bomb jewels.
    /// </summary>
    public bool IsBomb(E_EntityObjectType eCheckType)
    {
        bool bResult = false;
        switch(eCheckType)
        {
            case E_EntityObjectType.eJewel_B1:
                {
                    bResult = true;
                } break;
            case E_EntityObjectType.eJewel_B2:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_B3:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_B4:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_B5:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_B6:
                {
                    bResult = true;
                }
                break;
        }
        return bResult;
    }

    /// <summary>
    /// True only for the six plain numbered jewels.
    /// </summary>
    public bool IsNormalJewel(E_EntityObjectType eCheckType)
    {
        bool bResult = false;
        switch (eCheckType)
        {
            case E_EntityObjectType.eJewel_1:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_2:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_3:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_4:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_5:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_6:
                {
                    bResult = true;
                }
                break;
        }
        return bResult;
    }
    /// <summary>
    /// True for every numbered jewel variant: normal, line, bomb and timer. The eJewel_SB type is
    /// not included.
    /// </summary>
    public bool IsNormalJewelGroup(E_EntityObjectType eCheckType)
    {
        bool bResult = false;
        switch (eCheckType)
        {
            case E_EntityObjectType.eJewel_1:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_2:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_3:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_4:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_5:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_6:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H1:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H2:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H3:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H4:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H5:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_H6:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V1:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V2:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V3:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V4:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V5:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_V6:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_B1:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_B2:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_B3:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_B4:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_B5:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_B6:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_TB1:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_TB2:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_TB3:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_TB4:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_TB5:
                {
                    bResult = true;
                }
                break;
            case E_EntityObjectType.eJewel_TB6:
                {
                    bResult = true;
                }
                break;
        }
        return bResult;
    }

    /// <summary>
    /// True for jewel destroy kinds and for the horizontal, vertical and 3x3 bomb kinds. Flying and
    /// super bomb kinds give false.
    /// </summary>
    public bool IsDestoryJewelType(E_EntityDestroyKind eCheckType)
    {
        bool bResult = false;
        switch(eCheckType)
        {
            case E_EntityDestroyKind.eJewel_1:
            case E_EntityDestroyKind.eJewel_2:
            case E_EntityDestroyKind.eJewel_3:
            case E_EntityDestroyKind.eJewel_4:
            case E_EntityDestroyKind.eJewel_5:
            case E_EntityDestroyKind.eJewel_6:
            case E_EntityDestroyKind.eHorizontalBomb:
            case E_EntityDestroyKind.eVerticalBomb:
            case E_EntityDestroyKind.e3x3Bomb:
                {
                    bResult = true;
                }
                break;
        }
        return bResult;
    }

    /// <summary>
    /// Half the time a normal or timer jewel becomes the horizontal line jewel of its number,
    /// otherwise the vertical one. Other types give eNone. The random draw happens even for types
    /// that map to nothing.
    /// </summary>
    public E_EntityObjectType ChangeNormalJewelToHVLineJewel(E_EntityObjectType eNormal)
    {
        E_EntityObjectType eResult = E_EntityObjectType.eNone; ;
        int nPercent = UnityEngine.Random.Range(0, 100);
        if (nPercent < 50)
        {
            switch (eNormal)
            {
                case E_EntityObjectType.eJewel_1:
                    {
                        eResult = E_EntityObjectType.eJewel_H1;
                    } break;
                case E_EntityObjectType.eJewel_2:
                    {
                        eResult = E_EntityObjectType.eJewel_H2;
                    } break;
                case E_EntityObjectType.eJewel_3:
                    {
                        eResult = E_EntityObjectType.eJewel_H3;
                    } break;
                case E_EntityObjectType.eJewel_4:
                    {
                        eResult = E_EntityObjectType.eJewel_H4;
                    } break;
                case E_EntityObjectType.eJewel_5:
                    {
                        eResult = E_EntityObjectType.eJewel_H5;
                    } break;
                case E_EntityObjectType.eJewel_6:
                    {
                        eResult = E_EntityObjectType.eJewel_H6;
                    } break;

                case E_EntityObjectType.eJewel_TB1:
                    {
                        eResult = E_EntityObjectType.eJewel_H1;
                    }
                    break;
                case E_EntityObjectType.eJewel_TB2:
                    {
                        eResult = E_EntityObjectType.eJewel_H2;
                    }
                    break;
                case E_EntityObjectType.eJewel_TB3:
                    {
                        eResult = E_EntityObjectType.eJewel_H3;
                    }
                    break;
                case E_EntityObjectType.eJewel_TB4:
                    {
                        eResult = E_EntityObjectType.eJewel_H4;
                    }
                    break;
                case E_EntityObjectType.eJewel_TB5:
                    {
                        eResult = E_EntityObjectType.eJewel_H5;
                    }
                    break;
                case E_EntityObjectType.eJewel_TB6:
                    {
                        eResult = E_EntityObjectType.eJewel_H6;
                    }
                    break;
            }
        }
        else
        {
            switch (eNormal)
            {
                case E_EntityObjectType.eJewel_1:
                    {
                        eResult = E_EntityObjectType.eJewel_V1;
                    } break;
                case E_EntityObjectType.eJewel_2:
                    {
                        eResult = E_EntityObjectType.eJewel_V2;
                    } break;
                case E_EntityObjectType.eJewel_3:
                    {
                        eResult = E_EntityObjectType.eJewel_V3;
                    } break;
                case E_EntityObjectType.eJewel_4:
                    {
                        eResult = E_EntityObjectType.eJewel_V4;
                    } break;
                case E_EntityObjectType.eJewel_5:
                    {
                        eResult = E_EntityObjectType.eJewel_V5;
                    } break;
                case E_EntityObjectType.eJewel_6:
                    {
                        eResult = E_EntityObjectType.eJewel_V6;
                    } break;
                case E_EntityObjectType.eJewel_TB1:
                    {
                        eResult = E_EntityObjectType.eJewel_V1;
                    }
                    break;
                case E_EntityObjectType.eJewel_TB2:
                    {
                        eResult = E_EntityObjectType.eJewel_V2;
                    }
                    break;
                case E_EntityObjectType.eJewel_TB3:
                    {
                        eResult = E_EntityObjectType.eJewel_V3;
                    }
                    break;
                case E_EntityObjectType.eJewel_TB4:
                    {
                        eResult = E_EntityObjectType.eJewel_V4;
                    }
                    break;
                case E_EntityObjectType.eJewel_TB5:
                    {
                        eResult = E_EntityObjectType.eJewel_V5;
                    }
                    break;
                case E_EntityObjectType.eJewel_TB6:
                    {
                        eResult = E_EntityObjectType.eJewel_V6;
                    }
                    break;
            }
        }
        return eResult;
    }

    /// <summary>
    /// Turns a timer jewel into the normal jewel of its number; any other type gives eNone.
    /// </summary>
    public E_EntityObjectType ChangeTimerJewelToNormalJewel(E_EntityObjectType eTimer)
    {
        E_EntityObjectType eResult = E_EntityObjectType.eNone; ;
        switch (eTimer)
        {
            case E_EntityObjectType.eJewel_TB1:
                {
                    eResult = E_EntityObjectType.eJewel_1;
                }
                break;
            case E_EntityObjectType.eJewel_TB2:
                {
                    eResult = E_EntityObjectType.eJewel_2;
                }
                break;
            case E_EntityObjectType.eJewel_TB3:
                {
                    eResult = E_EntityObjectType.eJewel_3;
                }
                break;
            case E_EntityObjectType.eJewel_TB4:
                {
                    eResult = E_EntityObjectType.eJewel_4;
                }
                break;
            case E_EntityObjectType.eJewel_TB5:
                {
                    eResult = E_EntityObjectType.eJewel_5;
                }
                break;
            case E_EntityObjectType.eJewel_TB6:
                {
                    eResult = E_EntityObjectType.eJewel_6;
                }
                break;
        }
        return eResult;
    }

    /// <summary>
    /// Turns a normal jewel into the bomb jewel of its number; any other type, including line and
    /// timer jewels, gives eNone.
    /// </summary>
    public E_EntityObjectType ChangeNormalJewelToBombJewel(E_EntityObjectType eNormal)
    {
        E_EntityObjectType eResult = E_EntityObjectType.eNone; ;
        switch(eNormal)
        {
            case E_EntityObjectType.eJewel_1:
                {
                    eResult = E_EntityObjectType.eJewel_B1;
                } break;
            case E_EntityObjectType.eJewel_2:
                {
                    eResult = E_EntityObjectType.eJewel_B2;
                } break;
            case E_EntityObjectType.eJewel_3:
                {
                    eResult = E_EntityObjectType.eJewel_B3;
                } break;
            case E_EntityObjectType.eJewel_4:
                {
                    eResult = E_EntityObjectType.eJewel_B4;
                } break;
            case E_EntityObjectType.eJewel_5:
                {
                    eResult = E_EntityObjectType.eJewel_B5;
                } break;
            case E_EntityObjectType.eJewel_6:
                {
                    eResult = E_EntityObjectType.eJewel_B6;
                } break;
        }
        return eResult;
    }

    // E_EntityDestroyKind 프로그레스 등에서 사용하느데 E_EntityObjectType로 액션 명령 쌓은게 있어서. 변환기
    public E_EntityDestroyKind ChangeEntityObjectTypeToEntityDestroyKind(E_EntityObjectType eType)
    {
        // Line jewels map to the horizontal or vertical bomb kind, bomb jewels to the 3x3 bomb
        // kind, and normal and timer jewels to their jewel kind. Other types give eNone.
        E_EntityDestroyKind eResult = E_EntityDestroyKind.eNone; ;
        switch (eType)
        {
            case E_EntityObjectType.eJewel_1:
                {
                    eResult = E_EntityDestroyKind.eJewel_1;
                }
                break;
            case E_EntityObjectType.eJewel_2:
                {
                    eResult = E_EntityDestroyKind.eJewel_2;
                }
                break;
            case E_EntityObjectType.eJewel_3:
                {
                    eResult = E_EntityDestroyKind.eJewel_3;
                }
                break;
            case E_EntityObjectType.eJewel_4:
                {
                    eResult = E_EntityDestroyKind.eJewel_4;
                }
                break;
            case E_EntityObjectType.eJewel_5:
                {
                    eResult = E_EntityDestroyKind.eJewel_5;
                }
                break;
            case E_EntityObjectType.eJewel_6:
                {
                    eResult = E_EntityDestroyKind.eJewel_6;
                }
                break;
            case E_EntityObjectType.eJewel_H1:
                {
                    eResult = E_EntityDestroyKind.eHorizontalBomb;
                }
                break;
            case E_EntityObjectType.eJewel_H2:
                {
                    eResult = E_EntityDestroyKind.eHorizontalBomb;
                }
                break;
            case E_EntityObjectType.eJewel_H3:
                {
                    eResult = E_EntityDestroyKind.eHorizontalBomb;
                }
                break;
            case E_EntityObjectType.eJewel_H4:
                {
                    eResult = E_EntityDestroyKind.eHorizontalBomb;
                }
                break;
            case E_EntityObjectType.eJewel_H5:
                {
                    eResult = E_EntityDestroyKind.eHorizontalBomb;
                }
                break;
            case E_EntityObjectType.eJewel_H6:
                {
                    eResult = E_EntityDestroyKind.eHorizontalBomb;
                }
                break;
            case E_EntityObjectType.eJewel_V1:
                {
                    eResult = E_EntityDestroyKind.eVerticalBomb;
                }
                break;
            case E_EntityObjectType.eJewel_V2:
                {
                    eResult = E_EntityDestroyKind.eVerticalBomb;
                }
                break;
            case E_EntityObjectType.eJewel_V3:
                {
                    eResult = E_EntityDestroyKind.eVerticalBomb;
                }
                break;
            case E_EntityObjectType.eJewel_V4:
                {
                    eResult = E_EntityDestroyKind.eVerticalBomb;
                }
                break;
            case E_EntityObjectType.eJewel_V5:
                {
                    eResult = E_EntityDestroyKind.eVerticalBomb;
                }
                break;
            case E_EntityObjectType.eJewel_V6:
                {
                    eResult = E_EntityDestroyKind.eVerticalBomb;
                }
                break;
            case E_EntityObjectType.eJewel_B1:
                {
                    eResult = E_EntityDestroyKind.e3x3Bomb;
                }
                break;
            case E_EntityObjectType.eJewel_B2:
                {
                    eResult = E_EntityDestroyKind.e3x3Bomb;
                }
                break;
            case E_EntityObjectType.eJewel_B3:
                {
                    eResult = E_EntityDestroyKind.e3x3Bomb;
                }
                break;
            case E_EntityObjectType.eJewel_B4:
                {
                    eResult = E_EntityDestroyKind.e3x3Bomb;
                }
                break;
            case E_EntityObjectType.eJewel_B5:
                {
                    eResult = E_EntityDestroyKind.e3x3Bomb;
                }
                break;
            case E_EntityObjectType.eJewel_B6:
                {
                    eResult = E_EntityDestroyKind.e3x3Bomb;
                }
                break;
            case E_EntityObjectType.eJewel_TB1:
                {
                    eResult = E_EntityDestroyKind.eJewel_1;
                }
                break;
            case E_EntityObjectType.eJewel_TB2:
                {
                    eResult = E_EntityDestroyKind.eJewel_2;
                }
                break;
            case E_EntityObjectType.eJewel_TB3:
                {
                    eResult = E_EntityDestroyKind.eJewel_3;
                }
                break;
            case E_EntityObjectType.eJewel_TB4:
                {
                    eResult = E_EntityDestroyKind.eJewel_4;
                }
                break;
            case E_EntityObjectType.eJewel_TB5:
                {
                    eResult = E_EntityDestroyKind.eJewel_5;
                }
                break;
            case E_EntityObjectType.eJewel_TB6:
                {
                    eResult = E_EntityDestroyKind.eJewel_6;
                }
                break;
        }
        return eResult;
    }

    /// <summary>
    /// Strips line, bomb and timer variants down to the normal jewel of the same number, so
    /// eJewel_V3 gives eJewel_3. Other types give eNone.
    /// </summary>
    public E_EntityObjectType GetGroupEntityType(E_EntityObjectType eCreateEntityObjectType)
    {
        E_EntityObjectType eResult = E_EntityObjectType.eNone;
        switch(eCreateEntityObjectType)
        {
            case E_EntityObjectType.eJewel_1:
                {
                    eResult = E_EntityObjectType.eJewel_1;
                } break;
            case E_EntityObjectType.eJewel_2:
                {
                    eResult = E_EntityObjectType.eJewel_2;
                } break;
            case E_EntityObjectType.eJewel_3:
                {
                    eResult = E_EntityObjectType.eJewel_3;
                } break;
            case E_EntityObjectType.eJewel_4:
                {
                    eResult = E_EntityObjectType.eJewel_4;
                } break;
            case E_EntityObjectType.eJewel_5:
                {
                    eResult = E_EntityObjectType.eJewel_5;
                } break;
            case E_EntityObjectType.eJewel_6:
                {
                    eResult = E_EntityObjectType.eJewel_6;
                } break;
            case E_EntityObjectType.eJewel_H1:
                {
                    eResult = E_EntityObjectType.eJewel_1;
                } break;
            case E_EntityObjectType.eJewel_H2:
                {
                    eResult = E_EntityObjectType.eJewel_2;
                } break;
            case E_EntityObjectType.eJewel_H3:
                {
                    eResult = E_EntityObjectType.eJewel_3;
                } break;
            case E_EntityObjectType.eJewel_H4:
                {
                    eResult = E_EntityObjectType.eJewel_4;
                } break;
            case E_EntityObjectType.eJewel_H5:
                {
                    eResult = E_EntityObjectType.eJewel_5;
                } break;
            case E_EntityObjectType.eJewel_H6:
                {
                    eResult = E_EntityObjectType.eJewel_6;
                } break;
            case E_EntityObjectType.eJewel_V1:
                {
                    eResult = E_EntityObjectType.eJewel_1;
                } break;
            case E_EntityObjectType.eJewel_V2:
                {
                    eResult = E_EntityObjectType.eJewel_2;
                } break;
            case E_EntityObjectType.eJewel_V3:
                {
                    eResult = E_EntityObjectType.eJewel_3;
                } break;
            case E_EntityObjectType.eJewel_V4:
                {
                    eResult = E_EntityObjectType.eJewel_4;
                } break;
            case E_EntityObjectType.eJewel_V5:
                {
                    eResult = E_EntityObjectType.eJewel_5;
                } break;
            case E_EntityObjectType.eJewel_V6:
                {
                    eResult = E_EntityObjectType.eJewel_6;
                } break;
            case E_EntityObjectType.eJewel_B1:
                {
                    eResult = E_EntityObjectType.eJewel_1;
                } break;
            case E_EntityObjectType.eJewel_B2:
                {
                    eResult = E_EntityObjectType.eJewel_2;
                } break;
            case E_EntityObjectType.eJewel_B3:
                {
                    eResult = E_EntityObjectType.eJewel_3;
                } break;
            case E_EntityObjectType.eJewel_B4:
                {
                    eResult = E_EntityObjectType.eJewel_4;
                } break;
            case E_EntityObjectType.eJewel_B5:
                {
                    eResult = E_EntityObjectType.eJewel_5;
                } break;
            case E_EntityObjectType.eJewel_B6:
                {
                    eResult = E_EntityObjectType.eJewel_6;
                } break;
            case E_EntityObjectType.eJewel_TB1:
                {
                    eResult = E_EntityObjectType.eJewel_1;
                }
                break;
            case E_EntityObjectType.eJewel_TB2:
                {
                    eResult = E_EntityObjectType.eJewel_2;
                }
                break;
            case E_EntityObjectType.eJewel_TB3:
                {
                    eResult = E_EntityObjectType.eJewel_3;
                }
                break;
            case E_EntityObjectType.eJewel_TB4:
                {
                    eResult = E_EntityObjectType.eJewel_4;
                }
                break;
            case E_EntityObjectType.eJewel_TB5:
                {
                    eResult = E_EntityObjectType.eJewel_5;
                }
                break;
            case E_EntityObjectType.eJewel_TB6:
                {
                    eResult = E_EntityObjectType.eJewel_6;
                }
                break;
        }
        return eResult;
    }

    /// <summary>
    /// Fixed image index per jewel type; types not listed give 0.
    /// </summary>
    public int GetImageIndex(E_EntityObjectType eEntityObjectType)
    {
        int nResult = 0;
        switch (eEntityObjectType)
        {
            case E_EntityObjectType.eJewel_1:
                {
                    nResult = 10000101;
                }
                break;
            case E_EntityObjectType.eJewel_2:
                {
                    nResult = 10000102;
                }
                break;
            case E_EntityObjectType.eJewel_3:
                {
                    nResult = 10000103;
                }
                break;
            case E_EntityObjectType.eJewel_4:
                {
                    nResult = 10000104;
                }
                break;
            case E_EntityObjectType.eJewel_5:
                {
                    nResult = 10000105;
                }
                break;
            case E_EntityObjectType.eJewel_6:
                {
                    nResult = 10000106;
                }
                break;
            case E_EntityObjectType.eJewel_H1:
                {
                    nResult = 10000201;
                }
                break;
            case E_EntityObjectType.eJewel_H2:
                {
                    nResult = 10000202;
                }
                break;
            case E_EntityObjectType.eJewel_H3:
                {
                    nResult = 10000203;
                }
                break;
            case E_EntityObjectType.eJewel_H4:
                {
                    nResult = 10000204;
                }
                break;
            case E_EntityObjectType.eJewel_H5:
                {
                    nResult = 10000205;
                }
                break;
            case E_EntityObjectType.eJewel_H6:
                {
                    nResult = 10000206;
                }
                break;
            case E_EntityObjectType.eJewel_V1:
                {
                    nResult = 10000301;
                }
                break;
            case E_EntityObjectType.eJewel_V2:
                {
                    nResult = 10000302;
                }
                break;
            case E_EntityObjectType.eJewel_V3:
                {
                    nResult = 10000303;
                }
                break;
            case E_EntityObjectType.eJewel_V4:
                {
                    nResult = 10000304;
                }
                break;
            case E_EntityObjectType.eJewel_V5:
                {
                    nResult = 10000305;
                }
                break;
            case E_EntityObjectType.eJewel_V6:
                {
                    nResult = 10000306;
                }
                break;
            case E_EntityObjectType.eJewel_B1:
                {
                    nResult = 10000401;
                }
                break;
            case E_EntityObjectType.eJewel_B2:
                {
                    nResult = 10000402;
                }
                break;
            case E_EntityObjectType.eJewel_B3:
                {
                    nResult = 10000403;
                }
                break;
            case E_EntityObjectType.eJewel_B4:
                {
                    nResult = 10000404;
                }
                break;
            case E_EntityObjectType.eJewel_B5:
                {
                    nResult = 10000405;
                }
                break;
            case E_EntityObjectType.eJewel_B6:
                {
                    nResult = 10000406;
                }
                break;
            case E_EntityObjectType.eJewel_TB1:
                {
                    nResult = 10000701;
                }
                break;
            case E_EntityObjectType.eJewel_TB2:
                {
                    nResult = 10000702;
                }
                break;
            case E_EntityObjectType.eJewel_TB3:
                {
                    nResult = 10000703;
                }
                break;
            case E_EntityObjectType.eJewel_TB4:
                {
                    nResult = 10000704;
                }
                break;
            case E_EntityObjectType.eJewel_TB5:
                {
                    nResult = 10000705;
                }
                break;
            case E_EntityObjectType.eJewel_TB6:
                {
                    nResult = 10000706;
                }
                break;
            case E_EntityObjectType.eJewel_SB:
                {
                    nResult = 10000501;
                }
                break;
        }
        return nResult;
    }

    /// <summary>
    /// Keeps drawing random jewels of the area until one is neither pCountOutJewel nor of
    /// eCountOutType. The loop only ends once such a jewel is drawn.
    /// </summary>
    public E_EntityObjectType GetAreaRandomJewelType(int nArea, CJewelEntity pCountOutJewel, E_EntityObjectType eCountOutType = E_EntityObjectType.eNone)
    {
        CJewelEntity pPickedJewel = null;
        bool bLooping = true;
        List<CEntityBase> pListRandomJewel = GetJewelEntityList(nArea);
        while (bLooping)
        {
            int nRandomIndex = UnityEngine.Random.Range(0, pListRandomJewel.Count);
            pPickedJewel = pListRandomJewel[nRandomIndex] as CJewelEntity;
            if (pPickedJewel == null)
            {
                continue;
            }
            if (pCountOutJewel != null)
            {
                if (pCountOutJewel == pPickedJewel)
                {
                    continue;
                }
            }

            if (eCountOutType != E_EntityObjectType.eNone)
            {
                if (pPickedJewel.EntityObjectType == eCountOutType)
                {
                    continue;
                }
            }
            bLooping = false;
            break;
        }
        return pPickedJewel.EntityObjectType;
    }

    /// <summary>
    /// Unknown strings, like "none", give eNone.
    /// </summary>
    private E_Direction GetStringToEnumDirection(string strDirect)
    {
        E_Direction eDirect = E_Direction.eNone;

        switch (strDirect)
        {
            case "none":
                {
                    eDirect = E_Direction.eNone;
                } break;
            case "left":
                {
                    eDirect = E_Direction.eLeft;
                } break;
            case "right":
                {
                    eDirect = E_Direction.eRight;
                } break;
            case "up":
                {
                    eDirect = E_Direction.eUp;
                } break;
            case "down":
                {
                    eDirect = E_Direction.eDown;
                } break;
        }
        return eDirect;
    }

    /// <summary>
    /// Splits on underscores and keeps every part as text, including empty parts.
    /// </summary>
    private List<string> GetStringUnderbarToStringList(string strParseData)
    {
        List<string> lstResult = new List<string>();

        string[] strArrParseDatas = strParseData.Split('_');

        foreach(string item in strArrParseDatas)
        {            
            lstResult.Add(item);
        }

        return lstResult;
    }

    /// <summary>
    /// Parses every underscore part as an int, so a part that is not a number throws.
    /// </summary>
    private List<int> GetStringUnderbarToIntList(string strParseData)
    {        
        List<int> lstResult = new List<int>();

        string[] strArrParseDatas = strParseData.Split('_');

        foreach (string item in strArrParseDatas)
        {
            lstResult.Add(int.Parse(item));
        }

        return lstResult;
    }

    /// <summary>
    /// Maps the three etc image names to fixed image indices; other names give 0.
    /// </summary>
    private int GetImageNameToIndex(string strImageName)
    {
        int nResult = 0;
        switch(strImageName)
        {
            case "etc_1":
                {
                    nResult = 10120100;
                } break;
            case "etc_2":
                {
                    nResult = 10120101;
                }
                break;
            case "etc_3":
                {
                    nResult = 10120102;
                }
                break;
        }
        return nResult;
    }

    /// <summary>
    /// Compares by reference against the current box list.
    /// </summary>
    private bool IsEqual2x2BoxJewel(CJewelEntity pCheckJewel)
    {
        bool bResult = false;
        foreach(CJewelEntity pItem in lstSuccessLine_2x2)
        {
            if(pItem == pCheckJewel)
            {
                bResult = true;
                break;
            }
        }
        return bResult;
    }

    /// <summary>
    /// True when the list is non-empty and does not already hold the jewel. An empty list gives
    /// false.
    /// </summary>
    private bool IsEqualCopulData(List<CJewelEntity> lstCopulData, CJewelEntity pAddJewelEntity)
    {
        if(lstCopulData.Count <= 0)
        {
            return false;
        }
        foreach(CJewelEntity pJewelEntity in lstCopulData)
        {
            if(pJewelEntity == pAddJewelEntity)
            {
                return false;
            }
        }
        return true;
    }

    // 유닛 이펙트 설정 및 대표 유닛 좌표 리턴
    private Vector3 SetCopulingLine_H(CJewelEntity pMainJewelEntity, E_JewelSuccessType eResult_H)
    {
        // Gathers the row's jewels at the target point and makes the main jewel own the rest.
        // Returns that point for the score popup.
        Vector3 vScorePosition = GetSuccessTargetPosition(eResult_H, pMainJewelEntity, lstSuccessLine_H);
        foreach (CJewelEntity item in lstSuccessLine_H)
        {
            // A jewel under a spider web is released, with IsActive back to false, and stays where
            // it is.
            if (CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0 && IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
            {
                item.IsActive = false;
                continue;
            }
            // The main jewel also gets the target so it plays its part of the merge, but it is not
            // added to itself.
            item.SetCopulingTarget(eResult_H, vScorePosition, true);
            if (item == pMainJewelEntity)
            {
                continue;
            }
            // Merging jewels move at speed 600 toward the main jewel.
            item.MoveSpeed = 600;
            pMainJewelEntity.AddCopulationEntity(item);

            // In fill mode, each merged jewel's tile gets a fill floor.
            if (IsFillState)
            {
                ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
            }
        }
        return vScorePosition;
    }

    /// <summary>
    /// Column version of SetCopulingLine_H. It passes false where the row version passes true to
    /// SetCopulingTarget.
    /// </summary>
    private Vector3 SetCopulingLine_V(CJewelEntity pMainJewelEntity, E_JewelSuccessType eResult_V)
    {
        Vector3 vScorePosition = GetSuccessTargetPosition(eResult_V, pMainJewelEntity, lstSuccessLine_V);
        foreach (CJewelEntity item in lstSuccessLine_V)
        {
            if (CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0 && IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
            {
                item.IsActive = false;
                continue;
            }
            item.SetCopulingTarget(eResult_V, vScorePosition, false);
            if (item == pMainJewelEntity)
            {
                continue;
            }
            item.MoveSpeed = 600;
            pMainJewelEntity.AddCopulationEntity(item);

            if (IsFillState)
            {
                ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
            }
        }
        return vScorePosition;
    }

    /// <summary>
    /// Forwards to the in-game scene, which draws the popup at the given point with the score
    /// value.
    /// </summary>
    public void CreateScoreUI(Vector3 vPosition, int nNowScore)
    {
        ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateScoreUI(vPosition, nNowScore);
    }

    /// <summary>
    /// Counts each jewel of the chosen line toward a block-removal quest by its destroy kind.
    /// </summary>
    private void QuestSuccessCopuling(bool bHLine)
    {
        if (bHLine)
        {
            foreach (CJewelEntity item in lstSuccessLine_H)
            {
                if (CMapInfoManager.Get.IsNormalJewel(item.GroupObjectType) == true)
                {
                    CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(item.GroupObjectType), item);
                }
            }
        }
        else
        {
            foreach (CJewelEntity item in lstSuccessLine_V)
            {
                if (CMapInfoManager.Get.IsNormalJewel(item.GroupObjectType) == true)
                {
                    CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(item.GroupObjectType), item);
                }
            }
        }
    }

    private void QuestSuccess2x2()
    {
        return; // the 2x2 pieces are counted when they merge, the rest of the line when it breaks
        foreach (CJewelEntity item in lstSuccessLine_H)
        {
            if (CMapInfoManager.Get.IsNormalJewel(item.GroupObjectType) == true)
            {
                CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(item.GroupObjectType), item);
            }
        }
    }

    /// <summary>
    /// True when the tile's highest obstacle, counting goal points and fill floors, is a fill
    /// floor.
    /// </summary>
    private bool CheckAreaToFillObstacle(int nAreaIndex, int nTileIndex)
    {
        if (CMapInfoManager.Get.GetTileInObstacleList(nAreaIndex, nTileIndex).Count > 0)
        {
            CObstacleEntity pCheckObstacle = CMapInfoManager.Get.GetLastCheckingObstacleToHigher(true);
            // The list has at least one entry here and nothing is skipped, so the pick is never
            // null.
            if (pCheckObstacle.CreateEntityObjectType == E_EntityObjectType.eFillFloor)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Checks left, right, up and then down, stopping at the first neighbour on fill floor.
    /// Off-grid neighbours are skipped.
    /// </summary>
    private bool CheckAreaToFillObstacleSide(int nAreaIndex, int nTileIndex)
    {
        bool bResult = false;
        int nSideIndex = 0;
        if (IsInAreaTile(nTileIndex, out nSideIndex, 0))
        {
            bResult = CheckAreaToFillObstacle(nAreaIndex, nSideIndex);
        }
        if (!bResult && IsInAreaTile(nTileIndex, out nSideIndex, 1))
        {
            bResult = CheckAreaToFillObstacle(nAreaIndex, nSideIndex);
        }
        if (!bResult && IsInAreaTile(nTileIndex, out nSideIndex, 2))
        {
            bResult = CheckAreaToFillObstacle(nAreaIndex, nSideIndex);
        }
        if (!bResult && IsInAreaTile(nTileIndex, out nSideIndex, 3))
        {
            bResult = CheckAreaToFillObstacle(nAreaIndex, nSideIndex);
        }
        return bResult;
    }

    /// <summary>
    /// Turns off all three fill flags, including the latch that only this method clears.
    /// </summary>
    public void ResetFillMode()
    {
        m_bFillState = false;
        m_bSideFillState = false;
        m_bOneTimeFillState = false;
    }

    /// <summary>
    /// True when the tile holds an obstacle, other than a goal point or fill floor, whose type
    /// ranks at or above fill floor. Callers place a fill floor only when this is false.
    /// </summary>
    public bool IsFillFloorToEqualLevelObstacle(int nAreaIndex, int nTileIndex)
    {
        if (CMapInfoManager.Get.GetTileInObstacleList(nAreaIndex, nTileIndex).Count > 0)
        {
            CObstacleEntity pCheckObstacle = CMapInfoManager.Get.GetLastCheckingObstacleToHigher();
            if(pCheckObstacle != null)
            {
                if (pCheckObstacle.CreateEntityObjectType >= E_EntityObjectType.eFillFloor)
                {
                    return true;
                }
            }
          
        }
        return false;
    }

    /// <summary>
    /// Applies one match around pMainJewelEntity. It marks the jewels as used, works out fill-floor
    /// mode, then acts on the pair of line results. Depending on that pair, jewels merge into the
    /// main one (4- and 5-lines, crosses, boxes) or explode in place (plain 3-lines). Score,
    /// popups, quest counts and fill floors are added along the way.
    /// </summary>
    private void SetActSuccessEntity(CJewelEntity pMainJewelEntity, E_JewelSuccessType eResult_H, E_JewelSuccessType eResult_V, E_JewelSuccessType eResult_2x2)
    {
        // 제이엘을 모두 제거햇을 때는 안움직이게
        if (CSceneManager.Get.CurrentScene != null)
        {
            // In scene success state 3, any match also restarts the destroy delay.
            if (((CSceneInGame)CSceneManager.Get.CurrentScene).m_nSuccessState == 3)
            {
                if (eResult_H != E_JewelSuccessType.eNone || eResult_V != E_JewelSuccessType.eNone || eResult_2x2 != E_JewelSuccessType.eNone)
                {
                    Get.SetActDelayTime();
                }
            }
        }
        
        // Turns off the per-match fill flag. During a combo, m_bSideFillState stays set and keeps
        // IsFillState true.
        IsFillState = false;
        if(!CGameDataManager.Get.m_pScoreInfo.IsCombo())
        {
            m_bSideFillState = false;
        }
        if (pMainJewelEntity.IsTouchMain)
        {
            pMainJewelEntity.PlayTwinkle();
        }

        bool bFillCheck = false;
        // Fill checks only matter for an obstacle-removal quest that targets fill floor.
        if(m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy && m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor)
        {
            bFillCheck = true;
        }

        // A box in an infectious-floor removal quest raises the scene's destroyed-obstacle count
        // by one.
        if(eResult_2x2 == E_JewelSuccessType.eBox2x2 && m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy)
        {
            if(Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionIceFloor || Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionBlockingFloor)
            {
                ((CSceneInGame)CSceneManager.Get.CurrentScene).DestroyObstacleQuestCount++;
            }
        }

        // Marking the jewels active keeps later centres in the same CheckSuccess pass from
        // matching them again.
        foreach (CJewelEntity item in lstSuccessLine_V)
        {
            item.IsActive = true;

            #region 퀘스트 - 특정 땅 파괴
            if (bFillCheck)
            {
                if (CheckAreaToFillObstacle(item.AreaIndex, item.TileIndex))
                {
                    IsFillState = true;
                    m_fFillDelayTick = 0;
                }
            }
            #endregion  
        }

        foreach (CJewelEntity item in lstSuccessLine_H)
        {
            item.IsActive = true;
            #region 퀘스트 - 특정 땅 파괴
            if (bFillCheck)
            {
                // Only the first fill-floor hit resets the delay tick.
                if (!IsFillState && CheckAreaToFillObstacle(item.AreaIndex, item.TileIndex))
                {
                    IsFillState = true;
                    m_fFillDelayTick = 0;
                }
            }
            #endregion
        }

        // Box jewels are not marked active here; the box branches below do that themselves.
        foreach (CJewelEntity item in  lstSuccessLine_2x2)
        {
            #region 퀘스트 - 특정 땅 파괴
            if (bFillCheck)
            {
                if (!IsFillState && CheckAreaToFillObstacle(item.AreaIndex, item.TileIndex))
                {
                    IsFillState = true;
                    m_fFillDelayTick = 0;
                    break;
                }
            }
            #endregion
        }

        // Once fill mode starts, it latches in m_bOneTimeFillState until ResetFillMode.
        if (m_bFillState == true)
        {
            m_bOneTimeFillState = true;
        }
        // During a combo, any matched tile on fill floor turns on the carried-over side fill mode.
        if (m_bOneTimeFillState == true)
        {
            if (CGameDataManager.Get.m_pScoreInfo.IsCombo())
            {
                foreach (CJewelEntity item in lstSuccessLine_V)
                {
                    if (CheckAreaToFillObstacle(item.AreaIndex, item.TileIndex))
                    {
                        m_bSideFillState = true;
                    }
                }
                if (!m_bSideFillState)
                {
                    foreach (CJewelEntity item in lstSuccessLine_H)
                    {
                        if (CheckAreaToFillObstacle(item.AreaIndex, item.TileIndex))
                        {
                            m_bSideFillState = true;
                        }
                    }
                }
                if (!m_bSideFillState)
                {
                    foreach (CJewelEntity item in lstSuccessLine_2x2)
                    {
                        if (CheckAreaToFillObstacle(item.AreaIndex, item.TileIndex))
                        {
                            m_bSideFillState = true;
                        }
                    }
                }
            }
        }
        // 대표 제이엘 획득
        Vector3 vScorePosition = Vector3.zero;

        // The line sound plays for every match, whatever its shape.
        CSoundManager.Get.PlaySound(Vector3.zero, "3LineDetonation", 0.0f);

        // A 5-line in the row crossing a 3- or 4-line in the column. The row merges into the main
        // jewel for a double-line score, and the column's other jewels explode in place, each
        // scored by level.
        if (eResult_H == E_JewelSuccessType.eLine5Length && eResult_V == E_JewelSuccessType.eLine3Length
            || eResult_H == E_JewelSuccessType.eLine5Length && eResult_V == E_JewelSuccessType.eLine4Length)
        {
            // The side lists are rebuilt from the success lists before this branch changes
            // anything.
            MakeSideSuccessIndex(false, pMainJewelEntity.TileIndex);
            vScorePosition = SetCopulingLine_H(pMainJewelEntity, eResult_H);

            #region 점수
            CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eDoubleLine3Length);
            CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
            #endregion

            QuestSuccessCopuling(true);
            // 가로는 주체만 보내주기
            // 세로는 다 보내주기 
            foreach (CJewelEntity item in lstSuccessLine_V)
            {
                // The main jewel is in both lines. Here it is skipped for scoring and only flagged
                // to start the fill quest.
                if(item == pMainJewelEntity)
                {
                    // 점수 안줌
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                        {
                            item.IsFillQuestStart = true;
                        }
                    }
                    #endregion
                }
                else
                {
                    // These jewels explode where they stand instead of merging.
                    item.MoveState = E_EntityMoveState.eNormalBombStart;
                    item.SuccessType = E_JewelSuccessType.eNormalBomb;

                    vScorePosition = item.transform.localPosition;
                    #region 점수
                    CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetScoreForLevel();
                    CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
                    #endregion
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                        {
                            ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                        }
                    }
                    #endregion
                }
            }
            // AddLevel is called once here, after the per-jewel scores.
            CGameDataManager.Get.m_pScoreInfo.AddLevel();
        }
        else if (eResult_V == E_JewelSuccessType.eLine5Length && eResult_H == E_JewelSuccessType.eLine3Length
            || eResult_V == E_JewelSuccessType.eLine5Length && eResult_H == E_JewelSuccessType.eLine4Length)
        {
            // Same as the branch above with row and column swapped.
            MakeSideSuccessIndex(false, pMainJewelEntity.TileIndex);
            vScorePosition = SetCopulingLine_V(pMainJewelEntity, eResult_V);
            #region 점수
            CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eDoubleLine3Length);
            CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
            #endregion

            QuestSuccessCopuling(false);
            foreach (CJewelEntity item in lstSuccessLine_H)
            {
                if (item == pMainJewelEntity)
                {
                    // 점수 안줌
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                        {
                            item.IsFillQuestStart = true;
                        }
                    }
                    #endregion
                }
                else
                {
                    item.MoveState = E_EntityMoveState.eNormalBombStart;
                    item.SuccessType = E_JewelSuccessType.eNormalBomb;

                    vScorePosition = item.transform.localPosition;
                    #region 점수
                    CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetScoreForLevel();
                    CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
                    #endregion

                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                        {
                            ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                        }
                    }
                    #endregion
                }
            }
            CGameDataManager.Get.m_pScoreInfo.AddLevel();
        }
        else if (eResult_H == E_JewelSuccessType.eLine5Length && eResult_V == E_JewelSuccessType.eNone)
        {
            // A plain 5-line in the row: every jewel merges into the main one for the 5-line
            // score.
            MakeSideSuccessIndex(false, pMainJewelEntity.TileIndex);
            vScorePosition = SetCopulingLine_H(pMainJewelEntity, eResult_H);
            #region 점수
            CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eLine5Length);
            CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
            #endregion

            QuestSuccessCopuling(true);
            #region 퀘스트 체크
            if (IsFillState)
            {
                if (!IsFillFloorToEqualLevelObstacle(pMainJewelEntity.AreaIndex, pMainJewelEntity.TileIndex))
                {
                    pMainJewelEntity.IsFillQuestStart = true;
                }
            }
            #endregion
        }
        else if (eResult_V == E_JewelSuccessType.eLine5Length && eResult_H == E_JewelSuccessType.eNone)
        {
            // A plain 5-line in the column, handled like the row case.
            MakeSideSuccessIndex(false, pMainJewelEntity.TileIndex);
            vScorePosition = SetCopulingLine_V(pMainJewelEntity, eResult_V);
            #region 점수
            CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eLine5Length);
            CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
            #endregion
            QuestSuccessCopuling(false);
            #region 퀘스트 체크
            if (IsFillState)
            {
                if (!IsFillFloorToEqualLevelObstacle(pMainJewelEntity.AreaIndex, pMainJewelEntity.TileIndex))
                {
                    pMainJewelEntity.IsFillQuestStart = true;
                }
            }
            #endregion
        }
        else if (eResult_H == E_JewelSuccessType.eLine4Length && eResult_V == E_JewelSuccessType.eLine4Length)
        {
            // Two 4-lines crossing. Both lines merge into the main jewel, with one double-line
            // score taken at the end. This branch sets the targets itself instead of calling
            // SetCopulingLine_H.
            MakeSideSuccessIndex(false, pMainJewelEntity.TileIndex);
            foreach (CJewelEntity item in lstSuccessLine_H)
            {
                if(CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0 && IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
                {
                    item.IsActive = false;
                    continue;
                }
                // All jewels gather at the main jewel's position rather than at a computed centre.
                item.SetCopulingTarget(E_JewelSuccessType.eDoubleLine3Length, pMainJewelEntity.transform.localPosition, true);
                if (item == pMainJewelEntity)
                {
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(pMainJewelEntity.AreaIndex, pMainJewelEntity.TileIndex))
                        {
                            pMainJewelEntity.IsFillQuestStart = true;
                        }
                    }
                    #endregion
                    // 점수 안줌
                }
                else
                {
                    if (item == pMainJewelEntity)
                    {
                        continue;
                    }
                    pMainJewelEntity.AddCopulationEntity(item);
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                        {
                            ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                        }
                    }
                    #endregion
                }
            }

            QuestSuccessCopuling(true);
            // Column jewels other than the main one are counted for the quest here, because
            // QuestSuccessCopuling(true) only counted the row.
            foreach (CJewelEntity item in lstSuccessLine_V)
            {
                if(item != pMainJewelEntity)
                {
                    #region 퀘스트 - 전체 제이엘 파괴
                    if (CMapInfoManager.Get.IsNormalJewel(item.GroupObjectType) == true)
                    {
                        CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(item.GroupObjectType), item);
                    }
                    #endregion
                    if (IsFillState)
                    {
                        // This tests and flags the main jewel's tile, not the item's.
                        if (!IsFillFloorToEqualLevelObstacle(pMainJewelEntity.AreaIndex, pMainJewelEntity.TileIndex))
                        {
                            pMainJewelEntity.IsFillQuestStart = true;
                        }
                    }
                }
                if (CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0 && IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
                {
                    item.IsActive = false;
                    continue;
                }
                item.SetCopulingTarget(E_JewelSuccessType.eDoubleLine3Length, pMainJewelEntity.transform.localPosition, true);


                if (item == pMainJewelEntity)
                {
                    continue;
                }
                pMainJewelEntity.AddCopulationEntity(item);
                #region 퀘스트 - 특정 땅 파괴
                if (IsFillState)
                {
                    if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                    }
                }
                #endregion
            }

            // The score popup appears at the main jewel.
            vScorePosition = pMainJewelEntity.transform.localPosition;
            #region 점수
            CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eDoubleLine3Length);
            CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
            #endregion

        }
        else if(eResult_H == E_JewelSuccessType.eLine4Length && eResult_V == E_JewelSuccessType.eLine3Length)
        {
            // A 4-line in the row with a 3-line in the column. The row merges through
            // SetCopulingLine_H, and the column's other jewels also merge into the main jewel,
            // each scored by level and counted for the quest.
            MakeSideSuccessIndex(false, pMainJewelEntity.TileIndex);
            vScorePosition = SetCopulingLine_H(pMainJewelEntity, eResult_H);
            #region 점수
            CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eDoubleLine3Length);
            CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
            #endregion
            QuestSuccessCopuling(true);
            foreach (CJewelEntity item in lstSuccessLine_V)
            {
                if (item == pMainJewelEntity)
                {
                    // 점수 안줌
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                        {
                            item.IsFillQuestStart = true;
                        }
                    }
                    #endregion
                    continue;
                }

                if (CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0 && IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
                {
                    item.IsActive = false;
                    continue;
                }
                // Column jewels use the horizontal flag and the double-line type, the same as
                // crossing lines.
                item.SetCopulingTarget(E_JewelSuccessType.eDoubleLine3Length, pMainJewelEntity.transform.localPosition, true);

                pMainJewelEntity.AddCopulationEntity(item);
                vScorePosition = item.transform.localPosition;
                #region 점수
                CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetScoreForLevel();
                CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
                #endregion

                #region 퀘스트 - 전체 제이엘 파괴(1LineBomb제외)
                if (CMapInfoManager.Get.IsNormalJewel(item.GroupObjectType))
                {
                    CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(item.GroupObjectType), item);
                }
                #endregion

                #region 퀘스트 - 특정 땅 파괴
                if (IsFillState)
                {
                    if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                    }
                }
                #endregion  
            }

            // Row jewels are tagged with the double-line type after their merge has been set up.
            foreach (CJewelEntity item in lstSuccessLine_H)
            {
                item.SuccessType = E_JewelSuccessType.eDoubleLine3Length;
                if (item == pMainJewelEntity)
                {
                    // 점수 안줌
                    continue;
                }
                #region 퀘스트 - 특정 땅 파괴
                if (IsFillState)
                {
                    if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                    }
                }
                #endregion  
            }
        }
        else if (eResult_V == E_JewelSuccessType.eLine4Length && eResult_H == E_JewelSuccessType.eLine3Length)
        {
            // Same as the branch above with row and column swapped.
            MakeSideSuccessIndex(false, pMainJewelEntity.TileIndex);
            vScorePosition = SetCopulingLine_V(pMainJewelEntity, eResult_V);
            #region 점수
            CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eDoubleLine3Length);
            CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
            #endregion

            QuestSuccessCopuling(false);
            foreach (CJewelEntity item in lstSuccessLine_H)
            {
                if (item == pMainJewelEntity)
                {
                    // 점수 안줌
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                        {
                            item.IsFillQuestStart = true;
                        }
                    }
                    #endregion
                    continue;
                }

                if (CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0 && IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
                {
                    item.IsActive = false;
                    continue;
                }
                item.SetCopulingTarget(E_JewelSuccessType.eDoubleLine3Length, pMainJewelEntity.transform.localPosition, true);
                pMainJewelEntity.AddCopulationEntity(item);
                vScorePosition = item.transform.localPosition;
                #region 점수
                CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetScoreForLevel();
                CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
                #endregion

                #region 퀘스트 - 전체 제이엘 파괴(1LineBomb제외)
                if (CMapInfoManager.Get.IsNormalJewel(item.GroupObjectType))
                {
                    CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(item.GroupObjectType), item);
                }
                #endregion

                #region 퀘스트 - 특정 땅 파괴
                if (IsFillState)
                {
                    if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                    }
                }
                #endregion    
            }

            foreach (CJewelEntity item in lstSuccessLine_V)
            {
                item.SuccessType = E_JewelSuccessType.eDoubleLine3Length;
                if (item == pMainJewelEntity)
                {
                    // 점수 안줌
                    continue;
                }

                #region 퀘스트 - 특정 땅 파괴
                if (IsFillState)
                {
                    if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                    }
                }
                #endregion
            }
        }
        else if (eResult_H == E_JewelSuccessType.eLine4Length && eResult_V == E_JewelSuccessType.eNone)
        {
            // A plain 4-line in the row merges for the 4-line score. Only the main jewel's fill
            // flag is handled here, since SetCopulingLine_H already placed fill floors under the
            // others.
            MakeSideSuccessIndex(false, pMainJewelEntity.TileIndex);
            vScorePosition = SetCopulingLine_H(pMainJewelEntity, eResult_H);
            #region 점수
            CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eLine4Length);
            CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
            #endregion

            QuestSuccessCopuling(true);
            #region 퀘스트 체크
            foreach (CJewelEntity item in lstSuccessLine_H)
            {
                if (item == pMainJewelEntity)
                {
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                        {
                            item.IsFillQuestStart = true;
                        }
                    }
                }
            }
            #endregion
        }
        else if (eResult_V == E_JewelSuccessType.eLine4Length && eResult_H == E_JewelSuccessType.eNone)
        {
            // A plain 4-line in the column, handled like the row case.
            MakeSideSuccessIndex(false, pMainJewelEntity.TileIndex);
            vScorePosition = SetCopulingLine_V(pMainJewelEntity, eResult_V);
            #region 점수
            CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eLine4Length);
            CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
            #endregion

            QuestSuccessCopuling(false);
            #region 퀘스트 체크
            foreach (CJewelEntity item in lstSuccessLine_V)
            {
                if (item == pMainJewelEntity)
                {
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                        {
                            item.IsFillQuestStart = true;
                        }
                    }
                    
                }
            }
            #endregion
        }
        else if (eResult_H == E_JewelSuccessType.eLine3Length && eResult_V == E_JewelSuccessType.eLine3Length)
        {
            // Two 3-lines crossing, handled like two 4-lines: both merge into the main jewel for
            // one double-line score.
            MakeSideSuccessIndex(false, pMainJewelEntity.TileIndex);
            foreach (CJewelEntity item in lstSuccessLine_H)
            {
                if (CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0 && IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
                {
                    item.IsActive = false;
                    continue;
                }


                item.SetCopulingTarget(E_JewelSuccessType.eDoubleLine3Length, pMainJewelEntity.transform.localPosition, true);
                if (item == pMainJewelEntity)
                {
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(pMainJewelEntity.AreaIndex, pMainJewelEntity.TileIndex))
                        {
                            pMainJewelEntity.IsFillQuestStart = true;
                        }
                    }
                    #endregion
                    // 점수 안줌
                }
                else
                {
                    if (item == pMainJewelEntity)
                    {
                        continue;
                    }
                    pMainJewelEntity.AddCopulationEntity(item);
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                        {
                            ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                        }
                    }
                    #endregion
                }
            }

            QuestSuccessCopuling(true);
            foreach (CJewelEntity item in lstSuccessLine_V)
            {
                if (item != pMainJewelEntity)
                {
                    #region 퀘스트 - 전체 제이엘 파괴
                    if (CMapInfoManager.Get.IsNormalJewel(item.GroupObjectType) == true)
                    {
                        CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(item.GroupObjectType), item);
                    }
                    #endregion
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(pMainJewelEntity.AreaIndex, pMainJewelEntity.TileIndex))
                        {
                            pMainJewelEntity.IsFillQuestStart = true;
                        }
                    }
                }
                if (CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0 && IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
                {
                    item.IsActive = false;
                    continue;
                }
                item.SetCopulingTarget(E_JewelSuccessType.eDoubleLine3Length, pMainJewelEntity.transform.localPosition, true);


                if (item == pMainJewelEntity)
                {
                    continue;
                }
                pMainJewelEntity.AddCopulationEntity(item);
                #region 퀘스트 - 특정 땅 파괴
                if (IsFillState)
                {
                    if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                    }
                }
                #endregion
            }

            vScorePosition = pMainJewelEntity.transform.localPosition;
            #region 점수
            CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eDoubleLine3Length);
            CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
            #endregion

        }
        else if (eResult_H == E_JewelSuccessType.eLine3Length && eResult_V == E_JewelSuccessType.eNone)
        {
            // A 3-line in the row together with a box, as IsBLineCheck can report. The box merges
            // at its centre for the box score, and the row jewels outside the box explode in
            // place.
            if (eResult_2x2 == E_JewelSuccessType.eBox2x2)
            {
                MakeSideSuccessIndex(true);
                // No main position is used; the box centre is the average of its four jewels.
                vScorePosition = GetSuccessTargetPosition(eResult_2x2, null, lstSuccessLine_2x2);

                foreach (CJewelEntity item in lstSuccessLine_2x2)
                {
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState && !IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                    }
                    #endregion

                    if (item != pMainJewelEntity)
                    {
                        if (CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0 && CMapInfoManager.Get.IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
                        {
                            item.IsActive = false;
                            continue;
                        }
                        #region 퀘스트 - 전체 제이엘 파괴
                        CheckDestroyObjectForQuest(ChangeEntityObjectTypeToEntityDestroyKind(item.GroupObjectType), item);
                        #endregion
                        item.SetCopulingTarget(eResult_2x2, vScorePosition, true);
                        // Box jewels move at 200, slower than line merges at 600.
                        item.MoveSpeed = 200;
                        item.IsActive = true;
                        pMainJewelEntity.AddCopulationEntity(item);
                    }
                    else
                    {
                        #region 퀘스트 - 특정 땅 파괴
                        CheckDestroyObjectForQuest(ChangeEntityObjectTypeToEntityDestroyKind(item.GroupObjectType), item);
                        #endregion
                        item.SetCopulingTarget(eResult_2x2, vScorePosition, true);
                        item.MoveSpeed = 200;
                        item.IsActive = true;

                        if (IsFillState)
                        {
                            if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                            {
                                item.IsFillQuestStart = true;
                            }
                        }
                    }
                }

                #region 점수
                CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eBox2x2);
                CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
                #endregion
                QuestSuccess2x2();
                foreach (CJewelEntity item in lstSuccessLine_H)
                {
                    // Jewels shared with the box were already handled above.
                    if (IsEqual2x2BoxJewel(item))
                    {
                        continue;
                    }
                    item.MoveState = E_EntityMoveState.eNormalBombStart;
                    item.SuccessType = E_JewelSuccessType.eNormalBomb;
                    vScorePosition = item.transform.localPosition;
                    #region 점수
                    CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetScoreForLevel();
                    CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
                    #endregion
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState && !IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                    }
                    #endregion
                }
                CGameDataManager.Get.m_pScoreInfo.AddLevel();
            }
            else
            {
                // A plain 3-line: each jewel explodes in place and is scored by level, and nothing
                // merges.
                MakeSideSuccessIndex(false);
                foreach (CJewelEntity item in lstSuccessLine_H)
                {
                    item.MoveState = E_EntityMoveState.eNormalBombStart;
                    item.SuccessType = E_JewelSuccessType.eNormalBomb;
                    vScorePosition = item.transform.localPosition;
                    #region 점수
                    CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetScoreForLevel();
                    CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
                    #endregion

                    #region 퀘스트 - 전체 제이엘 파괴
                    // Normal jewels are flagged as first-line jewels instead of being counted for
                    // the quest here.
                    if (IsNormalJewel(item.EntityObjectType) == true)
                    {
                        item.IsFirstSuccessLineJewel = true;
                    }
                    #endregion

                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        bool bCreateFillFloor = true;

                        // A tile whose highest obstacle is a spider web gets no fill floor.
                        if (CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0)
                        {
                            CObstacleEntity pCheckObstacle = CMapInfoManager.Get.GetLastCheckingObstacleToHigher();
                            if (pCheckObstacle != null && pCheckObstacle.CreateEntityObjectType == E_EntityObjectType.eSpiderWeb)
                            {
                                bCreateFillFloor = false;
                            }
                        }
                        if(bCreateFillFloor)
                        {
                            // 땅이 설치 가능 위치라면
                            if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                            {
                                ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                            }
                        }
                    }
                    #endregion
                }
                CGameDataManager.Get.m_pScoreInfo.AddLevel();
            }
        }
        else if (eResult_V == E_JewelSuccessType.eLine3Length && eResult_H == E_JewelSuccessType.eNone)
        {
            // Column version of the 3-line branch, with or without a box.
            if (eResult_2x2 == E_JewelSuccessType.eBox2x2)
            {
                MakeSideSuccessIndex(true);
                vScorePosition = GetSuccessTargetPosition(eResult_2x2, null, lstSuccessLine_2x2);

                foreach (CJewelEntity item in lstSuccessLine_2x2)
                {
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState && !IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                    }
                    #endregion
                    if (item != pMainJewelEntity)
                    {
                        if (CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0 && CMapInfoManager.Get.IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
                        {
                            item.IsActive = false;
                            continue;
                        }
                        #region 퀘스트 - 전체 제이엘 파괴
                        CheckDestroyObjectForQuest(ChangeEntityObjectTypeToEntityDestroyKind(item.GroupObjectType), item);
                        #endregion


                        item.SetCopulingTarget(eResult_2x2, vScorePosition, true);
                        item.MoveSpeed = 200;
                        item.IsActive = true;
                        pMainJewelEntity.AddCopulationEntity(item);
                    }
                    else
                    {
                        #region 퀘스트 - 특정 땅 파괴
                        CheckDestroyObjectForQuest(ChangeEntityObjectTypeToEntityDestroyKind(item.GroupObjectType), item);
                        #endregion


                        item.SetCopulingTarget(eResult_2x2, vScorePosition, true);
                        item.MoveSpeed = 200;
                        item.IsActive = true;

                        if (IsFillState)
                        {
                            if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                            {
                                item.IsFillQuestStart = true;
                            }
                        }
                    }
                }
                #region 점수
                CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eBox2x2);
                CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
                #endregion
                QuestSuccess2x2();
                foreach (CJewelEntity item in lstSuccessLine_V)
                {
                    if (IsEqual2x2BoxJewel(item))
                    {
                        continue;
                    }
                    item.MoveState = E_EntityMoveState.eNormalBombStart;
                    item.SuccessType = E_JewelSuccessType.eNormalBomb;
                    vScorePosition = item.transform.localPosition;
                    #region 점수
                    CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetScoreForLevel();
                    CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
                    #endregion
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState && !IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                    }
                    #endregion
                }
                CGameDataManager.Get.m_pScoreInfo.AddLevel();
            }
            else
            {
                // A plain 3-line in the column, handled like the row case.
                MakeSideSuccessIndex(false);
                foreach (CJewelEntity item in lstSuccessLine_V)
                {
                    item.MoveState = E_EntityMoveState.eNormalBombStart;
                    item.SuccessType = E_JewelSuccessType.eNormalBomb;
                    vScorePosition = item.transform.localPosition;
                    #region 점수
                    CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetScoreForLevel();
                    CreateScoreUI(vScorePosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
                    #endregion

                    #region 퀘스트 - 전체 제이엘 파괴
                    if (IsNormalJewel(item.EntityObjectType) == true)
                    {
                        item.IsFirstSuccessLineJewel = true;
                    }
                    #endregion

                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        bool bCreateFillFloor = true;

                        if (CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0)
                        {
                            CObstacleEntity pCheckObstacle = CMapInfoManager.Get.GetLastCheckingObstacleToHigher();
                            if (pCheckObstacle != null && pCheckObstacle.CreateEntityObjectType == E_EntityObjectType.eSpiderWeb)
                            {
                                bCreateFillFloor = false;
                            }
                        }
                        if(bCreateFillFloor)
                        {
                            // 땅이 설치 가능 위치라면
                            if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                            {
                                ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                            }
                        }
                    }
                    #endregion
                }
                CGameDataManager.Get.m_pScoreInfo.AddLevel();
            }
        }
        else if (eResult_V == E_JewelSuccessType.eNone && eResult_H == E_JewelSuccessType.eNone && eResult_2x2 == E_JewelSuccessType.eBox2x2)
        {
            // A box alone: the four jewels merge at their centre for the box score.
            MakeSideSuccessIndex(true);
            if (pMainJewelEntity.IsTouchMain)
            {
                pMainJewelEntity.PlayTwinkle();
            }
            // The box path sets the refresh event itself, because CheckSuccess only sets it for
            // line results.
            Get.GamePlayEvent = E_GamePlayEvent.eEntityRefreshCheing;

            foreach (CJewelEntity item in lstSuccessLine_2x2)
            {
                item.IsActive = true;
            }
            // Always true once a box was found, because IsBox2x2Success adds exactly four jewels.
            if (lstSuccessLine_2x2.Count >= 4)
            {

                Vector3 vBoxPosition = GetSuccessTargetPosition(eResult_2x2, null, lstSuccessLine_2x2);
                foreach (CJewelEntity item in lstSuccessLine_2x2)
                {
                    if (CMapInfoManager.Get.GetTileInObstacleList(item.AreaIndex, item.TileIndex).Count > 0 && CMapInfoManager.Get.IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
                    {
                        item.IsActive = false;
                        continue;
                    }
                    #region 퀘스트 - 특정 땅 파괴
                    if (IsFillState)
                    {
                        if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                        {
                            ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(item.AreaIndex, item.TileIndex, E_EntityObjectType.eFillFloor);
                        }
                    }

                    // Box jewels are counted for the quest one by one here.
                    CheckDestroyObjectForQuest(ChangeEntityObjectTypeToEntityDestroyKind(item.GroupObjectType), item);
                    #endregion
                    item.SetCopulingTarget(eResult_2x2, vBoxPosition, true);
                    item.MoveSpeed = 200;
                    if (item == pMainJewelEntity)
                    {
                        #region 퀘스트 - 특정 땅 파괴
                        if (IsFillState)
                        {
                            if (!IsFillFloorToEqualLevelObstacle(item.AreaIndex, item.TileIndex))
                            {
                                item.IsFillQuestStart = true;
                            }
                        }
                        #endregion


                        continue;
                    }
                    pMainJewelEntity.AddCopulationEntity(item);
                }
                #region 점수
                CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetSpecialScore(E_JewelSuccessType.eBox2x2);
                CreateScoreUI(vBoxPosition, CGameDataManager.Get.m_pScoreInfo.NowScore);
                #endregion
                QuestSuccess2x2();
            }
        }
    }

    /// <summary>
    /// Starts removal of the floor obstacles on a matched tile: infectious ice, low floor and
    /// spider web. A spider web shields the low floor and ice under it, and a low floor shields
    /// ice. With bCheckHighTent, a low floor also stays while an obstacle passes the
    /// blocking-floor-or-higher test. Returns true when any removal started.
    /// </summary>
    public bool RemoveObstacleEntity(int nAreaIndex, int nTileIndex, bool bCheckHighTent = false)
    {
        bool bRemoveReturn = false;
        // The jewel is looked up first so it can be told to wait on a web.
        CJewelEntity pObstacleToJewel = Get.GetJewelEntity(nAreaIndex, nTileIndex) as CJewelEntity;
        if (CMapInfoManager.Get.GetTileInObstacleList(nAreaIndex, nTileIndex).Count > 0)
        {
            if (m_pLastCheckingObstacleEntity.Count <= 0)
            {
                return bRemoveReturn;
            }
            foreach (CObstacleEntity pEntity in m_pLastCheckingObstacleEntity)
            {
                bool bInfection = pEntity.IsCheckEntityType(E_EntityObjectType.eInfectionIceFloor, E_EqualState.eEqual);
                bool bLowFloor = pEntity.IsCheckEntityType(E_EntityObjectType.eLowFloor, E_EqualState.eEqual);
                bool bSpider = pEntity.IsCheckEntityType(E_EntityObjectType.eSpiderWeb, E_EqualState.eEqual);
                if (bInfection == false && bLowFloor == false && bSpider == false)
                {
                    continue;
                }
                if (bInfection == true)
                {
                    if (IsHigherLevelObstacle(E_EntityObjectType.eLowFloor) || IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
                    {
                        continue;
                    }
                }
                if (bLowFloor == true)
                {
                    if (IsHigherLevelObstacle(E_EntityObjectType.eSpiderWeb))
                    {
                        if (pObstacleToJewel != null)
                        {
                            // The jewel is told to wait for the web, whose own removal starts in
                            // this same loop.
                            pObstacleToJewel.IsWebSpiderDelayUse = true;
                        }
                        continue;
                    }

                    // Without bCheckHighTent, a low floor breaks even under a higher obstacle.
                    if (bCheckHighTent)
                    {
                        if (IsOverLevelObstacle(E_EntityObjectType.eBlockingFloor))
                        {
                            continue;
                        }
                    }
                }
                if (bSpider == true)
                {
                    if (pObstacleToJewel != null)
                    {
                        pObstacleToJewel.IsWebSpiderDelayUse = true;
                    }
                }

                bRemoveReturn = true;
                if (pEntity.CreateEntityObjectType == E_EntityObjectType.eSpiderWeb)
                {
                    // Recording the web's tile lets RemoveObstacle spare that tile's neighbours
                    // from side removal this turn.
                    CMapInfoManager.Get.AddNearSpiderListIndex(pEntity.TileIndex);
                }
                // Only starts the change; the obstacle itself decides when it is removed.
                pEntity.SetChangeStartObstacle();
            }
        }
        return bRemoveReturn;
    }

    /// <summary>
    /// True when any last-checked obstacle passes the equality test for eCheckType. It does not
    /// compare ranks.
    /// </summary>
    public bool IsHigherLevelObstacle(E_EntityObjectType eCheckType)
    {
        if (m_pLastCheckingObstacleEntity.Count <= 0)
        {
            return false;
        }
        bool bResult = false;
        foreach (CObstacleEntity pEntity in m_pLastCheckingObstacleEntity)
        {
            if (pEntity.IsCheckEntityType(eCheckType, E_EqualState.eEqual) == true)
            {
                bResult = true;
                break;
            }
        }
        return bResult;
    }

    /// <summary>
    /// Same as IsHigherLevelObstacle, but with the greater-or-equal test.
    /// </summary>
    public bool IsOverLevelObstacle(E_EntityObjectType eCheckType)
    {
        if (m_pLastCheckingObstacleEntity.Count <= 0)
        {
            return false;
        }
        bool bResult = false;
        foreach (CObstacleEntity pEntity in m_pLastCheckingObstacleEntity)
        {
            if (pEntity.IsCheckEntityType(eCheckType, E_EqualState.eGreatThanEqual) == true)
            {
                bResult = true;
                break;
            }
        }
        return bResult;
    }

    /// <summary>
    /// Starts removal of at most one side obstacle on a tile next to the match: infectious blocking
    /// floor, blocking floor or tent. A tent shields the floors beneath it, and a blocking floor
    /// shields infection. When the tile has no obstacles, or holds a movable-stone jewel, the stone
    /// step at the end runs as well.
    /// </summary>
    public void RemoveSideObstacleEntity(int nAreaIndex, int nTileIndex)
    {
        bool bRemoveReturn = false;
        if (CMapInfoManager.Get.GetTileInObstacleList(nAreaIndex, nTileIndex).Count > 0)
        {
            if (m_pLastCheckingObstacleEntity.Count <= 0)
            {
                return;
            }
            foreach (CObstacleEntity pEntity in m_pLastCheckingObstacleEntity)
            {
                bool bInfection = pEntity.IsCheckEntityType(E_EntityObjectType.eInfectionBlockingFloor, E_EqualState.eEqual);
                bool bHighFloor = pEntity.IsCheckEntityType(E_EntityObjectType.eBlockingFloor, E_EqualState.eEqual);
                bool bTent = pEntity.IsCheckEntityType(E_EntityObjectType.eHigthTent, E_EqualState.eEqual);
                
                bool bBlockMoveStone = false;

                CJewelEntity pJewelEntity = GetJewelEntity(nAreaIndex, nTileIndex) as CJewelEntity;
                if (pJewelEntity != null)
                {
                    if (pJewelEntity.EntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone)
                    {
                        bBlockMoveStone = true;
                        // Set as soon as a stone jewel is seen, whether or not any obstacle is
                        // removed below.
                        bRemoveReturn = true;
                    }
                }

                if (bInfection == false && bHighFloor == false && bTent == false)
                {
                    continue;
                }

                // With a stone on the tile, no obstacle starts while a blocking floor or tent is
                // there.
                if (bBlockMoveStone)
                {
                    if (IsHigherLevelObstacle(E_EntityObjectType.eBlockingFloor) || IsHigherLevelObstacle(E_EntityObjectType.eHigthTent))
                    {
                        continue;
                    }
                }



                if (bInfection == true)
                {
                    if (IsHigherLevelObstacle(E_EntityObjectType.eBlockingFloor) || IsHigherLevelObstacle(E_EntityObjectType.eHigthTent))
                    {
                        continue;
                    }
                }
                if (bHighFloor == true)
                {
                    if (IsHigherLevelObstacle(E_EntityObjectType.eHigthTent))
                    {
                        continue;
                    }
                }

                bRemoveReturn = true;
                pEntity.SetChangeStartObstacle();
                // Only the first eligible obstacle changes per call.
                break;
            }
        }
        else
        {
            // A tile with no obstacles lets the stone step run.
            bRemoveReturn = true;
        }

        // Looks for the movable stone on this tile. When its change reports true, it leaves the
        // stone list and is destroyed as a jewel. The break after Remove ends the loop before the
        // list is walked again.
        if(bRemoveReturn)
        {
            foreach (CJewelEntity pEntity in m_lstBlockingMoveAbleStoneJewelEntity)
            {
                if (pEntity == null)
                {
                    continue;
                }
                if (pEntity.EntityObjectType != E_EntityObjectType.eBlockingMoveAbleStone)
                {
                    continue;
                }
                if (nAreaIndex != pEntity.AreaIndex || nTileIndex != pEntity.TileIndex)
                {
                    continue;
                }
                if(pEntity.SetChangeStartObstacle())
                {
                    m_lstBlockingMoveAbleStoneJewelEntity.Remove(pEntity);
                    CMapInfoManager.Get.RemoveJewelEntity(pEntity.AreaIndex, pEntity);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Records the tile of a spider web whose removal has started, for IsNearSpiderWeb.
    /// </summary>
    public void AddNearSpiderListIndex(int nTileIndex)
    {
        m_lstSpiderWebIndex.Add(nTileIndex);
    }

    public void InitNearSpiderList()
    {
        m_lstSpiderWebIndex.Clear();
    }

    /// <summary>
    /// True when the tile is left or right of a recorded web in the same row, or directly above or
    /// below it. A web at 40 shields 31, 39, 41 and 49. A web at 35 does not shield 36, which
    /// starts the next row.
    /// </summary>
    public bool IsNearSpiderWeb(int nTileIndex)
    {
        bool bResult = false;
        foreach(int item in m_lstSpiderWebIndex)
        {
            int nDistance = Mathf.Abs(nTileIndex - item);
            if ((nDistance == 1 && nTileIndex / m_nTileLength == item / m_nTileLength) || nDistance == m_nTileLength)
            {
                return true;
            }
        }

        return bResult;
    }

    /// <summary>
    /// Breaks obstacles for the current match in the play area. Floor obstacles on matched tiles go
    /// first, then side obstacles around them, except next to a web that started breaking in the
    /// first pass. The spider list is cleared before and after, so it only ever holds this match's
    /// webs.
    /// </summary>
    private void RemoveObstacle()
    {
        // 주변 스파이더 먼저 초기화
        InitNearSpiderList();

        // 제이엘에 붙어있는 장애물 제거(땅)
        foreach (int nTileIndex in m_lstAllInSuccess)
        {
            RemoveObstacleEntity(m_StageData.m_nNowPlayBlock, nTileIndex);
        }
        // 제이엘 주변 타일 체크 장애물 제거(높은 벅, 감염된 땅)
        foreach (int nTileIndex in m_lstSideSuccess)
        {
            // The web list is only filled by the first pass, so this order matters.
            if (IsNearSpiderWeb(nTileIndex))
            {
                continue;
            }
            RemoveSideObstacleEntity(m_StageData.m_nNowPlayBlock, nTileIndex);
        }
        // 2차 스파이더 체크 초기화(중복 사용 피하기)
        InitNearSpiderList();
    }

    /// <summary>
    /// Starts the 0.5 second window that Update counts down.
    /// </summary>
    public void SetUseLineProjectileDelay()
    {
        m_bUseDelay = true;
        m_fUseDelayTick = 0.0f;
    }

    /// <summary>
    /// Builds a projectile object in the in-game UI at vCreatePosition, adds the projectile
    /// component, initialises it and registers it in the area's entity list. Line-straight bombs
    /// also start the 0.5 second delay.
    /// </summary>
    public CProjectileEntity CreateProjectile(E_ProjectileKind eProjectileKind, int nAreaIndex, Vector3 vCreatePosition, int nLineBombIndex = -1)
    {
        if(eProjectileKind == E_ProjectileKind.eLineStraightBomb)
        {
            SetUseLineProjectileDelay();
        }
        CUIInGameManager pInGameUI = CUIManager.Get.GenerateUIUnit("UIInGameManager") as CUIInGameManager;
        
        GameObject pProjectileEntity = CUIManager.Get.CreateSubUI("UIProjectileEntitySlot");
        GameObject pSubProjectileEntity = pInGameUI.AddInGameEntityUI(E_EntityKind.eProjectile, pProjectileEntity, vCreatePosition);
        CProjectileEntity pEntity = pSubProjectileEntity.AddComponent<CProjectileEntity>();

        pEntity.InitProjectileEntity(eProjectileKind, nAreaIndex, nLineBombIndex);
        pSubProjectileEntity.name = "Projectile_" + nAreaIndex;
        Get.AddEntity(nAreaIndex, pEntity);

        return pEntity;
    }

    /// <summary>
    /// Same build without the delay and with no line bomb index.
    /// </summary>
    public CProjectileEntity CreateSpecialProjectile(E_ProjectileKind eProjectileKind, int nAreaIndex, Vector3 vCreatePosition)
    {
        CUIInGameManager pInGameUI = CUIManager.Get.GenerateUIUnit("UIInGameManager") as CUIInGameManager;

        GameObject pProjectileEntity = CUIManager.Get.CreateSubUI("UIProjectileEntitySlot");
        GameObject pSubProjectileEntity = pInGameUI.AddInGameEntityUI(E_EntityKind.eProjectile, pProjectileEntity, vCreatePosition);
        CProjectileEntity pEntity = pSubProjectileEntity.AddComponent<CProjectileEntity>();

        pEntity.InitProjectileEntity(eProjectileKind, nAreaIndex, -1);
        pSubProjectileEntity.name = "Projectile_" + nAreaIndex;
        Get.AddEntity(nAreaIndex, pEntity);

        return pEntity;
    }

    /// <summary>
    /// Puts a fill floor on an active tile unless its highest obstacle, counting every type, ranks
    /// at or above the goal point.
    /// </summary>
    public void SetNowTileFill(int nAreaIndex, int nTileIndex)
    {
        bool bCreateFillFloor = true;
        CTileEntity pTileEntity = Get.GetTileEntity(nAreaIndex, nTileIndex);
        if(pTileEntity != null && pTileEntity.IsActive)
        {
            if (CMapInfoManager.Get.GetTileInObstacleList(nAreaIndex, nTileIndex).Count > 0)
            {
                CObstacleEntity pCheckObstacle = CMapInfoManager.Get.GetLastCheckingObstacleToHigher(true);
                if (pCheckObstacle != null && pCheckObstacle.CreateEntityObjectType >= E_EntityObjectType.eGoalInPoint)
                {
                    bCreateFillFloor = false;
                }
            }
            if (bCreateFillFloor)
            {
                ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateObstacle(nAreaIndex, nTileIndex, E_EntityObjectType.eFillFloor);
            }
        }
    }

    /// <summary>
    /// For a block-removal quest, adds one to the entries matching eJewelType and caps each at its
    /// target. It updates the quest UI and plays a fly-to effect for jewel kinds still within the
    /// target. When every entry has reached its target, it tells the scene the quest succeeded.
    /// </summary>
    public void CheckDestroyObjectForQuest(E_EntityDestroyKind eJewelType, CJewelEntity pJewelEntity)
    {
        // Nothing is counted once the quest has succeeded.
        if(((CSceneInGame)CSceneManager.Get.CurrentScene).IsSuccessQuest())
        {
            return;
        }

        Vector3 vEndPosition = Vector3.zero;
        E_EntityObjectType eEntityObjectType = E_EntityObjectType.eNone;
        if (Get.m_pNowQuest.QuestCondition == E_QuestCondition.eEntityDestroy)
        {
            if(pJewelEntity != null)
            {
                vEndPosition = pJewelEntity.transform.position;
                eEntityObjectType = pJewelEntity.EntityObjectType;
            }
            List<CEntityDestroyInfo> pEntityDestroyListInfo = Get.m_pNowQuest.EntityDestroyListInfo;
            int nSuccessCount = 0;
            bool bDestoryJewel = false;
            if(Get.IsDestoryJewelType(eJewelType))
            {
                bDestoryJewel = true;
            }
            foreach (CEntityDestroyInfo pInfo in pEntityDestroyListInfo)
            {
                if (pInfo.Destroykind != eJewelType)
                {
                    continue;
                }
                pInfo.SuccessCount++;
                bool bFullCount = false;
                // Going past the target, such as an 11th count on a target of 10, caps the count
                // and suppresses the effect. The 10th count still plays it.
                if (pInfo.SuccessCount > pInfo.Count)
                {
                    bFullCount = true;
                    pInfo.SuccessCount = pInfo.Count;
                }
                CUIInGameManager pManager = CUIManager.Get.GenerateUIUnit("UIInGameManager") as CUIInGameManager;

                Vector3 vStartJewelPosition = pManager.SetJewelSuccessUICheck(eJewelType, bDestoryJewel);
                if (bDestoryJewel == true && bFullCount == false)
                {
                    // Both ends are flattened to z 0 for the effect.
                    vEndPosition.z = 0.0f;
                    vStartJewelPosition.z = 0.0f;
                    pManager.CreateQuestSuccessEffect(0, eEntityObjectType, pInfo.SuccessCount, vEndPosition, vStartJewelPosition, eJewelType);
                }
            }

            // Entries are counted as done when they reach their target, including ones this call
            // did not touch.
            foreach (CEntityDestroyInfo pInfo in pEntityDestroyListInfo)
            {
                if (pInfo.SuccessCount >= pInfo.Count)
                {
                    pInfo.SuccessCount = pInfo.Count;
                    nSuccessCount++;
                }
            }

            // The first test stops an empty destroy list from ever counting as success.
            if (nSuccessCount > 0)
            {
                if (nSuccessCount >= pEntityDestroyListInfo.Count)
                {
                    ((CSceneInGame)CSceneManager.Get.CurrentScene).SuccessQuest(true);
                }
            }
        }
    }

    /// <summary>
    /// For an obstacle-removal quest, removing a floor obstacle of the target type updates the UI.
    /// The quest succeeds once no obstacle of the target type is left in any area.
    /// </summary>
    public void CheckDestroyObstacleQuest(E_EntityObjectType eDestroyObstacle)
    {
        if(((CSceneInGame)CSceneManager.Get.CurrentScene).IsSuccessQuest())
        {
            return;
        }
        if (Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy)
        {
            if (Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eLowFloor
                || Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eBlockingFloor
                || Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionIceFloor
                || Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionBlockingFloor)
            {
                if (eDestroyObstacle == Get.m_pNowQuest.TargetEntityObjType)
                {
                    CUIInGameManager pManager = CUIManager.Get.GenerateUIUnit("UIInGameManager") as CUIInGameManager;
                    pManager.SetObstacleRemoveSuccessUICheck(false);
                }
            }
            // 장애물 전체를 다 제거할 경우!
            bool bFindObstacle = false;
            // Runs after the removed obstacle has left the store, so it is not found here.
            List<CObstacleEntity> pAllObstacle = GetObstacleEntityList();
            foreach(CObstacleEntity pEntity in pAllObstacle)
            {
                if (pEntity.CreateEntityObjectType == Get.m_pNowQuest.TargetEntityObjType)
                {
                    bFindObstacle = true;
                    break;
                }
            }
            // Success here does not depend on the UI counter, only on no target obstacle being
            // left.
            if (bFindObstacle == false)
            {
                UnityEngine.Debug.LogWarning("SuccessQuest()");
                ((CSceneInGame)CSceneManager.Get.CurrentScene).SuccessQuest(true);
            }
        }
    }

    // 제이엘의 이동이 끝났을때, 이동하는 아이템을 없애준다(이동하는 아이템 이동 끝낫을때 검사해주기)
    public void CheckStarItemArrideQuest(CJewelEntity pJewelEntity)
    {
        if (((CSceneInGame)CSceneManager.Get.CurrentScene).IsSuccessQuest())
        {
            return;
        }
        bool bSuccessState = false;

        // A move quest scores when a moving-item jewel stands on a tile with a goal point.
        if (Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleMove)
        {
            if (pJewelEntity.EntityObjectType == E_EntityObjectType.eMovingItem)
            {
                if (CMapInfoManager.Get.GetTileInObstacleList(pJewelEntity.AreaIndex, pJewelEntity.TileIndex).Count > 0)
                {
                    foreach (CObstacleEntity pCheckObstacle in m_pLastCheckingObstacleEntity)
                    {
                        if (pCheckObstacle.CreateEntityObjectType == E_EntityObjectType.eGoalInPoint)
                        {
                            // 이동하는 특별편 있을 경우 활성화 라는 신호에서 왔다면 패스
                            if (pJewelEntity.MoveState == E_EntityMoveState.eMovingItemRemove)
                            {
                                bSuccessState = false;
                            }
                            else
                            {

                                bSuccessState = true;
                            }
                            break;
                        }
                    }
                }
            }
            if (bSuccessState == true)
            {
                CSoundManager.Get.PlaySound(Vector3.zero, "GoalArride", 0.0f);
                // Setting eMovingItemRemove marks the jewel for removal and stops a second count
                // for the same jewel.
                pJewelEntity.MoveState = E_EntityMoveState.eMovingItemRemove;
                CUIInGameManager pManager = CUIManager.Get.GenerateUIUnit("UIInGameManager") as CUIInGameManager;
                pManager.SetDiaJewelArrideSuccessUICheck(pJewelEntity.transform.position, pJewelEntity.EntityObjectType);
                // This method does not raise SuccessValue; it only ends the quest once
                // SuccessValue has reached SuccessMaxValue.
                if (Get.m_pNowQuest.SuccessValue >= Get.m_pNowQuest.SuccessMaxValue)
                {
                    UnityEngine.Debug.LogWarning("SuccessQuest()");
                    ((CSceneInGame)CSceneManager.Get.CurrentScene).SuccessQuest(false);
                }
            }
        }
    }

    /// <summary>
    /// For a star-removal quest, a tile left with exactly one obstacle that is a star counts that
    /// star as found.
    /// </summary>
    private void CheckSearchStarQuest(int nAreaIndex, int nTileIndex)
    {
        if (((CSceneInGame)CSceneManager.Get.CurrentScene).IsSuccessQuest())
        {
            return;
        }

        if (Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy)
        {
            if (Get.m_pNowQuest.TargetEntityObjType != E_EntityObjectType.eStarItem)
            {
                return;
            }
            // Refills the scratch list; index 0 below is that tile's only obstacle.
            if (GetTileInObstacleList(nAreaIndex, nTileIndex).Count == 1)
            {
                if (m_pLastCheckingObstacleEntity[0].CreateEntityObjectType == E_EntityObjectType.eStarItem)
                {
                    CSoundManager.Get.PlaySound(Vector3.zero, "GoalArride", 0.0f);
                    CObstacleEntity pDestoryObstacle = m_pLastCheckingObstacleEntity[0];
                    CUIInGameManager pManager = CUIManager.Get.GenerateUIUnit("UIInGameManager") as CUIInGameManager;
                    pManager.SetStarObstacleSearchCheck(pDestoryObstacle.transform.position, pDestoryObstacle.CreateEntityObjectType);
                    if (Get.m_pNowQuest.SuccessValue >= Get.m_pNowQuest.SuccessMaxValue)
                    {
                        UnityEngine.Debug.LogWarning("SuccessQuest()");
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).SuccessQuest(false);
                    }

                    // The star is flagged for its destroy display, not removed here.
                    m_pLastCheckingObstacleEntity[0].IsDestoryShow = true;
                }
            }
        }
    }

    /// <summary>
    /// True when any jewel in the list sits on the given tile.
    /// </summary>
    private bool IsSuccessLineIndex(List<CJewelEntity> lstEntity, int nCheckTileIndex)
    {
        foreach (CJewelEntity item in lstEntity)
        {
            if (item.TileIndex == nCheckTileIndex)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For a box found with no line, tries a 3-line through each box jewel, row before column.
    /// Returns 1 for a row, 2 for a column and 0 for none. These calls refill lstSuccessLine_H and
    /// _V with the line found.
    /// </summary>
    private int IsBLineCheck()
    {
        E_JewelSuccessType eResult_H = E_JewelSuccessType.eNone;
        E_JewelSuccessType eResult_V = E_JewelSuccessType.eNone;
        foreach (CJewelEntity pEntity in lstSuccessLine_2x2)
        {
            if (eResult_H == E_JewelSuccessType.eNone)
            {
                // nInSize 0 means only real jewels count.
                eResult_H = IsLineStraightSuccess_H(E_JewelSuccessType.eLine3Length, pEntity.AreaIndex, pEntity.TileIndex, pEntity.GroupObjectType, 0);
                if (eResult_H != E_JewelSuccessType.eNone)
                {
                    return 1;
                }
            }
            if (eResult_V == E_JewelSuccessType.eNone)
            {
                eResult_V = IsLineStraightSuccess_V(E_JewelSuccessType.eLine3Length, pEntity.AreaIndex, pEntity.TileIndex, pEntity.GroupObjectType, 0);
                if (eResult_V != E_JewelSuccessType.eNone)
                {
                    return 2;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Tests every jewel moved in this action as a match centre. It tries row and column at length
    /// 5, then 4, then 3, keeping the longest in each direction, and then a 2x2 box. A line, with
    /// or without a box, or a box alone is applied at once through SetActSuccessEntity and
    /// RemoveObstacle. Returns true when any centre matched.
    /// </summary>
    public bool CheckSuccess()
    {
        bool bResult = false;
        E_JewelSuccessType eResult_H = E_JewelSuccessType.eNone;
        E_JewelSuccessType eResult_V = E_JewelSuccessType.eNone;
        E_JewelSuccessType eResult_2x2 = E_JewelSuccessType.eNone;
        // Every act entity is treated as a jewel here.
        foreach (CEntityBase pBase in m_lstActEntity)
        {
            eResult_H = E_JewelSuccessType.eNone;
            eResult_V = E_JewelSuccessType.eNone;
            eResult_2x2 = E_JewelSuccessType.eNone;
            if (eResult_H == E_JewelSuccessType.eNone)
            {
                // Each call overwrites lstSuccessLine_H. Shorter lengths are only tried after a
                // longer one fails, so the list ends with the run of the longest length found.
                eResult_H = IsLineStraightSuccess_H(E_JewelSuccessType.eLine5Length, pBase.AreaIndex, pBase.TileIndex, (pBase as CJewelEntity).GroupObjectType, 0);
            }
            if (eResult_V == E_JewelSuccessType.eNone)
            {
                eResult_V = IsLineStraightSuccess_V(E_JewelSuccessType.eLine5Length, pBase.AreaIndex, pBase.TileIndex, (pBase as CJewelEntity).GroupObjectType, 0);
            }

            if (eResult_H == E_JewelSuccessType.eNone)
            {
                eResult_H = IsLineStraightSuccess_H(E_JewelSuccessType.eLine4Length, pBase.AreaIndex, pBase.TileIndex, (pBase as CJewelEntity).GroupObjectType, 0);
            }
            if (eResult_V == E_JewelSuccessType.eNone)
            {
                eResult_V = IsLineStraightSuccess_V(E_JewelSuccessType.eLine4Length, pBase.AreaIndex, pBase.TileIndex, (pBase as CJewelEntity).GroupObjectType, 0);
            }


            if (eResult_H == E_JewelSuccessType.eNone)
            {
                eResult_H = IsLineStraightSuccess_H(E_JewelSuccessType.eLine3Length, pBase.AreaIndex, pBase.TileIndex, (pBase as CJewelEntity).GroupObjectType, 0);
            }
            if (eResult_V == E_JewelSuccessType.eNone)
            {
                eResult_V = IsLineStraightSuccess_V(E_JewelSuccessType.eLine3Length, pBase.AreaIndex, pBase.TileIndex, (pBase as CJewelEntity).GroupObjectType, 0);
            }

            // The box test fills this list directly.
            lstSuccessLine_2x2.Clear();
            eResult_2x2 = IsBox2x2Success(pBase.AreaIndex, pBase.TileIndex, (pBase as CJewelEntity).GroupObjectType, lstSuccessLine_2x2);

            // B라인 체크(2x2에 가로/세로 체크)            
            if (eResult_2x2 == E_JewelSuccessType.eBox2x2)
            {
                // A box with a 3-line through one of its jewels, but none through the centre, is
                // upgraded to a line result.
                if (eResult_H == E_JewelSuccessType.eNone && eResult_V == E_JewelSuccessType.eNone)
                {
                    int nCheckResult = IsBLineCheck();
                    if (nCheckResult == 1)
                    {
                        eResult_H = E_JewelSuccessType.eLine3Length;
                    }
                    else if (nCheckResult == 2)
                    {
                        eResult_V = E_JewelSuccessType.eLine3Length;
                    }
                }
            }
            // Centres are handled in order, and the jewels used are marked active, so a later
            // centre in the same run finds no match.
            if (eResult_H != E_JewelSuccessType.eNone || eResult_V != E_JewelSuccessType.eNone)
            {
                bResult = true;
                // Only line results set the refresh event here; the box-only path sets it inside
                // SetActSuccessEntity.
                Get.GamePlayEvent = E_GamePlayEvent.eEntityRefreshCheing;
                SetActSuccessEntity(pBase as CJewelEntity, eResult_H, eResult_V, eResult_2x2);
                RemoveObstacle();
            }
            else if (eResult_H == E_JewelSuccessType.eNone && eResult_V == E_JewelSuccessType.eNone && eResult_2x2 == E_JewelSuccessType.eBox2x2)
            {
                bResult = true;
                SetActSuccessEntity(pBase as CJewelEntity, eResult_H, eResult_V, eResult_2x2);
                RemoveObstacle();
            }
        }
        return bResult;
    }

    /// <summary>
    /// Starts or restarts the 0.2 second destroy delay.
    /// </summary>
    public void SetActDelayTime()
    {
        m_bDestroyEntity = true;
        m_fDestroyEntityDelayTick = 0.0f;
    }

    /// <summary>
    /// Reports true while the delay is running, and the tick only advances when this is called. At
    /// 0.06 seconds per call it answers true three times, then false on the fourth call (0.24 &gt;
    /// 0.2) and ends the delay.
    /// </summary>
    public bool IsDestroyEntityTime()
    {
        if (!m_bDestroyEntity)
        {
            return false;
        }
        m_fDestroyEntityDelayTick += Time.deltaTime;
        if(m_fDestroyEntityDelayTick > m_fDestroyEntityDelayTime)
        {
            m_fDestroyEntityDelayTick = 0.0f;
            m_bDestroyEntity = false;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Empties both the pending and the current act lists.
    /// </summary>
    public void InitNextAreaMoving()
    {
        m_lstAddActEntity.Clear();
        ClearActEntity();
    }

    /// <summary>
    /// While an event is running, moves pending jewels into the act list. In the refresh phase it
    /// then checks them for matches once and empties the list; a found match restarts the destroy
    /// delay.
    /// </summary>
    public void Update_SuccessLineCheck()
    {
        // With the event at eNone, pending jewels wait here.
        if (GamePlayEvent != E_GamePlayEvent.eNone)
        {
            if(m_lstAddActEntity.Count > 0)
            {
                GamePlayEvent = E_GamePlayEvent.eEntityRefreshCheing;
            }
            foreach(CEntityBase pEntityBase in m_lstAddActEntity)
            {
                if(pEntityBase != null)
                {
                    m_lstActEntity.Add(pEntityBase);
                }
            }
            m_lstAddActEntity.Clear();
        }

        // The act list is emptied whether or not a match was found.
        if (m_eGamePlayEvent == E_GamePlayEvent.eEntityRefreshCheing)
        {

            bool bSuccessState = false;
            if (m_lstActEntity.Count > 0)
            {
                // 이동 성공 확인
                bSuccessState = Get.CheckSuccess();
                if (bSuccessState)
                {
                    SetActDelayTime();
                }
                // 액트 초기화
                
                ClearActEntity();
            }

        }
    }

    /// <summary>
    /// Runs each frame of a swap until every swapped jewel reaches eEnd. It then either carries out
    /// the special removal requested for this swap or checks for a match. No match sends the jewels
    /// back, or leaves them when IsIgnoreMove is set, and a match spends one action.
    /// </summary>
    private void Update_JewelChange()
    {
        bool bEnd = true;
        foreach (CEntityBase pBase in m_lstActEntity)
        {
            if ((pBase as CJewelEntity).MoveState != E_EntityMoveState.eEnd)
            {
                bEnd = false;
                break;
            }
        }

        if (bEnd == true)
        {
            bool bReturnChecking = false;
            // Same-jewel removal switches to projectile play and fires the stored bomb: a special
            // projectile when its state is 3, otherwise the scene's equal-jewel bomb.
            if(m_eSpecialRemoveState == E_SpecialRemoveState.eEqualJewelRemove)
            {
                ClearActEntity();
                bReturnChecking = true;
                m_eSpecialRemoveState = E_SpecialRemoveState.eNone;
                GamePlayEvent = E_GamePlayEvent.eProjectTilePlaying;
                CBombCreateInfo pInfo = ((CSceneInGame)CSceneManager.Get.CurrentScene).BombCreateInfo;
                if(pInfo != null)
                {
                    if(pInfo.m_nState == 3)
                    {
                        CProjectileEntity pProjectile = null;
                        pProjectile = CreateSpecialProjectile(E_ProjectileKind.eDirectTargetMoveBombStart, pInfo.m_nAreaIndex, pInfo.m_vStart);
                        pProjectile.SetDirectEqualJewlMoveBomb(pInfo.m_nAreaIndex, pInfo.m_nTileIndex);
                    }
                    else
                    {
                         ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateEqualJewelBomb(pInfo.m_eRemoveBombJewel, pInfo.m_nTileIndex, pInfo.m_vStart);
                    }
                }
                ((CSceneInGame)CSceneManager.Get.CurrentScene).SetDecreaseActionCount();
                return;
            }
            // 직교 폭탄 제거
            if (m_eSpecialRemoveState == E_SpecialRemoveState.eCrossRemove)
            {
                // Cross removal first decides from the bomb info whether the cross should fill
                // lines. It then counts the quest with a line type drawn at random for the jewel
                // at the end target, and fires the cross projectile.
                bReturnChecking = true;
                m_eSpecialRemoveState = E_SpecialRemoveState.eNone;
                GamePlayEvent = E_GamePlayEvent.eNone;

                CBombCreateInfo pInfo = ((CSceneInGame)CSceneManager.Get.CurrentScene).BombCreateInfo;
                if (pInfo != null)
                {
                    // Both lines are checked around the bomb's own tile.
                    bool bAreaFillCheckLine_H = CMapInfoManager.Get.IsFillFloorLineH(pInfo.m_nAreaIndex, pInfo.m_nTileIndex);
                    bool bAreaFillCheckLine_V = CMapInfoManager.Get.IsFillFloorLineV(pInfo.m_nAreaIndex, pInfo.m_nTileIndex);
                    bool bfillLine = false;
                    // 땅 채우기 퀘스트 - 상시 가로 세로 검사
                    if (Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy
                        && Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor)
                    {
                        if (bAreaFillCheckLine_H == true || bAreaFillCheckLine_V == true)
                        {
                            bfillLine = true;
                        }
                    }
                    // The jewel at the end target, not at the bomb tile, decides the line type.
                    CJewelEntity pJewelEntity = Get.GetJewelEntity(pInfo.m_nAreaIndex, pInfo.m_nEndTargetIndex) as CJewelEntity;
                    // 랜덤가로세로 박스인지 체크 - 라인은 랜덤처리- 퀘스트 연산.
                    // 상태 변화 전에 라인 주체를 기준으로 변경(라인의 통일성을 위해)
                    E_EntityObjectType eChangeType = Get.ChangeNormalJewelToHVLineJewel(pJewelEntity.EntityObjectType);
                    UnityEngine.Debug.Log("eChangeType = " + eChangeType);
                    Get.CheckDestroyObjectForQuest(Get.ChangeEntityObjectTypeToEntityDestroyKind(eChangeType), pJewelEntity);
                    
                    CObstacleEntity pCheckObstacle = null;
                    // 주체를 비파괴 오브젝트 타입으로(스타 아이템)
                    if(CMapInfoManager.Get.GetTileInObstacleList(pInfo.m_nAreaIndex, pInfo.m_nTileIndex).Count > 0)
                    {
                        // Star items are left out of the highest-obstacle pick handed to the cross
                        // projectile.
                        pCheckObstacle = CMapInfoManager.Get.GetLastCheckingObstacleToHigher(false, E_EntityObjectType.eStarItem);
                    }
                    
                    ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateCrossLineProjectile(pInfo.m_nAreaIndex, pInfo.m_nTileIndex, pInfo.m_vStart, bfillLine, pCheckObstacle);
                    // In fill mode the bomb's own tile gets a fill floor as well.
                    if(bfillLine)
                    {
                        CMapInfoManager.Get.SetNowTileFill(pInfo.m_nAreaIndex, pInfo.m_nTileIndex);
                    }
                }
                ((CSceneInGame)CSceneManager.Get.CurrentScene).SetDecreaseActionCount();
                return;
            }
            // Bomb plus bomb fires the scene's crossing bomb pair.
            if(m_eSpecialRemoveState == E_SpecialRemoveState.eBombAndBombRemove)
            {
                bReturnChecking = true;
                m_eSpecialRemoveState = E_SpecialRemoveState.eNone;
                GamePlayEvent = E_GamePlayEvent.eNone;
                CBombCreateInfo pInfo = ((CSceneInGame)CSceneManager.Get.CurrentScene).BombCreateInfo;
                if (pInfo != null)
                {
                   ((CSceneInGame)CSceneManager.Get.CurrentScene).CreateBombAndBombCross(pInfo.m_nAreaIndex, pInfo.m_nTileIndex, pInfo.m_vStart);
                }
                ((CSceneInGame)CSceneManager.Get.CurrentScene).SetDecreaseActionCount();
                return;
            }
            // 3사용 시 체크 제거
            if (m_eSpecialRemoveState == E_SpecialRemoveState.eLineBombRemove)
            {
                // Line-bomb removal starts the 3x3 line projectile sequence and marks a special
                // animation as playing.
                bReturnChecking = true;
                Get.m_bSpecialAnimationPlaying = true;
                m_eSpecialRemoveState = E_SpecialRemoveState.eNone;
                GamePlayEvent = E_GamePlayEvent.eNone;
                ((CSceneInGame)CSceneManager.Get.CurrentScene).Create3x3LineProjectileFirstStart();
                ((CSceneInGame)CSceneManager.Get.CurrentScene).SetDecreaseActionCount(); 
                return;
            }

            // An ordinary swap looks for a match among the swapped jewels.
            bool bSuccessState = CheckSuccess();
            if (!bSuccessState)
            {
                // The destroy delay restarts even when nothing matched.
                SetActDelayTime();
                if(!IsIgnoreMove)
                {
                    if(!bReturnChecking)
                    {
                        CSoundManager.Get.PlaySound(Vector3.zero, "MoveFail1", 0.0f);
                        // The swap is undone: each jewel heads back, and Update_JewelReturn waits
                        // for them.
                        GamePlayEvent = E_GamePlayEvent.eJewelChangeReturn;
                        foreach (CEntityBase pEntityBase in m_lstActEntity)
                        {
                            (pEntityBase as CJewelEntity).TargetReturn();
                        }
                    }
                    else
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).SetDecreaseActionCount();
                    }
                }
                else
                {
                    // With returns disabled, the swap stands. The code checks for a moving item
                    // reaching its goal and ends the phase.
                    GamePlayEvent = E_GamePlayEvent.eNone;
                    DragChangeJewelArrideStarCheck();
                    ClearActEntity();
                    if (bReturnChecking)
                    {
                        ((CSceneInGame)CSceneManager.Get.CurrentScene).SetDecreaseActionCount();
                    }
                    return;
                }
            }
            else
            {
                // A match spends one action after the goal-arrival check.
                DragChangeJewelArrideStarCheck();
                ClearActEntity();
                ((CSceneInGame)CSceneManager.Get.CurrentScene).SetDecreaseActionCount();
            }
        }
    }

    // 액트 중 스타 아이템이 골인 지점 도착했는지만 검사
    private void DragChangeJewelArrideStarCheck()
    {
        // Runs the goal-arrival check for each swapped jewel.
        foreach (CEntityBase pBase in m_lstActEntity)
        {
            CJewelEntity pJewelEntity = pBase as CJewelEntity;
            if (pJewelEntity != null)
            {
                CMapInfoManager.Get.CheckStarItemArrideQuest(pJewelEntity);
            }
        }
    }
    /// <summary>
    /// Waits until every returning jewel reports eReturnEnd, then restores play, resets their
    /// targets and empties the act list. A return with fewer than two jewels is logged.
    /// </summary>
    private void Update_JewelReturn()
    {
        bool bEnd = true;
        foreach (CEntityBase pBase in m_lstActEntity)
        {
            if ((pBase as CJewelEntity).MoveState != E_EntityMoveState.eReturnEnd)
            {
                bEnd = false;
                break;
            }
        }
        if (bEnd == true)
        {
            // Play is allowed again only after the undo has finished.
            IsGamePlayAct = true;
            GamePlayEvent = E_GamePlayEvent.eNone;
            foreach (CEntityBase pBase in m_lstActEntity)
            {
                pBase.ResetTarget();
            }
            ClearActEntity();
        }
        else if(m_lstActEntity.Count < 2)
        {
            UnityEngine.Debug.LogError("m_lstActEntity.Count < 2");
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // Counts down the line projectile delay whatever the event is.
        if(m_bUseDelay)
        {
            m_fUseDelayTick += Time.deltaTime;
            if (m_fUseDelayTick >= 0.5f)
            {
                m_bUseDelay = false;
                m_fUseDelayTick = 0.0f;
            }
        }
        // eEntityRefreshCheing is not handled here; Update_SuccessLineCheck covers that phase.
        switch (m_eGamePlayEvent)
        {
            case E_GamePlayEvent.eJewelChangeStart:
                {
                    Update_JewelChange();
                }
                break;
            case E_GamePlayEvent.eJewelChangeReturn:
                {
                    Update_JewelReturn();
                }
                break;
            case E_GamePlayEvent.eNone:
                {
                    // Jewels added while idle start a refresh, which Update_SuccessLineCheck then
                    // processes.
                    if(m_lstActEntity.Count > 0)
                    {
                        GamePlayEvent = E_GamePlayEvent.eEntityRefreshCheing;
                    }
                }
                break;
            case E_GamePlayEvent.eProjectTilePlaying:
                {
                    // A negative count is clamped back to zero on the way out.
                    if(m_nActProjectileCount <= 0)
                    {
                        m_nActProjectileCount = 0;
                        m_eGamePlayEvent = E_GamePlayEvent.eNone;
                    }
                } break;
        }
    }
}
