/*
 * Runs a consumable-item strike on a clicked tile. PlayHammer places this object on the tile,
 * records the jewel there and plays a Spine hammer animation chosen by item index. After 0.4 s,
 * Update calls PlayItemAbility, which applies the item through the map manager and the in-game
 * scene. Index 0 breaks the jewel and obstacle, index 1 fires a cross-line projectile, and index 2
 * creates a bomb. 0.3 s later, Update clears the special-animation flag, consumes and saves the
 * item only if it was used, calls the callback and destroys this object, roughly 0.7 s after
 * PlayHammer.
 */
using UnityEngine;

public class CUIItemAnimation : MonoBehaviour
{
    private System.Action m_pEventCallBack;

    /// <summary>
    /// Item index 0, 1 or 2. It selects both the hammer animation and the ability branch, and is
    /// passed to UseConsumeItem.
    /// </summary>
    private int m_nItemIndex;
    /// <summary>
    /// Null when the clicked tile holds no CJewelEntity, because the lookup uses an as-cast. Every
    /// branch checks it before use.
    /// </summary>
    private CJewelEntity m_pClickJewelEntity;
    private CTileEntity m_pClickTileEntity;

    #region //////////////| Animation |//////////////
    [SerializeField]
    private Spine.Unity.SkeletonAnimation spine_Hammer;
    #endregion

    #region //////////////| Hammer |//////////////
    /// <summary>
    /// Hammer phase; PlayItemAbility runs when the tick reaches 0.4 s.
    /// </summary>
    private bool m_bPlayHammerAnimation;
    private float m_fHammerTick;
    private float m_fHammerTime = 0.4f;
    #endregion

    #region //////////////| End |//////////////
    /// <summary>
    /// End phase, started by PlayItemAbility on both its skip and its used paths.
    /// </summary>
    private bool m_bPlayEnd;
    private float m_fEndTick;
    private float m_fEndTime = 0.3f;
    /// <summary>
    /// Set only after the moving-item check passes, and it alone decides whether the item is
    /// consumed and saved.
    /// </summary>
    private bool m_bUsedItem;
    #endregion

