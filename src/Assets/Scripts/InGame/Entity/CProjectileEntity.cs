/*
 * Drives one flying bomb on the tile board as a small state machine: Update switches on
 * m_eProjectileKind each frame, and most cases write a follow-up kind, such as eEqualJewlMoveBomb
 * to eEqualJewlBombReady to eEqualJewlBombLast, or e3x3LineStraightStart to e3x3LineStraightBomb
 * to e3x3LineStraightArride. A spawner calls InitProjectileEntity first and then one of the
 * Set*Bomb methods, which fill the movement fields this class shares with CEntityBase (m_vStart,
 * m_vTarget, m_vDirect, m_fMoveSpeed, m_bArrid) and pick the kind. When a bomb reaches a tile,
 * CheckRemoveAbleJewelLayerOverObstacle first deals with obstacles and movable stones there, and
 * only a false result lets RemoveJewel or the inline arrival code destroy the jewel, add score and
 * lay fill floors. All board, quest and score state is read and changed through the
 * CMapInfoManager and CGameDataManager singletons and the current CSceneInGame. Every path that
 * finishes a projectile calls RemoveEntity and then SetActDelayTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The projectile's behaviour is chosen by m_eProjectileKind, not by its type, so one prefab serves
/// line bombs, 3x3 line bombs, target bombs and super (equal-jewel) bombs.
/// </summary>
public class CProjectileEntity : CEntityBase
{
    /// <summary>
    /// Current phase read by the switch in Update; setting it to eNone or any kind the switch has
    /// no case for makes Update do nothing in later frames.
    /// </summary>
    E_ProjectileKind m_eProjectileKind;
    /// <summary>
    /// Taken from the child named "Animation" in InitProjectileEntity; SetImage starts its spin for
    /// the super-bomb kinds and the Ready phase stops it.
    /// </summary>
    CProjectileSpinAnimation m_pAnimation;
    /// <summary>
    /// When set, and this projectile travels eDown or has no direction, its line-bomb hits do not
    /// raise the score level.
    /// </summary>
    public CProjectileEntity m_pOtherDirectProjectile;
    /// <summary>
    /// Set on the hidden projectiles made by CreateDirectMoveTargetBomb; on arrival they remove any
    /// jewel present, even one that is already active.
    /// </summary>
    public bool m_bSpecialDirectState;
    /// <summary>
    /// While non-null, the equal-jewel bomb sticks to this jewel's position and takes its area and
    /// tile as the target instead of moving by lerp.
    /// </summary>
    public CJewelEntity m_pEqualBombJewel;
    /// <summary>
    /// Set only by SetDirectBomb for e3x3LineStraightStart; true when the neighbour tile on that
    /// side, relative to travel direction, lies inside the grid.
    /// </summary>
    bool m_bUseLeft;
    bool m_bUseRight;
    /// <summary>
    /// Growth timer for e3x3LineStraightStart, clamped to m_fScaleTime when the growth ends.
    /// </summary>
    float m_fScaleTick;
    /// <summary>
    /// Set only when SetEqualJewlMoveBomb receives nCnt 0.
    /// </summary>
    bool m_bFirstSuperBomb;
    /// <summary>
    /// Holds the last CheckRemoveAbleJewelLayerOverObstacle result in Update; true means the target
    /// jewel must be left alone.
    /// </summary>
    bool m_bBlockingFloorOver;
    [SerializeField]
    bool m_bFillQuestStart;
    /// <summary>
    /// Counts up in eDirectTargetMoveBombStart until it reaches m_fDirectMoveCheckTime.
    /// </summary>
    float m_fDirectMoveTick;
    /// <summary>
    /// Used as the sprite's negative local z, so the sprite sits at z = -50.
    /// </summary>
    int m_nDepth = 50;
    /// <summary>
    /// Target area and tile stay -1 until SetTargetBomb, an equal-jewel setter or the Ready phase
    /// assigns them.
    /// </summary>
    int m_nTargetAreaIndex = -1;
    int m_nTargetTileIndex = -1;
    /// <summary>
    /// Jewel type a super bomb is clearing; set by SetEqualJewlMoveBomb.
    /// </summary>
    E_EntityObjectType m_eRemoveEqualJewelType = E_EntityObjectType.eNone;
    [SerializeField]
    E_Direction m_eDirection = E_Direction.eNone;
    /// <summary>
    /// If not eNone, the Ready phase converts the target jewel into this type before resetting it.
    /// </summary>
    E_EntityObjectType m_eChangeType = E_EntityObjectType.eNone;
    /// <summary>
    /// Cleared on projectiles from CreateDirectMoveTargetBomb so that hitting a super-bomb jewel
    /// does not spawn yet another equal-jewel bomb.
    /// </summary>
    public bool m_bIsCreateEqualJewel = true;
    /// <summary>
    /// When eJewel_SB, arrival reports an eSuperBomb destroy to the quest check; in the Last phase
    /// it also raises the score level.
    /// </summary>
    E_EntityObjectType m_eLastBombJewelType = E_EntityObjectType.eNone;
    /// <summary>
    /// Position of this projectile in a 3x3 line group: below 2 SetImage tests for a horizontal
    /// line-4 type, otherwise a vertical one; 0 performs the centre hit when growth ends; 2 or more
    /// clears m_bSpecialAnimationPlaying on finish.
    /// </summary>
    int m_nLine3x3BombIndex = -1;
    int m_nLeftTileIndex = -1;
    int m_nRightTileIndex = -1;
    /// <summary>
    /// Growth lasts this long; with scale = 1 + tick * 2 the projectile grows from 1 to 3 in one
    /// second.
    /// </summary>
    float m_fScaleTime = 1.0f;
    /// <summary>
    /// Type of the breakable obstacle last triggered by CheckRemoveAbleJewelLayerOverObstacle; the
    /// Last phase reads it for spider-web and fill rules and resets it to eNone.
    /// </summary>
    E_EntityObjectType m_LastRemoveObstacle = E_EntityObjectType.eNone;
    /// <summary>
    /// Pause before the Last phase acts: 0.5 s by default, 0 when the target turned into a normal
    /// jewel or there is nothing to convert.
    /// </summary>
    float m_fEqualJewelBombLastTick = 0.5f;
    /// <summary>
    /// Seconds eDirectTargetMoveBombStart waits before spawning the board-wide bombs.
    /// </summary>
    float m_fDirectMoveCheckTime = 2.0f;

    /// <summary>
    /// Also set from outside, for example by CreateDirectMoveTargetBomb on each bomb it spawns.
    /// </summary>
    public bool IsFillQuestStart
    {
        get { return m_bFillQuestStart; }
        set { m_bFillQuestStart = value; }
    }

    /// <summary>
    /// Read on arrival and in the Last phase to decide whether an eSuperBomb destroy is counted.
    /// </summary>
    public E_EntityObjectType LastBombJewelType
    {
        get { return m_eLastBombJewelType; }
        set { m_eLastBombJewelType = value; }
    }

    /// <summary>
    /// Conversion target applied by the Ready phase when it is not eNone.
    /// </summary>
    public E_EntityObjectType ChangeType
    {
        get { return m_eChangeType; }
        set { m_eChangeType = value; }
    }

    void Start()
    {
    }
    //엔티티 초기 셋팅
    public void InitProjectileEntity(E_ProjectileKind eProjectileKind, int nAreaIndex, int nLineBombIndex = -1)
    {
        // Must run before any Set*Bomb call, because SetImage and SetDirectBomb branch on the kind
        // and index stored here.
        m_eEntityKind = E_EntityKind.eProjectile;
        m_eProjectileKind = eProjectileKind;
        m_nAreaIndex = nAreaIndex;

        // Defaults to -1 for projectiles that are not part of a 3x3 line group.
        m_nLine3x3BombIndex = nLineBombIndex;

        // InitSprite has to set m_pMainSprite; if it stays null the method stops here, and the
        // animation and fill flag are never set up.
        InitSprite();
        if (m_pMainSprite == null)
        {
            Debug.LogError("m_pMainSprite == null");
            return;
        }

        // The prefab needs a child named "Animation", and it is looked up before SetImage, which
        // may start its spin.
        m_pAnimation = transform.Find("Animation").GetComponent<CProjectileSpinAnimation>();

        //슈퍼폭탄일때 드래곤 붙인다.
        SetImage();

        // Depth 10 and the negative z put the projectile sprite in front of the board sprites.
        m_pMainSprite.depth = 10;
        Vector3 vLocal = m_pMainSprite.transform.localPosition;
        vLocal.z = -m_nDepth;
        m_pMainSprite.transform.localPosition = vLocal;

        // The fill flag starts from the map's fill state; a 3x3 start projectile also forces it on
        // when the current quest is destroying eFillFloor obstacles.
        IsFillQuestStart = CMapInfoManager.Get.IsFillState;
        if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy &&
            CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor &&
            m_eProjectileKind == E_ProjectileKind.e3x3LineStraightStart)
        {
            IsFillQuestStart = true;
        }
    }

    /// <summary>
    /// Used on the sub-projectiles of CreateDirectMoveTargetBomb so they fly invisibly.
    /// </summary>
    public void HideImage()
    {
        m_pMainSprite.enabled = false;
    }
    //프로젝타일 이미지 셋팅
    void SetImage()
    {
        // The chosen index is looked up in ImageTable at the end; the two super-bomb kinds return
        // early, so they keep their current sprite and only start spinning.
        int nImageIndex = 0;

        switch (m_eProjectileKind)
        {
            case E_ProjectileKind.eDirectTargetMoveBombStart:
                {
                    nImageIndex = 10300100;

                    if (m_pMainSprite != null && m_pAnimation != null)
                    {
                        m_pAnimation.PlayAnimation(true);
                    }

                    return;
                }
            case E_ProjectileKind.eTargetMoveBomb:
                {
                    nImageIndex = 10000601;
                }
                break;
            case E_ProjectileKind.eLineStraightBomb:
                {
                    nImageIndex = 10300100;
                }
                break;
            case E_ProjectileKind.e3x3LineStraightStart:
                {
                    // The image comes from the scene's BombCreateInfo main jewel, and the scene
                    // must be a CSceneInGame or the cast gives null.
                    CSceneInGame pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
                    E_EntityObjectType eType = pScene.BombCreateInfo.m_pMainJewel.EntityObjectType;
                    // Indexes 0 and 1 re-roll a horizontal line-4 type and higher indexes a
                    // vertical one, through RandomChangeLine_HV, so each arm shows a matching line
                    // image.
                    if (m_nLine3x3BombIndex < 2)
                    {
                        if (CMapInfoManager.Get.IsLine4_H(eType))
                        {
                            eType = CMapInfoManager.Get.RandomChangeLine_HV(eType, false);
                        }
                    }
                    else
                    {
                        if (CMapInfoManager.Get.IsLine4_V(eType))
                        {
                            eType = CMapInfoManager.Get.RandomChangeLine_HV(eType, false);
                        }
                    }
                    //라인3*3에서 BombCreateInfo기준
                    pScene.BombCreateInfo.m_pMainJewel.EntityObjectType = pScene.BombCreateInfo.m_pMainJewel.GroupObjectType;

                    // eType is a local copy, so the re-rolled type only picks the image; the main
                    // jewel was restored to its GroupObjectType just above.
                    nImageIndex = CMapInfoManager.Get.GetImageIndex(eType);
                }
                break;
            case E_ProjectileKind.e3x3LineStraightBomb:
                {
                    nImageIndex = 10300100;
                }
                break;
            case E_ProjectileKind.eEqualJewlMoveBomb:
                {
                    nImageIndex = 10300100;

                    if (m_pMainSprite != null && m_pAnimation != null)
                    {
                        m_pAnimation.PlayAnimation(true);
                    }

                    return;
                }
        }

        // If the table has no entry the sprite stays unchanged.
        DImage dImage = CDataScriptManager.Get.ImageTable.GetData(nImageIndex);
        if (dImage != null)
        {
            SetItemImage(dImage.AtlasName, dImage.FileName, m_pMainSprite);
        }
    }
    //목표타일로 움직이는 폭탄셋팅--느림
    public void SetTargetBomb(int nTargetAreaIndex, int nTargetTileIndex, Vector3 vTarget, float fMoveSpeed = 500.0f)
    {
        // Sets up straight travel at fMoveSpeed; z is zeroed on both ends so the direction lies in
        // the XY plane.
        m_nTargetAreaIndex = nTargetAreaIndex;
        m_nTargetTileIndex = nTargetTileIndex;
        m_vStart = this.transform.localPosition;
        m_vTarget = vTarget;

        m_vStart.z = 0.0f;
        m_vTarget.z = 0.0f;

        // Unit direction from start to target; for a start of (0,0) and a target of (300,400) it
        // becomes (0.6,0.8).
        m_vDirect = -m_vStart + m_vTarget;
        m_vDirect.Normalize();

        m_fMoveSpeed = fMoveSpeed;
        // Activates the projectile only after all movement fields are filled.
        IsActive = true;
    }
    //슈퍼폭탄
    public void SetEqualJewlMoveBomb(int nTargetAreaIndex, int nTargetTileIndex, Vector3 vTarget, E_EntityObjectType eEqualJewelType, int nCnt)
    {
        // Turns this projectile into a super bomb whose Update phases are Move, Ready and Last,
        // whatever kind it was given at init.
        m_eProjectileKind = E_ProjectileKind.eEqualJewlMoveBomb;
        m_eRemoveEqualJewelType = eEqualJewelType; //지워져야할 같은 종류 조각
        // nCnt 0 marks the first bomb of a batch: it is tagged eJewel_SB so it counts the
        // eSuperBomb quest destroy and raises the score level in the Last phase.
        if (nCnt == 0)
        {
            m_eLastBombJewelType = E_EntityObjectType.eJewel_SB;
        }

        m_nTargetAreaIndex = nTargetAreaIndex;
        m_nTargetTileIndex = nTargetTileIndex;
        m_vStart = this.transform.localPosition;
        m_vTarget = vTarget;

        m_vStart.z = 0.0f;
        m_vTarget.z = 0.0f;

        IsActive = true;

        //폭탄 움직이는 시간
        m_fLerpMoveTime = 2.0f;

        m_fNowLerpMoveTick = 0.0f;

        // Super bombs fly at 60% size.
        Vector3 vEqualScale = new Vector3(0.6f, 0.6f, 0.6f);
        this.transform.localScale = vEqualScale;

        if (nCnt == 0)
        {
            m_bFirstSuperBomb = true;
        }
    }

    //슈퍼폭탄 직선으로 화면 전체 적용
    public void SetDirectEqualJewlMoveBomb(int nTargetAreaIndex, int nTargetTileIndex)
    {
        // Start and target are both the current position, so the bomb stays put while Update
        // counts m_fDirectMoveCheckTime (2 s) and then spawns the board-wide bombs.
        m_eProjectileKind = E_ProjectileKind.eDirectTargetMoveBombStart;

        m_nTargetAreaIndex = nTargetAreaIndex;
        m_nTargetTileIndex = nTargetTileIndex;
        m_vStart = this.transform.localPosition;
        m_vTarget = this.transform.localPosition;
        m_vStart.z = 0.0f;
        m_vTarget.z = 0.0f;

        IsActive = true;
        //폭탄 움직이는 시간
        m_fLerpMoveTime = 2.5f;
        m_fNowLerpMoveTick = 0.0f;

        Vector3 vEqualScale = new Vector3(0.6f, 0.6f, 0.6f);
        this.transform.localScale = vEqualScale;

        // Resets the wait timer so the 2 s count starts now.
        m_fDirectMoveTick = 0.0f;
    }
    //라인방향 폭탄 전용
    public void SetDirectBomb(int nAreaIndex, int nTileindex, E_Direction eDirection, bool bRotateUse = true)
    {
        // Line bombs move from their current position at speed 1000 and keep the grid coordinates
        // of their starting tile.
        m_vStart = this.transform.localPosition;
        m_vStart.z = 0.0f;

        m_fMoveSpeed = 1000.0f; //폭탄 포물선 이동 속도
        m_nAreaIndex = nAreaIndex;
        m_nTileIndex = nTileindex; //타일 셋팅

        m_eDirection = eDirection;

        // Row-major grid: with TileLength 9, tile 23 gives x = 23 % 9 = 5 and y = 23 / 9 = 2.
        m_nXTile = nTileindex % CMapInfoManager.Get.TileLength;
        m_nYTile = nTileindex / CMapInfoManager.Get.TileLength;

        //방향타입 구하기
        if (bRotateUse)
        {
            // SetRotateZ also sets m_vDirect, so with bRotateUse false the direction is not
            // assigned here.
            SetRotateZ();
        }

        //라인3x3사용시
        if (m_eProjectileKind == E_ProjectileKind.e3x3LineStraightStart)
        {
            // Right and left are taken relative to travel: for eUp right is x+1, for eDown it is
            // x-1, for eLeft y-1 and for eRight y+1. RemoveRight/LeftObstacleAndJewel later step
            // the tile index by ±1 or ±TileLength without bounds checks, so these flags are what
            // stop, say, x = TileLength-1 plus 1 from wrapping to the next row.
            switch (m_eDirection)
            {
                case E_Direction.eUp:
                    {
                        m_bUseRight = IsInTileRange(m_nXTile + 1, m_nYTile);
                        m_bUseLeft = IsInTileRange(m_nXTile - 1, m_nYTile);
                    }
                    break;
                case E_Direction.eDown:
                    {
                        m_bUseRight = IsInTileRange(m_nXTile - 1, m_nYTile);
                        m_bUseLeft = IsInTileRange(m_nXTile + 1, m_nYTile);
                    }
                    break;
                case E_Direction.eLeft:
                    {
                        m_bUseRight = IsInTileRange(m_nXTile, m_nYTile - 1);
                        m_bUseLeft = IsInTileRange(m_nXTile, m_nYTile + 1);
                    }
                    break;
                case E_Direction.eRight:
                    {
                        m_bUseRight = IsInTileRange(m_nXTile, m_nYTile + 1);
                        m_bUseLeft = IsInTileRange(m_nXTile, m_nYTile - 1);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Checks both axes against TileLength, so the grid is taken as square.
    /// </summary>
    bool IsInTileRange(int nX, int nY)
    {
        if (nX < 0 || nX >= CMapInfoManager.Get.TileLength)
            return false;

        if (nY < 0 || nY >= CMapInfoManager.Get.TileLength)
            return false;

        return true;
    }


    /// <summary>
    /// Maps the direction to a unit move vector and a Z rotation of 0, 180, 90 or 270 degrees;
    /// eNone leaves m_vDirect unchanged and applies rotation 0.
    /// </summary>
    void SetRotateZ()
    {
        float fRotate = 0;

        switch (m_eDirection)
        {
            case E_Direction.eUp: { m_vDirect = Vector3.up; fRotate = 0.0f; }
                break;
            case E_Direction.eDown: { m_vDirect = Vector3.down; fRotate = 180.0f; }
                break;
            case E_Direction.eLeft: { m_vDirect = Vector3.left; fRotate = 90.0f; }
                break;
            case E_Direction.eRight: { m_vDirect = Vector3.right; fRotate = 270.0f; }
                break;
        }

        if (m_pMainSprite != null)
        {
            Vector3 vRotate = new Vector3(0.0f, 0.0f, fRotate);
            Quaternion q = Quaternion.Euler(vRotate);
            // Sets the sprite's world rotation, not its local one.
            m_pMainSprite.transform.rotation = q;
        }
    }

    void StartTargetMove()
    {
    }

    /// <summary>
    /// Called between the target move and the m_bArrid check in Update, so ResetTarget runs in the
    /// same frame the projectile arrives.
    /// </summary>
    void CheckArridInit()
    {
        if (m_bArrid == true)
        {
            ResetTarget();
        }
    }

    /// <summary>
    /// Returns true when the caller must not remove the tile's jewel, either because the top
    /// obstacle is eBlockingFloor or higher or because a movable stone absorbed the hit.
    /// </summary>
    bool CheckRemoveAbleJewelLayerOverObstacle(int nCheckArea, int nCheckTile)
    {
        CJewelEntity jewel = CMapInfoManager.Get.GetJewelEntity(nCheckArea, nCheckTile) as CJewelEntity; //타일에 조각도 있는지 체크
        bool bBlockingOver = false;

        // The two LastCheck queries below are made right after the obstacle list lookup for this
        // tile; keep them in that order.
        if (CMapInfoManager.Get.GetTileInObstacleList(nCheckArea, nCheckTile).Count > 0)
        {
            if (CMapInfoManager.Get.IsLastCheckObstacleToGreatThanKind(E_EntityObjectType.eBlockingFloor, E_EqualState.eGreatThanEqual))
            {
                bBlockingOver = true;//삭제불가 체크
            }

            //조각갯수가 삭제되는 조각을 가진 오브젝트 가져오기(인피니티, 로우 플로어 제외)
            CObstacleEntity BreakAbleObstacle = CMapInfoManager.Get.GetLastCheckingObstacleToHigher(false, E_EntityObjectType.eStarItem);
            // A breakable obstacle (one holding a jewel count, per the existing note) is triggered
            // with SetChangeStartObstacle, and its type is remembered in m_LastRemoveObstacle.
            if (BreakAbleObstacle != null)
            {
                //장애물에 돌까지
                if (jewel != null)
                {
                    if (jewel.EntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone)
                    {
                        // A stone on an infection ice floor or low floor is destroyed instead of
                        // the floor, and false is returned, so the caller still goes on to the
                        // tile's jewel.
                        if (BreakAbleObstacle.CreateEntityObjectType == E_EntityObjectType.eInfectionIceFloor ||
                            BreakAbleObstacle.CreateEntityObjectType == E_EntityObjectType.eLowFloor)
                        {
                            if (jewel != null) //돌멩이 삭제
                            {
                                // The stone is only destroyed and removed from the map when
                                // SetChangeStartObstacle returns true.
                                if (jewel.SetChangeStartObstacle())
                                {
                                    jewel.PlayDestroyEffect();
                                    CMapInfoManager.Get.RemoveJewelEntity(jewel.AreaIndex, jewel.TileIndex);
                                }
                            }
                            return false;
                        }
                    }

                    m_LastRemoveObstacle = BreakAbleObstacle.CreateEntityObjectType;
                    BreakAbleObstacle.SetChangeStartObstacle();
                }
                else //empty tile
                {
                    m_LastRemoveObstacle = BreakAbleObstacle.CreateEntityObjectType;
                    BreakAbleObstacle.SetChangeStartObstacle();
                }
            }
            else if (jewel != null && jewel.EntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone)
            {
                if (jewel.SetChangeStartObstacle())
                {
                    jewel.PlayDestroyEffect();
                    CMapInfoManager.Get.RemoveJewelEntity(jewel.AreaIndex, jewel.TileIndex);
                }
                bBlockingOver = true;
                return true;
            }
        }
        else if (jewel != null && jewel.EntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone)
        {
            //돌멩이 삭제
            if (jewel.SetChangeStartObstacle())
            {
                jewel.PlayDestroyEffect();
                CMapInfoManager.Get.RemoveJewelEntity(jewel.AreaIndex, jewel.TileIndex);
            }
            bBlockingOver = true;
            return true;
        }

        // With a breakable obstacle found, the result is just the eBlockingFloor-or-higher test,
        // so the jewel can be removed in the same hit as the obstacle.
        return bBlockingOver;
    }

    /// <summary>
    /// Removes the jewel on a tile hit by a line bomb. bAddScoreLevel lets side hits score without
    /// raising the level, and bActiveRemove lets jewels that are already active be taken.
    /// </summary>
    void RemoveJewel(int nCheckArea, int nCheckTile, bool bAddScoreLevel = true, bool bActiveRemove = false)
    {
        CJewelEntity jewel = CMapInfoManager.Get.GetJewelEntity(nCheckArea, nCheckTile) as CJewelEntity;
        if (jewel == null)
        {
            // Empty tile: during the fill quest it only lays a fill floor, and skips that when the
            // tile already reports an equal-level fill obstacle.
            if (m_bFillQuestStart && CMapInfoManager.Get.IsFillFloorToEqualLevelObstacle(nCheckArea, nCheckTile) == false)
            {
                CSceneInGame pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
                pScene.CreateObstacle(nCheckArea, nCheckTile, E_EntityObjectType.eFillFloor);//필 생성
            }

            return;
        }

        // A jewel already being destroyed is not scored again; it only gets a fill floor when it
        // is the first jewel of a line-4 match and its tile is active.
        if (jewel != null && jewel.IsDestroying == true)
        {
            //라인4시작점 조각이고 필시작 했을때만 필 생성
            if (jewel.IsFirstSuccessLineJewel && m_bFillQuestStart)
            {
                CTileEntity pTile = CMapInfoManager.Get.GetTileEntity(nCheckArea, nCheckTile);
                if (pTile != null && pTile.IsActive)
                {
                    CSceneInGame pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
                    pScene.CreateObstacle(nCheckArea, nCheckTile, E_EntityObjectType.eFillFloor);//필 생성
                }
            }

            return;
        }

        // Jewels held by a super bomb are left for that bomb's Last phase.
        if (jewel.IsEqualSuperBombState)
        {
            return;
        }

        bool bSuccess = false;
        // Normal hits only take inactive jewels; active removal takes any jewel except those in
        // one of the three copulating move states.
        if (bActiveRemove == false)
        {
            if (jewel != null && jewel.IsActive == false)
            {
                bSuccess = true;
            }
        }
        else
        {
            //교미조각이면 제거 불가
            if (jewel != null &&
                (jewel.MoveState == E_EntityMoveState.eCopulatingCheck ||
                jewel.MoveState == E_EntityMoveState.eCopulatingStart
                || jewel.MoveState == E_EntityMoveState.eCopulatingAride))
            {
                bSuccess = false;
            }
            else
            {
                bSuccess = true;
            }
        }

        if (jewel != null && bSuccess)
        {
            // A hit super-bomb jewel is not destroyed here; it spawns a new equal-jewel bomb for a
            // random jewel type of its area.
            if (jewel.EntityObjectType == E_EntityObjectType.eJewel_SB)//슈폼폭탄 이미지 다를때 체크
            {
                E_EntityObjectType eArea = CMapInfoManager.Get.GetAreaRandomJewelType(jewel.AreaIndex, jewel,
                    E_EntityObjectType.eJewel_SB);
                CSceneInGame pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
                pScene.CreateEqualJewelBomb(eArea, jewel.TileIndex, jewel.transform.localPosition);
                return;
            }
            else if (jewel.EntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone ||
                jewel.EntityObjectType == E_EntityObjectType.eMovingItem)
            {
                //체인제한은 파괴 불가함
            }
            else
            {
                // Marks the jewel active and starts its bomb move state, which also keeps later
                // hits in the same pass from taking it again.
                jewel.IsActive = true;
                jewel.MoveState = E_EntityMoveState.eNormalBombStart;

                // Score is added at the current level and the popup shows NowScore; the level is
                // raised only when bAddScoreLevel is true, and the side hits of 3x3 bombs pass
                // false.
                CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetScoreForLevel();
                CMapInfoManager.Get.CreateScoreUI(jewel.transform.localPosition, CGameDataManager.Get.m_pScoreInfo.NowScore);

                if (bAddScoreLevel == true)
                {
                    CGameDataManager.Get.m_pScoreInfo.AddLevel();
                }

                if (m_bFillQuestStart && CMapInfoManager.Get.IsFillFloorToEqualLevelObstacle(jewel.AreaIndex, jewel.TileIndex) == false)
                {
                    CSceneInGame pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
                    pScene.CreateObstacle(jewel.AreaIndex, jewel.TileIndex, E_EntityObjectType.eFillFloor);//필 생성
                }

                //3x3에서 오브젝트삭제까지 있으면 제거( ==> 옆에있는 장애물 삭제) 벽,고무바람개비류
                List<int> vSideIndexes = GetSideJewelIndex(jewel);
                // Clears side obstacles, such as walls and pinwheels per the existing note, on
                // every in-area neighbour of the removed jewel.
                foreach (int value in vSideIndexes)
                {
                    CMapInfoManager.Get.RemoveSideObstacleEntity(jewel.AreaIndex, value);
                }
            }
        }
        else if (jewel == null && m_bFillQuestStart)
        {
            //조각없고 필 퀘스트 하고 있을 때
            CTileEntity pTile = CMapInfoManager.Get.GetTileEntity(nCheckArea, nCheckTile);
            if (pTile != null && pTile.IsActive)
            {
                CSceneInGame pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
                pScene.CreateObstacle(nCheckArea, nCheckTile, E_EntityObjectType.eFillFloor);//필 생성
            }
        }
    }

    /// <summary>
    /// Asks IsInAreaTile for the neighbour in each of the four directions 0 to 3 and keeps only
    /// those it accepts, so the list has between 0 and 4 tile indexes in the jewel's area.
    /// </summary>
    List<int> GetSideJewelIndex(CJewelEntity pJewelEntity)
    {
        List<int> vResults = new List<int>();

        for (int i = 0; i < 4; ++i)
        {
            int nGetTile = 0;
            if (CMapInfoManager.Get.IsInAreaTile(pJewelEntity.TileIndex, out nGetTile, i))
            {
                vResults.Add(nGetTile);
            }
        }
        return vResults;
    }
    /// <summary>
    /// Right-side tile of a 3x3 bomb: with TileLength 9 and tile 40, eUp gives 41, eDown 39, eLeft
    /// 31 and eRight 49; only call this when m_bUseRight is true.
    /// </summary>
    void RemoveRightObstacleAndJewel(int nAreaIndex, int nTileIndex)
    {
        int nCombineTile = nTileIndex;

        switch (m_eDirection)
        {
            case E_Direction.eUp: { nCombineTile = nTileIndex + 1; }
                break;
            case E_Direction.eDown: { nCombineTile = nTileIndex - 1; }
                break;
            case E_Direction.eLeft: { nCombineTile -= CMapInfoManager.Get.TileLength; }
                break;
            case E_Direction.eRight: { nCombineTile += CMapInfoManager.Get.TileLength; }
                break;
        }

        // Side tiles go through the same obstacle check and, when not blocked, remove their jewel
        // without raising the score level.
        bool bBlockingFloor = CheckRemoveAbleJewelLayerOverObstacle(nAreaIndex, nCombineTile);
        if (bBlockingFloor == false)
            RemoveJewel(nAreaIndex, nCombineTile, false);
    }

    /// <summary>
    /// Mirror of the right side: with TileLength 9 and tile 40, eUp gives 39, eDown 41, eLeft 49
    /// and eRight 31; guarded by m_bUseLeft.
    /// </summary>
    void RemoveLeftObstacleAndJewel(int nAreaIndex, int nTileIndex)
    {
        int nCombineTile = nTileIndex;

        switch (m_eDirection)
        {
            case E_Direction.eUp: { nCombineTile = nTileIndex - 1; }
                break;
            case E_Direction.eDown: { nCombineTile = nTileIndex + 1; }
                break;
            case E_Direction.eLeft: { nCombineTile += CMapInfoManager.Get.TileLength; }
                break;
            case E_Direction.eRight: { nCombineTile -= CMapInfoManager.Get.TileLength; }
                break;
        }

        bool bBlockingFloor = CheckRemoveAbleJewelLayerOverObstacle(nAreaIndex, nCombineTile);
        if (bBlockingFloor == false)
            RemoveJewel(nAreaIndex, nCombineTile, false);
    }

    /// <summary>
    /// Sets off the board-wide super bomb: plays the scale effect, then fires one hidden
    /// eTargetMoveBomb from this position toward each tile of the area list, at speed 1800.
    /// </summary>
    void CreateDirectMoveTargetBomb()
    {
        CSceneInGame pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
        pScene.CreateScaleBombEffect(this.transform.localPosition);

        //화면 최 레이어에 있는 가지고 있는 타일 모두 삭제
        List<CTileEntity> vEntity = CMapInfoManager.Get.GetTileEntityAreaList(m_nAreaIndex, true);

        //초기화
        CMapInfoManager.Get.SetUseLineProjectileDelay();
        // Each spawned bomb removes any jewel it reaches, does not chain into new equal-jewel
        // bombs, follows the fill quest, and is tagged for eSuperBomb counting when its tile holds
        // an eJewel_SB jewel.
        foreach (CTileEntity Tile in vEntity)
        {
            CProjectileEntity pProjectile = CMapInfoManager.Get.CreateProjectile(E_ProjectileKind.eTargetMoveBomb, m_nAreaIndex, this.transform.localPosition);
            pProjectile.SetTargetBomb(Tile.AreaIndex, Tile.TileIndex, Tile.transform.localPosition, 1800.0f);

            //비활성화
            pProjectile.HideImage();
            pProjectile.m_bIsCreateEqualJewel = false;
            pProjectile.m_bSpecialDirectState = true;
            //조각 풀 체크
            if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy &&
           CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor)
            {
                pProjectile.IsFillQuestStart = true;
            }

            //슈퍼폭탄 이미지 체크
            CJewelEntity pJewel = CMapInfoManager.Get.GetJewelEntity(Tile.AreaIndex, Tile.TileIndex) as CJewelEntity;
            if (pJewel != null && pJewel.EntityObjectType == E_EntityObjectType.eJewel_SB)
            {
                Debug.LogError("E_EntityObjectType.eJewel_SB");
                pProjectile.LastBombJewelType = E_EntityObjectType.eJewel_SB;
            }
        }
    }

    /// <summary>
    /// Runs the projectile's current phase once per frame; some phases switch to the next kind and
    /// return, others finish by removing the projectile.
    /// </summary>
    void Update()
    {
        switch (m_eProjectileKind)
        {
            case E_ProjectileKind.eDirectTargetMoveBombStart:
                {
                    // After 2 s the kind is switched to End before the bombs are spawned, so the
                    // spawn happens only once and the next frame removes this projectile.
                    m_fDirectMoveTick += Time.deltaTime;
                    if (m_fDirectMoveTick >= m_fDirectMoveCheckTime)
                    {
                        m_fDirectMoveTick = 0.0f;
                        m_eProjectileKind = E_ProjectileKind.eDirectTargetMoveBombEnd;
                        //폭탄생성
                        CreateDirectMoveTargetBomb();
                    }
                }
                break;
            case E_ProjectileKind.eDirectTargetMoveBombEnd:
                {
                    // Removal is always paired with SetActDelayTime on every finishing path of
                    // this switch.
                    CMapInfoManager.Get.RemoveEntity(m_nAreaIndex, this);
                    CMapInfoManager.Get.SetActDelayTime();
                    return;
                }
            case E_ProjectileKind.eTargetMoveBomb:
                {
                    //타일로 이동
                    Update_TargetMove();

                    // Once the bomb has arrived, the arrival work below runs in the same frame.
                    CheckArridInit();

                    if (m_bArrid == true)
                    {
                        // The kind is cleared first, so no case of the switch runs for this
                        // projectile in later frames.
                        m_eProjectileKind = E_ProjectileKind.eNone;

                        //제거할 타일에 있는 장애물 지우기
                        m_bBlockingFloorOver = false;
                        // A blocked tile ends the projectile without touching the jewel and
                        // without any quest counting.
                        m_bBlockingFloorOver = CheckRemoveAbleJewelLayerOverObstacle(m_nTargetAreaIndex, m_nTargetTileIndex);
                        //제거불가면 리턴
                        if (m_bBlockingFloorOver == true)
                        {
                            CMapInfoManager.Get.RemoveEntity(m_nAreaIndex, this);
                            CMapInfoManager.Get.SetActDelayTime();
                            return;
                        }
                        else
                        {
                            //삭제가능할때
                            CJewelEntity jewel = CMapInfoManager.Get.GetJewelEntity(m_nTargetAreaIndex, m_nTargetTileIndex) as CJewelEntity;

                            bool bSuccess = false;

                            // Ordinary target bombs only take an inactive jewel; the special
                            // board-wide ones take any jewel present.
                            if (m_bSpecialDirectState == false)
                            {
                                if (jewel != null && jewel.IsActive == false)
                                {
                                    bSuccess = true;
                                }
                                else if (jewel == null)
                                {
                                    bSuccess = false;
                                }
                            }
                            else
                            {
                                if (jewel != null)
                                {
                                    bSuccess = true;
                                }
                                else
                                {
                                    bSuccess = false;
                                }
                            }

                            if (bSuccess)
                            {
                                //조각은 삭제
                                if (jewel.EntityObjectType != E_EntityObjectType.eBlockingMoveAbleStone &&
                                    jewel.EntityObjectType != E_EntityObjectType.eMovingItem)
                                {
                                    jewel.IsActive = true;
                                    jewel.MoveState = E_EntityMoveState.eNormalBombStart;
                                    //라인에서 내구도 따위 없음

                                    if (CMapInfoManager.Get.IsLine4_HorV(jewel.EntityObjectType))
                                    {
                                        // SuccessType follows the jewel's kind: line-4 types get
                                        // eLine4Length, bomb types eDoubleLine3Length, and the
                                        // rest stay unchanged.
                                        jewel.SuccessType = E_JewelSuccessType.eLine4Length;
                                    }
                                    else if (CMapInfoManager.Get.IsBomb(jewel.EntityObjectType))
                                    {
                                        jewel.SuccessType = E_JewelSuccessType.eDoubleLine3Length;
                                    }

                                    // Unlike RemoveJewel, this path always raises the score level
                                    // after scoring.
                                    CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetScoreForLevel();
                                    CMapInfoManager.Get.CreateScoreUI(jewel.transform.localPosition, CGameDataManager.Get.m_pScoreInfo.NowScore);

                                    CGameDataManager.Get.m_pScoreInfo.AddLevel();

                                    if (m_bFillQuestStart)
                                    {
                                        CSceneInGame pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
                                        pScene.CreateObstacle(jewel.AreaIndex, jewel.TileIndex, E_EntityObjectType.eFillFloor);//필 생성
                                    }

                                    // Only bombs still allowed to chain turn a hit eJewel_SB jewel
                                    // into a new equal-jewel bomb; this happens after the jewel
                                    // has already been activated.
                                    if (m_bIsCreateEqualJewel == true)
                                    {
                                        //슈퍼폭탄 이미지변경
                                        if (jewel.EntityObjectType == E_EntityObjectType.eJewel_SB)
                                        {
                                            E_EntityObjectType eArea = CMapInfoManager.Get.GetAreaRandomJewelType(jewel.AreaIndex, jewel,
                                                E_EntityObjectType.eJewel_SB);
                                            CSceneInGame pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
                                            pScene.CreateEqualJewelBomb(eArea, jewel.TileIndex, jewel.transform.localPosition);
                                        }
                                    }
                                    //3x3에서 오브젝트삭제까지 있으면 제거( ==> 옆에있는 장애물 삭제) 벽,고무바람개비류
                                    List<int> vSideIndexes = GetSideJewelIndex(jewel);
                                    foreach (int value in vSideIndexes)
                                    {
                                        CMapInfoManager.Get.RemoveSideObstacleEntity(jewel.AreaIndex, value);
                                    }
                                }
                                else
                                {
                                    if (jewel.EntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone)
                                    {
                                        if (jewel.SetChangeStartObstacle())
                                        {
                                            jewel.PlayDestroyEffect();
                                            CMapInfoManager.Get.RemoveJewelEntity(jewel.AreaIndex, jewel.TileIndex);
                                        }
                                    }
                                }
                            }//타일이 있으면 타일, empty타일이면 장애물 (==> 타일 삭제 ==> 장애물 삭제)
                            else
                            {
                                // No usable jewel: lay a fill floor if the quest needs one, then
                                // remove an obstacle on the tile, or a side obstacle there if no
                                // obstacle was removed.
                                if (m_bFillQuestStart)
                                {
                                    CSceneInGame pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
                                    pScene.CreateObstacle(m_nTargetAreaIndex, m_nTargetTileIndex, E_EntityObjectType.eFillFloor);//필 생성
                                }

                                if (false == CMapInfoManager.Get.RemoveObstacleEntity(m_nTargetAreaIndex, m_nTargetTileIndex))
                                {
                                    CMapInfoManager.Get.RemoveSideObstacleEntity(m_nTargetAreaIndex, m_nTargetTileIndex);
                                }
                            }

                            //슈퍼폭탄 카운팅
                            if (m_eLastBombJewelType == E_EntityObjectType.eJewel_SB)
                            {
                                CMapInfoManager.Get.CheckDestroyObjectForQuest(E_EntityDestroyKind.eSuperBomb, null);
                            }
                            //날라가는 폭탄 카운팅
                            CMapInfoManager.Get.CheckDestroyObjectForQuest(E_EntityDestroyKind.eFlyingBomb, null);
                        }

                        CMapInfoManager.Get.RemoveEntity(m_nAreaIndex, this);
                        CMapInfoManager.Get.SetActDelayTime();
                    }
                }
                break;
            case E_ProjectileKind.eEqualJewlMoveBomb:
                {
                    // A bomb tied to a jewel arrives at once by copying that jewel's position;
                    // otherwise it moves by the timed lerp.
                    if (m_pEqualBombJewel != null)
                    {
                        this.transform.localPosition = m_pEqualBombJewel.transform.localPosition;
                        m_bArrid = true;
                    }
                    else
                    {
                        Update_TargetLerpTimeMove();
                    }

                    if (m_bArrid == true)
                    {
                        m_bArrid = false;
                        // Each bomb lowers the shared ActProjectileCount once on arrival; the
                        // Ready phase waits until that count is 0 or less, so every counted bomb
                        // fires at the same time.
                        CMapInfoManager.Get.ActProjectileCount--;
                        m_eProjectileKind = E_ProjectileKind.eEqualJewlBombReady;
                    }
                }
                break;
            case E_ProjectileKind.eEqualJewlBombReady:
                {
                    //폭탄 도착하면 토탈 카운트
                    if (m_pEqualBombJewel != null)
                    {
                        // Keeps following the tied jewel while waiting, and takes its current area
                        // and tile as the target in case it has moved.
                        this.transform.localPosition = m_pEqualBombJewel.transform.localPosition;

                        m_nTargetAreaIndex = m_pEqualBombJewel.AreaIndex;
                        m_nTargetTileIndex = m_pEqualBombJewel.TileIndex;
                    }

                    if (CMapInfoManager.Get.ActProjectileCount <= 0)
                    {
                        // If the target jewel is still inactive it is either skipped (moving or
                        // star item) or converted and reset; anything else goes straight to Last
                        // with no pause.
                        m_fEqualJewelBombLastTick = 0.5f;

                        CJewelEntity jewel = CMapInfoManager.Get.GetJewelEntity(m_nTargetAreaIndex, m_nTargetTileIndex) as CJewelEntity;
                        //삭제 안되었다면 여기서 삭제
                        if (jewel != null && jewel.IsActive == false)
                        {
                            if (jewel.EntityObjectType == E_EntityObjectType.eMovingItem||
                                jewel.EntityObjectType == E_EntityObjectType.eStarItem)
                            {
                                // Items get no pause and stop spinning, and the Last phase will
                                // then remove only this projectile.
                                m_fEqualJewelBombLastTick = 0.0f;
                                m_eProjectileKind = E_ProjectileKind.eEqualJewlBombLast;
                                //회전 멈추기
                                if (m_pAnimation != null)
                                {
                                    m_pAnimation.PlayAnimation(false);
                                }
                                return;
                            }
                            else
                            {
                                // Applies ChangeType, sets SuccessType from the new type and
                                // resets the jewel so it shows the converted kind.
                                if (ChangeType != E_EntityObjectType.eNone)
                                {
                                    jewel.EntityObjectType = ChangeType;
                                }

                                if (CMapInfoManager.Get.IsLine4_HorV(jewel.EntityObjectType))
                                {
                                    jewel.SuccessType = E_JewelSuccessType.eLine4Length;
                                }
                                else if (CMapInfoManager.Get.IsBomb(jewel.EntityObjectType))
                                {
                                    jewel.SuccessType = E_JewelSuccessType.eDoubleLine3Length;
                                }
                                jewel.ResetEntity(jewel.EntityObjectType);

                                m_eProjectileKind = E_ProjectileKind.eEqualJewlBombLast;

                                //특수조각이 생기면 뜸(특수조각 이미지 'x' 체크해야 함)
                                if (CMapInfoManager.Get.IsNormalJewel(jewel.EntityObjectType))
                                {
                                    // A normal jewel needs no display time, so its pause drops
                                    // from 0.5 to 0; a special jewel keeps the 0.5 s so it can be
                                    // seen before it blows.
                                    m_fEqualJewelBombLastTick = 0.0f;
                                }
                                //회전 멈추기
                                if (m_pAnimation != null)
                                {
                                    m_pAnimation.PlayAnimation(false);
                                }
                                return;
                            }
                        }
                        else
                        {
                            m_fEqualJewelBombLastTick = 0.0f;
                            m_eProjectileKind = E_ProjectileKind.eEqualJewlBombLast;
                        }
                    }
                }
                break;
            case E_ProjectileKind.eEqualJewlBombLast:
                {
                    // Counts the pause down over frames; the bomb goes off on the first frame it
                    // reaches 0 or below.
                    if (m_fEqualJewelBombLastTick > 0.0f)
                    {
                        m_fEqualJewelBombLastTick -= Time.deltaTime;
                        if (m_fEqualJewelBombLastTick > 0.0f)
                        {
                            return;
                        }
                    }

                    //슈퍼폭탄(같은종류 조각 다 깨기)
                    m_bBlockingFloorOver = false;

                    // The obstacle check runs at blow time, so obstacles placed or changed during
                    // the wait are still handled.
                    m_bBlockingFloorOver = CheckRemoveAbleJewelLayerOverObstacle(m_nTargetAreaIndex, m_nTargetTileIndex);
                    if (m_bBlockingFloorOver == false)
                    {
                        CJewelEntity jewel = CMapInfoManager.Get.GetJewelEntity(m_nTargetAreaIndex, m_nTargetTileIndex) as CJewelEntity;
                        //삭제 안되었다면 여기서 삭제
                        if (jewel != null && jewel.IsActive == false)
                        {
                            // Items are not destroyed: the bomb only removes itself, skipping both
                            // quest counting and level.
                            if (jewel.EntityObjectType == E_EntityObjectType.eMovingItem
                                || jewel.EntityObjectType == E_EntityObjectType.eStarItem)
                            {
                                CMapInfoManager.Get.RemoveEntity(m_nAreaIndex, this);
                                CMapInfoManager.Get.SetActDelayTime();
                                return;
                            }

                            // A super-bomb jewel chains into a new equal-jewel bomb for a random
                            // area type, and this bomb ends without the eSuperBomb count.
                            if (jewel.EntityObjectType == E_EntityObjectType.eJewel_SB)
                            {

                                E_EntityObjectType eArea = CMapInfoManager.Get.GetAreaRandomJewelType(m_nTargetAreaIndex, jewel,
      E_EntityObjectType.eJewel_SB);
                                CSceneInGame pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
                                pScene.CreateEqualJewelBomb(eArea, jewel.TileIndex, jewel.transform.localPosition);
                                CMapInfoManager.Get.RemoveEntity(m_nAreaIndex, this);
                                CMapInfoManager.Get.SetActDelayTime();
                                return;
                            }
                            else
                            {
                                // Activates the jewel and clears its super-bomb hold, so
                                // RemoveJewel no longer skips it.
                                jewel.IsActive = true;
                                jewel.MoveState = E_EntityMoveState.eNormalBombStart;
                                jewel.IsEqualSuperBombState = false;

                                // If the broken obstacle was a spider web, the near-spider list is
                                // rebuilt from this tile, and the side loop skips neighbours it
                                // reports.
                                if (m_LastRemoveObstacle == E_EntityObjectType.eSpiderWeb)
                                {
                                    CMapInfoManager.Get.InitNearSpiderList();
                                    CMapInfoManager.Get.AddNearSpiderListIndex(jewel.TileIndex);
                                }
                                //3x3에서 오브젝트삭제까지 있으면 제거( ==> 옆에있는 장애물 삭제) 벽,고무바람개비류
                                List<int> vSideIndexes = GetSideJewelIndex(jewel);
                                foreach (int value in vSideIndexes)
                                {
                                    //거미줄인데 근처에 장애물이 있다면 삭제 패스
                                    if (CMapInfoManager.Get.IsNearSpiderWeb(value))
                                    {
                                        continue;
                                    }
                                    CMapInfoManager.Get.RemoveSideObstacleEntity(jewel.AreaIndex, value);
                                }
                                if (jewel.EntityObjectType == E_EntityObjectType.eJewel_SB)
                                {
                                    jewel.EntityObjectType = m_eRemoveEqualJewelType;
                                }

                                //필 퀘스트
                                if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy &&
                                    CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor)
                                {
                                    //바닥은 깔지 않는다.
                                    if (m_LastRemoveObstacle == E_EntityObjectType.eLowFloor ||
                                        m_LastRemoveObstacle == E_EntityObjectType.eInfectionIceFloor)
                                    {
                                        jewel.IsFillQuestStart = false;
                                    }
                                    else if (IsFillQuestStart)
                                    {
                                        jewel.IsFillQuestStart = true;
                                    }
                                }

                                // Scores at the current level without raising it; only the
                                // eJewel_SB-tagged bomb below raises the level.
                                CGameDataManager.Get.m_pScoreInfo.TotalScore += CGameDataManager.Get.m_pScoreInfo.GetScoreForLevel();
                                CMapInfoManager.Get.CreateScoreUI(jewel.transform.localPosition, CGameDataManager.Get.m_pScoreInfo.NowScore);

                                // Here the bomb test comes before the line-4 test, the reverse
                                // order of the other arrival paths.
                                if (CMapInfoManager.Get.IsBomb(jewel.EntityObjectType))
                                {
                                    jewel.SuccessType = E_JewelSuccessType.eDoubleLine3Length;
                                }
                                else if (CMapInfoManager.Get.IsLine4_HorV(jewel.EntityObjectType))
                                {
                                    jewel.SuccessType = E_JewelSuccessType.eLine4Length;
                                }

                                // Clears the per-hit obstacle memory and the spider list so the
                                // next bomb starts fresh.
                                m_LastRemoveObstacle = E_EntityObjectType.eNone;
                                CMapInfoManager.Get.InitNearSpiderList();
                            }
                        }
                    }

                    // Counts the eSuperBomb quest destroy even when the tile was blocked or its
                    // jewel was already active.
                    if (m_eLastBombJewelType == E_EntityObjectType.eJewel_SB)
                    {
                        CMapInfoManager.Get.CheckDestroyObjectForQuest(E_EntityDestroyKind.eSuperBomb, null);
                        CGameDataManager.Get.m_pScoreInfo.AddLevel();
                    }

                    CMapInfoManager.Get.RemoveEntity(m_nAreaIndex, this);
                    CMapInfoManager.Get.SetActDelayTime();
                }
                break;
            case E_ProjectileKind.eLineStraightBomb:
                {
                    //계속 앞으로 이동
                    Update_DirectMove();

                    // When the move update reports it is no longer running, the kind switches to
                    // Arride, which removes the projectile next frame.
                    if (m_bUpdateCheck == false)
                    {
                        m_eProjectileKind = E_ProjectileKind.eLineStraightArride;
                    }

                    //도착했다면
                    if (m_bArrid == true)
                    {
                        //폭탄창등 선체크
                        CSceneInGame pScene = null;
                        // If a scene exists but is not CSceneInGame the frame returns early and
                        // m_bArrid stays set; with no scene at all pScene stays null and the
                        // active-removal branch is used.
                        if (CSceneManager.Get.CurrentScene != null)
                        {
                            pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
                            if (pScene == null) return;
                        }

                        m_bArrid = false;
                        // Each arrival hits the tile the move reported, not the starting tile.
                        m_nTileIndex = m_nArridTileIndex;

                        //예외 타일 검사
                        bool bBlockingFloor = CheckRemoveAbleJewelLayerOverObstacle(m_nAreaIndex, m_nTileIndex);
                        if (bBlockingFloor == false)
                        {
                            bool bAddScoreLevel = true;

                            //왼쪽에서 오른쪽으로 지나가면 상관 없지만
                            //오른쪽에서 왼쪽으로 지나가면 교체하지 않는다.
                            if (m_eDirection == E_Direction.eDown || m_eDirection == E_Direction.eNone)
                            {
                                if (m_pOtherDirectProjectile != null)
                                {
                                    bAddScoreLevel = false;
                                }
                            }

                            //애니메이션 끝낫으면 Bubble과 같은 방식으로 애니메이션 이팩트 출력
                            if (pScene != null && pScene.IsEndAnimationTime == true)
                            {
                                // After the scene's end animation only inactive jewels are
                                // removed; before it, any jewel not in a copulating state is
                                // taken.
                                RemoveJewel(m_nAreaIndex, m_nTileIndex, bAddScoreLevel);
                            }
                            else
                            {
                                RemoveJewel(m_nAreaIndex, m_nTileIndex, bAddScoreLevel, true);//props폭탄(장애물 파괴하는 폭탄)
                            }
                        }
                    }
                }
                break;
            case E_ProjectileKind.eLineStraightArride:
                {
                    // Ends the line bomb once its movement has stopped.
                    CMapInfoManager.Get.RemoveEntity(m_nAreaIndex, this);
                    CMapInfoManager.Get.SetActDelayTime();
                }
                break;
            case E_ProjectileKind.e3x3LineStraightStart:
                {
                    // Grows the start projectile: at tick 0.5 the scale is 1 + 0.5 * 2 = 2, and at
                    // 1 s it reaches 3 and becomes a bomb.
                    bool bBombCreate = false;
                    m_fScaleTick += Time.deltaTime;

                    if (m_fScaleTick >= m_fScaleTime)
                    {
                        m_fScaleTick = m_fScaleTime;
                        bBombCreate = true;
                    }

                    float fScale = 1 + (m_fScaleTick * 2);
                    Vector3 vScale = new Vector3(fScale, fScale, fScale);
                    this.transform.localScale = vScale;

                    if (bBombCreate)
                    {
                        // Switches to the moving bomb kind, then reapplies the rotation and sets
                        // the bomb image for the new kind.
                        m_eProjectileKind = E_ProjectileKind.e3x3LineStraightBomb;
                        SetRotateZ();
                        SetImage();

                        // Only index 0 hits its own tile and both sides once, then asks the scene
                        // to create the next 3x3 line projectiles.
                        if (m_nLine3x3BombIndex == 0)
                        {
                            //예외 타일 검사
                            bool bBlockingFloor = CheckRemoveAbleJewelLayerOverObstacle(m_nAreaIndex, m_nTileIndex);
                            if (bBlockingFloor == false)
                            {
                                bool bAddScoreLevel = true;
                                //왼쪽에서 오른쪽으로 지나가면 상관 없지만
                                //오른쪽에서 왼쪽으로 지나가면 교체하지 않는다.
                                if (m_eDirection == E_Direction.eDown || m_eDirection == E_Direction.eNone)
                                {
                                    bAddScoreLevel = false;
                                }

                                RemoveJewel(m_nAreaIndex, m_nTileIndex, bAddScoreLevel);//props폭탄(장애물 파괴하는 폭탄)
                            }
                            if (m_bUseRight)
                            {
                                RemoveRightObstacleAndJewel(m_nAreaIndex, m_nTileIndex);
                            }
                            if (m_bUseLeft)
                            {
                                RemoveLeftObstacleAndJewel(m_nAreaIndex, m_nTileIndex);
                            }

                            CSceneInGame pScene = CSceneManager.Get.CurrentScene as CSceneInGame;
                            pScene.Create3x3LineProjectile(1);
                        }
                    }
                }
                break;
            case E_ProjectileKind.e3x3LineStraightBomb:
                {
                    //계속 앞으로 이동
                    Update_DirectMove();

                    // Same movement end rule as the plain line bomb, leading to
                    // e3x3LineStraightArride.
                    if (m_bUpdateCheck == false)
                    {
                        m_eProjectileKind = E_ProjectileKind.e3x3LineStraightArride;
                    }

                    //도착했다면
                    if (m_bArrid == true)
                    {
                        // Each tile the 3x3 bomb reaches clears the centre and both guarded side
                        // tiles, so it sweeps a path three tiles wide.
                        m_bArrid = false;
                        m_nTileIndex = m_nArridTileIndex;

                        //예외 타일 검사
                        bool bBlockingFloor = CheckRemoveAbleJewelLayerOverObstacle(m_nAreaIndex, m_nTileIndex);
                        if (bBlockingFloor == false)
                        {
                            bool bAddScoreLevel = true;
                            //왼쪽에서 오른쪽으로 지나가면 상관 없지만
                            //오른쪽에서 왼쪽으로 지나가면 교체하지 않는다.
                            if (m_eDirection == E_Direction.eDown || m_eDirection == E_Direction.eNone)
                            {
                                if (m_pOtherDirectProjectile != null)
                                {
                                    bAddScoreLevel = false;
                                }
                            }
                            RemoveJewel(m_nAreaIndex, m_nTileIndex, bAddScoreLevel);//props폭탄(장애물 파괴하는 폭탄)
                        }
                        if (m_bUseRight)
                        {
                            RemoveRightObstacleAndJewel(m_nAreaIndex, m_nTileIndex);
                        }
                        if (m_bUseLeft)
                        {
                            RemoveLeftObstacleAndJewel(m_nAreaIndex, m_nTileIndex);
                        }

                    }
                }
                break;
            case E_ProjectileKind.e3x3LineStraightArride:
                {
                    // Only projectiles with index 2 or higher end the map's special animation flag
                    // when they finish.
                    if (m_nLine3x3BombIndex >= 2)
                    {
                        CMapInfoManager.Get.m_bSpecialAnimationPlaying = false;
                    }

                    CMapInfoManager.Get.RemoveEntity(m_nAreaIndex, this);
                    CMapInfoManager.Get.SetActDelayTime();
                }
                break;
        }
    }
}
