/*
 * Slides a sprite through three phases while a background sprite fades, then runs an optional
 * callback and destroys its own GameObject. PlayCharacterAnimation records the sprite's start
 * position and enters phase 1. Update routes to a per-direction updater that moves the sprite with
 * Update_MoveArride and advances the phase on arrival. Phase 1 is a fast move to a fixed offset
 * while the background fades in. Phase 2 is a slow move, held for at least m_fCheckTime. Phase 3
 * is a fast return to the recorded start while the background fades out.
 */
using UnityEngine;
using System;

public class CUISuccessEffect : MonoBehaviour
{
    public UISprite m_pMainSprite;
    public UISprite m_pBgSprite;
    public GameObject m_pBubbleObject;

    //콜백 이벤트
    Action m_pEventCallBack;

    /// <summary>
    /// 0 is idle and 1 to 3 are the phases. Neither direction updater acts at 0.
    /// </summary>
    public int m_nMoveState = 0;

    /// <summary>
    /// Counts only during phase 2, where it is compared with m_fCheckTime.
    /// </summary>
    private float m_fMoveTick = 0;
    private float m_fMoveSpeed = 0;

    /// <summary>
    /// Speeds are in localPosition units per second.
    /// </summary>
    public float m_fFirstMoveSpeed = 1400.0f;
    public float m_fSecondMoveSpeed = 150.00f;
    /// <summary>
    /// Overwritten by InitSecondMove, to 0.6 for up and 1.2 for right.
    /// </summary>
    private float m_fCheckTime = 0.6f;
    public float m_fEndMoveSpeed = 1600.0f;

    /// <summary>
    /// The position phase 3 returns to, captured when the animation starts.
    /// </summary>
    private Vector3 m_vInitPosition = Vector3.zero;
    private Vector3 m_vStartPosition = Vector3.zero;
    private Vector3 m_vTargetPosition = Vector3.zero;

    /// <summary>
    /// Each step goes along this axis, not toward the target. Arrival therefore depends on the
    /// target lying in this direction from the current position.
    /// </summary>
    private Vector3 m_vDir = Vector3.zero;

    /// <summary>
    /// Update handles only eUp and eRight. Any other value leaves the sprite still.
    /// </summary>
    public E_Direction m_eDirection = E_Direction.eUp;

    // Use this for initialization
    void Start()
    {

    }

    public void PlayCharacterAnimation(Action eventCallBack = null)
    {
        Debug.Log("PlaySuccessCharacter():");

        // Captured before any movement so phase 3 can return exactly here.
        m_vInitPosition = m_pMainSprite.gameObject.transform.localPosition;

        m_pEventCallBack = eventCallBack;

        InitFirstMove();
    }

    void SetActiveCount(bool bActive)
    {
        m_pBubbleObject.SetActive(bActive);
    }

    void InitFirstMove()
    {
        if (m_eDirection == E_Direction.eUp)
        {
            CSoundManager.Get.PlaySound(Vector2.zero, "CharacterShow");

            m_vDir = Vector3.up;
            m_vStartPosition = m_pMainSprite.gameObject.transform.localPosition;
            m_vTargetPosition = m_vStartPosition;
            // Only y changes; x and z keep their current values.
            m_vTargetPosition.y = -150.0f;
        }
        else if (m_eDirection == E_Direction.eRight)
        {
            m_vDir = Vector3.right;
            m_vStartPosition = m_pMainSprite.gameObject.transform.localPosition;
            m_vTargetPosition = m_vStartPosition;

            m_vTargetPosition.x = -244.0f;
        }

        m_nMoveState = 1;
        m_fMoveTick = 0;

        m_fMoveSpeed = m_fFirstMoveSpeed;

        // For the right direction only, the bubble is hidden in phase 1, shown in phase 2 and
        // hidden again in phase 3.
        if (m_eDirection == E_Direction.eRight)
        {
            SetActiveCount(false);
        }

    }

    void InitSecondMove()
    {
        if (m_eDirection == E_Direction.eUp)
        {
            m_vDir = Vector3.up;
            m_vStartPosition = m_pMainSprite.gameObject.transform.localPosition;
            m_vTargetPosition = m_vStartPosition;

            m_vTargetPosition.y = -100.0f;
        }
        else if (m_eDirection == E_Direction.eRight)
        {
            m_vDir = Vector3.right;
            m_vStartPosition = m_pMainSprite.gameObject.transform.localPosition;
            // The target is the current position, so arrival is immediate and phase 2 lasts
            // exactly m_fCheckTime (1.2 s) in place.
            m_vTargetPosition = m_vStartPosition;
        }

        m_nMoveState = 2;
        m_fMoveTick = 0;

        m_fMoveSpeed = m_fSecondMoveSpeed;

        if (m_eDirection == E_Direction.eUp)
        {
            m_fCheckTime = 0.6f;
        }
        else if (m_eDirection == E_Direction.eRight)
        {
            m_fCheckTime = 1.20f;

            SetActiveCount(true);
        }
    }

