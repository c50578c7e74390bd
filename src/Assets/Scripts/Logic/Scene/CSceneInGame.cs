using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene component for one stage. Its fields hold loading results, the swap in progress, the
/// success sequence, and the small timers that pace movement, hints and shuffle checks.
/// </summary>
public class CSceneInGame : CSceneBase {
    /// <summary>
    /// Holds the two jewels of one swap gesture: the start jewel is set on press and the next jewel
    /// once the drag reaches a valid neighbour. Update_Input resets it after a swap starts and
    /// whenever the button is up.
    /// </summary>
    public class CGameKeyState {
        public CJewelEntity m_pStartJewel = null;
        public CJewelEntity m_pNextJewel = null;

        public CGameKeyState() {
        }

		public void Reset() {
            m_pStartJewel = null;
            m_pNextJewel = null;
        }

		/// <summary>
		/// True only in the window between press and partner choice, so one press can pick at most
		/// one partner before Reset runs.
		/// </summary>
		public bool IsNextCheckAble {
            get {
				return (m_pStartJewel != null && m_pNextJewel == null) ? true : false;
			}
        }
	}

    /// <summary>
    /// Hit data for GetTileIndex's raycast against the Click layer. It is kept apart from
    /// m_pRaycastHit, which IsPicking fills from the PickingArea layer.
    /// </summary>
    private RaycastHit m_pUIPickHit;
    /// <summary>
    /// Built in Start from the Click layer; GetTileIndex raycasts only against that layer.
    /// </summary>
    private int m_nUIPickMask = 0;
    /// <summary>
    /// Fade durations in seconds. FadeInUI and FadeOutUI also wait exactly this long, so they set
    /// how long ProcessStart pauses before play begins.
    /// </summary>
    public float fadeInDelayForGUI = 1.0f;
    public float fadeOutDelayForGUI = 0.3f;
    /// <summary>
    /// Record which check IsActableEntity or Update reached last, and which caller value came in.
    /// They are public, so they show in the Inspector; the code here only writes them.
    /// </summary>
    public int m_nDebugCount = 0;
    public int m_nDebugStart = 0;
    private CSceneInGame.CGameKeyState m_GameKeyState = new CSceneInGame.CGameKeyState();
    public Vector3 m_vInGamePanel = Vector3.zero;
    /// <summary>
    /// Stage layout built by InitGamePlayProcess. Update returns early while it is null, and the
    /// loaders read its area, tile and creator lists.
    /// </summary>
    private CStageData m_pStageData = null;
    private CUIInGameManager m_pMainInGameUI = null;
    private RaycastHit m_pRaycastHit;
    private int m_nPickingAreaMask;
    /// <summary>
    /// Set by SetDecreaseActionCount when a move is spent. Update reads it once the board settles
    /// to run the end-of-turn checks for failure, timer end and the last-moves warning, then clears
    /// it.
    /// </summary>
    private bool m_bIsActDown = false;
    /// <summary>
    /// Latched by IsTimerJewelEnd when a timer jewel in the current area reaches zero. Only Update
    /// clears it, right before it raises the fail popup.
    /// </summary>
    private bool m_bTimerEnd = false;
    /// <summary>
    /// Pending special combo recorded at swap time. CreateEqualJewelBomb,
    /// CreateCrossLineProjectile, CreateBombAndBombCross and the horizontal call of
    /// Create3x3LineProjectile set it back to null when they fire.
    /// </summary>
    private CBombCreateInfo m_pBombCreateInfo = null;
    /// <summary>
    /// While true, Update returns before any board work. LoadInGameUI sets it for the opening area
    /// move, IsNextAreaMove's branch sets it for area changes, and it is cleared through
    /// IsCameraMoving.
    /// </summary>
    public bool m_bCameraMoving = false;
    public bool m_checkProcessComplete = false;
    private float m_fFirstResultCheckTick = 0.0f;
    private bool m_bFirstResultCheck = true;

    /// <summary>
    /// Set once by SuccessQuest. After that, failure checks, hints and input are skipped for the
    /// rest of the stage.
    /// </summary>
    public bool m_bSuccessQuest = false;
    /// <summary>
    /// Success step read by Update: 1 waits for the board and then plays the success effect, -1
    /// while that effect plays, 2 waits for leftover specials to finish, 3 spends leftover moves as
    /// bonus, and 4 while SetResultUI saves. SetResultUI returns it to 0 once saving succeeds.
    /// </summary>
    public int m_nSuccessState = 0;
    private float m_fSuccessDelayTime = 1.0f;
    private float m_fSuccessDelayTick = 0.0f;
    /// <summary>
    /// Interval between bonus steps in state 3. At 0.1 s, ten leftover moves drain in about one
    /// second.
    /// </summary>
    private float m_fCountDownCheckTime = 0.1f;
    private float m_fCountDownTick = 0.0f;
    /// <summary>
    /// Jewels currently shown as a scaled hint. The list is kept so that IsPicking and the next
    /// hint can switch their scaling off again.
    /// </summary>
    private List<CJewelEntity> m_lstResult = new List<CJewelEntity>();
    private bool m_bEndAnimationTime = false;

    /// <summary>
    /// A 0.2 s window opened by InitLineProjectileDelay and closed by Update_LineProjectileDelay.
    /// </summary>
    private bool m_bLineProjectileDelayStart = false;
    private float m_fLineProjectileDelayTick = 0.0f;
    /// <summary>
    /// Fill-floor obstacles placed at load. InitQuest uses this count as the starting progress of a
    /// fill-floor quest instead of zero.
    /// </summary>
    private int m_nFirstFillObstacleCount = 0;

	/// <summary>
	/// Quest goal counted while loading: active tiles for a fill quest, preset obstacles of the
	/// target type for other obstacle quests, or moving items for a move quest. InitQuest copies it
	/// into SuccessMaxValue.
	/// </summary>
	private int m_nQuestMaxCount = 0;

    /// <summary>
    /// Used by infection-floor quests. When IsActableEntity finds the board settled after a turn
    /// that started with this flag set and a count still at 0, CreateRandomObstacle spreads one
    /// more target obstacle. Both values are then reset.
    /// </summary>
    private bool m_bDestroyObstacleQuestStart = false;
    private int m_nDestroyObstacleQuestCount = 0;

    public bool m_bTestMove = false;
    /// <summary>
    /// Movement gate. Creator spawning, side moves and line checks run only on frames where it is
    /// open. IsActableEntity treats a closed gate as a busy board. The gate's timing is described
    /// at Update_MoveUpdate.
    /// </summary>
    private bool m_bMoveUpdate = true;
    /// <summary>
    /// Sequence number handed to jewels that the bonus phase converts. Each conversion takes the
    /// current value and increments it, and Initialize resets it to 1.
    /// </summary>
    private int m_nEndCreateCount = 1;

    private bool m_bShuffleCheck = false;
    private float m_fShuffleTick = 0.0f;
    private float m_fMoveUpdateTick = 0.0f;
    /// <summary>
    /// True while a hint is showing. IsPicking clears it, and Update_ShuffleCheck shows a new hint
    /// only while it is false.
    /// </summary>
    private bool m_bScaleAble = false;
    /// <summary>
    /// Idle time for the hint. Update adds frame time while m_bTouchCheck is set and play is
    /// active, and Update_ShuffleCheck scales a possible line once it reaches m_fTouchCheckTime (5
    /// s).
    /// </summary>
    private float m_fTouchTick = 0.0f;
    /// <summary>
    /// When set, the next Update reshuffles the board the same way as an eShuffleReturn event and
    /// then clears the flag.
    /// </summary>
    public bool m_bShuffleTest = false;
    private bool m_bTouchCheck = true;
    private float m_fTouchCheckTime = 5.0f;
    /// <summary>
    /// Bonus per leftover move in success state 3. It goes both to the UI and to TotalScore, so
    /// four moves left add 2000.
    /// </summary>
    private int m_nLastAddScore = 500;

    public int QuestMaxCount { get { return m_nQuestMaxCount; } }
    public bool IsDestroyObstacleQuestStart {
        get { return m_bDestroyObstacleQuestStart; }
        set { m_bDestroyObstacleQuestStart = value; }
	}
    public int DestroyObstacleQuestCount {
        get { return m_nDestroyObstacleQuestCount; }
        set { m_nDestroyObstacleQuestCount = value; }
    }
    public CUIInGameManager UIInGameManager {
        get { return m_pMainInGameUI; }
    }
    public CBombCreateInfo BombCreateInfo {
        get { return m_pBombCreateInfo; }
    }
    /// <summary>
    /// -1 when no item is armed. Any other value makes Update_Input send the next tap to
    /// UseItemCheck, which uses the value as the item kind and resets it to -1.
    /// </summary>
    private int m_nItemUseState = -1;
    public bool IsCameraMoving {
        get { return m_bCameraMoving; }
        set { m_bCameraMoving = value; }
    }
    public int ItemUseState {
        get { return m_nItemUseState; }
        set { m_nItemUseState = value; }
	}

    public bool ProcessComplete {
		get { return m_checkProcessComplete; }
		set { m_checkProcessComplete = value; }
	}

    public bool IsEndAnimationTime {
        get { return m_bEndAnimationTime; }
    }

    /// <summary>
    /// Instantiates the scene prefab under parent at local origin and returns its CSceneInGame
    /// component. If the component is missing, it logs an exception and returns null, and the
    /// instantiated object stays in the hierarchy.
    /// </summary>
    public static CSceneInGame Create(Transform parent) {
        CSceneInGame pScene = null;
        GameObject pPrefab = CProjectManager.Get.ResourceManager.GetResData("ProjectData/ScenePrefab/SceneInGame", eResFileType.Prefab) as GameObject;
        GameObject pNodeObject = Object.Instantiate(pPrefab) as GameObject;
        pNodeObject.name = "SceneInGame";
        pNodeObject.transform.parent = parent;
        pNodeObject.transform.localPosition = Vector3.zero;
        pScene = pNodeObject.GetComponent<CSceneInGame>();

        if (pScene == null) {
            Debug.LogException(new System.NullReferenceException("장면 객체 생성 실패!"));
            return null;
        }
        return pScene;
    }

    /// <summary>
    /// Queues the loading coroutines in dependency order. Tiles need m_pStageData and
    /// m_pMainInGameUI, obstacles and preset jewels need the tiles registered, and the random fill
    /// comes last so it can skip every tile that already holds a jewel. The pools also need the UI,
    /// so they follow LoadInGameUI.
    /// </summary>
    protected override void BuildTasks() {
        ProcessComplete = false;
        // IsPicking uses this mask, so it is built before any loading task is queued.
        m_nPickingAreaMask = 1 << LayerMask.NameToLayer("PickingArea");
        m_pLoadingTaskManager.Add(Initialize());
        m_pLoadingTaskManager.Add(LoadMapInfo());
        m_pLoadingTaskManager.Add(InitGamePlayProcess());

        m_pLoadingTaskManager.Add(LoadInGameUI());
        m_pLoadingTaskManager.Add(EffectLoad());
        m_pLoadingTaskManager.Add(ScoreUILoad());
        m_pLoadingTaskManager.Add(LoadInGameTileUIs());
        m_pLoadingTaskManager.Add(LoadInGameFirstObstacleUIs());
        m_pLoadingTaskManager.Add(LoadInGameFirstJewelUIs());
        m_pLoadingTaskManager.Add(LoadInGameCreateAbleTileToJewelUIs());
        // Outside tutorial stages, a pending interstitial flag is consumed here and the ad is
        // shown at once, while loading is still queued.
        if (!CTutorialManager.Get.CheckTutorialStage()) {
            Debug.Log("!CTutorialManager.Get.CheckTutorialStage()");
            if (CAdmobManager.Get.m_checkShowInterstitialADState) {
                Debug.Log("CAdmobManager.Get.m_checkShowInterstitialADState : " + CAdmobManager.Get.m_checkShowInterstitialADState);
                CAdmobManager.Get.m_checkShowInterstitialADState = false;
                CAdmobManager.Get.InterstitialShow();
            }
        }
    }

    /// <summary>
    /// Builds the Click mask for GetTileIndex before loading begins.
    /// </summary>
    void Start() {
        m_nUIPickMask = 1 << LayerMask.NameToLayer("Click");
        StartLoad();
    }

    /// <summary>
    /// Looks up the map row for MapGeneralTypeCode. A missing row is only logged here; LoadMapInfo
    /// repeats the lookup and stops its own task on null.
    /// </summary>
    private IEnumerator Initialize() {
        m_pMap = CDataScriptManager.Get.MapTable.GetData(MapGeneralTypeCode);
        if (m_pMap == null) {
			Debug.LogError("m_pMap == null : MapGeneralTypeCode = " + MapGeneralTypeCode);
		}
        m_nEndCreateCount = 1;
        yield return true;
    }

    /// <summary>
    /// Schedules the interstitial 3 s later through Invoke, then waits frame by frame until
    /// isRewardADShowClose turns true. The flag is cleared before the wait and again afterwards, so
    /// an old value can neither end this wait nor the next one.
    /// </summary>
    private IEnumerator LoadInterstitialAD() {
        Debug.Log("1 - LoadInterstitialAD()");
        if (!CTutorialManager.Get.CheckTutorialStage()) {
            Debug.Log("!CTutorialManager.Get.CheckTutorialStage()");
            if (CAdmobManager.Get.m_checkShowInterstitialADState) {
                Debug.Log("CAdmobManager.Get.m_checkShowInterstitialADState : " + CAdmobManager.Get.m_checkShowInterstitialADState);
                CAdmobManager.Get.m_checkShowInterstitialADState = false;
                CAdmobManager.Get.isRewardADShowClose = false;
                Invoke("AdmobInterstitialShow", 3.0f);
                while (!CAdmobManager.Get.isRewardADShowClose) {
                    yield return null;
                }
            }
        }
        Debug.Log("2 - LoadInterstitialAD()");
        CAdmobManager.Get.isRewardADShowClose = false;
        yield return true;
    }

    /// <summary>
    /// True for stages above 21 whose number ends in 3, 5, 8 or 0. Stages 23, 25 and 30 qualify,
    /// while 21, 24 and 13 do not.
    /// </summary>
    public bool CheckInterstitialADState() {
        bool res = false;
        if (CGameDataManager.Get.LastSelectStage > 21) {
            int lastDigit = CGameDataManager.Get.LastSelectStage % 10;
            if (lastDigit == 3 || lastDigit == 5 || lastDigit == 8 || lastDigit == 0) {
                res = true;
            }
        }
        return res;
    }

    private void AdmobInterstitialShow() {
        CAdmobManager.Get.InterstitialShow();
    }

    /// <summary>
    /// Calls InterstitialShow once per frame. The coroutine finishes only on the first frame that
    /// call returns true.
    /// </summary>
    private IEnumerator LoadAdmobInterstitialShow() {
        while (!CAdmobManager.Get.InterstitialShow()) {
            yield return null;
        }
    }

    /// <summary>
    /// Stops this task when the map row is missing. Otherwise, if the row names a scene file, it
    /// loads that scene asynchronously and polls once per fixed step until the load is done.
    /// </summary>
    private IEnumerator LoadMapInfo() {
        m_pMap = CDataScriptManager.Get.MapTable.GetData(MapGeneralTypeCode);
        if (m_pMap == null) {
            Debug.LogError("m_pMap == null");
			yield break;
		}

        if (!string.IsNullOrEmpty(m_pMap.FileName)) {
            m_pAsync = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(m_pMap.FileName);
            while (!m_pAsync.isDone) {
                yield return new WaitForFixedUpdate();
            }
        }
        yield return true;
	}

    /// <summary>
    /// Prewarms the effect pool: 50 effects are created inactive and handed straight to
    /// CMapInfoManager's release pool for reuse during play.
    /// </summary>
    private IEnumerator EffectLoad() {
        for (int i = 0; i < 50; ++i) {
            CEffectEntity pEntity = CreateRandomEffect();
            CMapInfoManager.Get.ReleaseEffect(pEntity);
        }
        yield return true;
    }

	/// <summary>
	/// Range(0, 100) below 30 keeps variant A, so A comes up 30% of the time and B 70%. The object
	/// is created under the in-game UI at the origin and left inactive, which makes m_pMainInGameUI
	/// a precondition.
	/// </summary>
	public CEffectEntity CreateRandomEffect() {
		string particleName = "ProjectData/UI/UIEntity/Effect/DestroryEffect_A";
		int index = Random.Range(0, 100);
		if (index >= 30) {
			particleName = "ProjectData/UI/UIEntity/Effect/DestroryEffect_B";
		}
		GameObject pParticleEffect = UnityEngine.Resources.Load(particleName) as GameObject;
		GameObject CreateObject = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eEffect, pParticleEffect, Vector3.zero);

        CEffectEntity pEffectEntity = CreateObject.GetComponent<CEffectEntity>();
        CreateObject.SetActive(false);

