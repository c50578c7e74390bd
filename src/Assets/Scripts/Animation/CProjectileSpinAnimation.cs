/*
 * Loops the skeleton's "move" animation on track 0 when PlayAnimation gets true, and deactivates
 * the skeleton's GameObject when it gets false; the true branch never reactivates it.
 */
using UnityEngine;

public class CProjectileSpinAnimation : MonoBehaviour
{
    #region //////////////| Animation |//////////////
    [SerializeField]
    private Spine.Unity.SkeletonAnimation spine_TargetMove;
    #endregion


    private void Awake()
    {
        
    }

    // Use this for initialization
    void Start ()
    {
		
	}
    /// <summary>
    /// 애니메이션 재생
    /// </summary>
    /// <param name="bActive"></param>
    public void PlayAnimation(bool bActive = true)
    {
        if(bActive == true)
        {
            spine_TargetMove.AnimationState.SetAnimation(0, "move", true);
        }
        else
        {
            spine_TargetMove.gameObject.SetActive(false);
        }
    }

}
