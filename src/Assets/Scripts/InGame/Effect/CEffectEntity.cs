/*
 * Groups a set of CEffectParticle children into one pooled effect. InitStart places it and gives
 * each particle a sprite, alternating left and right directions. Update can keep it offset from
 * another object. Each particle reports the end of its life through EndLife, and once all have
 * done so the effect is handed back to CMapInfoManager.
 */
using UnityEngine;
using System.Collections.Generic;

//--------------------------------------------------

public class CEffectEntity : MonoBehaviour
{
    /// <summary>
    /// Setting this flag, for instance from the inspector, restarts every particle on the next
    /// Update.
    /// </summary>
    public bool m_bReset = false;
    private int m_nEndCount = 0;
    private bool m_bUseCameraMove = false;

    [SerializeField]
    private List<CEffectParticle> m_lstParticle = new List<CEffectParticle>();

    private Vector3 m_vFirstPosition = Vector3.zero;
    private GameObject m_pEntityMain = null;

    void Start()
    {

    }

    public void Reset()
    {
        foreach(var item in m_lstParticle)
        {
            item.Reset();
        }
    }

    public void InitStart(E_EntityObjectType eType, Vector3 vPosition, int nLevel)
    {
        transform.localPosition = vPosition;
        m_vFirstPosition = vPosition;

        bool bDirection = true;


        // The first particle gets eLeft, the second eRight, the third eLeft again, and so on.
        foreach (var item in m_lstParticle)
        {
            E_Direction eDir = E_Direction.eLeft;
            if (!bDirection)
                eDir = E_Direction.eRight;
            bDirection = !bDirection;

            item.InitSprite(eType, eDir, nLevel);
        }
    }

    public void SetMoveCameraInfo(GameObject pEntityMain)
    {
        m_bUseCameraMove = true;
        m_pEntityMain = pEntityMain;
    }

    public void EndLife()
    {
        m_nEndCount++;

        // Each particle reports once per life, so with three particles the third call releases the
        // effect; the counter returns to zero so a reused effect counts from scratch.
        if (m_nEndCount >= m_lstParticle.Count)
        {
            m_nEndCount = 0;

            m_bUseCameraMove = false;
            CMapInfoManager.Get.ReleaseEffect(this);
        }
    }

    void Update()
    {
        if (m_bUseCameraMove)
        {
            // The spawn position acts as an offset from the followed object, so the effect moves
            // with it every frame.
            transform.localPosition = m_vFirstPosition + m_pEntityMain.transform.localPosition;
        }

        if(m_bReset)
        {
            m_bReset = false;
            Reset();
        }
    }
}
