/*
 * Plays a flying icon for a quest item. InitQuestSuccessEffect sets the sprite for the object type
 * and starts a two-stage animation in Update: first the icon grows from scale 1 to 2, then it
 * shrinks to 0.5 while moving from the start to the target position. On arrival it reports to the
 * in-game UI and starts the scene's quest-end animation when the quest is complete. It then plays
 * a sound and destroys its own GameObject. m_nState drives this: 0 idle, 1 growing, 2 flying.
 */
using System.Collections.Generic;
using UnityEngine;

public class CQuestSuccessEffect : MonoBehaviour
{
    private CUIInGameManager m_pMainUI = null;
    private int m_nQuestKind = 0;
    private int m_nSuccessCount = 0;
    private E_EntityDestroyKind m_eEntityDestroyType = E_EntityDestroyKind.eNone;

    public UISprite m_pMainSprite;

    /// <summary>
    /// Stays 0 until InitQuestSuccessEffect runs, so an uninitialised effect does nothing.
    /// </summary>
    private int m_nState = 0;
    private float m_fScaleCheckTime = 1f;
    private float m_fScaleTimeLerp = 0f;

    private float m_fScale = 1f;
    private float m_fMaxScale = 2f;
    private Vector3 m_vStart = Vector3.zero;
    private Vector3 m_vTarget = Vector3.zero;
    private Vector3 m_vPosition = Vector3.zero;

    /// <summary>
    /// True when a destroy kind was given; completion is then judged by the quest's destroy list
    /// instead of m_nSuccessCount.
    /// </summary>
    private bool m_bOtherProcess = false;

    private void Start()
    {
        SetScale(m_fScale);
    }

    public void InitQuestSuccessEffect(CUIInGameManager pMainUI, int nQuestKind, E_EntityObjectType eObjectType, int nSuccessCount, Vector3 vStart, Vector3 vTarget, E_EntityDestroyKind eEntityDestroyType = E_EntityDestroyKind.eNone)
    {
        m_nState = 1;
        m_pMainUI = pMainUI;
        m_nQuestKind = nQuestKind;
        m_nSuccessCount = nSuccessCount;

        if (eEntityDestroyType != E_EntityDestroyKind.eNone)
        {
            m_bOtherProcess = true;
        }

        m_eEntityDestroyType = eEntityDestroyType;

        // The icon starts at vStart in world space; state 2 interpolates between these two stored
        // positions.
        transform.position = vStart;
        m_vStart = vStart;
        m_vTarget = vTarget;
        m_vPosition = m_vStart;

        InitTexture(eObjectType);
    }

    private void InitTexture(E_EntityObjectType eObjectType)
    {
        int nType = 0;

        // Unlisted types leave nType at 0, and the sprite keeps its current image unless the table
        // returns data for 0.
        switch (eObjectType)
        {
            case E_EntityObjectType.eJewel_1:
                nType = 10000101;
                break;
            case E_EntityObjectType.eJewel_2:
                nType = 10000102;
                break;
            case E_EntityObjectType.eJewel_3:
                nType = 10000103;
                break;
            case E_EntityObjectType.eJewel_4:
                nType = 10000104;
                break;
            case E_EntityObjectType.eJewel_5:
                nType = 10000105;
                break;
            case E_EntityObjectType.eJewel_6:
                nType = 10000106;
                break;
            case E_EntityObjectType.eJewel_H1:
                nType = 10000201;
                break;
            case E_EntityObjectType.eJewel_H2:
                nType = 10000202;
                break;
            case E_EntityObjectType.eJewel_H3:
                nType = 10000203;
                break;
            case E_EntityObjectType.eJewel_H4:
                nType = 10000204;
                break;
            case E_EntityObjectType.eJewel_H5:
                nType = 10000205;
                break;
            case E_EntityObjectType.eJewel_H6:
                nType = 10000206;
                break;
            case E_EntityObjectType.eJewel_V1:
                nType = 10000301;
                break;
            case E_EntityObjectType.eJewel_V2:
                nType = 10000302;
                break;
            case E_EntityObjectType.eJewel_V3:
                nType = 10000303;
                break;
            case E_EntityObjectType.eJewel_V4:
                nType = 10000304;
                break;
            case E_EntityObjectType.eJewel_V5:
                nType = 10000305;
                break;
            case E_EntityObjectType.eJewel_V6:
                nType = 10000306;
                break;
            case E_EntityObjectType.eJewel_B1:
                nType = 10000401;
                break;
            case E_EntityObjectType.eJewel_B2:
                nType = 10000402;
                break;
            case E_EntityObjectType.eJewel_B3:
                nType = 10000403;
                break;
            case E_EntityObjectType.eJewel_B4:
                nType = 10000404;
                break;
            case E_EntityObjectType.eJewel_B5:
                nType = 10000405;
                break;
            case E_EntityObjectType.eJewel_B6:
                nType = 10000406;
                break;
            case E_EntityObjectType.eJewel_TB1:
                nType = 10000701;
                break;
            case E_EntityObjectType.eJewel_TB2:
                nType = 10000702;
                break;
            case E_EntityObjectType.eJewel_TB3:
                nType = 10000703;
                break;
            case E_EntityObjectType.eJewel_TB4:
                nType = 10000704;
                break;
            case E_EntityObjectType.eJewel_TB5:
                nType = 10000705;
                break;
            case E_EntityObjectType.eJewel_TB6:
                nType = 10000706;
                break;
            case E_EntityObjectType.eStarItem:
                nType = 10050100;
                break;
            case E_EntityObjectType.eMovingItem:
                nType = 10100100;
                break;
        }
        DImage pData = CDataScriptManager.Get.ImageTable.GetData(nType);

        if (pData != null)
        {
            m_pMainSprite.atlas = CResourceManager.Get.GetAtlas(pData.AtlasName);
            m_pMainSprite.spriteName = pData.FileName;
        }
    }

