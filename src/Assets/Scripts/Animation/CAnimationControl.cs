/*
 * Drives per-jewel visual effects from one state field that Update advances each frame. The
 * effects are a pop-in scale for creation, a timed bomb delay, a destroy effect that grows and
 * fades a circle sprite while Spine animations play, and a two-phase squash-and-recover for
 * dropping. Each start method sets the state, stores one completion callback and resets the timer
 * or scale it needs. EndEvent returns the state to eNone and invokes that callback. MainSprite
 * must be assigned before CreateJewel, StartDroping or StartDestroyJewel, because they scale or
 * disable it without a null check. While the state is eNone, Update advances the twinkle ring
 * started by PlayEndTwinkle instead.
 */
using UnityEngine;

public class CAnimationControl : MonoBehaviour
{
    /// <summary>
    /// Completion callback for the running event, and it may be null. Each start method overwrites
    /// it, so starting a new event before the previous one ends means the earlier callback is never
    /// called.
    /// </summary>
    private System.Action m_pEventCallBack;
    #region //////////////| Animation |//////////////
    /// <summary>
    /// State read by Update each frame. eNone means no event is running, which is the only time the
    /// twinkle ring advances.
    /// </summary>
    public enum E_AnimationControl
    {
        eNone = -1,
        eJewelCreating = 0,
        eJewelDestroying = 1,
        eBombDelaying = 2,
        eJewlDroping = 3,
        eJewlDroped = 4,
    }

    /// <summary>
    /// Spine skeletons that InitAnimation hides and the play methods reactivate. The six effect
    /// skeletons map one-to-one to the group types eJewel_1 through eJewel_6 in
    /// PlayJewelDestroyAnimation.
    /// </summary>
    [SerializeField]
    private Spine.Unity.SkeletonAnimation spine_Twinkle;
    [SerializeField]
    private Spine.Unity.SkeletonAnimation spine_BlockRemove;
    [SerializeField]
    private Spine.Unity.SkeletonAnimation spine_Effect_1;
    [SerializeField]
    private Spine.Unity.SkeletonAnimation spine_Effect_2;
    [SerializeField]
    private Spine.Unity.SkeletonAnimation spine_Effect_3;
    [SerializeField]
    private Spine.Unity.SkeletonAnimation spine_Effect_4;
    [SerializeField]
    private Spine.Unity.SkeletonAnimation spine_Effect_5;
    [SerializeField]
    private Spine.Unity.SkeletonAnimation spine_Effect_6;
    /// <summary>
    /// Ring sprite used by the destroy and twinkle effects. Every helper that touches it checks for
    /// null first, so a prefab without it still runs.
    /// </summary>
    [SerializeField]
    private UISprite m_pSpriteCircle;
    /// <summary>
    /// Not null-checked by InitActiveTimer or SetTimerCount, so it must be assigned before either
    /// is called.
    /// </summary>
    [SerializeField]
    private UILabel m_pTimerLabel;

    /// <summary>
    /// Duration and elapsed time for the timed states (bomb delay and destroy). InitTime sets both
    /// values together.
    /// </summary>
    private float m_fAniTime = 0.5f;
    private float m_fAniTick = 0.0f;

    /// <summary>
    /// Shared working scale. It holds the jewel scale while creating or dropping, and the circle
    /// scale while destroying or twinkling, so each start method resets it before use.
    /// </summary>
    private float m_fScale = 1.0f;
    private float m_fAlpha = 1.0f;
    /// <summary>
    /// Used only by dropping: 0.85 is the squash target, then Update sets it to 1.0 as the recovery
    /// target.
    /// </summary>
    private float m_fTargetScale = 1.0f;

    private E_AnimationControl m_eAnimationControl = E_AnimationControl.eNone;
    private E_EntityObjectType m_eGroupEntityObjectType = E_EntityObjectType.eNone;
    /// <summary>
    /// Spine animation name played on spine_BlockRemove. SetRemoveAnimationName replaces it before
    /// each destroy.
    /// </summary>
    private string m_strRemoveName = "end";