    // Use this for initialization
    void Start ()
    {

    }
    /// <summary>
    /// 망치 재생
    /// </summary>
    public void PlayHammer(CTileEntity pClickTileEntity, int nIndex, int nClickAreaIndex, int nClickTileIndex, System.Action eventCallBack = null)
    {
        m_nItemIndex = nIndex;
        m_pClickJewelEntity = CMapInfoManager.Get.GetJewelEntity(nClickAreaIndex, nClickTileIndex) as CJewelEntity;
        m_pClickTileEntity = pClickTileEntity;
        m_pEventCallBack = eventCallBack;

        m_bPlayHammerAnimation = true;
        m_fHammerTick = 0.0f;

        m_bPlayEnd = false;
        m_fEndTick = 0.0f;

        // Copies the tile's local position, so the strike shows over the clicked tile.
        transform.localPosition = m_pClickTileEntity.transform.localPosition;

        // Indexes other than 0, 1 and 2 start no animation, but the 0.4 s timer still runs.
        switch(m_nItemIndex)
        {
            case 0:
                spine_Hammer.AnimationState.SetAnimation(0, "1", false);
                break;
            case 1:
                spine_Hammer.AnimationState.SetAnimation(0, "2", false);
                break;
            case 2:
                spine_Hammer.AnimationState.SetAnimation(0, "3", false);
                break;
        }
    }
    /// <summary>
    /// 이벤트 종료
    /// </summary>
    private void CallBackEvent()
    {
        if (m_pEventCallBack != null)
            m_pEventCallBack();
    }
    /// <summary>
    /// 아이템 능력 발동
    /// </summary>
    private void PlayItemAbility()
    {
        // Called once from Update when the hammer time elapses.
        CMapInfoManager.Get.IsGamePlayAct = false;
        CMapInfoManager.Get.SetActDelayTime();
        E_EntityObjectType eSpecialObjectType = E_EntityObjectType.eNone;
        CObstacleEntity pObstacleEntity = null;
        bool isFloor = false;
        // isFloor and pObstacleEntity are filled only when the clicked tile has obstacles;
        // otherwise they stay false and null.
        if (CMapInfoManager.Get.GetTileInObstacleList(
            m_pClickTileEntity.AreaIndex, m_pClickTileEntity.TileIndex).Count > 0)
        {
            if(CMapInfoManager.Get.IsLastCheckObstacleToGreatThanKind(
                E_EntityObjectType.eBlockingFloor, E_EqualState.eGreatThanEqual, E_EntityObjectType.eNone))
            {
                isFloor = true;
            }
            pObstacleEntity = CMapInfoManager.Get.GetLastCheckingObstacleToHigher(false, E_EntityObjectType.eStarItem);

        }

        // A clicked eMovingItem is struck only when an obstacle exists whose
        // CreateEntityObjectType value is above 100. Otherwise the end phase starts with
        // m_bUsedItem still false, so the item is not consumed.
        if (m_pClickJewelEntity != null && m_pClickJewelEntity.EntityObjectType == E_EntityObjectType.eMovingItem)
        {
            if(pObstacleEntity != null)
            {
                if((int)pObstacleEntity.CreateEntityObjectType <= 100)
                {
                    m_bPlayEnd = true;
                    return;
                }
            }
            else
            {
                m_bPlayEnd = true;
                return;
            }
        }

        // Set before the switch, so every index that gets this far is consumed in the end phase.
        m_bUsedItem = true;
        switch (m_nItemIndex)
        {
            case 0:
                if (m_pClickJewelEntity != null)
                {
                    if (m_pClickJewelEntity.EntityObjectType != E_EntityObjectType.eJewel_SB)
                    {
                        // A floor-type obstacle blocks the direct hit on the jewel but not the
                        // obstacle break further down.
                        if(isFloor == false)
                        {
                            if (m_pClickJewelEntity.EntityObjectType == E_EntityObjectType.eBlockingMoveAbleStone)
                            {
                                // The movable stone is destroyed and removed from the map only
                                // when SetChangeStartObstacle returns true.
                                if (m_pClickJewelEntity.SetChangeStartObstacle())
                                {
                                    m_pClickJewelEntity.PlayDestroyEffect();
                                    CMapInfoManager.Get.RemoveJewelEntity(m_pClickJewelEntity.AreaIndex, m_pClickJewelEntity.TileIndex);
                                }
                            }
                            else
                            {
                                // Other jewels are activated with the normal bomb start state.
                                m_pClickJewelEntity.IsActive = true;
                                m_pClickJewelEntity.MoveState = E_EntityMoveState.eNormalBombStart;
                            }
                        }

                        // Only normal, line-4 and bomb jewels also break the obstacle beneath
                        // them.
                        if (CMapInfoManager.Get.IsNormalJewel(m_pClickJewelEntity.EntityObjectType) == true
                            || CMapInfoManager.Get.IsLine4_HorV(m_pClickJewelEntity.EntityObjectType) == true
                            || CMapInfoManager.Get.IsBomb(m_pClickJewelEntity.EntityObjectType) == true)
                        {
                            //클릭한 곳에 장애물이 있으면 장애물도 깬다
                            if (pObstacleEntity != null)
                            {
                                pObstacleEntity.SetChangeStartObstacle();
                            }
                        }
                    }
                    else
                    {
                        //같은 색의 보석 모두 제거
                        eSpecialObjectType = CMapInfoManager.Get.GetAreaRandomJewelType(m_pClickJewelEntity.AreaIndex,
                            m_pClickJewelEntity, E_EntityObjectType.eJewel_SB);
                        (CSceneManager.Get.CurrentScene as CSceneInGame).CreateEqualJewelBomb(eSpecialObjectType,
                            m_pClickJewelEntity.TileIndex, m_pClickJewelEntity.transform.localPosition);
                    }
                }
                else
                {
                    //장애물이미터 깬다
                    if (pObstacleEntity != null)
                    {
                        // With no jewel on the tile, only the obstacle is broken.
                        pObstacleEntity.SetChangeStartObstacle();
                    }
                }
                break;
            case 1:
                //한줄 제거
                if (m_pClickJewelEntity != null)
                {
                    // Both line checks run before the type check because the switch-bomb flag
                    // below depends on them.
                    var fillFloorToH = CMapInfoManager.Get.IsFillFloorLineH(m_pClickJewelEntity.AreaIndex, 
                        m_pClickJewelEntity.TileIndex);

                    var fillFloorToV = CMapInfoManager.Get.IsFillFloorLineV(m_pClickJewelEntity.AreaIndex,
                        m_pClickJewelEntity.TileIndex);

                    bool isSwitchBomb = false;
                    // isSwitchBomb is set only when the current quest is to destroy eFillFloor
                    // obstacles and at least one line check is true.
                    if (CMapInfoManager.Get.m_pNowQuest.QuestCondition == E_QuestCondition.eObstacleDestroy && CMapInfoManager.Get.m_pNowQuest.TargetEntityObjType == E_EntityObjectType.eFillFloor)
                    {
                        if (fillFloorToH == true || fillFloorToV == true)
                        {
                            isSwitchBomb = true;
                        }
                    }

                    if (m_pClickJewelEntity.EntityObjectType != E_EntityObjectType.eJewel_SB)
                    {
                        (CSceneManager.Get.CurrentScene as CSceneInGame).CreateCrossLineProjectile(
                            m_pClickJewelEntity.AreaIndex, m_pClickJewelEntity.TileIndex,
                            m_pClickJewelEntity.transform.localPosition, isSwitchBomb, pObstacleEntity);

                        // Once the projectile is launched with the flag, the clicked tile is also
                        // marked as filled.
                        if (isSwitchBomb == true)
                        {
                            CMapInfoManager.Get.SetNowTileFill(m_pClickJewelEntity.AreaIndex, m_pClickJewelEntity.TileIndex);
                        }
                    }
                    else
                    {
                        //같은 색의 보석 모두 제거
                        eSpecialObjectType = CMapInfoManager.Get.GetAreaRandomJewelType(m_pClickJewelEntity.AreaIndex,
                            m_pClickJewelEntity, E_EntityObjectType.eJewel_SB);
                        (CSceneManager.Get.CurrentScene as CSceneInGame).CreateEqualJewelBomb(eSpecialObjectType,
                            m_pClickJewelEntity.TileIndex, m_pClickJewelEntity.transform.localPosition);
                    }
                }
                else
                {
                    (CSceneManager.Get.CurrentScene as CSceneInGame).CreateCrossLineProjectile(
                    m_pClickTileEntity.AreaIndex, m_pClickTileEntity.TileIndex,
                    m_pClickTileEntity.transform.localPosition, false, pObstacleEntity);
                }
                break;
            case 2:
                //폭탄 생성
                if (m_pClickJewelEntity != null)
                {
                    // Creates an equal-jewel bomb of the clicked jewel's own type at its position.
                    if (m_pClickJewelEntity.EntityObjectType != E_EntityObjectType.eJewel_SB)
                    {
                        (CSceneManager.Get.CurrentScene as CSceneInGame).CreateEqualJewelBomb(m_pClickJewelEntity.EntityObjectType, 
                            m_pClickJewelEntity.TileIndex, m_pClickJewelEntity.transform.localPosition);
                    }
                    else
                    {
                        CProjectileEntity pProjectileEntity = null;
                        // An eJewel_SB instead launches a special projectile from the jewel's
                        // position, aimed at equal jewels from its tile.
                        pProjectileEntity = CMapInfoManager.Get.CreateSpecialProjectile(E_ProjectileKind.eDirectTargetMoveBombStart, 
                            m_pClickJewelEntity.AreaIndex, m_pClickJewelEntity.transform.localPosition);
                        pProjectileEntity.SetDirectEqualJewlMoveBomb(m_pClickJewelEntity.AreaIndex, m_pClickJewelEntity.TileIndex);
                    }
                }
                break;
        }

        // Reached only on the used path; the skip paths return before the sound plays.
        m_bPlayEnd = true;
        CSoundManager.Get.PlaySound(Vector3.zero, "3LineDetonation", 0.0f);
    }

