/*
 * Holds one stage's data: star scores, the list of areas with a map from area position to area
 * index, jewel creators by area, the starting jewel and obstacle creators, and the gacha weights
 * for jewel types. The collections are handed out directly, so callers change the same lists and
 * dictionaries. CRandomCreateMng fills two parallel lists together, so index i of the type list
 * matches index i of the weight list.
 */
using System.Collections.Generic;
using UnityEngine;

// 스테이지 하나의 정보 (CMapInfoManager.InitializeStageInfo 가 스테이지 JSON 에서 채운다)
public class CStageData
{
    public int m_nStage = 0;
    public int m_nActCount = 0;

    // 별 조건 점수
    public int m_nStar1_Score = 0;
    public int m_nStar2_Score = 0;
    public int m_nStar3_Score = 0;

    // 진행 중인 구역, 구역 수
    public int m_nNowPlayBlock = 0;
    public int m_nMaxPlayBlockCount = 0;

    public CRandomCreateMng m_pRandomCreateMng = new CRandomCreateMng();

    public List<CBlockAreaData> m_lstAreaBlock = new List<CBlockAreaData>();
    // key : 구역 위치 (구역 단위), value : 구역 번호
    public Dictionary<Vector2, int> m_dicAreaBlockKey = new Dictionary<Vector2, int>();

    // key : 구역 번호, value : 그 구역의 보석 생성기
    private Dictionary<int, List<CJewelCreator>> m_dicJewelCreator = new Dictionary<int, List<CJewelCreator>>();
    // 시작 보석, 시작 장애물
    private List<CJewelCreator> m_lstFirstJewelCreator = new List<CJewelCreator>();
    private List<CObstacleCreator> m_lstFirstObstacleCreator = new List<CObstacleCreator>();

    public bool IsJewelCreatorActive { get; set; }
    public bool IsPlay { get; set; }

    public List<CJewelCreator> FirstJewelCreatorList
    {
        get { return m_lstFirstJewelCreator; }
    }

    public List<CObstacleCreator> FirstObstacleCreatorList
    {
        get { return m_lstFirstObstacleCreator; }
    }

    public void AddJewelCreator(int nAreaIndex, CJewelCreator pJewelCreator)
    {
        if (m_dicJewelCreator.ContainsKey(nAreaIndex) == false)
        {
            // The list is created on the first add for an area, so an area with no creators has no
            // key, and JewelCreatorList returns null for it.
            m_dicJewelCreator[nAreaIndex] = new List<CJewelCreator>();
        }
        m_dicJewelCreator[nAreaIndex].Add(pJewelCreator);
    }

    public void AddFirstJewelCreator(CJewelCreator pJewelCreator)
    {
        m_lstFirstJewelCreator.Add(pJewelCreator);
    }

    public void AddFirstObstacleCreator(CObstacleCreator pObstacleCreator)
    {
        m_lstFirstObstacleCreator.Add(pObstacleCreator);
    }

    public Dictionary<int, List<CJewelCreator>> GetAllJewelCreator()
    {
        return m_dicJewelCreator;
    }

    // 구역의 보석 생성기 (없으면 null)
    public List<CJewelCreator> JewelCreatorList(int nAreaIndex)
    {
        if (m_dicJewelCreator.ContainsKey(nAreaIndex) == false)
        {
            return null;
        }
        return m_dicJewelCreator[nAreaIndex];
    }

    // 구역이 스스로 보석을 생성하는지
    public bool IsAliveNowAreaCreator(int nAreaIndex)
    {
        List<CJewelCreator> lstCreator = JewelCreatorList(nAreaIndex);
        // A missing list and an empty list both count as an area that does not create jewels.
        return lstCreator != null && lstCreator.Count > 0;
    }
}

// 스테이지 Gacha 확률로 보석 종류 뽑기
public class CRandomCreateMng
{
    public List<E_EntityObjectType> m_lstRandomJewel = new List<E_EntityObjectType>();
    // 보석마다 확률 (누적 구간 [시작, 끝) 의 길이)
    private List<int> m_lstWeight = new List<int>();

    public void AddRandomCreateData(E_EntityObjectType eType, int nRangeStart, int nRangeEnd)
    {
        m_lstRandomJewel.Add(eType);
        // Only the width of the range is kept: a range of 30 to 80 becomes weight 50. Gaps and
        // overlaps between ranges are not checked.
        m_lstWeight.Add(nRangeEnd - nRangeStart);
    }

    public E_EntityObjectType GetRandomJewel()
    {
        return GetAliveRandomJewel(E_EntityObjectType.eNone);
    }

    // eExceptType 이 아닌 보석 뽑기 (그것밖에 없으면 그것)
    public E_EntityObjectType GetAliveRandomJewel(E_EntityObjectType eExceptType)
    {
        if (m_lstRandomJewel.Count <= 0)
        {
            return E_EntityObjectType.eNone;
        }

        int nTotal = 0;
        for (int i = 0; i < m_lstRandomJewel.Count; ++i)
        {
            if (m_lstRandomJewel[i] != eExceptType)
            {
                nTotal += m_lstWeight[i];
            }
        }
        // With no weight left, for example when every entry is the excluded type, the first entry
        // is returned even if it is the excluded one.
        if (nTotal <= 0)
        {
            return m_lstRandomJewel[0];
        }

        // The int overload of Random.Range excludes its upper bound, so nPick runs from 0 to
        // nTotal-1. With weights 30, 50, 20 and the second type excluded, nTotal is 50. A pick of
        // 40 passes the first entry and leaves 10, skips the second, and selects the third because
        // 10 < 20.
        int nPick = Random.Range(0, nTotal);
        for (int i = 0; i < m_lstRandomJewel.Count; ++i)
        {
            if (m_lstRandomJewel[i] == eExceptType)
            {
                continue;
            }
            if (nPick < m_lstWeight[i])
            {
                return m_lstRandomJewel[i];
            }
            nPick -= m_lstWeight[i];
        }
        return m_lstRandomJewel[m_lstRandomJewel.Count - 1];
    }
}
