using System.Collections.Generic;
using UnityEngine;

// 구역(9x9 블럭) 하나
public class CBlockAreaData
{
    public List<CTileData> m_lstTile = new List<CTileData>();

    public int BlockAreaIndex { get; set; }
    // 이전 구역에 대한 방향
    public E_Direction Direction { get; set; }
    // 구역 위치 (구역 단위, 위쪽이 +y)
    public Vector3 AreaPosition { get; set; }
}

// 타일 하나
public class CTileData
{
    public int m_nAreaIndex = 0;
    public int m_nTileIndex = 0;
    public bool m_bIsActive = false;
    public int m_nImageIndex = 0;

    // 이동 방향 (1st, 2nd)
    public List<E_Direction> m_lstObjectMoveDirection = new List<E_Direction>();
    // 포탈 출구 (없으면 null)
    public CAreaInfo m_pPortal = null;
    // 보석 생성기가 있는 타일
    public bool m_bDirectCreateOwner = false;

    // 장식 이미지
    public bool m_bUseEtc = false;
    public float m_fEtcImageAngle = 0;

    /// <summary>
    /// The board position is the area origin scaled by one area's side (TileLength * TileSize) plus
    /// the tile's offset inside its area. With TileLength 9 and TileSize 100, tiles in area (1, 0)
    /// start at x = 900.
    /// </summary>
    public CTileData(Vector3 vAreaPosition, int nTileIndex)
    {
        m_nTileIndex = nTileIndex;
        BlockAreaPosition = new Vector2(vAreaPosition.x, vAreaPosition.y);

        float fAreaLength = CMapInfoManager.Get.TileLength * CMapInfoManager.Get.TileSize;
        TileWorldPos = vAreaPosition * fAreaLength + CMapInfoManager.Get.TileIndexToLocalPosition(nTileIndex);
    }

    // 보드 위 위치 (모든 구역 공통 좌표)
    public Vector3 TileWorldPos { get; set; }
    public Vector2 BlockAreaPosition { get; set; }
}

// 포탈 출구 : 구역, 타일, 나오는 방향
public class CAreaInfo
{
    public int m_nAreaIndex = 0;
    public int m_nTileIndex = 0;
    public E_Direction m_eDirection = E_Direction.eNone;
}

// 구역 이동 정보 (카메라 이동)
public class CAreaMoveInfo
{
    public int m_nAreaIndex = 0;
    public Vector3 m_vStartPosition = Vector3.zero;
    public Vector3 m_vTargetPosition = Vector3.zero;

    // 구역 단위 위치를 보드 좌표로
    public void Init(int nTileLength, float fTileSize)
    {
        float fAreaLength = nTileLength * fTileSize;
        // Scales in place, so Init must run exactly once; a second call multiplies by the area
        // length again.
        m_vStartPosition *= fAreaLength;
        m_vTargetPosition *= fAreaLength;
    }
}
