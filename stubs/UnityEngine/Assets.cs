// Stand-in for UnityEngine's asset types and AudioSource (Unity is not rebuilt): text assets with their text, blank textures, silent 1 s clips; AudioSource keeps its state and plays nothing.

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private string m_strText;

        internal TextAsset(string strName, string strText) { m_strName = strName; m_strText = strText; }

        public string text { get { return m_strText; } }
        public override string ToString() { return m_strText; }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are dropped; Unity's texture keeps them.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class AudioClip : Object
    {
        public float length { get { return 1f; } }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool m_bPlaying = false;
        private float m_fStartTime = 0f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        // a clip that does not loop ends after its length
        public bool isPlaying { get { return m_bPlaying && clip != null && (loop || Time.time < m_fStartTime + clip.length); } }

        public void Play() { m_bPlaying = true; m_fStartTime = Time.time; }
        public void Stop() { m_bPlaying = false; }
    }
}
