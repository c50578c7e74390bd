using System.Collections.Generic;

// 스테이지 퀘스트
public class CQuestData
{
    private List<CEntityDestroyInfo> m_lstEntityDestroyInfo = new List<CEntityDestroyInfo>();

    public E_QuestCondition QuestCondition { get; set; } = E_QuestCondition.eNoen;
    // 장애물 퀘스트의 대상
    public E_EntityObjectType TargetEntityObjType { get; set; } = E_EntityObjectType.eNone;
    // 점수 퀘스트의 목표 점수
    public int Value { get; set; }
    // 장애물 퀘스트 진행 / 목표
    public int SuccessValue { get; set; }
    public int SuccessMaxValue { get; set; }

    // 보석 제거 퀘스트 목록
    public List<CEntityDestroyInfo> EntityDestroyListInfo
    {
        // Returns the stored list itself, so callers that edit it change this quest.
        get { return m_lstEntityDestroyInfo; }
    }

    public void AddEntityDestroyInfo(CEntityDestroyInfo pInfo)
    {
        // There is no duplicate check, so the same kind added twice becomes two separate entries.
        m_lstEntityDestroyInfo.Add(pInfo);
    }
}

// 보석 제거 퀘스트 하나 : 종류, 목표 수, 제거한 수
public class CEntityDestroyInfo
{
    public E_EntityDestroyKind Destroykind { get; set; } = E_EntityDestroyKind.eNone;
    public int Count { get; set; }
    public int SuccessCount { get; set; }
}