    private UISprite m_pMainSprite;
    #endregion
    #region //////////////| Twinkle |//////////////
    /// <summary>
    /// Twinkle ring timing, kept apart from the event timer so the twinkle can finish between
    /// events.
    /// </summary>
    private bool m_bPlayTwinkleAnimation;
    private float m_fTwinkleTick;
    private float m_fTwinkleTime = 1.0f;
    #endregion


    public UISprite MainSprite
    {
        set
        {
            m_pMainSprite = value;
        }
    }
    private void Awake()
    {
        // Keeps the ring hidden until a destroy or end-twinkle explicitly enables it.
        EnableCircleSprite(false);
    }

    // Use this for initialization
    void Start ()
    {
		
	}
    /// <summary>
    /// 애니메이션 초기화
    /// </summary>
    public void InitAnimation()
    {
        // Hides every skeleton; the play methods reactivate only the ones they use.
        spine_Twinkle.gameObject.SetActive(false);
        spine_BlockRemove.gameObject.SetActive(false);
        spine_Effect_1.gameObject.SetActive(false);
        spine_Effect_2.gameObject.SetActive(false);
        spine_Effect_3.gameObject.SetActive(false);
        spine_Effect_4.gameObject.SetActive(false);
        spine_Effect_5.gameObject.SetActive(false);
        spine_Effect_6.gameObject.SetActive(false);
    }
    private void InitTime(float fStartTime, float fCheckTime)
    {
        // Timed states end when the tick reaches the duration (>=), so a duration of 0 ends on the
        // first Update.
        m_fAniTick = fStartTime;
        m_fAniTime = fCheckTime;
    }
    /// <summary>
    /// 서클 스프라이트 설정
    /// </summary>
    /// <param name="bEnable"></param>
    private void EnableCircleSprite(bool bEnable)
    {
        if (m_pSpriteCircle != null)
        {
            m_pSpriteCircle.enabled = bEnable;
        }
    }
    private void ScaleCircleSprite(float fScale)
    {
        if (m_pSpriteCircle != null)
        {
            m_pSpriteCircle.transform.localScale = new Vector3(fScale, fScale, fScale);
        }
    }

