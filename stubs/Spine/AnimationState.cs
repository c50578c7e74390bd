// Stand-in for the spine-runtimes' Spine.AnimationState (Spine is not rebuilt): each track plays a named animation for a fixed time (1 s) and raises Complete at the end of each pass; an ended animation stays current, as in Spine. Nothing is drawn.
using System.Collections.Generic;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class Animation
    {
        public Animation(string name) { Name = name; }

        public string Name { get; private set; }
        // the stand-in has no skeleton data: every animation lasts one second
        public float Duration { get { return 1f; } }
    }

    public class TrackEntry
    {
        public event TrackEntryDelegate Complete;

        public int TrackIndex { get; internal set; }
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; internal set; }

        internal void OnComplete() { if (Complete != null) Complete(this); }
    }

    public class AnimationState
    {
        public event TrackEntryDelegate Complete;

        private readonly List<TrackEntry> m_listTrack = new List<TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (m_listTrack.Count <= trackIndex) m_listTrack.Add(null);
            TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop };
            m_listTrack[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < m_listTrack.Count ? m_listTrack[trackIndex] : null;
        }

        // advances every track; at the end of a pass: the entry's Complete, then the state's
        public void Update(float delta)
        {
            for (int i = 0; i < m_listTrack.Count; ++i)
            {
                TrackEntry entry = m_listTrack[i];
                if (entry == null) continue;
                float fDuration = entry.Animation.Duration;
                float fBefore = entry.TrackTime;
                entry.TrackTime += delta;
                bool bComplete = entry.Loop
                    ? (int)(entry.TrackTime / fDuration) > (int)(fBefore / fDuration)
                    : fBefore < fDuration && entry.TrackTime >= fDuration;
                if (!bComplete) continue;

                entry.OnComplete();
                if (Complete != null) Complete(entry);
            }
        }
    }
}
