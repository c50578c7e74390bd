/*
 * Holds one audio clip with its volume and a play limit; Playable is true only while currentCount
 * stays below m_nMaxLimitCount.
 */
using UnityEngine;

public class CSoundClipEntity
{
    public float m_fVolume = 1f;
    public int m_nMaxLimitCount;
    public AudioClip clip;
    public float lastAccessTime;
    public int currentCount;

    public bool Playable
    {
        get { return (m_nMaxLimitCount > currentCount) ? true : false; }
    }

    public CSoundClipEntity()
    {

    }
}
