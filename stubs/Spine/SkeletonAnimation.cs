// Stand-in for spine-unity's SkeletonRenderer and SkeletonAnimation (Spine is not rebuilt): the AnimationState advances by Time.deltaTime in Update; nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        private Spine.AnimationState m_pState;

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (m_pState == null) m_pState = new Spine.AnimationState();
                return m_pState;
            }
        }

        // the name of the animation on track 0 ("" before any)
        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.GetCurrent(0);
                return entry != null ? entry.Animation.Name : "";
            }
        }

        protected virtual void Update()
        {
            AnimationState.Update(Time.deltaTime);
        }
    }
}
