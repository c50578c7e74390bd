/*
 * Holds one map tile. InitTileEntity loads its area, index, flow directions, portal info and image
 * from a CTileData. InitParentTile, InitDirectionChildTile and InitPortalOutputDirection then link
 * it to other tiles looked up through CMapInfoManager.Get.GetTileEntity, so those tiles must
 * already be findable there when they run. Neighbours come from GetNextDirectTile, which turns the
 * tile index into a column and row in a square of TileLength tiles; when a step leaves that
 * square, it moves into the adjacent area using the stage's area key table.
 * GetNextDirectTileEntity hands out the cached neighbours by slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTileEntity : CEntityBase
{
    [SerializeField]
    private CTileEntity m_pParentTileEntity = null;
    [SerializeField]
    private CJewelEntity m_pOwnerJewelEntity = null;

    public CTileEntity ParentTileEntity
    {
        get { return m_pParentTileEntity; }
        set { m_pParentTileEntity = value; }
    }
    public CJewelEntity OwnerJewelEntity
    {
        get { return m_pOwnerJewelEntity; }
        set { m_pOwnerJewelEntity = value; }
    }

    [SerializeField]
    private List<E_Direction> m_lstDirect = new List<E_Direction>();
    public List<E_Direction> Direction { get { return m_lstDirect; } }

    [SerializeField]
    private CAreaInfo m_pTileAreaInfo;
    public bool IsDirectCreateOwner { get { return m_bDirectCreateOwner; } }

    [SerializeField]
    private bool m_bDirectCreateOwner;

    /// <summary>
    /// Filled by InitDirectionChildTile with four slots: 0 straight ahead, 1 and 2 the two
    /// diagonals ahead, 3 the step in the second direction; entries may be null.
    /// </summary>
    [SerializeField]
    private List<CTileEntity> m_lstNextDirectionEntity = new List<CTileEntity>();

    public CAreaInfo TileAreaInfo
    {
        get { return m_pTileAreaInfo; }
        set { m_pTileAreaInfo = value; }
    }

    //--------------------------------------------------

    void Awake()
    {
        base.Awake();
    }

    void Start()
    {
    }

    public void InitTileEntity(CTileData pTileData)
    {
        m_eEntityKind = E_EntityKind.eTile;
        m_nAreaIndex = pTileData.m_nAreaIndex;
        m_nTileIndex = pTileData.m_nTileIndex;
        m_bDirectCreateOwner = pTileData.m_bDirectCreateOwner;

        // Appended rather than replaced, so this runs on a tile whose direction list is still
        // empty.
        foreach (var item in pTileData.m_lstObjectMoveDirection)
        {
            m_lstDirect.Add(item);
        }

        m_pTileAreaInfo = pTileData.m_pPortal;

        InitSprite();

        if (m_pMainSprite == null)
        {
            Debug.LogError("m_pMainSprite == null");
            return;
        }

        DImage pData = CDataScriptManager.Get.ImageTable.GetData(pTileData.m_nImageIndex);
        if (pData != null)
        {
            SetItemImage(pData.AtlasName, pData.FileName, m_pMainSprite);
            // IsActive is set only when the image data was found.
            IsActive = pTileData.m_bIsActive;

            if (pTileData.m_bIsActive == false)
            {
                // An inactive tile is either drawn nearly transparent or, when m_bUseEtc is set,
                // shown at full alpha rotated by its angle.
                if (!pTileData.m_bUseEtc)
                    m_pMainSprite.alpha = 0.1f;
                else
                {
                    Vector3 vRotate = new Vector3(0f, 0f, pTileData.m_fEtcImageAngle);
                    SetRotateImage(vRotate);
                }
            }
        }
    }

    void SetRotateImage(Vector3 vRotate)
    {
        m_pMainSprite.transform.rotation = Quaternion.Euler(vRotate);
    }

    /// <summary>
    /// Returns the tile nAccountX columns and nAccountY rows away. It returns null when the main
    /// direction is eNone, when the step leaves the area and bIsOnlyEqualAreaCheck is set, or when
    /// no area exists on that side.
    /// </summary>
    CTileEntity GetNextDirectTile(int nAccountX, int nAccountY, bool bIsOnlyEqualAreaCheck = false)
    {
        CTileEntity pNextDirectTileEntity = null;

        // Index to grid: with TileLength 9, index 17 is column 8, row 1.
        int nX = TileIndex % CMapInfoManager.Get.TileLength;
        int nY = TileIndex / CMapInfoManager.Get.TileLength;

        nX += nAccountX;
        nY += nAccountY;

        int nNextIndex = 0;

        if (m_lstDirect[0] != E_Direction.eNone)
        {
            if (nX < 0 || nX >= CMapInfoManager.Get.TileLength || nY < 0 || nY >= CMapInfoManager.Get.TileLength)
            {
                if (!bIsOnlyEqualAreaCheck)
                {
                    int n_x_index = 0, n_y_index = 0;

                    if (nX < 0)
                        n_x_index = -1;
                    else if (nX >= CMapInfoManager.Get.TileLength)
                        n_x_index = 1;

                    if (nY < 0)
                        n_y_index = -1;
                    else if (nY >= CMapInfoManager.Get.TileLength)
                        n_y_index = 1;

                    // Rows grow downward while area Y grows upward, hence the subtraction:
                    // stepping above row 0 looks up the area at Y + 1.
                    Vector2 vKey = new Vector2(m_nAreaPositionX + n_x_index, m_nAreaPositionY - n_y_index);

                    if (CMapInfoManager.Get.CurrentStageData.m_dicAreaBlockKey.ContainsKey(vKey))
                    {
                        int nNextAreaIndex = CMapInfoManager.Get.CurrentStageData.m_dicAreaBlockKey[vKey];

                        // Wraps into the neighbouring area: with TileLength 9, column 9 of row 1
                        // becomes column 0, index 9 in the next area.
                        if (nX < 0)
                            nX += CMapInfoManager.Get.TileLength;
                        if (nX >= CMapInfoManager.Get.TileLength)
                            nX -= CMapInfoManager.Get.TileLength;
                        if (nY < 0)
                            nY += CMapInfoManager.Get.TileLength;
                        else if (nY >= CMapInfoManager.Get.TileLength)
                            nY -= CMapInfoManager.Get.TileLength;

                        nNextIndex = nY * CMapInfoManager.Get.TileLength + nX;

                        pNextDirectTileEntity = CMapInfoManager.Get.GetTileEntity(nNextAreaIndex, nNextIndex);

                        if (pNextDirectTileEntity == null)
                        {
                            Debug.LogError("Error : pNextDirectTileEntity == null : nTileIndex = " + nNextIndex);
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                nNextIndex = nY * CMapInfoManager.Get.TileLength + nX;
                pNextDirectTileEntity = CMapInfoManager.Get.GetTileEntity(m_nAreaIndex, nNextIndex);

                if (pNextDirectTileEntity == null)
                {
                    Debug.LogError("Error : pNextDirectTileEntity == null : nTileIndex = " + nNextIndex);
                }
            }
        }

        return pNextDirectTileEntity;
    }

    public void InitDirectionChildTile()
    {
        // Inactive tiles keep an empty list, so GetNextDirectTileEntity returns null for them.
        if (!m_bActive)
            return;

        CTileEntity pNextDirectTileEntity = null;

        int nX = TileIndex % CMapInfoManager.Get.TileLength;
        int nY = TileIndex / CMapInfoManager.Get.TileLength;

        int nChkIndex_X = 0;
        int nChkIndex_Y = 0;

        switch (m_lstDirect[0])
        {
            case E_Direction.eLeft: nChkIndex_X = -1; break;
            case E_Direction.eRight: nChkIndex_X = 1; break;
            case E_Direction.eUp: nChkIndex_Y = -1; break;
            case E_Direction.eDown: nChkIndex_Y = 1; break;
        }

        pNextDirectTileEntity = GetNextDirectTile(nChkIndex_X, nChkIndex_Y);
        m_lstNextDirectionEntity.Add(pNextDirectTileEntity);


        // These two switches pick the diagonals ahead: for eRight, (1,1) then (1,-1); for eUp,
        // (1,-1) then (-1,-1).
        switch (m_lstDirect[0])
        {
            case E_Direction.eLeft: nChkIndex_X = -1; nChkIndex_Y = -1; break;
            case E_Direction.eRight: nChkIndex_X = 1; nChkIndex_Y = 1; break;
            case E_Direction.eUp: nChkIndex_X = 1; nChkIndex_Y = -1; break;
            case E_Direction.eDown: nChkIndex_X = -1; nChkIndex_Y = 1; break;
        }

        pNextDirectTileEntity = GetNextDirectTile(nChkIndex_X, nChkIndex_Y);
        m_lstNextDirectionEntity.Add(pNextDirectTileEntity);


        switch (m_lstDirect[0])
        {
            case E_Direction.eLeft: nChkIndex_X = -1; nChkIndex_Y = 1; break;
            case E_Direction.eRight: nChkIndex_X = 1; nChkIndex_Y = -1; break;
            case E_Direction.eUp: nChkIndex_X = -1; nChkIndex_Y = -1; break;
            case E_Direction.eDown: nChkIndex_X = 1; nChkIndex_Y = 1; break;
        }

        pNextDirectTileEntity = GetNextDirectTile(nChkIndex_X, nChkIndex_Y);
        m_lstNextDirectionEntity.Add(pNextDirectTileEntity);


        nChkIndex_X = 0;
        nChkIndex_Y = 0;

        // m_lstDirect needs at least two entries here; if the second direction matches no case,
        // the offset stays (0,0) and this slot gets the tile at this tile's own position.
        switch (m_lstDirect[1])
        {
            case E_Direction.eLeft: nChkIndex_X = -1; break;
            case E_Direction.eRight: nChkIndex_X = 1; break;
            case E_Direction.eUp: nChkIndex_Y = -1; break;
            case E_Direction.eDown: nChkIndex_Y = 1; break;
        }

        pNextDirectTileEntity = GetNextDirectTile(nChkIndex_X, nChkIndex_Y);
        m_lstNextDirectionEntity.Add(pNextDirectTileEntity);
    }

    public void InitParentTile()
    {
        CTileEntity pNextDirectTileEntity = null;

        int nX = TileIndex % CMapInfoManager.Get.TileLength;
        int nY = TileIndex / CMapInfoManager.Get.TileLength;

        int nChkIndex_X = 0;
        int nChkIndex_Y = 0;

        switch (m_lstDirect[0])
        {
            case E_Direction.eLeft: nChkIndex_X = -1; break;
            case E_Direction.eRight: nChkIndex_X = 1; break;
            case E_Direction.eUp: nChkIndex_Y = -1; break;
            case E_Direction.eDown: nChkIndex_Y = 1; break;
        }

        pNextDirectTileEntity = GetNextDirectTile(nChkIndex_X, nChkIndex_Y);

        // The tile this one flows into takes this tile as its parent, unless this tile carries
        // TileAreaInfo, in which case that tile's parent is cleared.
        if (pNextDirectTileEntity != null)
        {
            if (TileAreaInfo != null)
            {
                // Area 넘어가는 타일의 경우
                pNextDirectTileEntity.ParentTileEntity = null;
            }
            else
            {
                pNextDirectTileEntity.ParentTileEntity = this;
            }
        }
    }


    public void InitPortalOutputDirection()
    {
        if (m_pTileAreaInfo != null)
        {
            // Looks up the portal's exit tile and copies its main direction into the CAreaInfo, so
            // the portal records the direction objects leave in.
            CTileEntity pOutTile = CMapInfoManager.Get.GetTileEntity(m_pTileAreaInfo.m_nAreaIndex, m_pTileAreaInfo.m_nTileIndex);
            if (pOutTile != null && pOutTile.m_lstDirect.Count > 0)
            {
                m_pTileAreaInfo.m_eDirection = pOutTile.m_lstDirect[0];
            }
            else
            {
                Debug.LogError("pOutTile == null || pOutTile.m_lstDirect.Count == 0");
            }
        }

    }

    /// <summary>
    /// nKey must be a slot filled by InitDirectionChildTile (0 to 3); only an empty list yields
    /// null.
    /// </summary>
    public CTileEntity GetNextDirectTileEntity(int nKey)
    {
        if (m_lstNextDirectionEntity.Count == 0)
        {
            return null;
        }
        return m_lstNextDirectionEntity[nKey];
    }

    void Update()
    {
    }
}