    private void AlphaCircleSprite(float fAlpha)
    {
        // Destroy lowers alpha by 3 per second from 1.0, which drops below zero after about 0.33 s
        // of the 0.5 s effect. Negative values are therefore clamped to 0.
        if (fAlpha < 0)
        {
            fAlpha = 0.0f;
        }
        if (m_pSpriteCircle != null)
        {
            m_pSpriteCircle.alpha = fAlpha;
        }
    }
    /// <summary>
    /// 크기변환 보석
    /// </summary>
    /// <param name="fScale"></param>
    private void ScaleJewelEntity(float fScale)
    {
        // Throws if MainSprite was never assigned; scale is uniform on all three axes.
        m_pMainSprite.transform.localScale = new Vector3(fScale, fScale, fScale);
    }
    /// <summary>
    /// 타이머 텍스트 활성
    /// </summary>
    /// <param name="bActive"></param>
    public void InitActiveTimer(bool bActive)
    {
        m_pTimerLabel.gameObject.SetActive(bActive);
    }
    /// <summary>
    /// 타이머 설정
    /// </summary>
    /// <param name="nCount"></param>
    public void SetTimerCount(int nCount)
    {
        // The count is shown as plain integer text, for example 3 shows "3".
        m_pTimerLabel.text = nCount.ToString();
    }
    /// <summary>
    /// 보석 생성 애니메이션 시작
    /// </summary>
    public void CreateJewel(System.Action eventCallBack = null)
    {
        m_eAnimationControl = E_AnimationControl.eJewelCreating;
        m_pEventCallBack = eventCallBack;

        // Growing by 10 per second from 0.1, the jewel reaches full size in about 0.09 s (0.1 + 10
        // × 0.09 = 1.0).
        m_fScale = 0.1f;
        EnableCircleSprite(false);
        ScaleJewelEntity(m_fScale);
    }
    /// <summary>
    /// 보석 제거 딜레이 시작
    /// </summary>
    /// <param name="eventCallBack"></param>
    public void StartBombDelay(System.Action eventCallBack = null)
    {
        m_eAnimationControl = E_AnimationControl.eBombDelaying;
        m_pEventCallBack = eventCallBack;
        // Waits 0.55 s with no visual change, then EndEvent fires the callback.
        InitTime(0.0f, 0.55f);
    }
    /// <summary>
    /// 보석 제거 애니메이션 시작
    /// </summary>
    public void StartDestroyJewel(E_EntityObjectType eJewelGroupType, E_EntityObjectType eJewelObjectType, System.Action eventCallBack = null)
    {
        m_eAnimationControl = E_AnimationControl.eJewelDestroying;
        // The group type picks which colour effect plays, while the object type picks the removal
        // animation name.
        m_eGroupEntityObjectType = eJewelGroupType;
        // Must run before PlayJewelDestroyAnimation below, which reads m_strRemoveName.
        SetRemoveAnimationName(eJewelObjectType);
        m_pEventCallBack = eventCallBack;
        InitTime(0.0f, 0.5f);
        // The jewel sprite is hidden and reset to scale 1, so a creation or drop still in progress
        // leaves no partial scale behind.
        m_pMainSprite.enabled = false;

        // The ring starts at scale 0.1 with full alpha. Update grows it by 6 per second, giving
        // 0.1 + 6 × 0.5 = 3.1 at the 0.5 s end, with alpha already clamped to 0.
        m_fScale = 0.1f;
        m_fAlpha = 1.0f;
        ScaleJewelEntity(1.0f);
        EnableCircleSprite(true);
        ScaleCircleSprite(m_fScale);
        AlphaCircleSprite(m_fAlpha);

        PlayJewelDestroyAnimation();
    }
    /// <summary>
    /// 드랍 시작
    /// </summary>
    /// <param name="eventCallBack"></param>
    public void StartDroping(System.Action eventCallBack = null)
    {
        // A drop request is ignored while a destroy runs, so it cannot cancel the destroy or
        // replace its callback.
        if(m_eAnimationControl == E_AnimationControl.eJewelDestroying)
        {
            return;
        }
        m_eAnimationControl = E_AnimationControl.eJewlDroping;
        m_pEventCallBack = eventCallBack;
        // Squash from 1.0 to 0.85 at 5 per second takes 0.03 s. Recovery back to 1.0 at 2 per
        // second takes 0.075 s more.
        m_fScale = 1.0f;
        m_fTargetScale = 0.85f;
        EnableCircleSprite(false);
        ScaleJewelEntity(m_fScale);
    }
    /// <summary>
    /// 애니메이션 이름 설정
    /// </summary>
    public void SetRemoveAnimationName(E_EntityObjectType eJewelObjectType)
    {
        // Builds "op_" plus a suffix. eJewel_B1 to B6 reuse the same nb_ names as eJewel_1 to 6,
        // and any unlisted type falls back to "op_nb_1".
        string strName = "op_";
        switch (eJewelObjectType)
        {
            case E_EntityObjectType.eJewel_1:
                strName += "nb_1";
                break;
            case E_EntityObjectType.eJewel_2:
                strName += "nb_2";
                break;
            case E_EntityObjectType.eJewel_3:
                strName += "nb_3";
                break;
            case E_EntityObjectType.eJewel_4:
                strName += "nb_4";
                break;
            case E_EntityObjectType.eJewel_5:
                strName += "nb_5";
                break;
            case E_EntityObjectType.eJewel_6:
                strName += "nb_6";
                break;

            case E_EntityObjectType.eJewel_H1:
                strName += "sb_h1";
                break;
            case E_EntityObjectType.eJewel_H2:
                strName += "sb_h2";
                break;
            case E_EntityObjectType.eJewel_H3:
                strName += "sb_h3";
                break;
            case E_EntityObjectType.eJewel_H4:
                strName += "sb_h4";
                break;
            case E_EntityObjectType.eJewel_H5:
                strName += "sb_h5";
                break;
            case E_EntityObjectType.eJewel_H6:
                strName += "sb_h6";
                break;

            case E_EntityObjectType.eJewel_V1:
                strName += "sb_v1";
                break;
            case E_EntityObjectType.eJewel_V2:
                strName += "sb_v2";
                break;
            case E_EntityObjectType.eJewel_V3:
                strName += "sb_v3";
                break;
            case E_EntityObjectType.eJewel_V4:
                strName += "sb_v4";
                break;
            case E_EntityObjectType.eJewel_V5:
                strName += "sb_v5";
                break;
            case E_EntityObjectType.eJewel_V6:
                strName += "sb_v6";
                break;

            case E_EntityObjectType.eJewel_B1:
                strName += "nb_1";
                break;
            case E_EntityObjectType.eJewel_B2:
                strName += "nb_2";
                break;
            case E_EntityObjectType.eJewel_B3:
                strName += "nb_3";
                break;
            case E_EntityObjectType.eJewel_B4:
                strName += "nb_4";
                break;
            case E_EntityObjectType.eJewel_B5:
                strName += "nb_5";
                break;
            case E_EntityObjectType.eJewel_B6:
                strName += "nb_6";
                break;

            case E_EntityObjectType.eJewel_TB1:
                strName += "tb_1";
                break;
            case E_EntityObjectType.eJewel_TB2:
                strName += "tb_2";
                break;
            case E_EntityObjectType.eJewel_TB3:
                strName += "tb_3";
                break;
            case E_EntityObjectType.eJewel_TB4:
                strName += "tb_4";
                break;
            case E_EntityObjectType.eJewel_TB5:
                strName += "tb_5";
                break;
            case E_EntityObjectType.eJewel_TB6:
                strName += "tb_6";
                break;

            default:
                strName += "nb_1";
                break;
        }
        m_strRemoveName = strName;
    }
    /// <summary>
    /// 보석 제거 애니메이션 재생
    /// </summary>
    public void PlayJewelDestroyAnimation()
    {
        spine_BlockRemove.gameObject.SetActive(true);
        // Plays once, without looping, on track 0.
        spine_BlockRemove.AnimationState.SetAnimation(0, m_strRemoveName, false);
        // Only group types eJewel_1 to eJewel_6 add a colour effect. Any other group type plays
        // the removal animation alone.
        switch (m_eGroupEntityObjectType)
        {
            case E_EntityObjectType.eJewel_1:
                spine_Effect_1.gameObject.SetActive(true);
                spine_Effect_1.AnimationState.SetAnimation(0, "ing", false);
                break;
            case E_EntityObjectType.eJewel_2:
                spine_Effect_2.gameObject.SetActive(true);
                spine_Effect_2.AnimationState.SetAnimation(0, "ing", false);
                break;
            case E_EntityObjectType.eJewel_3:
                spine_Effect_3.gameObject.SetActive(true);
                spine_Effect_3.AnimationState.SetAnimation(0, "ing", false);
                break;
            case E_EntityObjectType.eJewel_4:
                spine_Effect_4.gameObject.SetActive(true);
                spine_Effect_4.AnimationState.SetAnimation(0, "ing", false);
                break;
            case E_EntityObjectType.eJewel_5:
                spine_Effect_5.gameObject.SetActive(true);
                spine_Effect_5.AnimationState.SetAnimation(0, "ing", false);
                break;
            case E_EntityObjectType.eJewel_6:
                spine_Effect_6.gameObject.SetActive(true);
                spine_Effect_6.AnimationState.SetAnimation(0, "ing", false);
                break;
        }
    }
    /// <summary>
    /// 이벤트 종료
    /// </summary>
    private void EndEvent()
    {
        // The state is reset before the callback runs, so a callback that starts another event,
        // such as StartDroping, keeps its new state and callback.
        m_eAnimationControl = E_AnimationControl.eNone;
        if(m_pEventCallBack != null)
            m_pEventCallBack();
    }
    /// <summary>
    /// 반짝이 재생
    /// </summary>
    public void PlayTwinkle()
    {
        spine_Twinkle.gameObject.SetActive(true);
        // Plays the sparkle without the ring or any timing; the end-twinkle variant below adds the
        // growing ring.
        spine_Twinkle.AnimationState.SetAnimation(0, "op", false);
    }
    /// <summary>
    /// 반짝이 종료 애니메이션을 하면서 리턴
    /// </summary>
    public void PlayEndTwinkle()
    {
        m_bPlayTwinkleAnimation = true;
        EnableCircleSprite(true);
        // Ring starts at 0.5 and grows 0.6 per second for 1 s, ending near 1.1. The shared
        // m_fScale is then reset to 1.0.
        m_fScale = 0.5f;
        m_fTwinkleTick = 0.0f;
        m_fTwinkleTime = 1.0f;
        spine_Twinkle.gameObject.SetActive(true);
        spine_Twinkle.AnimationState.SetAnimation(0, "op", false);
    }
    /// <summary>
    /// 반짝이 종료 애니메이션
    /// </summary>
    private void Update_TwinkleAnimation()
    {
        // Runs only while no event is active, because Update calls it just in the eNone branch.
        if(m_bPlayTwinkleAnimation == false)
        {
            return;
        }
        m_fTwinkleTick += Time.deltaTime;
        if(m_fTwinkleTick >= m_fTwinkleTime)
        {
            m_bPlayTwinkleAnimation = false;
            m_fTwinkleTick = 0.0f;
            // Restores the shared scale so a later event that reads m_fScale without resetting it
            // starts from 1.0.
            m_fScale = 1.0f;
            EnableCircleSprite(false);
        }
        else
        {
            m_fScale += Time.deltaTime * 0.6f;
            ScaleCircleSprite(m_fScale);
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Twinkle and events share m_fScale, so the twinkle ring pauses while any event runs.
        if(m_eAnimationControl == E_AnimationControl.eNone)
        {
            Update_TwinkleAnimation();
            return;
        }
        switch (m_eAnimationControl)
        {
            case E_AnimationControl.eJewelCreating:
                m_fScale += Time.deltaTime * 10.0f;
                // Clamped to exactly 1.0 before ending, so frame overshoot never leaves the jewel
                // oversized.
                if(m_fScale >= 1.0f)
                {
                    m_fScale = 1.0f;
                    ScaleJewelEntity(m_fScale);
                    EndEvent();
                }
                else
                {
                    ScaleJewelEntity(m_fScale);
                }
                break;
            case E_AnimationControl.eJewelDestroying:
                // Scale and alpha keep changing until the tick reaches 0.5 s. The main sprite
                // stays disabled after the event ends.
                m_fAniTick += Time.deltaTime;

                m_fScale += Time.deltaTime * 6.0f;
                m_fAlpha -= Time.deltaTime * 3.0f;
                ScaleCircleSprite(m_fScale);
                AlphaCircleSprite(m_fAlpha);

                if (m_fAniTick >= m_fAniTime)
                {
                    EndEvent();
                }
                break;
            case E_AnimationControl.eBombDelaying:
                m_fAniTick += Time.deltaTime;
                if (m_fAniTick >= m_fAniTime)
                {
                    EndEvent();
                }
                break;
            case E_AnimationControl.eJewlDroping:
                m_fScale -= Time.deltaTime * 5.0f;
                // On reaching the squash target, the state moves straight to eJewlDroped without
                // ending the event. The callback waits for the recovery.
                if (m_fScale <= m_fTargetScale)
                {
                    m_fScale = m_fTargetScale;
                    // Reuses the same field as the recovery target for eJewlDroped.
                    m_fTargetScale = 1.0f;
                    ScaleJewelEntity(m_fScale);
                    m_eAnimationControl = E_AnimationControl.eJewlDroped;
                }
                else
                {
                    ScaleJewelEntity(m_fScale);
                }
                break;
            case E_AnimationControl.eJewlDroped:
                // Recovers more slowly than the squash (2 versus 5 per second) and clamps to the
                // target before calling EndEvent.
                m_fScale += Time.deltaTime * 2.0f;
                if (m_fScale >= m_fTargetScale)
                {
                    m_fScale = m_fTargetScale;
                    ScaleJewelEntity(m_fScale);
                    EndEvent();
                }
                else
                {
                    ScaleJewelEntity(m_fScale);
                }
                break;
        }
    }

}