    // Update is called once per frame
    void Update()
    {
        // The end phase is checked first. Once PlayItemAbility sets m_bPlayEnd, the hammer branch
        // is already off and will not run again.
        if(m_bPlayEnd == true)
        {
            m_fEndTick += Time.deltaTime;
            if (m_fEndTick >= m_fEndTime)
            {
                m_bPlayEnd = false;
                m_fEndTick = 0.0f;
                // Cleared on both the skip and used paths, so the special-animation flag never
                // stays set after this object ends.
                CMapInfoManager.Get.m_bSpecialAnimationPlaying = false;
                // Stops item use in the UI, consumes the item by index, refreshes the counts and
                // saves the account, in that order.
                if(m_bUsedItem == true)
                {
                    (CSceneManager.Get.CurrentScene as CSceneInGame).UIInGameManager.AllStopConsumeItem();

                    CGameDataManager.Get.PlayerInfo.UseConsumeItem(m_nItemIndex);
                    (CSceneManager.Get.CurrentScene as CSceneInGame).UIInGameManager.SetConsumeItemCountInfo();
                    CGameDataManager.Get.SaveAccountData();
                }
                // The callback runs before this GameObject is destroyed, so it still sees this
                // object alive.
                CallBackEvent();
                Destroy(this.transform.gameObject);
            }
        }
        else if(m_bPlayHammerAnimation == true)
        {
            // The tick is reset and the flag cleared before PlayItemAbility runs, so the ability
            // fires only once per PlayHammer call.
            m_fHammerTick += Time.deltaTime;
            if(m_fHammerTick >= m_fHammerTime)
            {
                m_fHammerTick = 0.0f;
                m_bPlayHammerAnimation = false;
                PlayItemAbility();
            }
        }
    }

}
