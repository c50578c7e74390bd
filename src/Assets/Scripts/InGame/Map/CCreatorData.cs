/*
 * Describes what a stage spawns at the start. A jewel creator fixes an area index, a tile index
 * and a direction. An obstacle creator holds the obstacles for one tile, each with a type, a depth
 * and a level. Indices are set in the constructors, and world positions are set afterwards through
 * the public setters.
 */
using System.Collections.Generic;
using UnityEngine;

// 보석 생성기 (시작 보석 또는 구역 위쪽 생성기)
public class CJewelCreator
{
    private E_Direction m_eCreateDirection;

    public CJewelCreator(int nBlockAreaIndex, int nTileIndex, E_Direction eCreateDirection)
    {
        BlockAreaIndex = nBlockAreaIndex;
        TileIndex = nTileIndex;
        m_eCreateDirection = eCreateDirection;
        // Starts as eNone, so the creator draws from the gacha weights unless a caller later sets
        // a fixed type.
        CreateEntityObjectType = E_EntityObjectType.eNone;
    }

    public int BlockAreaIndex { get; private set; }
    public int TileIndex { get; private set; }
    public Vector3 CreatorWorldPos { get; set; }
    // eNone : Gacha 확률로 뽑는다
    public E_EntityObjectType CreateEntityObjectType { get; set; }
    // 타이머 보석의 턴 수
    public int TurnCount { get; set; }
}

// 타일 하나의 시작 장애물들
public class CObstacleCreator
{
    public List<CObstacleListData> m_lstObstacleListData = new List<CObstacleListData>();

    public CObstacleCreator(int nBlockAreaIndex, int nTileIndex)
    {
        BlockAreaIndex = nBlockAreaIndex;
        TileIndex = nTileIndex;
    }

    public int BlockAreaIndex { get; private set; }
    public int TileIndex { get; private set; }
    public Vector3 CreatorWorldPos { get; set; }

    /// <summary>
    /// Appends in call order and accepts duplicates, so the list keeps every obstacle exactly as
    /// given.
    /// </summary>
    public void AddInitObstacle(E_EntityObjectType eType, int nDepth, int nLevel)
    {
        CObstacleListData pData = new CObstacleListData();
        pData.CreateEntityObjectType = eType;
        pData.Depth = nDepth;
        pData.Level = nLevel;
        m_lstObstacleListData.Add(pData);
    }
}

public class CObstacleListData
{
    public E_EntityObjectType CreateEntityObjectType { get; set; } = E_EntityObjectType.eNone;
    public int Level { get; set; }
    public int Depth { get; set; }
}
