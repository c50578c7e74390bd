using UnityEngine;

// FPS overlay: counts the frames of each half second and shows the rate.
public class CFPSCounter : MonoBehaviour
{
    private const float m_fUpdateInterval = 0.5f;
    private int m_nFrames = 0;
    private float m_fTime = 0f;
    private float m_fFps = 0f;

    void Update()
    {
        m_nFrames++;
        m_fTime += Time.deltaTime;
        if (m_fTime >= m_fUpdateInterval)
        {
            // Average over the window: 31 frames in 0.52 s gives about 59.6, shown as 60.
            m_fFps = m_nFrames / m_fTime;
            m_nFrames = 0;
            m_fTime = 0f;
        }
    }

    void OnGUI()
    {
        GUILayout.Label(string.Format("FPS: {0:0}", m_fFps));
    }
}
