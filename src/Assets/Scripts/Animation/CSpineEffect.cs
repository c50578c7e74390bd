/*
 * Plays the Spine animation "animation" once at Start and destroys the whole GameObject after
 * m_fLifeTime seconds (0.334 by default). Setting the public m_bReset flag restarts that countdown
 * on the next frame without replaying the animation.
 */
using UnityEngine;

public class CSpineEffect : MonoBehaviour
{
    [SerializeField]
    private Spine.Unity.SkeletonAnimation spine_Animation;

    private float m_fLifeTick;
    public bool m_bReset;
    public float m_fLifeTime = 0.334f;

    // Use this for initialization
    void Start ()
    {
        PlayAnimation();
    }

    public void PlayAnimation()
    {
        spine_Animation.AnimationState.SetAnimation(0, "animation", false);    
    }

    void Update()
    {
        if (m_bReset == true)
        {
            m_bReset = false;
            m_fLifeTick = 0.0f;
            return;
        }
        m_fLifeTick += Time.deltaTime;
        if (m_fLifeTick >= m_fLifeTime)
        {
            Destroy(this.transform.gameObject);
        }
    }

}