		return pEffectEntity;
	}

    /// <summary>
    /// Prewarms 30 score popups into CMapInfoManager's pool, the same way EffectLoad does for
    /// effects.
    /// </summary>
    private IEnumerator ScoreUILoad() {
        for (int i = 0; i < 30; ++i) {
            CUIGetPoint pScoreUI = CreateScoreUI();
            CMapInfoManager.Get.ReleaseScoreUI(pScoreUI);
        }
        yield return true;
    }

    /// <summary>
    /// Builds one inactive score popup for the pool. The overload taking a position draws from the
    /// pool instead of building.
    /// </summary>
    public CUIGetPoint CreateScoreUI() {
        GameObject pParent = CUIManager.Get.CreateSubUI("UIGetPoint");
        GameObject pCreateObject = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eScoreUI, pParent, Vector3.zero);

        CUIGetPoint pScoreUi = pCreateObject.GetComponent<CUIGetPoint>();
        pCreateObject.SetActive(false);

        return pScoreUi;
    }

    /// <summary>
    /// Builds the selected stage's data and loads its quest into m_pNowQuest. The tile, obstacle
    /// and jewel loaders read that quest to count targets, so this must run before them.
    /// </summary>
    private IEnumerator InitGamePlayProcess() {
        m_pStageData = null;
        m_pStageData = CMapInfoManager.Get.InitializeStageInfo(CGameDataManager.Get.LastSelectStage);
        CMapInfoManager.Get.GetQuestData(CGameDataManager.Get.LastSelectStage);
        yield return true;
    }

    /// <summary>
    /// Creates the in-game UI and starts its area move. m_bCameraMoving is set first, so Update
    /// does no board work until the flag is cleared through IsCameraMoving.
    /// </summary>
    private IEnumerator LoadInGameUI() {
        m_bCameraMoving = true;
        m_pMainInGameUI = CUIManager.Get.GenerateUIUnit("UIInGameManager", null) as CUIInGameManager;
        m_pMainInGameUI.StartAreaMove();
        yield return true;
    }

    /// <summary>
    /// Creates and registers a tile entity for every tile of every area at the tile's world
    /// position. The tile links are made in a second pass over all registered tiles, so every tile
    /// exists before InitDirectionChildTile, InitParentTile or InitPortalOutputDirection runs.
    /// </summary>
    private IEnumerator LoadInGameTileUIs() {
        foreach (CBlockAreaData pAreaData in m_pStageData.m_lstAreaBlock) {
            foreach (CTileData pTileData in pAreaData.m_lstTile) {
                GameObject pParent = CUIManager.Get.CreateSubUI("UITilelEntitySlot");
                GameObject pCreateObject = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eTile, pParent, pTileData.TileWorldPos);

                CTileEntity pTileEntity = pCreateObject.AddComponent<CTileEntity>();
                pTileEntity.InitTileEntity(pTileData);
                pTileEntity.InitAreaPosition(pTileData.BlockAreaPosition);
                CMapInfoManager.Get.AddEntity(pTileData.m_nAreaIndex, pTileEntity);

                // For a fill-floor obstacle quest, the goal is every active tile, for example 40
                // active tiles give a goal of 40. Inactive tiles are not counted.
                if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy) {
                    if (CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor && pTileEntity.IsActive) {
                        ++m_nQuestMaxCount;
                    }
                }
            }
        }

        List<CEntityBase> lstTileEntity = CMapInfoManager.Get.GetEntityList(E_EntityKind.eTile);
        foreach (CEntityBase pEntityBase in lstTileEntity) {
            CTileEntity pTileEntity = pEntityBase as CTileEntity;
            pTileEntity.InitDirectionChildTile();
            pTileEntity.InitParentTile();
            pTileEntity.InitPortalOutputDirection();
        }

        yield return true;
    }

	/// <summary>
	/// Places the stage's preset jewels with their timer turn counts; bombs start with BombCount 2.
	/// A jewel whose tile is missing is logged and left registered, but no tile owns it.
	/// </summary>
	private IEnumerator LoadInGameFirstJewelUIs() {
        foreach (CJewelCreator pJewelCreator in m_pStageData.FirstJewelCreatorList) {
            GameObject pParent = CUIManager.Get.CreateSubUI("UISpecialEntitySlot");
            GameObject pCreateObject = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eJewel, pParent, pJewelCreator.CreatorWorldPos);

            CJewelEntity pJewelEntity = pCreateObject.AddComponent<CJewelEntity>();
            pJewelEntity.InitJewelEntity(pJewelCreator.CreateEntityObjectType, pJewelCreator.BlockAreaIndex, pJewelCreator.TileIndex, 0);
            pJewelEntity.InitTimerCountJewel(pJewelCreator.TurnCount);
            if (CMapInfoManager.Get.IsBomb(pJewelEntity.EntityObjectType)) {
				// Bombs start with a BombCount of 2, the same value CreateEqualJewelBomb gives to
				// targets that become bombs.
				pJewelEntity.BombCount = 2;
			}
            pCreateObject.name = "Jewel_" + pJewelCreator.BlockAreaIndex.ToString();
            CMapInfoManager.Get.AddJewelEntity(pJewelCreator.BlockAreaIndex, pJewelEntity);

            CTileEntity pTileEntity = CMapInfoManager.Get.GetTileEntity(pJewelCreator.BlockAreaIndex, pJewelCreator.TileIndex);
            if (pTileEntity == null) {
                Debug.LogError("pTileEntity == null");
                continue;
            }
            pTileEntity.OwnerJewelEntity = pJewelEntity;
        }
        yield return true;
    }

    /// <summary>
    /// Splits preset obstacles in two. Movable stones and moving items become jewel entities that
    /// own their tile. Every other type becomes an obstacle entity layered on the tile. Quest
    /// targets of either kind are counted along the way.
    /// </summary>
    private IEnumerator LoadInGameFirstObstacleUIs() {
        // The stone list is rebuilt from scratch, so entries from any earlier load are dropped
        // first.
        CMapInfoManager.Get.BlockingMoveAbleStoneJewelEntity.Clear();
        foreach (CObstacleCreator pObstacleCreator in m_pStageData.FirstObstacleCreatorList) {
            foreach (CObstacleListData Obs in pObstacleCreator.m_lstObstacleListData) {
                if (Obs.CreateEntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone || Obs.CreateEntityObjectType == E_EntityObjectType.eMovingItem) {
                    GameObject pParent = CUIManager.Get.CreateSubUI("UISpecialEntitySlot");
                    GameObject pCreateObject = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eJewel, pParent, pObstacleCreator.CreatorWorldPos);

                    // Only movable stones keep the level from their data; moving items start at
                    // level 0.
                    int Level = 0;
                    if (Obs.CreateEntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone) {
                        Level = Obs.Level;
                    }
                    CJewelEntity pJewelEntity = pCreateObject.AddComponent<CJewelEntity>();
                    pJewelEntity.InitJewelEntity(Obs.CreateEntityObjectType, pObstacleCreator.BlockAreaIndex, pObstacleCreator.TileIndex, Level);
                    pCreateObject.name = "Jewel_" + pObstacleCreator.BlockAreaIndex.ToString();
                    CMapInfoManager.Get.AddJewelEntity(pObstacleCreator.BlockAreaIndex, pJewelEntity);

                    // For a move quest, each moving item placed adds 1 to the goal.
                    if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleMove) {
                        if (pJewelEntity.EntityObjectType == E_EntityObjectType.eMovingItem) {
                            m_nQuestMaxCount += 1;
                        }
                    }

                    CTileEntity pTileEntity = CMapInfoManager.Get.GetTileEntity(pObstacleCreator.BlockAreaIndex, pObstacleCreator.TileIndex);
                    if (pTileEntity == null) {
                        Debug.LogError("pTileEntity == null");
                        continue;
                    }
                    pTileEntity.OwnerJewelEntity = pJewelEntity;

                    // Movable stones are also listed separately in CMapInfoManager, but only when
                    // their tile exists, because a missing tile skips this step.
                    if (Obs.CreateEntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone) {
                        CMapInfoManager.Get.BlockingMoveAbleStoneJewelEntity.Add(pJewelEntity);
                    }
                } else {
                    GameObject pParent = CUIManager.Get.CreateSubUI("UINormalEntitySlot");
                    GameObject pCreateObject = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eObstacle, pParent, pObstacleCreator.CreatorWorldPos);
                    CObstacleEntity pObstacle = pCreateObject.AddComponent<CObstacleEntity>();
                    // Preset obstacles pass -1 particle leftovers and full volume, whereas
                    // CreateObstacle passes per-type values.
                    pObstacle.InitObstacleEntity(Obs, pObstacleCreator.BlockAreaIndex, pObstacleCreator.TileIndex, -1, 1.0f);
                    CMapInfoManager.Get.AddObstacleEntity(pObstacleCreator.BlockAreaIndex, pObstacleCreator.TileIndex, pObstacle);

                    // Fill floors raise m_nFirstFillObstacleCount rather than the goal, because a
                    // fill quest's goal is the active tile count. A fill quest with 3 preset fills
                    // on 40 active tiles starts at 3 of 40.
                    if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy) {
						switch (CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType) 
						{
							case E_EntityObjectType.eLowFloor:
								if (pObstacle.CreateEntityObjectType == E_EntityObjectType.eLowFloor) {
									++m_nQuestMaxCount;
								}
								break;
							case E_EntityObjectType.eBlockingFloor:
								if (pObstacle.CreateEntityObjectType == E_EntityObjectType.eBlockingFloor) {
									++m_nQuestMaxCount;
								}
								break;
							case E_EntityObjectType.eInfectionIceFloor:
								if (pObstacle.CreateEntityObjectType == E_EntityObjectType.eInfectionIceFloor) {
									++m_nQuestMaxCount;
								}
								break;
							case E_EntityObjectType.eInfectionBlockingFloor:
								if (pObstacle.CreateEntityObjectType == E_EntityObjectType.eInfectionBlockingFloor) {
									++m_nQuestMaxCount;
								}
								break;
							case E_EntityObjectType.eFillFloor:
								if (pObstacle.CreateEntityObjectType == E_EntityObjectType.eFillFloor) {
									++m_nFirstFillObstacleCount;
								}
								break;
							case E_EntityObjectType.eStarItem:
								if (pObstacle.CreateEntityObjectType == E_EntityObjectType.eStarItem) {
									++m_nQuestMaxCount;
								}
								break;
						}
                    }
                }
            }
        }
        yield return true;
    }

    /// <summary>
    /// Fills every active tile that has no jewel yet with a random jewel, so it must run after the
    /// preset jewels and obstacles. For a tile with obstacles, IsJewelCreateAble decides, with
    /// spider webs and high tents passed in lstOutType. That call takes no tile, so it is made
    /// right after GetTileInObstacleList for the same tile, as every obstacle check in this class
    /// is.
    /// </summary>
    private IEnumerator LoadInGameCreateAbleTileToJewelUIs() {
		List<E_EntityObjectType> lstOutType = new List<E_EntityObjectType>();
        lstOutType.Add(E_EntityObjectType.eSpiderWeb);
        lstOutType.Add(E_EntityObjectType.eHigthTent);
        // With no random jewel types configured, nothing is filled and the error is logged.
        if (CMapInfoManager.Get.CurrentStageData.m_pRandomCreateMng.m_lstRandomJewel.Count <= 0) {
            Debug.LogError("CMapInfoManager.Get.CurrentStageData.m_pRandomCreateMng.m_lstRandomJewel.Count <= 0");
            yield return true;
        } else {
            foreach (CBlockAreaData pAreaData in m_pStageData.m_lstAreaBlock) {
                foreach (CTileData pTileData in pAreaData.m_lstTile) {
                    if (pTileData.m_bIsActive) {
                        bool bCreateAble = true;
                        if (CMapInfoManager.Get.IsTileInJewel(pTileData.m_nAreaIndex, pTileData.m_nTileIndex)) {
                            bCreateAble = false;
                        }

                        if (bCreateAble && CMapInfoManager.Get.GetTileInObstacleList(pTileData.m_nAreaIndex, pTileData.m_nTileIndex).Count > 0) {
                            if (!CMapInfoManager.Get.IsJewelCreateAble(lstOutType)) {
                                bCreateAble = false;
                                // A refused tile is skipped entirely and gets no jewel.
                                continue;
                            }
                        }

                        if (bCreateAble) {
                            CJewelCreator pJewelCreator = new CJewelCreator(pTileData.m_nAreaIndex, pTileData.m_nTileIndex, E_Direction.eNone);
                            pJewelCreator.CreatorWorldPos = pTileData.TileWorldPos;
                            // Only the jewel type comes from the creator object built here; it is
                            // not registered anywhere.
                            pJewelCreator.CreateEntityObjectType = CMapInfoManager.Get.GetRandomJewelAndNotSuccess(pTileData.m_nAreaIndex, pTileData.m_nTileIndex, true);

                            GameObject pParent = CUIManager.Get.CreateSubUI("UISpecialEntitySlot");
                            GameObject pCreateObject = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eJewel, pParent, pJewelCreator.CreatorWorldPos);
                            CJewelEntity pJewelEntity = pCreateObject.AddComponent<CJewelEntity>();
                            pJewelEntity.InitJewelEntity(pJewelCreator.CreateEntityObjectType, pTileData.m_nAreaIndex, pTileData.m_nTileIndex, 0);
                            pCreateObject.name = "Jewel_" + pTileData.m_nAreaIndex.ToString();
                            CMapInfoManager.Get.AddJewelEntity(pTileData.m_nAreaIndex, pJewelEntity);

                            CTileEntity pTileEntity = CMapInfoManager.Get.GetTileEntity(pTileData.m_nAreaIndex, pTileData.m_nTileIndex);
                            if (pTileEntity == null) {
                                Debug.LogError("pTileEntity == null");
                                continue;
                            }
                            pTileEntity.OwnerJewelEntity = pJewelEntity;
                        }
                    }
                }
            }
        }
        yield return true;
    }

    /// <summary>
    /// Records whether the network is reachable and initializes the ad manager only when it is. It
    /// then removes the waiting UI and starts ProcessStart.
    /// </summary>
    protected override void OnLoadingComplete() {
        Debug.LogWarning("OnLoadingComplete()");
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            CGameDataManager.Get.NetworkConnect = false;
        } else {
            CGameDataManager.Get.NetworkConnect = true;
            CAdmobManager.Get.Initialize();
        }
        CUIManager.Get.RemoveWaitingUI();
        StartCoroutine(ProcessStart());
    }

    /// <summary>
    /// Resets quest progress: per-entity destroy counters, SuccessValue and SuccessMaxValue. A
    /// fill-floor quest starts from the preset fill count rather than 0.
    /// </summary>
    public void InitQuest() {
		if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eEntityDestroy) {
			foreach (CEntityDestroyInfo pDestroyInfo in CMapInfoManager.Get.m_pNowQuest.EntityDestroyListInfo) {
				pDestroyInfo.SuccessCount = 0;
			}
		}
		CMapInfoManager.Get.m_pNowQuest.SuccessValue = 0;
		CMapInfoManager.Get.m_pNowQuest.SuccessMaxValue = m_nQuestMaxCount;

        if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy) {
            if (CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor) {
				CMapInfoManager.Get.m_pNowQuest.SuccessValue = m_nFirstFillObstacleCount;
			}
		}
        m_pMainInGameUI.InitNowPoint();
    }

    /// <summary>
    /// Starts the music, waits one frame, and then waits the full fade before seeding the quest and
    /// switching play on. ProcessComplete turns true only at the end, after any tutorial or reward
    /// popup has been opened.
    /// </summary>
    private IEnumerator ProcessStart() {
        Debug.LogWarning("ProcessStart()");
        CSoundManager.Get.PlayBGM(m_pMap.BgmIndex);
        yield return null;
        yield return StartCoroutine(FadeInUI());
        InitQuest();
        CStateManager.Get.InState(E_PositionState.eInGame, E_PositionState.eNone);
        // Cached for GetPickingToWorldPosition, which subtracts it from every picked point.
        m_vInGamePanel = m_pMainInGameUI.InGamePanelPos;
        CMapInfoManager.Get.GamePlayEvent = E_GamePlayEvent.eNone;
        CMapInfoManager.Get.IsGamePlayAct = true;
        m_pStageData.IsJewelCreatorActive = true;
        m_pStageData.IsPlay = true;
        m_pMainInGameUI.IsAreaMovePlay = true;
		CAdmobManager.Get.TopBannerHide();
        // Stages up to 11 load tutorial data instead of the reward popup, so a pending reward item
        // is handled only from stage 12 on.
        if (CGameDataManager.Get.LastSelectStage <= 11) {
            CTutorialManager.Get.SetTutorialData();
		} else {
            if (CGameDataManager.Get.InGameRewardItem) {
                CStateManager.Get.InState(E_PositionState.eRandomBoxPopup, E_PositionState.eNone);
            }
        }
        ProcessComplete = true;
        yield return null;
    }


    /// <summary>
    /// Starts the UI fade without waiting on it and waits for the same delay instead, so the caller
    /// resumes when the fade should have ended.
    /// </summary>
    private IEnumerator FadeInUI() {
        StartCoroutine(m_pMainInGameUI.FadeIn(fadeInDelayForGUI));
        yield return new WaitForSeconds(fadeInDelayForGUI);
    }

    private IEnumerator FadeOutUI() {
        StartCoroutine(m_pMainInGameUI.FadeOut(fadeOutDelayForGUI));
        yield return new WaitForSeconds(fadeOutDelayForGUI);
    }

    private Ray GetRay() {
		return CUIManager.Get.m_pUiCamera.ScreenPointToRay(Input.mousePosition);
    }

    /// <summary>
    /// Raycasts the pointer against PickingArea up to 1000 units. A hit counts as player activity:
    /// it restarts the idle timer and switches off any hint that is showing.
    /// </summary>
    public bool IsPicking() {
        if (Physics.Raycast(GetRay(), out m_pRaycastHit, 1000.0f, m_nPickingAreaMask)) {
			m_bTouchCheck = true;
			m_fTouchTick = 0.0f;
			if (m_bScaleAble) {
				int nIndex = 0;
				foreach (CJewelEntity pJewelEntity in m_lstResult) {
                    pJewelEntity.SetUseScale(false);
                    ++nIndex;
                }
                m_bScaleAble = false;
			}
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only for orthogonal neighbours. With TileLength 8, tiles 10 (x2, y1) and 18 (x2, y2)
    /// qualify, while 10 and 19 differ on both axes and fail. Tiles 15 and 16 are consecutive
    /// indices but fall on different rows, so they fail too.
    /// </summary>
    private bool IsEqualLineAndOneTimeLength(int nStartTile, int nNextTile) {
        int StartTileX = nStartTile % CMapInfoManager.Get.TileLength;
        int StartTileY = nStartTile / CMapInfoManager.Get.TileLength;

        int NextTileX = nNextTile % CMapInfoManager.Get.TileLength;
        int NextTileY = nNextTile / CMapInfoManager.Get.TileLength;

        if (StartTileX == NextTileX) {
            if (Mathf.Abs(StartTileY - NextTileY) == 1) {
                return true;
            }
        } else if (StartTileY == NextTileY) {
            if (Mathf.Abs(StartTileX - NextTileX) == 1) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true while the board is busy and false once it has settled. Busy means an event or
    /// destroy timer is running, acting entities are registered, the movement gate is closed, a
    /// special animation is playing, or any jewel or projectile is active. With nStart 0 and no
    /// event, it returns true at its first check and changes nothing.
    /// </summary>
    private bool IsActableEntity(int nStart = 0) {
        m_nDebugStart = nStart;
        m_nDebugCount = 0;
        if ((CMapInfoManager.Get.m_eGamePlayEvent == E_GamePlayEvent.eNone && nStart < 1) || CMapInfoManager.Get.m_eGamePlayEvent == E_GamePlayEvent.eJewelChangeReturn) {
            return true;
        }
        m_nDebugCount = 1;
        // Each of the following early exits means the board is busy; m_nDebugCount keeps the
        // number of the last check passed.
        if (CMapInfoManager.Get.IsDestroyEntityTime()) {
            return true;
        }
        m_nDebugCount = 2;
        if (CMapInfoManager.Get.IsActEntityCount) {
            return true;
        }
        m_nDebugCount = 3;
        if (!m_bMoveUpdate) {
            return true;
        }

        m_nDebugCount = 4;
        if (CMapInfoManager.Get.m_bSpecialAnimationPlaying) {
			return true;
		}

        m_nDebugCount = 5;
        bool bResult = false;
        // Scans jewels in every area, not just the current one, so a falling jewel anywhere keeps
        // the turn open.
        List<CEntityBase> lstEntity = CMapInfoManager.Get.GetJewelEntityAllList();
        foreach (CEntityBase pEntityBase in lstEntity) {
            CJewelEntity pJewelEntity = pEntityBase as CJewelEntity;
            if (pJewelEntity.IsActive) {
                bResult = true;
                break;
            }
        }

        if (!bResult) {
            List<CEntityBase> lstProjectile = CMapInfoManager.Get.GetEntityList(E_EntityKind.eProjectile);
            foreach (CEntityBase pEntityBase in lstProjectile) {
                CProjectileEntity pProjectileEntity = pEntityBase as CProjectileEntity;
                if (pProjectileEntity.IsActive) {
                    bResult = true;
                    break;
                }
            }
        }

		if (bResult) {
			m_nDebugCount = 6;
		}

        // A settled board also ends the turn: play is re-enabled, the event cleared, and the score
        // level and fill mode reset. Update relies on IsGamePlayAct being turned back on here.
        if (!bResult) {
            CMapInfoManager.Get.IsGamePlayAct = true;
            CMapInfoManager.Get.GamePlayEvent = E_GamePlayEvent.eNone;
            CGameDataManager.Get.m_pScoreInfo.ResetLevel();

            CMapInfoManager.Get.ResetFillMode();

            // On an unfinished infection-floor quest, a turn that started with the quest flag and
            // left the counter at 0 spreads one target obstacle. The counter is reset after every
            // settle.
            if (!m_bSuccessQuest) {
                if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy) {
                    if (CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionIceFloor 
                    || CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionBlockingFloor) {
						if (m_bDestroyObstacleQuestStart) {
                            m_bDestroyObstacleQuestStart = false;
                            if (m_nDestroyObstacleQuestCount == 0) {
                                CreateRandomObstacle();
                            }
                        }
                        m_nDestroyObstacleQuestCount = 0;
                    }
                }
            }
        }

        return bResult;
    }

    /// <summary>
    /// Spreads the quest's infection obstacle by one tile. It collects the target obstacles in the
    /// current area, draws them in random order, and tries four directions in a random order shared
    /// by all of them. The first neighbour that holds a jewel and has no obstacle gets a new
    /// obstacle, so at most one is created per call.
    /// </summary>
    private void CreateRandomObstacle() {
        int nIndex = 0;
        List<int> lstRandomIndex = new List<int>();
        List<CObstacleEntity> lstRandomObstacle = new List<CObstacleEntity>();
        List<CObstacleEntity> lstRandomObstacleQueue = new List<CObstacleEntity>();
        List<CObstacleEntity> lstObstacleAreaList = CMapInfoManager.Get.GetObstacleEntityList();
        foreach (CObstacleEntity pObstacleEntity in lstObstacleAreaList) {
            if (pObstacleEntity.AreaIndex != CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock) {
                continue;
            }

            if (pObstacleEntity.CreateEntityObjectType != CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType) { 
                continue;
            }

            lstRandomObstacle.Add(pObstacleEntity);
            // lstRandomIndex holds 0..n-1 in step with lstRandomObstacle, and nIndex ends at n.
            lstRandomIndex.Add(nIndex++);
		}

        if (lstRandomObstacle.Count <= 0) {
            Debug.LogError("Error : CreateRandomObstacle()::lstRandomObstacle.Count <= 0");
            return;
        }

        // Draws the indices without repeats. With three candidates, drawing array positions 1, 0
        // and 0 gives the order 1, 0, 2. nIndex keeps counting from n, so the 1000 guard covers
        // both loops together.
        int nMaxCount = lstRandomIndex.Count;
        while (nMaxCount > 0) {
            if (nIndex >= 1000) {
                Debug.LogError("nCnt >= 1000)");
                break;
            }
            int nArrayIndex = Random.Range(0, nMaxCount);
            int nRandomIndex = lstRandomIndex[nArrayIndex];
            lstRandomIndex.RemoveAt(nArrayIndex);
            lstRandomObstacleQueue.Add(lstRandomObstacle[nRandomIndex]);
            nMaxCount = lstRandomIndex.Count;
            ++nIndex;
		}
        lstRandomObstacle.Clear();

        if (nIndex >= 1000) {
            Debug.LogError("nCnt >= 1000)");
            return;
        }

        // One random order of the four direction values, reused for every candidate in this call.
        List<int> lstRandomDirection = new List<int>{0, 1, 2, 3};

        List<int> lstAreaSearchDirection = new List<int>();
        for (int i = 0; i < 4; ++i) {
            int nInitIndex = Random.Range(0, lstRandomDirection.Count);
            int nInitValue = lstRandomDirection[nInitIndex];
            lstRandomDirection.RemoveAt(nInitIndex);
            lstAreaSearchDirection.Add(nInitValue);
        }

        nIndex = 0;
        int nOutIndex = 0;
        // Draws candidates from the already shuffled queue at random again and removes each one,
        // so no obstacle is tried twice.
        for (; nIndex < 1000; ++nIndex) {
            if (nIndex >= 1000) {
                break;
            }

            if (lstRandomObstacleQueue.Count <= 0) {
                Debug.Log("lstRandomObstacleQueue.Count <= 0");
                break;
            }

            int RandomIndex = Random.Range(0, lstRandomObstacleQueue.Count);
            CObstacleEntity pObstacleEntity = lstRandomObstacleQueue[RandomIndex];
            lstRandomObstacleQueue.Remove(pObstacleEntity);

            bool bCreateAble = false;
            foreach (int nDirection in lstAreaSearchDirection) {
                if (!bCreateAble) {
                    // IsInAreaTile writes the neighbour in that direction to nOutIndex. Neighbours
                    // without a jewel or already covered by an obstacle are skipped, and each skip
                    // also counts toward the 1000 cap.
                    if (CMapInfoManager.Get.IsInAreaTile(pObstacleEntity.TileIndex, out nOutIndex, nDirection)) {
                        CJewelEntity pJewelEntity = CMapInfoManager.Get.GetJewelEntity(pObstacleEntity.AreaIndex, nOutIndex) as CJewelEntity;
                        if (pJewelEntity == null) {
                            ++nIndex;
                            continue;
                        }

                        if (CMapInfoManager.Get.GetTileInObstacleList(pObstacleEntity.AreaIndex, nOutIndex).Count > 0) {
                            ++nIndex;
                            continue;
                        }

                        bCreateAble = true;
                        break;
                    }
                }
            }

            if (bCreateAble) {
                CreateObstacle(pObstacleEntity.AreaIndex, nOutIndex, CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType);
                // A blocking infection replaces the jewel, so ownership is cleared and the jewel
                // removed. An ice infection leaves the jewel under the new obstacle.
                if (CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eInfectionBlockingFloor) {
                    CMapInfoManager.Get.ResetTileOwner(pObstacleEntity.AreaIndex, nOutIndex);
                    CMapInfoManager.Get.RemoveJewelEntity(pObstacleEntity.AreaIndex, nOutIndex);
                }
                CUIInGameManager pInGameManager = CUIManager.Get.GenerateUIUnit("UIInGameManager", null) as CUIInGameManager;
				pInGameManager.SetObstacleRemoveSuccessUICheck(true);
                break;
            }
        }
    }

	/// <summary>
	/// Adds an obstacle of eType to a tile. On a tile that already has obstacles, it stops if the
	/// first checked obstacle is already of that kind, or if a fill floor would go over an obstacle
	/// whose type value is above 52. Inactive tiles are skipped. Each type sets its own depth,
	/// particle leftovers and destroy volume.
	/// </summary>
	public void CreateObstacle(int nAreaIndex, int nTileIndex, E_EntityObjectType eType) {
		if (CMapInfoManager.Get.GetTileInObstacleList(nAreaIndex, nTileIndex).Count > 0) {
            if (CMapInfoManager.Get.IsLastCheckObstacleToGreatThanKind(eType, E_EqualState.eEqual)) {
                return;
            }
            if (eType == E_EntityObjectType.eFillFloor) {
                if ((int)CMapInfoManager.Get.LastCheckObstacleEntity[0].CreateEntityObjectType > 52) {
					return;
				}
			}
        }

        CTileEntity pTileEntity = CMapInfoManager.Get.GetTileEntity(nAreaIndex, nTileIndex);
		if (pTileEntity != null) {
            if (!pTileEntity.IsActive) {
				return;
			}
		}

		CObstacleListData pData = new CObstacleListData();
		pData.CreateEntityObjectType = eType;
		// Defaults for types without a case: depth and level come from the data's defaults, with 4
		// particle leftovers and full volume.
		int curParticleLeftOver = 4;
		float destroyObjectVolume = 1.0f;
		switch(eType)
		{
			case E_EntityObjectType.eInfectionIceFloor:
                pData.Level = 0;
                pData.Depth = 5;
                curParticleLeftOver = 4;
                break;
			case E_EntityObjectType.eInfectionBlockingFloor:
                pData.Level = 0;
                pData.Depth = 10;
				curParticleLeftOver = 6;
				break;
			case E_EntityObjectType.eFillFloor:
                pData.Level = 0;
                pData.Depth = 5;
                curParticleLeftOver = 4;
				destroyObjectVolume = 0.5f;
				// Under a fill-floor quest, creating a fill floor refreshes the quest UI and ends
				// the quest once SuccessValue has reached SuccessMaxValue. The check runs before
				// this obstacle is registered.
				if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy) {
					if (CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor) {
						CUIInGameManager pInGameManager = CUIManager.Get.GenerateUIUnit("UIInGameManager", null) as CUIInGameManager;
						pInGameManager.SetObstacleRemoveSuccessUICheck(false);
						if (CMapInfoManager.Get.m_pNowQuest.SuccessValue >= CMapInfoManager.Get.m_pNowQuest.SuccessMaxValue) {
							(CSceneManager.Get.CurrentScene as CSceneInGame).SuccessQuest();
						}
					}
				}
				break;
			default:
				break;
		}
        // The tile index is turned into a local position on the panel, which AddInGameEntityUI
        // places under the in-game UI.
        Vector3 vWorldPosition = CMapInfoManager.Get.TileIndexToLocalPosition(nTileIndex); 
        GameObject pParent = CUIManager.Get.CreateSubUI("UINormalEntitySlot");
        GameObject pCreateObject = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eObstacle, pParent, vWorldPosition);
        CObstacleEntity pObstacle = pCreateObject.AddComponent<CObstacleEntity>();
        pObstacle.InitObstacleEntity(pData, nAreaIndex, nTileIndex, curParticleLeftOver, destroyObjectVolume);
        CMapInfoManager.Get.AddObstacleEntity(nAreaIndex, nTileIndex, pObstacle);
    }

    /// <summary>
    /// Returns the tile index stored on the CPickTile of the collider under the pointer, raycasting
    /// only the Click layer and ignoring triggers. When nothing is hit it returns 0.
    /// </summary>
    public int GetTileIndex() {
        int nTileIndex = 0;
        CPickTile pPickTile = null;
		Ray pRay = CUIManager.Get.m_pUiCamera.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(pRay, out m_pUIPickHit, 1000.0f, m_nUIPickMask, QueryTriggerInteraction.Ignore)) {
			// 타일인덱스 획득
            pPickTile = m_pUIPickHit.collider.GetComponent<CPickTile>();
            nTileIndex = pPickTile.m_nTileIndex;
        }
        return nTileIndex;
    }

    /// <summary>
    /// Converts the pointer into panel units: the camera's world point is divided by the UI root
    /// scale and the panel position is subtracted. With a scale of 0.5 and the panel at (100, 0,
    /// 0), the world point (60, 20, 0) becomes (20, 40, 0).
    /// </summary>
    private Vector3 GetPickingToWorldPosition() {
		Vector3 vPos = CUIManager.Get.m_pUiCamera.ScreenToWorldPoint(Input.mousePosition);
		Vector3 vPickingPos = vPos / CUIManager.Get.m_fUIRootScale;
		vPickingPos -= m_vInGamePanel;

        return vPickingPos;
    }

    /// <summary>
    /// Shows a pooled score popup at vPosition and pushes the score to the point counter and the
    /// star bar. It reads TotalScore but does not add to it. On a score quest it refreshes the
    /// progress display, and it ends the quest once TotalScore reaches the target value.
    /// </summary>
    public void CreateScoreUI(Vector3 vPosition, int nNowScore) {
        CUIGetPoint pUiGetPoint = CMapInfoManager.Get.GetScoreUI();
        pUiGetPoint.transform.localPosition = vPosition;
        pUiGetPoint.SetGetPointInfo(nNowScore, ePointType.eNormalPoint);
        m_pMainInGameUI.SetAddPointValue(nNowScore);
        m_pMainInGameUI.SetStarProgressUpdate(CGameDataManager.Get.m_pScoreInfo.TotalScore);
        if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eScore) {
            m_pMainInGameUI.SetJewelScoreSuccessUICheck(CMapInfoManager.Get.m_pNowQuest.Value, CGameDataManager.Get.m_pScoreInfo.TotalScore);
        }
        if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eScore) {
            if (CGameDataManager.Get.m_pScoreInfo.TotalScore >= CMapInfoManager.Get.m_pNowQuest.Value) {
                SuccessQuest();
            }
        }
    }

    /// <summary>
    /// Spawns a target-moving projectile at vCreatePosition and aims it at the tile that
    /// GetQuestAbleRandomTileEntity returns for this area and tile, at speed 500. The fill flag
    /// travels on the projectile.
    /// </summary>
    public void CreateTargetBomb(int nAreaIndex, int nTileIndex, Vector3 vCreatePosition, bool bFillQuestStart) {
        CProjectileEntity pTargetBomb = CMapInfoManager.Get.CreateProjectile(E_ProjectileKind.eTargetMoveBomb, nAreaIndex, vCreatePosition);
        pTargetBomb.IsFillQuestStart = bFillQuestStart;
        CTileEntity pTargetJewelTileEntity = CMapInfoManager.Get.GetQuestAbleRandomTileEntity(nAreaIndex, nTileIndex);
        pTargetBomb.SetTargetBomb(pTargetJewelTileEntity.AreaIndex, pTargetJewelTileEntity.TileIndex, pTargetJewelTileEntity.transform.localPosition, 500.0f);
    }

    /// <summary>
    /// Fires one projectile from vStart at every idle jewel in the current area whose group matches
    /// the removed type, plus the super-bomb jewel on nTileIndex itself. ActProjectileCount is set
    /// to the number fired. Each projectile carries the type its target turns into.
    /// </summary>
    public void CreateEqualJewelBomb(E_EntityObjectType eRemoveType, int nTileIndex, Vector3 vStart) {
        bool bMoveAbleTile = false;
        List<CObstacleEntity> lstObstacle = CMapInfoManager.Get.GetTileInObstacleList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock, nTileIndex);
        // On a fill-floor quest where the first checked obstacle on this tile is a fill floor,
        // every projectile is marked so it continues the fill.
        if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy) {
            if (CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor) {
                if (CMapInfoManager.Get.LastCheckObstacleEntity.Count > 0) {
                    CObstacleEntity pObstacleEntity = CMapInfoManager.Get.GetLastCheckingObstacleToHigher();
                    if (pObstacleEntity.CreateEntityObjectType == E_EntityObjectType.eFillFloor) {
                        bMoveAbleTile = true;
                    }
                }
            }
        }

        CJewelEntity pJewelEntity = CMapInfoManager.Get.GetJewelEntity(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock, nTileIndex) as CJewelEntity;
        if (pJewelEntity != null) {
			pJewelEntity.IsEqualSuperBombState = true;
        }
        E_EntityObjectType eRemoveJewelGroup = CMapInfoManager.Get.GetGroupEntityType(eRemoveType);
        List<CJewelEntity> lstResult = new List<CJewelEntity>();
        List<CEntityBase> lstEntityBase = CMapInfoManager.Get.GetJewelEntityList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        foreach (CEntityBase pEntityBase in lstEntityBase) {
            CJewelEntity pJewelResult = pEntityBase as CJewelEntity;
            if (pJewelResult == null) {
                continue;
            }

            if (pJewelResult.IsActive) {
                continue;
            }

            // A jewel of another group is still taken when it is the super bomb on nTileIndex, so
            // the super bomb itself is always among the targets.
            if (pJewelResult.GroupObjectType != eRemoveJewelGroup) {
                if (pJewelResult.EntityObjectType == E_EntityObjectType.eJewel_SB) {
                    if (pJewelResult.TileIndex != nTileIndex) {
                        continue;
                    }
                } else {
					continue;
				}
            }

            lstResult.Add(pJewelResult);
        }

        E_EntityObjectType eChangeJewel = E_EntityObjectType.eNone;
        CMapInfoManager.Get.ActProjectileCount = lstResult.Count;
        int nIndex = 0;
        foreach (CJewelEntity pTargetJewelEntity in lstResult) {
            eChangeJewel = eRemoveType;
            Vector3 vTargetPosition = pTargetJewelEntity.transform.localPosition;

            CProjectileEntity pProjectile = null;

            pProjectile = CMapInfoManager.Get.CreateProjectile(E_ProjectileKind.eEqualJewlMoveBomb, CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock, vStart);

            // A line type is rerolled per target into a random horizontal or vertical line. A
            // timer type becomes its plain jewel. Otherwise a target that is itself a line or a
            // bomb keeps its own type. Bomb results get BombCount 2.
            if (CMapInfoManager.Get.IsLine4_HorV(eRemoveType)) {
				eChangeJewel = CMapInfoManager.Get.RandomChangeLine_HV(eRemoveType);
			} else if (CMapInfoManager.Get.IsTimer(eRemoveType)) {
				eChangeJewel = CMapInfoManager.Get.ChangeTimerJewelToNormalJewel(eRemoveType);
			} else if (CMapInfoManager.Get.IsLine4_HorV(pTargetJewelEntity.EntityObjectType) || CMapInfoManager.Get.IsBomb(pTargetJewelEntity.EntityObjectType)) {
				eChangeJewel = pTargetJewelEntity.EntityObjectType;
			}
            pProjectile.ChangeType = eChangeJewel;
            if (CMapInfoManager.Get.IsBomb(eChangeJewel)) {
                pTargetJewelEntity.BombCount = 2;
            }
            pProjectile.SetEqualJewlMoveBomb(pTargetJewelEntity.AreaIndex, pTargetJewelEntity.TileIndex, vTargetPosition, eChangeJewel, nIndex);
            // The projectile aimed at the super bomb's own tile keeps a reference to that jewel.
            if (nTileIndex == pTargetJewelEntity.TileIndex) {
                pProjectile.m_pEqualBombJewel = pTargetJewelEntity;
			}

            if (bMoveAbleTile) {
                pProjectile.IsFillQuestStart = true;
            }

            ++nIndex;
        }

        m_pBombCreateInfo = null;
    }

    /// <summary>
    /// Fires four straight projectiles up, down, left and right from the tile, after settling the
    /// jewel there. The jewel is counted for quests and then removed, except that a movable stone
    /// is removed only when SetChangeStartObstacle returns true. If pObstacleEntity is anything
    /// other than a low floor or ice infection, the jewel stays and only the obstacle starts
    /// changing.
    /// </summary>
    public void CreateCrossLineProjectile(int nAreaIndex, int nTileIndex, Vector3 vStart, bool bFillQuestStart = false, CObstacleEntity pObstacleEntity = null) {
        // Turns on CMapInfoManager's line-projectile delay before any projectile exists.
        CMapInfoManager.Get.SetUseLineProjectileDelay();
        bool bMoveAbleObstacle = false;
        CJewelEntity pCrossJewelEntity = CMapInfoManager.Get.GetJewelEntity(nAreaIndex, nTileIndex) as CJewelEntity;
        if (pCrossJewelEntity != null) {
            if (pObstacleEntity != null) {
                if (pObstacleEntity.CreateEntityObjectType != E_EntityObjectType.eLowFloor && pObstacleEntity.CreateEntityObjectType != E_EntityObjectType.eInfectionIceFloor) {
                    bMoveAbleObstacle = true;
                }
            }
            if (CMapInfoManager.Get.IsLine4_HorV(pCrossJewelEntity.EntityObjectType)) {
                CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(pCrossJewelEntity.EntityObjectType), pCrossJewelEntity);
            } else {
                CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(pCrossJewelEntity.EntityObjectType), pCrossJewelEntity);
            }

            if (!bMoveAbleObstacle) {
				if (pCrossJewelEntity.EntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone) {
					if (pCrossJewelEntity.SetChangeStartObstacle()) {
						pCrossJewelEntity.PlayDestroyEffect();
						
						CMapInfoManager.Get.RemoveJewelEntity(pCrossJewelEntity.AreaIndex, pCrossJewelEntity.TileIndex);
					}
				} else {
					CMapInfoManager.Get.ResetTileOwner(nAreaIndex, nTileIndex);
					CMapInfoManager.Get.RemoveJewelEntity(nAreaIndex, nTileIndex);
					if (pObstacleEntity != null) {
						pObstacleEntity.SetChangeStartObstacle();
					}
				}
			} else {
				if (pObstacleEntity != null) {
					pObstacleEntity.SetChangeStartObstacle();
				}
			}
        } else {
            if (pObstacleEntity != null) {
                pObstacleEntity.SetChangeStartObstacle();
            }
        }
        CProjectileEntity pPrev = null;
        for (int i = 0; i < 4; i++) {
            E_Direction eDirection = E_Direction.eNone;
            switch (i) {
                case 0: eDirection = E_Direction.eUp; break;
                case 1: eDirection = E_Direction.eDown; break;
                case 2: eDirection = E_Direction.eLeft; break;
                case 3: eDirection = E_Direction.eRight; break;
            }
            CProjectileEntity pStraightBomb = CMapInfoManager.Get.CreateProjectile(E_ProjectileKind.eLineStraightBomb, nAreaIndex, vStart);

            pStraightBomb.SetDirectBomb(nAreaIndex, nTileIndex, eDirection);
            if (bFillQuestStart) {
                pStraightBomb.IsFillQuestStart = bFillQuestStart;
            }
            // Down is linked to up and right to left, so the two projectiles on each axis
            // reference each other's pair.
            if (pPrev != null) {
                if (i == 1 || i == 3) {
                    pStraightBomb.m_pOtherDirectProjectile = pPrev;
                }
            }
			pPrev = pStraightBomb;
        }
        m_pBombCreateInfo = null;
    }

	/// <summary>
	/// Turns the jewel on the tile into an active bomb with BombStartRange 2, after counting it for
	/// quests. It consumes the pending combo.
	/// </summary>
	public void CreateBombAndBombCross(int nAreaIndex, int nTileIndex, Vector3 vStart) {
		CJewelEntity pCrossJewelEntity = CMapInfoManager.Get.GetJewelEntity(nAreaIndex, nTileIndex) as CJewelEntity;
        if (pCrossJewelEntity != null) {

			CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(pCrossJewelEntity.EntityObjectType), pCrossJewelEntity);
        }
        pCrossJewelEntity.MoveState = E_EntityMoveState.eNormalBombStart;
        pCrossJewelEntity.IsActive = true;
        pCrossJewelEntity.BombStartRange = 2;
        m_pBombCreateInfo = null;
    }

	/// <summary>
	/// Starts a line-plus-bomb combo from m_pBombCreateInfo and returns at once if none is pending.
	/// It breaks the first checked obstacle under the first removed jewel and fires the vertical
	/// pair of wide line projectiles. Then it counts both jewels for quests and detonates the first
	/// removed jewel as a normal bomb of its plain group type.
	/// </summary>
	public void Create3x3LineProjectileFirstStart() {
        Debug.LogWarning("Create3x3LineProjectileFirstStart()");
        if (m_pBombCreateInfo == null) {
            return;
        }

        if (CMapInfoManager.Get.GetTileInObstacleList(m_pBombCreateInfo.m_pFirstRemoveJewel.AreaIndex, m_pBombCreateInfo.m_pFirstRemoveJewel.TileIndex).Count > 0) {
            CObstacleEntity pLastCheckObstacle = CMapInfoManager.Get.GetLastCheckingObstacleToHigher(false);
            if (pLastCheckObstacle != null) {
                pLastCheckObstacle.SetChangeStartObstacle();
            }
        }

        // Uses state 0, which keeps m_pBombCreateInfo, so the lines below can still read it.
        Create3x3LineProjectile();

        CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(m_pBombCreateInfo.m_pFirstRemoveJewel.EntityObjectType), m_pBombCreateInfo.m_pFirstRemoveJewel);
        CMapInfoManager.Get.CheckDestroyObjectForQuest(CMapInfoManager.Get.ChangeEntityObjectTypeToEntityDestroyKind(m_pBombCreateInfo.m_pMainJewel.EntityObjectType), m_pBombCreateInfo.m_pMainJewel);
        m_pBombCreateInfo.m_pFirstRemoveJewel.EntityObjectType = m_pBombCreateInfo.m_pFirstRemoveJewel.GroupObjectType;
        m_pBombCreateInfo.m_pFirstRemoveJewel.IsActive = true;
        m_pBombCreateInfo.m_pFirstRemoveJewel.MoveState = E_EntityMoveState.eNormalBombStart;
    }

    /// <summary>
    /// Marks a special animation as playing, which makes Update return before side moves and line
    /// checks, and opens the 0.2 s window.
    /// </summary>
    private void InitLineProjectileDelay() {
        CMapInfoManager.Get.m_bSpecialAnimationPlaying = true;
        m_bLineProjectileDelayStart = true;
        m_fLineProjectileDelayTick = 0.0f;
    }


    /// <summary>
    /// State 0 fires up and down with projectile indices 0 and 1; any other state fires left and
    /// right with indices 2 and 3 and then clears m_pBombCreateInfo. The vertical call therefore
    /// has to come before the horizontal one. Outside a finished quest, it also opens the
    /// line-projectile delay.
    /// </summary>
    public void Create3x3LineProjectile(int nState = 0) {
        if (!m_bSuccessQuest) {
            InitLineProjectileDelay();
        }

        E_Direction eFirstDir = E_Direction.eUp;
        E_Direction eSecondDir = E_Direction.eDown;
        if (nState != 0) {
            eFirstDir = E_Direction.eLeft;
            eSecondDir = E_Direction.eRight;
        }
        int nLine3x3BombIndex = -1;
        if (nState == 0) {
            nLine3x3BombIndex = 0;
        } else {
            nLine3x3BombIndex = 2;
        }
        if (m_pBombCreateInfo == null) {
            Debug.LogError("m_pBombCreateInfo == null");
            return;
        }
        CProjectileEntity pProjectileEntity = CMapInfoManager.Get.CreateProjectile(E_ProjectileKind.e3x3LineStraightStart, m_pBombCreateInfo.m_nAreaIndex, m_pBombCreateInfo.m_vStart, nLine3x3BombIndex);
        pProjectileEntity.SetDirectBomb(m_pBombCreateInfo.m_nAreaIndex, m_pBombCreateInfo.m_nTileIndex, eFirstDir, false);
        pProjectileEntity.IsActive = true;

        if (nState == 0) {
            nLine3x3BombIndex = 1;
        } else {
            nLine3x3BombIndex = 3;
        }
        CProjectileEntity pSecondProjectileEntity = CMapInfoManager.Get.CreateProjectile(E_ProjectileKind.e3x3LineStraightStart, m_pBombCreateInfo.m_nAreaIndex, m_pBombCreateInfo.m_vStart, nLine3x3BombIndex);
        pSecondProjectileEntity.SetDirectBomb(m_pBombCreateInfo.m_nAreaIndex, m_pBombCreateInfo.m_nTileIndex, eSecondDir, false);
        pSecondProjectileEntity.IsActive = true;

        if (nState != 0) {
            m_pBombCreateInfo = null;
        }
    }

	/// <summary>
	/// Switches the UI to its shuffle state and puts every jewel of the current area into the
	/// shuffle-start move state. AllJewelShuffle rerolls the types later, when the eShuffleReturn
	/// event reaches Update.
	/// </summary>
	public void ShuffleStart() {
        m_pMainInGameUI.SetShuffleState(true);
        List<CEntityBase> lstEntityBase = CMapInfoManager.Get.GetJewelEntityList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        foreach (CEntityBase pEntityBase in lstEntityBase) {
            CJewelEntity pJewelEntity = pEntityBase as CJewelEntity;
            if (pJewelEntity == null) {
                Debug.LogError("AllJewelShuffle()::pJewelEntity == null");
                continue;
            }
            pJewelEntity.MoveState = E_EntityMoveState.eShutffleStart;
        }
    }

    /// <summary>
    /// Puts every jewel of the current area back to scale 1.
    /// </summary>
    public void ShuffleEnd() {
        List<CEntityBase> lstEntityBase = CMapInfoManager.Get.GetJewelEntityList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        foreach (CEntityBase pEntityBase in lstEntityBase) {
            CJewelEntity pJewelEntity = pEntityBase as CJewelEntity;
            if (pJewelEntity == null) {
                Debug.LogError("AllJewelShuffle()::pJewelEntity == null");
                continue;
            }
            pJewelEntity.SetScale(1.0f);
        }
    }

    /// <summary>
    /// Rerolls only plain jewels. Movable stones, moving items, specials and jewels held by an
    /// obstacle ranked at or above blocking floor are skipped. Each rerolled jewel keeps its tile
    /// and gets a type from GetRandomJewelAndNotSuccess.
    /// </summary>
    public void AllJewelShuffle() {
        Debug.LogWarning("AllJewelShuffle()");
        List<CEntityBase> lstEntityBase = CMapInfoManager.Get.GetJewelEntityList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        foreach (CEntityBase pEntityBase in lstEntityBase) {
            CJewelEntity pJewelEntity = pEntityBase as CJewelEntity;
            if (pJewelEntity == null) {
                Debug.LogError("AllJewelShuffle()::pJewelEntity == null");
                continue;
            }

            if (pJewelEntity.EntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone || pJewelEntity.EntityObjectType == E_EntityObjectType.eMovingItem) {
				continue;
			}

            if (!CMapInfoManager.Get.IsNormalJewel(pJewelEntity.EntityObjectType)) {
                continue;
            }

            if (CMapInfoManager.Get.GetTileInObstacleList(pJewelEntity.AreaIndex, pJewelEntity.TileIndex).Count > 0) {
                if (CMapInfoManager.Get.IsLastCheckObstacleToGreatThanKind(E_EntityObjectType.eBlockingFloor, E_EqualState.eGreatThanEqual)) {
                    continue;
                }
            }

            pJewelEntity.ResetEntity(CMapInfoManager.Get.GetRandomJewelAndNotSuccess(pJewelEntity.AreaIndex, pJewelEntity.TileIndex));
        }  
    }

    /// <summary>
    /// Spawns the item effect and plays the hammer animation with the armed item kind on the tile.
    /// It then disarms the item by setting m_nItemUseState back to -1.
    /// </summary>
    public void UseItemCheck(CTileEntity pTileEntity) {
        string effectPath = "ProjectData/UI/UIEntity/Effect/UIItemEffect";
        GameObject pCreateObject = (GameObject)Resources.Load(effectPath);
        GameObject pEffect = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eEffect, pCreateObject, Vector3.zero);
        CUIItemAnimation pUiItemAnimation = pEffect.GetComponent<CUIItemAnimation>();
        pUiItemAnimation.PlayHammer(pTileEntity, m_nItemUseState, pTileEntity.AreaIndex, pTileEntity.TileIndex);
        m_nItemUseState = -1;
    }

	/// <summary>
	/// Places the bomb effect at the jewel's local position with a uniform scale; 1.5 makes it half
	/// again as large.
	/// </summary>
	public void CreateBombEffect(CJewelEntity pJewelEntity, float fSize = 1.0f) {
        string effectPath = "ProjectData/UI/UIEntity/Effect/SpineBombEffect";
        GameObject pCreateObject = (GameObject)Resources.Load(effectPath);
        GameObject pEffect = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eEffect, pCreateObject, Vector3.zero);
        pEffect.transform.localPosition = pJewelEntity.transform.localPosition;
        Vector3 vScale = new Vector3(fSize, fSize, fSize);
        pEffect.transform.localScale = vScale;
    } 

    public void CreateScaleBombEffect(Vector3 vStart) {
        string effectPath = "ProjectData/UI/UIEntity/Effect/UIScaleBombEffect";
        GameObject pCreateObject = (GameObject)Resources.Load(effectPath);
        GameObject pEffect = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eEffect, pCreateObject, Vector3.zero);
        pEffect.transform.localPosition = vStart;
        CScaleEffect pScaleEffect = pEffect.GetComponent<CScaleEffect>();
        if (pScaleEffect != null) {
        }
    }

	/// <summary>
	/// Spends one move: the UI counter goes down and m_bIsActDown is set for the end-of-turn
	/// checks. Every timer jewel in the current area ticks down by 1, so a timer at 1 reaches 0 on
	/// this move and starts its destroy animation.
	/// </summary>
	public void SetDecreaseActionCount() {
        m_pMainInGameUI.SetDecreaseActionCount(-1);
        m_bIsActDown = true;

        List<CEntityBase> lstEntityBase = CMapInfoManager.Get.GetJewelEntityList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        foreach (CEntityBase pEntityBase in lstEntityBase) {
            CJewelEntity pJewelEntity = pEntityBase as CJewelEntity;
            if (CMapInfoManager.Get.IsTimer(pJewelEntity.EntityObjectType)) {
				pJewelEntity.AddTimerCountJewel(-1); 
                if (pJewelEntity.TimerCount <= 0) {
                    pJewelEntity.PlayDestroyAnimation();
                }
            }
        }
    }

	/// <summary>
	/// Latches m_bTimerEnd when any timer jewel in the current area is at 0 or below. A later call
	/// with no expired timer still returns true until Update clears the flag.
	/// </summary>
	private bool IsTimerJewelEnd() {
        bool bTimerEnd = false;
        List<CEntityBase> lstEntityBase = CMapInfoManager.Get.GetJewelEntityList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        foreach (CEntityBase pEntityBase in lstEntityBase) {
            CJewelEntity pJewelEntity = pEntityBase as CJewelEntity;
            if (CMapInfoManager.Get.IsTimer(pJewelEntity.EntityObjectType)) {
                if (pJewelEntity.TimerCount <= 0) {
                    bTimerEnd = true;
                }
            }
        }
        if (bTimerEnd) {
            if (!m_bTimerEnd) {
                m_bTimerEnd = true;
            }
        }
		return m_bTimerEnd;
    }

    /// <summary>
    /// False when the first checked obstacle on the tile ranks at or above blocking floor. A tile
    /// without obstacles is always movable.
    /// </summary>
    private bool IsMoveAbleObstacle(int nAreaBlock, int nCheckTileIndex) {
        bool bResult = true;
        if (CMapInfoManager.Get.GetTileInObstacleList(nAreaBlock, nCheckTileIndex).Count > 0) {
            if (CMapInfoManager.Get.IsLastCheckObstacleToGreatThanKind(E_EntityObjectType.eBlockingFloor, E_EqualState.eGreatThanEqual)) {
                bResult = false;
            }
        }
        return bResult;
    }

    public bool IsSuccessQuest() {
        if (m_bSuccessQuest) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs only once per stage. It freezes play, then with bSuccessStart sets state 1 so Update
    /// plays the success effect once the board settles. With false, the state is left for
    /// SuccessQuestEndAnimationStart to set.
    /// </summary>
    public void SuccessQuest(bool bSuccessStart = true) {
        if (m_bSuccessQuest) {
            return;
        }
        m_bSuccessQuest = true;
        Debug.LogWarning("SuccessQuest() bSuccessStart = " + bSuccessStart);
        CMapInfoManager.Get.IsGamePlayAct = false;
        // Called with nStart 0: when no event is pending it returns at its first check and changes
        // nothing; otherwise a settled board ends the turn at once.
        IsActableEntity();
        if (bSuccessStart) {
            m_nSuccessState = 1;
        }
    }

    public void SuccessQuestEndAnimationStart() {
        m_nSuccessState = 1;
    }

    /// <summary>
    /// Spawns a jewel at each creator of the current area whose tile is empty. The jewel moves from
    /// the creator position to the tile at speed 800. Tiles under an obstacle of layer 10 or
    /// higher, or where IsJewelCreateAble refuses, are skipped. A creator without a fixed type
    /// draws one from the stage's random manager.
    /// </summary>
    private void Update_JewelCreator() {
        if (CMapInfoManager.Get.CurrentStageData.m_pRandomCreateMng.m_lstRandomJewel.Count <= 0) {
            return;
        }

        List<CJewelCreator> lstJewelCreator = CMapInfoManager.Get.CurrentStageData.JewelCreatorList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        if (lstJewelCreator == null) {
            return;
        }
        foreach (CJewelCreator pJewelCreator in lstJewelCreator) {
            CTileEntity pTileEntity = CMapInfoManager.Get.GetEntity(E_EntityKind.eTile, pJewelCreator.BlockAreaIndex, pJewelCreator.TileIndex) as CTileEntity;
            if (pTileEntity == null || pTileEntity.OwnerJewelEntity != null) {
                continue;
            }

            if (CMapInfoManager.Get.GetTileInObstacleList(pJewelCreator.BlockAreaIndex, pJewelCreator.TileIndex).Count > 0) {
                if (CMapInfoManager.Get.IsLastCheckObstacleToEqualLayer(10, E_EqualState.eGreatThanEqual)) {
                    continue;
                }
                if (!CMapInfoManager.Get.IsJewelCreateAble(null)) {
                    continue;
                }
            }

            GameObject pParent = CUIManager.Get.CreateSubUI("UISpecialEntitySlot");
            GameObject pCreateObject = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eJewel, pParent, pJewelCreator.CreatorWorldPos);
            CJewelEntity pJewelEntity = pCreateObject.AddComponent<CJewelEntity>();
            E_EntityObjectType eEntityType = pJewelCreator.CreateEntityObjectType;
            if(pJewelCreator.CreateEntityObjectType == E_EntityObjectType.eNone) {
				eEntityType = CMapInfoManager.Get.CurrentStageData.m_pRandomCreateMng.GetRandomJewel();
                // An eNone draw is logged but still used to build the jewel.
                if (eEntityType == E_EntityObjectType.eNone) {
                    Debug.LogError("eEntityType == " + eEntityType);
                }
			}
            pJewelEntity.InitJewelEntity(eEntityType, pJewelCreator.BlockAreaIndex, pJewelCreator.TileIndex, 0);
            pCreateObject.name = "Jewel_" + pJewelCreator.BlockAreaIndex.ToString();
            CMapInfoManager.Get.AddJewelEntity(pJewelCreator.BlockAreaIndex, pJewelEntity);
            pJewelEntity.TargetPositionMove(E_EntityMoveState.eStart, pTileEntity.transform.localPosition);
            pJewelEntity.MoveSpeed = 800.0f;
            pJewelEntity.PlayCreating();
            // Ownership is set at once, not when the jewel arrives, so the next pass does not
            // spawn a second jewel on this tile.
            pTileEntity.OwnerJewelEntity = pJewelEntity;
        }
    }


	/// <summary>
	/// Walks up the chain of parent tiles. True means a side move into the checked tile may go
	/// ahead, and false means a jewel above can still fall into it. A null parent, a blocking
	/// obstacle or an inactive tile ends the chain with true. An occupied parent in another area
	/// also gives true when that area's creator is alive.
	/// </summary>
	private bool IsMoveAbleParentTileCheck(CTileEntity pParentTileEntity) {
        bool bResult = true;

        if (pParentTileEntity == null) {
            return true;
        }

        if (CMapInfoManager.Get.GetTileInObstacleList(pParentTileEntity.AreaIndex, pParentTileEntity.TileIndex).Count > 0) {
            if (CMapInfoManager.Get.IsLastCheckObstacleToGreatThanKind(E_EntityObjectType.eBlockingFloor, E_EqualState.eGreatThanEqual)) {
                return true;
            }
        }
        if (!pParentTileEntity.IsActive) {
            return true;
        }

        if (pParentTileEntity.OwnerJewelEntity == null) {
            // An empty parent passes the question further up. With parent A empty and A's parent
            // holding a jewel in the current area, the result is false.
            bResult = IsMoveAbleParentTileCheck(pParentTileEntity.ParentTileEntity);
        } else {
            bResult = false;
            if (pParentTileEntity.AreaIndex != CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock) {
                if (CMapInfoManager.Get.CurrentStageData.IsAliveNowAreaCreator(pParentTileEntity.AreaIndex)) {
                    bResult = true;
                }
			}
        }
        return bResult;
    }

    private bool IsMoveAbleObParentLine(CTileEntity pParentTileEntity) {
        return IsMoveAbleParentTileCheck(pParentTileEntity);
    }

    /// <summary>
    /// Returns the neighbour at nCheckLevel when a jewel may slide into it. The neighbour must be
    /// empty and not refilled from above. It must not be covered by an obstacle of layer 10 or
    /// more, and it must be active. The tile beyond it (level 0) must not be an active tile holding
    /// an active jewel.
    /// </summary>
    private CTileEntity IsMoveAbleNextDirectTileofCheckSide(CTileEntity pNowTileEntity, int nCheckLevel) {
        CTileEntity pMoveAbleTileEntity = null;
        CTileEntity pNextTileEntity = pNowTileEntity.GetNextDirectTileEntity(nCheckLevel);
        bool bEmptyStateResult = false;
        if (pNextTileEntity != null) {
            if (pNextTileEntity.OwnerJewelEntity != null) {
                return null;
            }
            if (IsMoveAbleObParentLine(pNextTileEntity.ParentTileEntity)) {
                bEmptyStateResult = true;
            }

        }
        if (!bEmptyStateResult) {
            return null;
        }

        if (pNextTileEntity != null && CMapInfoManager.Get.GetTileInObstacleList(pNextTileEntity.AreaIndex, pNextTileEntity.TileIndex).Count > 0) {
            if (CMapInfoManager.Get.IsLastCheckObstacleToEqualLayer(10, E_EqualState.eGreatThanEqual)) {
                return null;
            }
        }
        if (pNextTileEntity != null && pNextTileEntity.IsActive && pNextTileEntity.OwnerJewelEntity == null) {
            CTileEntity pAfterNextTileEntity = pNextTileEntity.GetNextDirectTileEntity(0);
            if (pAfterNextTileEntity != null && pAfterNextTileEntity.IsActive) {
                if (pAfterNextTileEntity.OwnerJewelEntity != null && !pAfterNextTileEntity.OwnerJewelEntity.IsActive) {
                    pMoveAbleTileEntity = pNextTileEntity;
                } else if (pAfterNextTileEntity.OwnerJewelEntity == null)  {
                    pMoveAbleTileEntity = pNextTileEntity;
                }
            }

            if (pAfterNextTileEntity != null && !pAfterNextTileEntity.IsActive) {
                pMoveAbleTileEntity = pNextTileEntity;
            } else if (pAfterNextTileEntity == null) {
                pMoveAbleTileEntity = pNextTileEntity;
            }
        }
        return pMoveAbleTileEntity;
    }

    /// <summary>
    /// True if any obstacle in the current area has the given type.
    /// </summary>
    private bool IsAreaAliveObstacle(E_EntityObjectType eType) {
        bool bResult = false;
        List<CObstacleEntity> lstObstacleEntity = CMapInfoManager.Get.GetAreaObstacleEntityList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        foreach (CObstacleEntity pObstacleEntity in lstObstacleEntity) {
            if (pObstacleEntity.CreateEntityObjectType == eType) {
                bResult = true;
                break;
            }
        }
        return bResult;
    }

    /// <summary>
    /// True if any jewel entity in the current area has the given type.
    /// </summary>
    private bool IsAreaAliveMovingItem(E_EntityObjectType eType) {
        bool bResult = false;
        List<CEntityBase> lstEntity = CMapInfoManager.Get.GetJewelEntityList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        foreach (CEntityBase pEntityBase in lstEntity) {
            if (((CJewelEntity)pEntityBase).EntityObjectType == eType) {
                bResult = true;
                break;
            }
        }
        return bResult;
    }

    /// <summary>
    /// True only when every active tile of the current area has a fill floor as its first checked
    /// obstacle. An area with no active tiles gives false.
    /// </summary>
    private bool IsAreaAllFillObstacle() {
        bool bResult = false;
        List<CTileEntity> lstTileEntity = CMapInfoManager.Get.GetTileEntityAreaList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        foreach (CTileEntity pTileEntity in lstTileEntity) {
            if (!pTileEntity.IsActive) {
                continue;

            }

            if (CMapInfoManager.Get.GetTileInObstacleList(pTileEntity.AreaIndex, pTileEntity.TileIndex).Count <= 0) {
                bResult = false;
                break;
            }

            if (!CMapInfoManager.Get.IsLastCheckObstacleToGreatThanKind(E_EntityObjectType.eFillFloor, E_EqualState.eEqual)) {
                bResult = false;
                break;
			}

            bResult = true;
        }

        return bResult;
    }

	/// <summary>
	/// Decides whether the current area's goal is done and play moves on. Single-area stages and
	/// the last area never advance: with 3 areas and area 2 playing, 2 &gt;= 2 gives false.
	/// Obstacle quests advance when no target obstacle is left, or for fill quests when every
	/// active tile is filled. Move quests advance when no moving item of the target type is left.
	/// </summary>
	private bool IsNextAreaMove() {
		bool resultValue = false;

        if (CMapInfoManager.Get.CurrentStageData.m_nMaxPlayBlockCount <= 1) {
			return false;
		}
		if (CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock >= CMapInfoManager.Get.CurrentStageData.m_nMaxPlayBlockCount - 1) {
			return false;
		}

		if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy) {
			switch (CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType) 
			{
				case E_EntityObjectType.eInfectionIceFloor:
				case E_EntityObjectType.eInfectionBlockingFloor:
				case E_EntityObjectType.eLowFloor:
				case E_EntityObjectType.eBlockingFloor:
				case E_EntityObjectType.eStarItem:
					if (!IsAreaAliveObstacle(CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType)) {
						resultValue = true;
					}
					break;
				case E_EntityObjectType.eFillFloor:
					if (IsAreaAllFillObstacle()) {
						resultValue = true;
					}
					break;
			}
		} else if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleMove) {
			if (!IsAreaAliveMovingItem(CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType)) {
				resultValue = true;
			}
		}

        return resultValue;
    }


    /// <summary>
    /// In the current area, it tries side level 1 and then level 2 through the full check. In other
    /// areas it uses a lighter check in random order. With a roll below 50 it tries level 1 and
    /// falls back to level 2 only when level 1 is blocked by a layer 10+ obstacle. Otherwise it
    /// tries level 2 and falls back to level 1 only when level 2 is missing, inactive or occupied.
    /// </summary>
    private CTileEntity GetMoveAbleNextDirectTileofCheckSideTile(CTileEntity pNowTileEntity) {
        CTileEntity pMoveAbleTileEntity = null;

        if (pNowTileEntity.AreaIndex == CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock) {
            pMoveAbleTileEntity = IsMoveAbleNextDirectTileofCheckSide(pNowTileEntity, 1);
            if (pMoveAbleTileEntity == null) {
                pMoveAbleTileEntity = IsMoveAbleNextDirectTileofCheckSide(pNowTileEntity, 2);
            }
        } else {
            bool bSuccess = true;
            CTileEntity pTargetTileEntity = null;
            int nValue = Random.Range(0, 100);
            if (nValue < 50) {
                pTargetTileEntity = pNowTileEntity.GetNextDirectTileEntity(1);
                if (pTargetTileEntity != null && pTargetTileEntity.IsActive && pTargetTileEntity.OwnerJewelEntity == null) {
                    // A target in a different area ends the search with null, with no fallback.
                    if (pNowTileEntity.AreaIndex != pTargetTileEntity.AreaIndex) {
                        return null;
                    }
                    if (pTargetTileEntity != null && CMapInfoManager.Get.GetTileInObstacleList(pTargetTileEntity.AreaIndex, pTargetTileEntity.TileIndex).Count > 0) {
                        if (CMapInfoManager.Get.IsLastCheckObstacleToEqualLayer(10, E_EqualState.eGreatThanEqual)) {
                            bSuccess = false;
                        }
                    }
                    if (bSuccess) {
                        pMoveAbleTileEntity = pTargetTileEntity;
                    }
                }

                if (!bSuccess) {
                    pTargetTileEntity = pNowTileEntity.GetNextDirectTileEntity(2);
                    if (pTargetTileEntity != null && pTargetTileEntity.IsActive && pTargetTileEntity.OwnerJewelEntity == null) {
                        if (pNowTileEntity.AreaIndex != pTargetTileEntity.AreaIndex) {
                            return null;
                        }
                        if (pTargetTileEntity != null && CMapInfoManager.Get.GetTileInObstacleList(pTargetTileEntity.AreaIndex, pTargetTileEntity.TileIndex).Count > 0) {
                            if (CMapInfoManager.Get.IsLastCheckObstacleToEqualLayer(10, E_EqualState.eGreatThanEqual)) {
                                bSuccess = false;
                            }
                        }
                        if (bSuccess) {
                            pMoveAbleTileEntity = pTargetTileEntity;
                        }
                    }
                }
            } else {
                pTargetTileEntity = pNowTileEntity.GetNextDirectTileEntity(2);
                if (pTargetTileEntity != null && pTargetTileEntity.IsActive && pTargetTileEntity.OwnerJewelEntity == null) {
                    if (pNowTileEntity.AreaIndex != pTargetTileEntity.AreaIndex) {
                        return null;
                    }
                    if (pTargetTileEntity != null && CMapInfoManager.Get.GetTileInObstacleList(pTargetTileEntity.AreaIndex, pTargetTileEntity.TileIndex).Count > 0) {
                        if (CMapInfoManager.Get.IsLastCheckObstacleToEqualLayer(10, E_EqualState.eGreatThanEqual)) {
                            bSuccess = false;
                        }
                    }
                    if (bSuccess) {
                        pMoveAbleTileEntity = pTargetTileEntity;
                    }
                } else {
                    pTargetTileEntity = pNowTileEntity.GetNextDirectTileEntity(1);
                    if (pTargetTileEntity != null && pTargetTileEntity.IsActive && pTargetTileEntity.OwnerJewelEntity == null) {
                        if (pNowTileEntity.AreaIndex != pTargetTileEntity.AreaIndex) {
                            return null;
                        }
                        if (pTargetTileEntity != null && CMapInfoManager.Get.GetTileInObstacleList(pTargetTileEntity.AreaIndex, pTargetTileEntity.TileIndex).Count > 0) {
                            if (CMapInfoManager.Get.IsLastCheckObstacleToEqualLayer(10, E_EqualState.eGreatThanEqual)) {
                                bSuccess = false;
                            }
                        }
                        if (bSuccess) {
                            pMoveAbleTileEntity = pTargetTileEntity;
                        }
                    }
                }
            }
        }
        return pMoveAbleTileEntity;
    }

    /// <summary>
    /// Gives every idle jewel a chance to slide into a side tile. It skips jewels in another area
    /// whose following area (AreaIndex + 1) still has a live creator, jewels under a spider web or
    /// high tent, and tiles that carry TileAreaInfo.
    /// </summary>
    private void Update_SideMoveCheck() {
        List<CEntityBase> lstEntityBase = CMapInfoManager.Get.GetJewelEntityAllList();

        m_nJewelCount = lstEntityBase.Count;
        foreach (CEntityBase pEntityBase in lstEntityBase) {
            CJewelEntity pJewelEntity = pEntityBase as CJewelEntity;
            if (pJewelEntity == null) {
                Debug.LogError("m_nJewelCount = " + m_nJewelCount);
                Debug.LogError("pEntityBase = " + pEntityBase);
                continue;
            }

            if (pJewelEntity.AreaIndex != CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock) {
                if (CMapInfoManager.Get.CurrentStageData.IsAliveNowAreaCreator(pJewelEntity.AreaIndex+1)) {
                    continue;
				}
			}

            if (CMapInfoManager.Get.GetTileInObstacleList(pEntityBase.AreaIndex, pEntityBase.TileIndex).Count > 0) {
				if (CMapInfoManager.Get.IsEqualObstacleType(E_EntityObjectType.eSpiderWeb, E_EqualState.eEqual)
					|| CMapInfoManager.Get.IsEqualObstacleType(E_EntityObjectType.eHigthTent, E_EqualState.eEqual)
				) {
                    continue;
                }
            }
            if (!pJewelEntity.IsActive) {
                CTileEntity pMoveAbleNextDirectTile = null;
                CTileEntity pNowTileEntity = CMapInfoManager.Get.GetTileEntity(pJewelEntity.AreaIndex, pJewelEntity.TileIndex);

                if (pNowTileEntity.TileAreaInfo != null) {
					continue;
				}

                pMoveAbleNextDirectTile = GetMoveAbleNextDirectTileofCheckSideTile(pNowTileEntity);
                if (pMoveAbleNextDirectTile != null) {
                    pJewelEntity.SetSideTileMove(pNowTileEntity, pMoveAbleNextDirectTile);
                }
            }
        }
    }

    /// <summary>
    /// Classifies the swapped pair, and the first match wins: 1 or 2 is a super bomb with a
    /// plain-group jewel, 3 is two super bombs, 4 is two line jewels, 5 or 6 is a line with a bomb,
    /// and 7 is two bombs. Matches are recorded in m_pBombCreateInfo along with a special-remove
    /// state. Other pairs leave m_pBombCreateInfo as it was.
    /// </summary>
    private void Update_SpecialChangeJewel() {
        E_EntityObjectType eRemoveBombJewel = E_EntityObjectType.eNone;
        Vector3 vStart = Vector3.zero;
        int nAreaIndex = -1;
        int nTileIndex = -1;

        int nSpecialBombState = 0;
        // For the super-bomb cases, the removed type and the start position come from the plain
        // jewel, not from the super bomb.
        if (m_GameKeyState.m_pStartJewel.EntityObjectType == E_EntityObjectType.eJewel_SB && CMapInfoManager.Get.IsNormalJewelGroup(m_GameKeyState.m_pNextJewel.EntityObjectType)) {
            nSpecialBombState = 1;
            nTileIndex = m_GameKeyState.m_pNextJewel.TileIndex;
            eRemoveBombJewel = m_GameKeyState.m_pNextJewel.EntityObjectType;
            vStart = m_GameKeyState.m_pNextJewel.transform.localPosition;
        } else if (m_GameKeyState.m_pNextJewel.EntityObjectType == E_EntityObjectType.eJewel_SB && CMapInfoManager.Get.IsNormalJewelGroup(m_GameKeyState.m_pStartJewel.EntityObjectType)) {
            nSpecialBombState = 2;
            nTileIndex = m_GameKeyState.m_pStartJewel.TileIndex;
            eRemoveBombJewel = m_GameKeyState.m_pStartJewel.EntityObjectType;
            vStart = m_GameKeyState.m_pStartJewel.transform.localPosition;
        } else if (m_GameKeyState.m_pStartJewel.EntityObjectType == E_EntityObjectType.eJewel_SB && m_GameKeyState.m_pNextJewel.EntityObjectType == E_EntityObjectType.eJewel_SB) {
            nSpecialBombState = 3;
            // Two super bombs pick a random type present in the area. nTileIndex stays -1, so no
            // target gets the own-tile exception in CreateEqualJewelBomb.
            eRemoveBombJewel = CMapInfoManager.Get.GetAreaRandomJewelType(m_GameKeyState.m_pStartJewel.AreaIndex, null, E_EntityObjectType.eJewel_SB);
            vStart = m_GameKeyState.m_pNextJewel.transform.localPosition;
        } else if (CMapInfoManager.Get.IsLine4_HorV(m_GameKeyState.m_pStartJewel.EntityObjectType) && CMapInfoManager.Get.IsLine4_HorV(m_GameKeyState.m_pNextJewel.EntityObjectType)) {
            nSpecialBombState = 4;
            eRemoveBombJewel = m_GameKeyState.m_pStartJewel.EntityObjectType;
            vStart = m_GameKeyState.m_pNextJewel.transform.localPosition;
        } else if (CMapInfoManager.Get.IsLine4_HorV(m_GameKeyState.m_pStartJewel.EntityObjectType) && CMapInfoManager.Get.IsBomb(m_GameKeyState.m_pNextJewel.EntityObjectType)) {
            nSpecialBombState = 5;
            eRemoveBombJewel = m_GameKeyState.m_pStartJewel.EntityObjectType;
            vStart = m_GameKeyState.m_pNextJewel.transform.localPosition;
            nAreaIndex = CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock;
            nTileIndex = m_GameKeyState.m_pNextJewel.TileIndex;
        } else if (CMapInfoManager.Get.IsLine4_HorV(m_GameKeyState.m_pNextJewel.EntityObjectType) && CMapInfoManager.Get.IsBomb(m_GameKeyState.m_pStartJewel.EntityObjectType)) {
            nSpecialBombState = 6;
            eRemoveBombJewel = m_GameKeyState.m_pNextJewel.EntityObjectType;
            vStart = m_GameKeyState.m_pStartJewel.transform.localPosition;
            nAreaIndex = CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock;
            nTileIndex = m_GameKeyState.m_pStartJewel.TileIndex;
        } else if (CMapInfoManager.Get.IsBomb(m_GameKeyState.m_pNextJewel.EntityObjectType) && CMapInfoManager.Get.IsBomb(m_GameKeyState.m_pStartJewel.EntityObjectType)) {
            nSpecialBombState = 7;
            eRemoveBombJewel = m_GameKeyState.m_pStartJewel.EntityObjectType;
            vStart = m_GameKeyState.m_pNextJewel.transform.localPosition;
        }

        if (nSpecialBombState > 0) {
            Debug.LogWarning("E_EntityObjectType.eJewel_SB : nSpecialBombState = " + nSpecialBombState);
            Debug.LogWarning("eRemoveBombJewel = " + eRemoveBombJewel);
        }

        switch (nSpecialBombState) {
            case 1:
            case 2:
            case 3:
                m_pBombCreateInfo = null;
                m_pBombCreateInfo = new CBombCreateInfo();
                CMapInfoManager.Get.m_eSpecialRemoveState = E_SpecialRemoveState.eEqualJewelRemove;
                m_pBombCreateInfo.m_nAreaIndex = CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock;
                m_pBombCreateInfo.m_nTileIndex = nTileIndex;
                m_pBombCreateInfo.m_vStart = vStart;
                m_pBombCreateInfo.m_eRemoveBombJewel = eRemoveBombJewel;
                // Only the super-bomb cases store the case number in m_nState.
                m_pBombCreateInfo.m_nState = nSpecialBombState;
                break;
            case 4:
                m_pBombCreateInfo = null;
                m_pBombCreateInfo = new CBombCreateInfo();
                CMapInfoManager.Get.m_eSpecialRemoveState = E_SpecialRemoveState.eCrossRemove;
                m_pBombCreateInfo.m_nAreaIndex = m_GameKeyState.m_pNextJewel.AreaIndex;
                m_pBombCreateInfo.m_nTileIndex = m_GameKeyState.m_pNextJewel.TileIndex;
				m_pBombCreateInfo.m_nEndTargetIndex = m_GameKeyState.m_pStartJewel.TileIndex;
                m_pBombCreateInfo.m_vStart = vStart;
                m_pBombCreateInfo.m_eRemoveBombJewel = eRemoveBombJewel;
                // Cross and double-bomb combos clear the obstacles on the next jewel's tile and
                // turn that jewel back to its plain group type before the combo plays.
                CMapInfoManager.Get.RemoveObstacleEntity(m_GameKeyState.m_pNextJewel.AreaIndex, m_GameKeyState.m_pNextJewel.TileIndex, false);
                m_GameKeyState.m_pNextJewel.EntityObjectType = CMapInfoManager.Get.GetGroupEntityType(m_GameKeyState.m_pNextJewel.EntityObjectType);
                break;
            case 5:
            case 6:
                m_pBombCreateInfo = null;
                m_pBombCreateInfo = new CBombCreateInfo();
                CMapInfoManager.Get.m_eSpecialRemoveState = E_SpecialRemoveState.eLineBombRemove;
                m_pBombCreateInfo.m_nAreaIndex = nAreaIndex;
                m_pBombCreateInfo.m_nTileIndex = nTileIndex;
                m_pBombCreateInfo.m_vStart = vStart;
                m_pBombCreateInfo.m_eRemoveBombJewel = eRemoveBombJewel;
                // Case 5 treats the bomb (the next jewel) as the first removed jewel and the line
                // as the main one; case 6 swaps these roles.
                if (nSpecialBombState == 5) {
                    m_pBombCreateInfo.m_pFirstRemoveJewel = m_GameKeyState.m_pNextJewel;
                    m_pBombCreateInfo.m_pMainJewel = m_GameKeyState.m_pStartJewel;
                } else {
                    m_pBombCreateInfo.m_pFirstRemoveJewel = m_GameKeyState.m_pStartJewel;
                    m_pBombCreateInfo.m_pMainJewel = m_GameKeyState.m_pNextJewel;
                }
                break;
            case 7:
                m_pBombCreateInfo = null;
                m_pBombCreateInfo = new CBombCreateInfo();
                CMapInfoManager.Get.m_eSpecialRemoveState = E_SpecialRemoveState.eBombAndBombRemove;
                m_pBombCreateInfo.m_nAreaIndex = m_GameKeyState.m_pNextJewel.AreaIndex;
                m_pBombCreateInfo.m_nTileIndex = m_GameKeyState.m_pNextJewel.TileIndex;
                m_pBombCreateInfo.m_vStart = vStart;
                m_pBombCreateInfo.m_eRemoveBombJewel = eRemoveBombJewel;
                CMapInfoManager.Get.RemoveObstacleEntity(m_GameKeyState.m_pNextJewel.AreaIndex, m_GameKeyState.m_pNextJewel.TileIndex, false);
                m_GameKeyState.m_pNextJewel.EntityObjectType = CMapInfoManager.Get.GetGroupEntityType(m_GameKeyState.m_pNextJewel.EntityObjectType);
                break;
        }
    }

    /// <summary>
    /// Ignores input while play is frozen, the fail popup is visible, a reward item waits outside
    /// tutorial progress, or the ad popup is open. With an item armed, a tap goes to the item.
    /// Otherwise a press picks the start jewel, and holding over a movable neighbour starts the
    /// swap.
    /// </summary>
    private void Update_Input() {
        if (!CMapInfoManager.Get.IsGamePlayAct) {
            return;
        }

        CUIMissionFailPopup pMissionFailPopup = CUIManager.Get.GetUIUnit("UIMissionFailPopup") as CUIMissionFailPopup;
        if (pMissionFailPopup != null && pMissionFailPopup.Visible) {
            return;
        }

        if (CGameDataManager.Get.InGameRewardItem && !CTutorialManager.Get.TutorialProgressState) {
            return;
        }

        if (m_pMainInGameUI != null && m_pMainInGameUI.AdsPopupOpen) {
			return;
        } 

        // Item mode consumes the frame's input whether or not the tap lands, so no swap can start
        // while an item is armed.
        if (m_nItemUseState >= 0) {
            if (Input.GetMouseButtonDown(0)) {
                if (IsPicking()) {
                    int TestTileIndex = GetTileIndex();
                    CTileEntity pTileEntity = CMapInfoManager.Get.GetTileEntity(m_pStageData.m_nNowPlayBlock, TestTileIndex);
                    if (pTileEntity == null || pTileEntity.IsActive == false) {
                        Debug.LogError("pTileEntity == null || pTileEntity.IsActive == false)");
                        return;
                    }
                    CJewelEntity pEntity = CMapInfoManager.Get.GetJewelEntity(m_pStageData.m_nNowPlayBlock, TestTileIndex) as CJewelEntity;
                    bool bAbleState = false; 
                    if (CMapInfoManager.Get.IsTileInJewel(m_pStageData.m_nNowPlayBlock, TestTileIndex)) {
                        bAbleState = true;
                    } else {
                        // Item kinds 0 and 1 may target an empty active tile. Kinds 2 and above
                        // need a jewel, and a tap on an empty tile stops all consumable items
                        // instead.
                        if (m_nItemUseState < 2) {
                            bAbleState = true;
                        } else {
                            m_pMainInGameUI.AllStopConsumeItem();
                        }
                    }
                    if (bAbleState) {
                        CMapInfoManager.Get.m_bSpecialAnimationPlaying = true;
                        UseItemCheck(pTileEntity);
                    }
                }
            }
            return;
        }
        if (Input.GetMouseButtonDown(0)) {
            if (IsPicking()) {
                int nTileIndex = GetTileIndex();
                // During a tutorial, only a move step accepts a press, and only on its MoveIndex
                // tile.
                if ( CTutorialManager.Get.TutorialProgressState ) {
                    if ( CTutorialManager.Get.NowTutorialGroupData.TutorialType == E_TutorialType.eMove
                        && CTutorialManager.Get.NowTutorialGroupData.MoveIndex != nTileIndex ) {
                        return;
                    } else if ( CTutorialManager.Get.NowTutorialGroupData.TutorialType != E_TutorialType.eMove ) {
                        return;
                    }
                }

                if (CMapInfoManager.Get.IsTileInJewel(m_pStageData.m_nNowPlayBlock, nTileIndex) && IsMoveAbleObstacle(m_pStageData.m_nNowPlayBlock, nTileIndex)) {
                    // The start jewel is read from LastCheckingEntity after the checks on this
                    // tile, so those checks must stay in this order.
                    m_GameKeyState.m_pStartJewel = CMapInfoManager.Get.LastCheckingEntity as CJewelEntity;
                }
            }
        }

        if (Input.GetMouseButton(0)) {
            if (m_GameKeyState.IsNextCheckAble)
            {
                if (IsPicking())
                {
                    int nTestTileIndex = GetTileIndex();
                    if (nTestTileIndex != m_GameKeyState.m_pStartJewel.TileIndex)
                    {
                        // Only an orthogonal neighbour can become the partner; diagonals and
                        // longer drags are ignored until the pointer reaches one.
                        if (IsEqualLineAndOneTimeLength(m_GameKeyState.m_pStartJewel.TileIndex, nTestTileIndex))
                        {
                            if (CMapInfoManager.Get.IsTileInJewel(m_pStageData.m_nNowPlayBlock, nTestTileIndex) && IsMoveAbleObstacle(m_pStageData.m_nNowPlayBlock, nTestTileIndex))
                            {
                                CSoundManager.Get.PlaySound(Vector3.zero, "Changing");
                                m_GameKeyState.m_pNextJewel = CMapInfoManager.Get.LastCheckingEntity as CJewelEntity;
                                // Play is frozen and the event set before the jewels move, so
                                // Update_Input ignores further input and IsActableEntity reports
                                // busy until the swap resolves.
                                CMapInfoManager.Get.IsGamePlayAct = false;
                                CMapInfoManager.Get.GamePlayEvent = E_GamePlayEvent.eJewelChangeStart;
                                m_GameKeyState.m_pStartJewel.TargetChange(m_GameKeyState.m_pNextJewel.TileIndex);
                                m_GameKeyState.m_pNextJewel.TargetChange(m_GameKeyState.m_pStartJewel.TileIndex);

                                CMapInfoManager.Get.AddActEntity(m_GameKeyState.m_pStartJewel);
                                CMapInfoManager.Get.AddActEntity(m_GameKeyState.m_pNextJewel);

                                // The start jewel is marked as the touched one and its partner is
                                // not.
                                m_GameKeyState.m_pStartJewel.IsTouchMain = true;
                                m_GameKeyState.m_pNextJewel.IsTouchMain = false;

                                // Must run before Reset, because it reads both jewels from
                                // m_GameKeyState.
                                Update_SpecialChangeJewel();
                                m_GameKeyState.Reset();

                                if (CTutorialManager.Get.TutorialProgressState) {
                                    CTutorialManager.Get.SetNextTutorialProgress();
                                }
                            }
                        }
                    }
                }
            }
        }

        if (!Input.GetMouseButton(0)) {
            m_GameKeyState.Reset();
        }
    }

    /// <summary>
    /// Asks whether moving this jewel one tile in eDir would complete a line of three. It scans
    /// along the move axis on the far side of the neighbour, then across the move axis centred on
    /// the neighbour, and the hits fill lstResult. With TileLength 8, moving tile 20 left scans
    /// 17..19 with 19 standing in for the moved jewel.
    /// </summary>
    private bool IsNextMoveToLineStraightSuccess(CJewelEntity pCenterEntity, E_Direction eDir, List<CJewelEntity> lstResult) {
        if (pCenterEntity.EntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone || pCenterEntity.EntityObjectType == E_EntityObjectType.eMovingItem) {
			return false;
		}

        int nNextArea = pCenterEntity.AreaIndex;
        int nNextTile = pCenterEntity.TileIndex;

        switch (eDir) {
            case (E_Direction.eLeft): nNextTile--; break;
            case (E_Direction.eRight): nNextTile++; break;
            case (E_Direction.eUp): nNextTile -= CMapInfoManager.Get.TileLength; break;
            case (E_Direction.eDown): nNextTile += CMapInfoManager.Get.TileLength; break;
        }

        int nOutTileIndex = 0;
        // The direction enum is passed to IsInAreaTile as an int. A move off the area fails, and
        // so does a left or right move that lands on another row.
        if (!CMapInfoManager.Get.IsInAreaTile(pCenterEntity.TileIndex, out nOutTileIndex, (int)eDir)) {
            return false;
        }

        if (eDir == E_Direction.eLeft || eDir == E_Direction.eRight) {
            int nNowTileY = pCenterEntity.TileIndex / CMapInfoManager.Get.TileLength;
            int nTargetTileY = nOutTileIndex / CMapInfoManager.Get.TileLength;
            if (nNowTileY != nTargetTileY) {
                return false;
            }
        }

        // Both the jewel's own tile and the destination must be free of blocking obstacles.
        if (!IsMoveAbleObstacle(pCenterEntity.AreaIndex, pCenterEntity.TileIndex)) {
            return false;
        }

        if (!IsMoveAbleObstacle(nNextArea, nNextTile)) {
            return false;
        }

        int nFirstLength = 2;
        int nSecondLength = 2;
        int nCheckLength = 5;
        bool bResult = false;

        switch (eDir) {
            case E_Direction.eLeft: {
                nFirstLength = 2;
                nSecondLength = 0;
                nCheckLength = 3;
                if (!bResult) {
                    lstResult.Clear();
                    bResult = IsSuccessHLine(pCenterEntity, nNextArea, nNextTile, nFirstLength, nSecondLength, nCheckLength, lstResult);
                }
                if (!bResult) {
                    lstResult.Clear();
                    nFirstLength = 2;
                    nSecondLength = 2;
                    nCheckLength = 3;
                    bResult = IsSuccessVLine(pCenterEntity, nNextArea, nNextTile, nFirstLength, nSecondLength, nCheckLength, lstResult);
                }
                break;
            }
            case E_Direction.eRight: {
                nFirstLength = 0;
                nSecondLength = 2;
                nCheckLength = 3;
                if (!bResult) {
                    lstResult.Clear();
                    bResult = IsSuccessHLine(pCenterEntity, nNextArea, nNextTile, nFirstLength, nSecondLength, nCheckLength, lstResult);
                }
                if (!bResult) {
                    lstResult.Clear();
                    nFirstLength = 2;
                    nSecondLength = 2;
                    nCheckLength = 3;
                    bResult = IsSuccessVLine(pCenterEntity, nNextArea, nNextTile, nFirstLength, nSecondLength, nCheckLength, lstResult);
                }
                break;
            }
            case E_Direction.eUp: {
                nFirstLength = 2;
                nSecondLength = 0;
                nCheckLength = 3;
                if (!bResult) {
                    lstResult.Clear();
                    bResult = IsSuccessVLine(pCenterEntity, nNextArea, nNextTile, nFirstLength, nSecondLength, nCheckLength, lstResult);
                }
                if (!bResult) {
                    lstResult.Clear();
                    nFirstLength = 2;
                    nSecondLength = 2;
                    nCheckLength = 3;
                    bResult = IsSuccessHLine(pCenterEntity, nNextArea, nNextTile, nFirstLength, nSecondLength, nCheckLength, lstResult);
                }
                break;
            }
            case E_Direction.eDown: {
                nFirstLength = 0;
                nSecondLength = 2;
                nCheckLength = 3;
                if (!bResult) {
                    lstResult.Clear();
                    bResult = IsSuccessVLine(pCenterEntity, nNextArea, nNextTile, nFirstLength, nSecondLength, nCheckLength, lstResult);
                }
                if (!bResult) {
                    lstResult.Clear();
                    nFirstLength = 2;
                    nSecondLength = 2;
                    nCheckLength = 3;
                    bResult = IsSuccessHLine(pCenterEntity, nNextArea, nNextTile, nFirstLength, nSecondLength, nCheckLength, lstResult);
                }
                break;
            }
        }
        return bResult;
    }

    /// <summary>
    /// Scans nNextTile's row from nNextTile minus nAccountLength to nNextTile plus
    /// nAccountEndLength, counting consecutive idle jewels of the centre jewel's group; the
    /// neighbour slot counts as the centre jewel. A gap or a blocking obstacle resets the run. True
    /// once three in a row are found.
    /// </summary>
    private bool IsSuccessHLine(CJewelEntity pCenterEntity, int nNextArea, int nNextTile, int nAccountLength, int nAccountEndLength, int nCheckLength, List<CJewelEntity> lstResult) {
        E_EntityObjectType eType = pCenterEntity.EntityObjectType;

        int nTileStartIndex = nNextTile - nAccountLength;
        int nTileEndIndex = nNextTile + nAccountEndLength;
        // The ends are clamped to 0 and 80 and then pulled back onto nNextTile's row. With
        // TileLength 8, a scan start of 15 for tile 17 moves to 16, because 15 is on row 1 and 17
        // on row 2.
        if (nTileStartIndex < 0) {
            nTileStartIndex = 0;
        }
        if (nTileEndIndex > 80) {
            nTileEndIndex = 80;
        }
        int nNextTileHorizontal = nNextTile / CMapInfoManager.Get.TileLength;
        int nCheckCount = 0;
        while (true) {
            if (nCheckCount >= 100) {
                Debug.LogError("nCheckCount >= 100");
                break;
            }
            int nTileHorizontal = nTileStartIndex / CMapInfoManager.Get.TileLength;
            if (nTileHorizontal != nNextTileHorizontal) {
                ++nCheckCount;
                ++nTileStartIndex;
                continue;
            }
            break;
        }
        nCheckCount = 0;
        while (true) {
            if (nCheckCount >= 100) {
                Debug.LogError("nCheckCount >= 100");
                break;
            }
            int nTileHorizontal = nTileEndIndex / CMapInfoManager.Get.TileLength;
            if (nTileHorizontal != nNextTileHorizontal) {
                ++nCheckCount;
                --nTileEndIndex;
                continue;
            }
            break;
        }

        nCheckCount = 0;
        int nCount = 0;
        while (nCount < nCheckLength) {
            if (nCheckCount >= 1000) {
                Debug.LogError("nCheckCount >= 1000");
                break;
            }

            CJewelEntity pEntity = CMapInfoManager.Get.GetJewelEntity(nNextArea, nTileStartIndex) as CJewelEntity;
            if (pEntity != null) {
                // The jewel currently on the destination is replaced by the moving jewel, which
                // simulates the swap without changing the board.
                if (pEntity.AreaIndex == nNextArea && pEntity.TileIndex == nNextTile) {
                    pEntity = pCenterEntity;
                }
            }

            if (pEntity != null && pEntity.EntityObjectType != E_EntityObjectType.eBlockingMoveAbleStone && pEntity.EntityObjectType != E_EntityObjectType.eMovingItem && pEntity.GroupObjectType == eType && !pEntity.IsActive) {
                bool bStateCheck = false;
                if (CMapInfoManager.Get.GetTileInObstacleList(nNextArea, nTileStartIndex).Count > 0) {
                    // A jewel held by an obstacle ranked at or above blocking floor breaks the
                    // run, with spider web passed as a further argument to the check.
                    if (CMapInfoManager.Get.IsLastCheckObstacleToGreatThanKind(E_EntityObjectType.eBlockingFloor, E_EqualState.eGreatThanEqual, E_EntityObjectType.eSpiderWeb)) {
                        bStateCheck = true;
                    }
                }
                if (!bStateCheck) {
                    ++nCount;
                    lstResult.Add(pEntity);
                    // The scan stops at three, so lstResult holds exactly the trio used for the
                    // hint.
                    if (nCount >= 3) {
                        break;
                    }
                } else {
                    lstResult.Clear();
                    nCount = 0;
                }
            } else {
                lstResult.Clear();
                nCount = 0;
            }

            if (nTileStartIndex >= nTileEndIndex) {
                break;
            }
            ++nTileStartIndex;
        }

        if (nCount >= 3) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does the same scan as IsSuccessHLine down the column, stepping by TileLength. A start above
    /// index 0 becomes the column's top tile, and an end past 80 becomes 80 minus the column
    /// number.
    /// </summary>
    private bool IsSuccessVLine(CJewelEntity pCenterEntity, int nNextArea, int nNextTile, int nAccountLength, int nAccountEndLength, int nCheckLength, List<CJewelEntity> lstResult) {
        E_EntityObjectType eType = pCenterEntity.EntityObjectType;
        int nTileStartIndex = nNextTile - (nAccountLength * CMapInfoManager.Get.TileLength);
        int nTileEndIndex = nNextTile + (nAccountEndLength * CMapInfoManager.Get.TileLength);
        if (nTileStartIndex < 0) {
            nTileStartIndex = nNextTile % CMapInfoManager.Get.TileLength;
        }
        if (nTileEndIndex > 80) {
            nTileEndIndex = 80 - (nNextTile % CMapInfoManager.Get.TileLength);
        }

        int nNextTileVertical = nNextTile % CMapInfoManager.Get.TileLength;
        int nCheckCount = 0;
        int nCount = 0;
        while (nCount < nCheckLength) {
            if (nCheckCount >= 1000) {
                Debug.LogError("nCheckCount >= 1000");
                break;
            }

            CJewelEntity pEntity = CMapInfoManager.Get.GetJewelEntity(nNextArea, nTileStartIndex) as CJewelEntity;
            if (pEntity != null) {
                if (pEntity.AreaIndex == nNextArea && pEntity.TileIndex == nNextTile) {
                    pEntity = pCenterEntity;
                }
            }

            if (pEntity != null && pEntity.EntityObjectType != E_EntityObjectType.eBlockingMoveAbleStone && pEntity.EntityObjectType != E_EntityObjectType.eMovingItem && pEntity.GroupObjectType == eType && !pEntity.IsActive) {
                bool bStateCheck = false;
                if (CMapInfoManager.Get.GetTileInObstacleList(nNextArea, nTileStartIndex).Count > 0) {
                    if (CMapInfoManager.Get.IsLastCheckObstacleToGreatThanKind(E_EntityObjectType.eBlockingFloor, E_EqualState.eGreatThanEqual, E_EntityObjectType.eSpiderWeb)) {    
                        bStateCheck = true;
                    }
                }
                if (!bStateCheck) {
                    ++nCount;
                    lstResult.Add(pEntity);
                    if (nCount >= 3) {
                        break;
                    }
                } else {
                    lstResult.Clear();
                    nCount = 0;
                }
            } else {
                lstResult.Clear();
                nCount = 0;
            }

            if (nTileStartIndex >= nTileEndIndex) {
                break;
            }
            nTileStartIndex += CMapInfoManager.Get.TileLength;
        }

        if (nCount >= 3) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Searches the current area for any jewel that can make a line with one move, trying the
    /// E_Direction values 0 to 3 and stopping at the first hit. If nothing is found, play freezes
    /// and the shuffle animation starts. If a move exists and no hint is showing, the found trio is
    /// scaled as a hint once the idle time reaches m_fTouchCheckTime.
    /// </summary>
    private void Update_ShuffleCheck() {
        bool bResult = false;
        List<CJewelEntity> lstResult = new List<CJewelEntity>();
        List<CEntityBase> lstJewelEntity = CMapInfoManager.Get.GetJewelEntityList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        foreach (CEntityBase pEntityBase in lstJewelEntity) {
            CJewelEntity pEntity = pEntityBase as CJewelEntity;
            if (pEntity == null) {
                continue;
            }
            for (int i = 0; i < 4; ++i) {
                // The loop index is cast to E_Direction, so only values 0 to 3 that match one of
                // the four cases are tried.
                E_Direction eDir = (E_Direction)i;
                switch (eDir) {
                    case (E_Direction.eLeft):
                        if (!bResult) {
                            lstResult.Clear();
                            bResult = IsNextMoveToLineStraightSuccess(pEntity, eDir, lstResult);
                            if (!bResult) {
                                lstResult.Clear();
                            }
                        }
                        break;
                    case (E_Direction.eRight):
                        if (!bResult) {
                            lstResult.Clear();
                            bResult = IsNextMoveToLineStraightSuccess(pEntity, eDir, lstResult);
                            if (!bResult) {
                                lstResult.Clear();
                            }
                        }
                        break;
                    case (E_Direction.eUp):
                        if (!bResult) {
                            lstResult.Clear();
                            bResult = IsNextMoveToLineStraightSuccess(pEntity, eDir, lstResult);
                            if (!bResult) {
                                lstResult.Clear();
                            }
                        }
                        break;
                    case (E_Direction.eDown):
                        if (!bResult) {
                            lstResult.Clear();
                            bResult = IsNextMoveToLineStraightSuccess(pEntity, eDir, lstResult);
                            if (!bResult) {
                                lstResult.Clear();
                            }
                        }
                        break;
                }
                if (bResult) {
                    break;
                }
            }
            if (bResult) {
                break;
            }
        }

        // No move is left: the act delay starts, play freezes, eShufflePlaying makes Update return
        // early, and the idle timer restarts.
        if (!bResult) {
            CMapInfoManager.Get.SetActDelayTime();
            CMapInfoManager.Get.IsGamePlayAct = false;
            CMapInfoManager.Get.GamePlayEvent = E_GamePlayEvent.eShufflePlaying;
            ShuffleStart();

            m_bTouchCheck = true;
            m_fTouchTick = 0.0f;
        } else if (!m_bScaleAble) {
			// The old hint jewels stop scaling and the new trio starts. m_bTouchCheck turns false,
			// so the idle timer stops until IsPicking restarts it.
			if (m_fTouchTick >= m_fTouchCheckTime) {
				m_bTouchCheck = false;
				m_bScaleAble = true;
				m_fTouchTick = 0.0f;

				foreach (CJewelEntity pJewelEntity in m_lstResult) {
                    pJewelEntity.SetUseScale(false);
                }
				m_lstResult.Clear();

				int nIndex = 0;
				foreach (CJewelEntity pJewelEntity in lstResult) {
					m_lstResult.Add(pJewelEntity);
                    pJewelEntity.SetUseScale(true);
					++nIndex;
				}
			}
        }
    }

    /// <summary>
    /// Sets m_nSuccessState to -1, which stops Update's success branches while the effect plays.
    /// Index 0 plays the success effect with CharacterAnimationResult as its callback; any other
    /// index plays the last-moves effect without a callback.
    /// </summary>
    private void PlayCharacterAnimation(int nIndex) {
        Debug.Log("PlayCharacterAnimation()");
        m_nSuccessState = -1;
        string strPath = string.Empty;
        if (nIndex == 0) {
            strPath = "UISuccessEffect";
        } else {
            strPath = "UILastCountEffect";
        }
        string path = "ProjectData/UI/UIEntity/Effect/" + strPath;
        GameObject pCreateObject = (GameObject)Resources.Load(path);
        GameObject pEffect = m_pMainInGameUI.AddInGameEntityUI(E_EntityKind.eMainUIEffect, pCreateObject, Vector3.zero);
        CUISuccessEffect pCharacterEffect = pEffect.GetComponent<CUISuccessEffect>();
        if (nIndex == 0) {
            pCharacterEffect.PlayCharacterAnimation(CharacterAnimationResult);
		} else {
			pCharacterEffect.PlayCharacterAnimation();
		}
    }

    /// <summary>
    /// Triggers every special jewel left in the current area. Super bombs fire CreateEqualJewelBomb
    /// at a random present type and become that type; other specials start as normal bombs. If any
    /// fired, play stays frozen and the state becomes 2, so Update waits for the board to settle.
    /// </summary>
    private void SetRemainSpecialJewelBomb() {
        Debug.Log("SetRemainSpecialJewelBomb()");
        bool bResult = false;
        List<CEntityBase> lstEntityBase = CMapInfoManager.Get.GetJewelEntityList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        foreach (CEntityBase pEntityBase in lstEntityBase) {
            CJewelEntity pEntity = pEntityBase as CJewelEntity;
            if (pEntity == null) {
                continue;
            }
            if (!CMapInfoManager.Get.IsNormalJewel(pEntity.EntityObjectType)) {
                if (pEntity.EntityObjectType == E_EntityObjectType.eJewel_SB) {
                    E_EntityObjectType eRemoveBombJewel = CMapInfoManager.Get.GetAreaRandomJewelType(pEntity.AreaIndex, pEntity, E_EntityObjectType.eJewel_SB);
                    Debug.LogError("pJewelEntity.TileIndex = " + pEntity.TileIndex);
                    (CSceneManager.Get.CurrentScene as CSceneInGame).CreateEqualJewelBomb(eRemoveBombJewel, pEntity.TileIndex, pEntity.transform.localPosition);
                    pEntity.EntityObjectType = eRemoveBombJewel;
                } else {
                    pEntity.IsActive = true;
                    pEntity.MoveState = E_EntityMoveState.eNormalBombStart;
                }
                bResult = true;
            }
        }
        if (bResult) {
            Debug.Log("m_nSuccessState = 2");
            CMapInfoManager.Get.IsGamePlayAct = false;
            m_nSuccessState = 2;
            CMapInfoManager.Get.SetActDelayTime();
        }
    }

    /// <summary>
    /// Converts one random jewel, not already twinkling or exploding, into the line jewel of its
    /// kind, numbered by m_nEndCreateCount, and plays its twinkle. State 3 calls it once per
    /// leftover move. With no candidates it does nothing.
    /// </summary>
    private void SetEndTwinkleState() {
        List<CEntityBase> lstEntityBase = CMapInfoManager.Get.GetJewelEntityList(CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock);
        List<CJewelEntity> lstEntity = new List<CJewelEntity>();
        foreach (CEntityBase pEntityBase in lstEntityBase) {
            CJewelEntity pEntity = pEntityBase as CJewelEntity;
            if (pEntity == null) {
                continue;
            }
            if (pEntity.MoveState == E_EntityMoveState.eEndTwinkleAnimation || pEntity.MoveState == E_EntityMoveState.eNormalBombStart) {
                continue;
            }

            lstEntity.Add(pEntity);
        }

        if (lstEntity.Count <= 0) {
            return;
        }

        int nrandom = Random.Range(0, lstEntity.Count);
        E_EntityObjectType eStarJewel = CMapInfoManager.Get.ChangeNormalJewelToHVLineJewel(lstEntity[nrandom].EntityObjectType);
        lstEntity[nrandom].IsActive = true;
        lstEntity[nrandom].MoveState = E_EntityMoveState.eEndTwinkleAnimation;
        lstEntity[nrandom].EndCreateCount = m_nEndCreateCount++;
        lstEntity[nrandom].ResetEntity(eStarJewel);
        lstEntity[nrandom].PlayEndTwinkle();

        CMapInfoManager.Get.SetActDelayTime();
        CMapInfoManager.Get.SetUseLineProjectileDelay();
    }

    /// <summary>
    /// Callback from the success effect: if specials remain, the state becomes 2; otherwise it goes
    /// straight to 3 and the bonus phase starts.
    /// </summary>
    public void CharacterAnimationResult() {
        SetRemainSpecialJewelBomb();
        if (m_nSuccessState == 2) {
            Debug.Log("m_nSuccessState = 2 : return");
            return;
        }

        CMapInfoManager.Get.SetActDelayTime();
        CMapInfoManager.Get.IsGamePlayAct = false;
        m_nSuccessState = 3;
        Debug.Log("m_nSuccessState = 3 : return");
    }
    /// <summary>
    /// Saves the clear: it keeps the best star count, marks the stage completed, records the last
    /// played stage and saves. It then returns to state 0 and enters the result state, after a
    /// tutorial also clears the reward flag and leaves its state. An exception is only logged; if
    /// it comes before the reset, m_nSuccessState stays at 4 and Update stops at its &gt;= 4 check.
    /// </summary>
    public void SetResultUI() {
        try {
            Debug.Log("SetResultUI()::CMapInfoManager.Get.IsGamePlayAct = " + CMapInfoManager.Get.IsGamePlayAct);
            m_nSuccessState = 4;
            StageInfo pStageInfo = CGameDataManager.Get.PlayerInfo.FindStage(CGameDataManager.Get.LastSelectStage);
            // Replaying with fewer stars keeps the best: a stored 3 and a new 2 stay 3.
            pStageInfo.StageGrid = Mathf.Max(pStageInfo.StageGrid, m_pMainInGameUI.StarCount);
            pStageInfo.CompletionState = true;
            CGameDataManager.Get.PlayerInfo.LastPlayStage = CGameDataManager.Get.LastSelectStage;
            CGameDataManager.Get.SaveAccountData();
            m_nSuccessState = 0;

            CGameDataManager.Get.GameResult = true;

            if (CTutorialManager.Get.TutorialProgressState) {
                CGameDataManager.Get.InGameRewardItem = false;
                CStateManager.Get.OutState(E_PositionState.eNone);
            }
            CStateManager.Get.InState(E_PositionState.eResultManager, E_PositionState.eNone);
        } catch (System.Exception e) {
            Debug.Log("e.Message = " + e.Message);
        }
    }

    /// <summary>
    /// Closes the line-projectile window after 0.2 s of frame time.
    /// </summary>
    private void Update_LineProjectileDelay() {
        if (m_bLineProjectileDelayStart) {
            m_fLineProjectileDelayTick += Time.deltaTime;
            if (m_fLineProjectileDelayTick >= 0.2f) {
                m_bLineProjectileDelayStart = false;
                m_fLineProjectileDelayTick = 0.0f;
            }
        }
    }

    /// <summary>
    /// Reopens a closed gate after 0.1 s. Update also adds frame time to the same tick and reopens
    /// at 0.05 s. At 60 fps, the tick gains about 0.033 per frame, so the gate opens on one frame
    /// in three. When Update returns early, only the 0.1 s rule applies.
    /// </summary>
    private void Update_MoveUpdate() {
        if (m_bMoveUpdate == false) {
            m_fMoveUpdateTick += Time.deltaTime;
            if (m_fMoveUpdateTick >= 0.1f) {
                m_bMoveUpdate = true;
                m_fMoveUpdateTick = 0.0f;
            }
        }
    }

    /// <summary>
    /// Per-frame driver; any exception is logged and the rest of the frame skipped. The order
    /// matters: timers and the movement gate first, then shuffle requests and the pauses for
    /// shuffle animation and camera moves. Creators and the success states follow, then
    /// special-animation and act-delay pauses, side moves and line checks. End-of-turn checks, area
    /// advance, shuffle checks and the idle timer come next, and input is handled last.
    /// </summary>
    void Update() {
        try {
            m_nDebugStart = 0;
            m_nDebugCount = 0;
			Update_LineProjectileDelay();
            Update_MoveUpdate();

            // A shuffle request clears the event, freezes play, starts the act delay and rerolls
            // the jewels in this same frame.
            if (m_bShuffleTest || CMapInfoManager.Get.m_eGamePlayEvent == E_GamePlayEvent.eShuffleReturn) {
				CMapInfoManager.Get.GamePlayEvent = E_GamePlayEvent.eNone;
				CMapInfoManager.Get.IsGamePlayAct = false;
				CMapInfoManager.Get.SetActDelayTime();
				AllJewelShuffle();
				if (m_bShuffleTest) {
					m_bShuffleTest = false;
				}
            }

            m_nDebugCount = -1;
            if (CMapInfoManager.Get.m_eGamePlayEvent == E_GamePlayEvent.eShufflePlaying) {
                return;
            }

            m_nDebugCount = -2;
            if (m_bCameraMoving) {
                return;
            }

            // An open gate is used for this frame and closed again; a closed gate accumulates time
            // toward reopening.
            if (m_bMoveUpdate) {
                m_bMoveUpdate = false;
            } else {
                m_fMoveUpdateTick += Time.deltaTime;
                if (m_fMoveUpdateTick >= 0.05f) {
                    m_bMoveUpdate = true;
                    m_fMoveUpdateTick = 0.0f;
                }
            }

            if (m_pStageData == null) {
                return;
            }
            if (!m_pStageData.IsJewelCreatorActive) {
                return;
            }
            if (!m_pStageData.IsPlay) {
                return;
            }

            if (m_bMoveUpdate) {
                Update_JewelCreator();
            }

            m_nDebugCount = -3;
            // State 1: once the board settles, the success effect starts and the state moves to -1
            // until its callback runs.
            if (m_nSuccessState == 1) {
                if (!IsActableEntity(2)) {
                    PlayCharacterAnimation(0);
                    return;
                }
            }
            else if (m_nSuccessState == 2) {
				if (!IsActableEntity(3)) {
                    CMapInfoManager.Get.SetActDelayTime();
                    CMapInfoManager.Get.IsGamePlayAct = false;
                    m_nSuccessState = 3;
                    return;
                }
            }
            else if (m_nSuccessState == 3) {
                // State 3: every 0.1 s, one leftover move is spent. The UI counter goes down, one
                // jewel becomes a line jewel, and 500 points go to the UI and TotalScore. Three
                // leftover moves take about 0.3 s and add 1500.
                if (CGameDataManager.Get.ActionPoint > 0) {
                    CMapInfoManager.Get.IsGamePlayAct = false;
                    m_fCountDownTick += Time.deltaTime;
                    if (m_fCountDownTick >= m_fCountDownCheckTime) {
                        m_fCountDownTick = 0.0f;
                        m_pMainInGameUI.SetDecreaseActionCount(-1, false);
                        SetEndTwinkleState();
                        m_pMainInGameUI.SetAddPointValue(m_nLastAddScore);
                        CGameDataManager.Get.m_pScoreInfo.TotalScore += m_nLastAddScore;
                        m_pMainInGameUI.SetStarProgressUpdate(CGameDataManager.Get.m_pScoreInfo.TotalScore);
                        if (CGameDataManager.Get.ActionPoint <= 0) {
                            CMapInfoManager.Get.SetActDelayTime();
                            m_bEndAnimationTime = true;
                        }
                    }
                } else {
                    // With no moves left, the result screen opens once the board settles.
                    // IsActableEntity turns IsGamePlayAct back on when it sees the settled board,
                    // which is what this check reads.
                    if (!IsActableEntity(4)) {
                        if (CMapInfoManager.Get.IsGamePlayAct) {
							SetResultUI();
							return;
						}
					}
				}
            }

            if (m_nSuccessState >= 4) {
                return;
            }

			// While a special animation or the act delay runs, side moves, line checks, turn-end
			// checks, shuffle checks and input all wait.
			if (CMapInfoManager.Get.m_bSpecialAnimationPlaying) {
                return;
			}
			if (CMapInfoManager.Get.m_bUseDelay) {
                return;
			}

            if (m_bMoveUpdate) {
                Update_SideMoveCheck();
            }

            if (m_bMoveUpdate) {
                CMapInfoManager.Get.Update_SuccessLineCheck();
            }

            // Caller value 1 skips the immediate busy return for a plain idle board, so a settled
            // board ends the turn here.
            bool bResult = IsActableEntity(1);

            if (!bResult) { 
                // Runs once per spent move, after the board settles. Out of moves without success
                // means failure. Otherwise an expired timer jewel fails the stage, and exactly 5
                // moves left plays the last-moves effect.
                if (m_bIsActDown) {
                    m_bIsActDown = false;
                    if (CGameDataManager.Get.ActionPoint <= 0 && !m_bSuccessQuest) { 
                        CGameDataManager.Get.GameResult = false;
                        CStateManager.Get.InState(E_PositionState.eMissionFailPopup, E_PositionState.eNone);
                        return;
                    } else {
                        IsTimerJewelEnd();
                        if (!m_bTimerEnd) {
                            if (!m_bSuccessQuest && CGameDataManager.Get.ActionPoint == 5) {
                                PlayCharacterAnimation(1);
                            }
                        }
                        if (!m_bSuccessQuest) {
                            if (m_bTimerEnd) {
                                m_bTimerEnd = false;
                                CGameDataManager.Get.GameResult = false;
                                CStateManager.Get.InState(E_PositionState.eMissionFailPopup, E_PositionState.eNone);
                                return;
                            }
                        }
                    }
                }
            }

            // Checked only while play is active; moving on starts the UI's area move and holds
            // Update until the camera flag clears.
            if (CMapInfoManager.Get.IsGamePlayAct) {
				if (IsNextAreaMove()) {
                    Debug.LogWarning("IsNextAreaMove()");
					m_pMainInGameUI.InitNextAreaMove();
					m_bCameraMoving = true;
                    return;
				}
            }

            CUIMissionFailPopup pMissionFailPopup = CUIManager.Get.GetUIUnit("UIMissionFailPopup") as CUIMissionFailPopup;

            bool bMissionFailPopupOpenCheck = false;
            if (pMissionFailPopup != null && pMissionFailPopup.Visible) {
                bMissionFailPopupOpenCheck = true;
            }

            // Every 0.2 s of settled, unfinished play with no fail popup visible, the board is
            // checked for a possible move, which may start a shuffle or show a hint.
            if (!bMissionFailPopupOpenCheck) {
                if (!bResult) {
                    if (!m_bSuccessQuest) {
                        m_fShuffleTick += Time.deltaTime;
                        if (m_fShuffleTick >= 0.2f) {
                            m_fShuffleTick = 0.0f;
                            if (CMapInfoManager.Get.IsGamePlayAct) {
                                Update_ShuffleCheck();
                            }
                        }
                    }
                }
            }

            // After success, the idle timer is stopped and input is never read.
            if (m_bSuccessQuest) {
                m_bTouchCheck = false;
                m_fTouchTick = 0.0f;
                return;
            }

            // The idle timer runs only while hint checking is on and play is active, so time spent
            // on swaps and cascades does not count.
            if (m_bTouchCheck) {
                if (CMapInfoManager.Get.IsGamePlayAct) {
                    m_fTouchTick += Time.deltaTime;
                }
            }

            Update_Input();
        } catch (System.Exception e) {
            Debug.Log("e.Message = " + e.Message);
        }
    }
}