    void SetScale(float fScale)
    {
        transform.localScale = new Vector3(fScale, fScale, fScale);
    }

    void Update()
    {
        switch (m_nState)
        {
            case 1:
                {
                    bool bLerpEnd = false;
                    // At rate 2.5 the grow takes 0.4 s; after 0.2 s the progress is 0.5 and the
                    // scale 1.5.
                    m_fScaleTimeLerp += Time.deltaTime * 2.5f;
                    if (m_fScaleTimeLerp >= m_fScaleCheckTime)
                    {
                        // Clamped so the final frame lands exactly on the maximum scale before the
                        // state switches.
                        m_fScaleTimeLerp = m_fScaleCheckTime;
                        bLerpEnd = true;
                    }

                    m_fScale = Mathf.Lerp(1f, m_fMaxScale, m_fScaleTimeLerp);

                    SetScale(m_fScale);

                    if (bLerpEnd)
                    {
                        m_fScaleTimeLerp = 0f;
                        m_nState = 2;
                        m_fMaxScale = m_fScale;   // the shrink starts from the grown size
                        m_fScale = 2f;
                    }
                }
                break;
            case 2:
                {
                    bool bLerpEnd = false;
                    // At rate 3 the flight takes a third of a second, with scale and position
                    // driven by the same progress value.
                    m_fScaleTimeLerp += Time.deltaTime * 3f;
                    if (m_fScaleTimeLerp >= m_fScaleCheckTime)
                    {
                        m_fScaleTimeLerp = m_fScaleCheckTime;
                        bLerpEnd = true;
                    }

                    m_fScale = Mathf.Lerp(m_fMaxScale, 0.5f, m_fScaleTimeLerp);

                    SetScale(m_fScale);

                    // At progress 0.5 the icon is midway between start and target, at scale 1.25.
                    m_vPosition = Vector3.Lerp(m_vStart, m_vTarget, m_fScaleTimeLerp);
                    transform.position = m_vPosition;

                    if (bLerpEnd)
                    {
                        m_nState = 0;
                        // The UI receives the quest kind, the carried count and the destroy kind
                        // before completion is checked.
                        m_pMainUI.SetArrideSuccessEffect(m_nQuestKind, m_nSuccessCount, m_eEntityDestroyType);
                        if (!m_bOtherProcess)
                        {
                            // The quest ends when an icon carrying a count of at least
                            // SuccessMaxValue arrives; both branches cast the current scene to
                            // CSceneInGame, which throws if another scene is current.
                            if (m_nSuccessCount >= CMapInfoManager.Get.m_pNowQuest.SuccessMaxValue)
                            {
                                ((CSceneInGame)CSceneManager.Get.CurrentScene).SuccessQuestEndAnimationStart();
                            }
                        }
                        else
                        {
                            // Each destroy entry that has reached its count is clamped to it and
                            // counted; the quest ends only when every entry is complete, and an
                            // empty list never ends it here. Two entries at 3 of 3 and 5 of 4
                            // become 3 and 4 and finish the quest.
                            int nEndCount = 0;
                            List<CEntityDestroyInfo> lstInfo = CMapInfoManager.Get.m_pNowQuest.EntityDestroyListInfo;
                            foreach (CEntityDestroyInfo item in lstInfo)
                            {
                                if (item.SuccessCount >= item.Count)
                                {
                                    item.SuccessCount = item.Count;
                                    nEndCount++;
                                }
                            }
                            if(nEndCount > 0 && nEndCount >= lstInfo.Count)
                            {
                                ((CSceneInGame)CSceneManager.Get.CurrentScene).SuccessQuestEndAnimationStart();
                            }
                        }
                        CSoundManager.Get.PlaySound(Vector3.zero, "TargetIn", 0f);

                        // Destroying the GameObject ends the effect; nothing here reuses it.
                        Destroy(transform.gameObject);
                    }
                }
                break;
        }
    }
}