    void InitEndMove()
    {
        if (m_eDirection == E_Direction.eUp)
        {
            m_vDir = Vector3.down;
            m_vStartPosition = m_pMainSprite.gameObject.transform.localPosition;
            m_vTargetPosition = m_vInitPosition;
        }
        else if (m_eDirection == E_Direction.eRight)
        {
            m_vDir = Vector3.left;
            m_vStartPosition = m_pMainSprite.gameObject.transform.localPosition;
            m_vTargetPosition = m_vInitPosition;
        }

        m_nMoveState = 3;
        m_fMoveTick = 0;

        m_fMoveSpeed = m_fEndMoveSpeed;

        if (m_eDirection == E_Direction.eRight)
        {
            SetActiveCount(false);
        }
    }

    void CallBackEvent()
    {
        // Reset before the callback, so the object is already idle while the callback runs.
        m_nMoveState = 0;

        if (m_pEventCallBack != null)
        {
            m_pEventCallBack();
        }

        // Unity's Destroy takes effect at the end of the frame, after the callback has returned.
        Destroy(this.gameObject);
    }

    //dir , state : 1 .. 3
    bool Update_MoveArride()
    {
        bool bArride = false;

        // For example, at 1400 units per second and a deltaTime of 0.016, one step moves 22.4
        // units.
        var vMove = m_vDir * (Time.deltaTime * m_fMoveSpeed);

        var fDistance = (m_vTargetPosition - m_pMainSprite.gameObject.transform.localPosition).magnitude;
        // Snapping to the target when the step would reach or pass it prevents overshoot, and it
        // makes a zero remaining distance count as arrived.
        if (vMove.magnitude >= fDistance)
        {
            bArride = true;

            m_pMainSprite.gameObject.transform.localPosition = m_vTargetPosition;
        }
        else
        {
            m_pMainSprite.gameObject.transform.localPosition += vMove;
        }

        return bArride;
    }

    public void Update_BgAlpha()
    {
        if (m_nMoveState == 1)
        {
            // Alpha changes by 1 per second and is clamped to the 0 to 1 range. Phase 1 raises it,
            // and any other phase lowers it.
            m_pBgSprite.alpha += Time.deltaTime * 1.0f;

            if (m_pBgSprite.alpha >= 1.0f)
            {
                m_pBgSprite.alpha = 1.0f;
            }
        }
        else
        {
            m_pBgSprite.alpha -= Time.deltaTime * 1.0f;

            if (m_pBgSprite.alpha <= 0.0f)
            {
                m_pBgSprite.alpha = 0.0f;
            }
        }
    }

    void Update_UpDirection()
    {
        if (m_nMoveState == 1)
        {
            Update_BgAlpha();

            if (Update_MoveArride() == true)
            {
                InitSecondMove();
            }
        }
        else if (m_nMoveState == 2)
        {
            m_fMoveTick += Time.deltaTime;

            // Both conditions must hold. Going up from -150 to -100 at 150 units per second takes
            // about 0.33 s, so the 0.6 s hold decides when phase 3 starts.
            if (Update_MoveArride() == true && m_fMoveTick >= m_fCheckTime)
            {
                InitEndMove();
            }
        }
        else if (m_nMoveState == 3)
        {
            Update_BgAlpha();

            if (Update_MoveArride() == true)
            {
                CallBackEvent();
            }
        }
    }

    /// <summary>
    /// Same phase logic as Update_UpDirection. The directions differ only in the targets, speeds
    /// and bubble handling set by the Init methods.
    /// </summary>
    void Update_RightDirection()
    {
        if (m_nMoveState == 1)
        {
            Update_BgAlpha();

            if (Update_MoveArride() == true)
            {
                InitSecondMove();

            }
        }
        else if (m_nMoveState == 2)
        {
            m_fMoveTick += Time.deltaTime;

            if (Update_MoveArride() == true && m_fMoveTick >= m_fCheckTime)
            {
                InitEndMove();
            }
        }
        else if (m_nMoveState == 3)
        {
            Update_BgAlpha();

            if (Update_MoveArride() == true)
            {
                CallBackEvent();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Both directions run one phase step per frame until CallBackEvent destroys the object.
        switch (m_eDirection)
        {
            case E_Direction.eUp:
                {
                    Update_UpDirection();
                }
                break;
            case E_Direction.eRight:
                {
                    Update_RightDirection();
                }
                break;
        }
    }
}
