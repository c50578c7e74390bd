/*
 * Plays background music and positional sound effects. Effect clips are loaded on first use from
 * the sound data table, cached by name with a last access time, and dropped by a coroutine started
 * in Start that calls ReleaseClips every 10 seconds. Effects play on a pool of AudioSources found
 * under the Effect child in Awake, and PlaySound takes an idle one. Background music is chosen by
 * index into m_pBgmClips, and PlayBGM fades the old track out and the new one in. The on/off
 * switches come from the registry through SetSoundInfo, and Initialize must run first because
 * DirectPlayBGM, SetSwichBGM and the fade-in use m_pBgmSource without a null check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security;
using System;

/// <summary>
/// 사운드 매니저.
/// </summary>
public class CSoundManager : MonoBehaviour
{
    #region Object

    /// <summary>
    /// GameObject 이름들
    /// </summary>
    public static class ObjectName
    {
        /// <summary>
        /// 소유자 이름
        /// </summary>
        public const string Owner = "SoundManager";

        /// <summary>
        /// Name of the child node whose descendant AudioSources become the effect pool in Awake.
        /// </summary>
        public const string FXEffect = "Effect";
        
        /// <summary>
        /// Name of the child node whose first AudioSource plays UI button clicks.
        /// </summary>
        public const string UiButton = "UiButton";
    }

    #endregion

    #region Member Variables

    /// <summary>
    /// 자신의 Transform.
    /// </summary>
    private Transform cachedTransform;

	/// <summary>
	/// 배경음 클립.
	/// </summary>
	public AudioClip[] m_pBgmClips;
    /// <summary>
    /// Clip assigned to the button source on every PlayUiButton call.
    /// </summary>
    public AudioClip m_pUiButtonClips;

    /// <summary>
    /// 배경음 클립소스.
    /// </summary>
    AudioSource m_pBgmSource;
	/// <summary>
	/// 효과음 소스들.
	/// </summary>
	AudioSource[] m_pAudioSourceArray;
    /// <summary>
    /// UI전용 버튼사운드.
    /// </summary>
    AudioSource m_UiButtonSource;
    /// <summary>
    /// 효과음이 들리는 최대 거리.
    /// </summary>
    public float m_fSoundFXMaxDistance = 15.0f;
    /// <summary>
    /// Square of m_fSoundFXMaxDistance, computed once in Awake, so later changes to the distance do
    /// not update it.
    /// </summary>
    float m_fSoundFXMaxDistanceSQR;

    /// <summary>
    /// 클립 메모리 해제 시간.(단위 - 초)
    /// </summary>
    public float m_fClipReleaseDelay = 30.0f;

    /// <summary>
    /// While false, PlayBGM returns without changing the track; SetSwichBGM writes it.
    /// </summary>
    bool m_bSwichBGM = true;
    bool m_bSwichEffectSound = true;

    /// <summary>
    /// 효과음 리스트.
    /// </summary>
    Dictionary< string, CSoundClipEntity > m_DicClipTable = new Dictionary< string, CSoundClipEntity >();

	/// <summary>
	/// 배경음 볼륨.
	/// </summary>
	float m_fBgmVolume = 1.0f;
	/// <summary>
	/// 효과음 볼륨.
	/// </summary>
	float m_fFxVolume = 1.0f;

	/// <summary>
	/// 현재 배경음 인덱스.
	/// </summary>
	int m_nCurrentBGMIndex = -1;
    #endregion

    #region Property

    /// <summary>
    /// 인스턴스
    /// </summary>
    public static CSoundManager Get
    {
        get { return CProjectManager.Get.SoundManager; }
    }
    /// <summary>
    /// 배경음 볼륨.
    /// </summary>
    public float BGMVolume
    {
        get { return m_fBgmVolume; }
        // Applies at once to the playing source if there is one; the fade-in in PlayBGMProcess
        // also reads this value as its target.
        set
        {
            m_fBgmVolume = value;
            if (m_pBgmSource != null)
            {
                m_pBgmSource.volume = value;
            }
        }
    }

    /// <summary>
    /// 효과음 볼륨.
    /// </summary>
    public float FXVolume
    {
        get { return m_fFxVolume; }
        // Pushes the volume to NGUI's global sound volume and to every pooled effect source.
        set
        {
            m_fFxVolume = value;
            NGUITools.soundVolume = m_fFxVolume;
            SetFXVolume();
        }
    }
    #endregion

    #region Function

    /// <summary>
    /// 처음 실행
    /// </summary>
    void Awake()
    {
        cachedTransform = transform;
        Transform fxNode = transform.Find(ObjectName.FXEffect);
        // If the node is missing, Awake logs and returns, leaving the pool, the squared distance
        // and the button source unset.
        if (fxNode == null)
        {
            Debug.LogError("EodSoundManager has not " + ObjectName.FXEffect + " Node. ");
            return;
        }
        m_pAudioSourceArray = fxNode.GetComponentsInChildren<AudioSource>();
        m_fSoundFXMaxDistanceSQR = m_fSoundFXMaxDistance * m_fSoundFXMaxDistance;

        Transform buttonNode = transform.Find(ObjectName.UiButton);
        m_UiButtonSource = buttonNode.GetComponentInChildren<AudioSource>();
    }

    /// <summary>
    /// 첫 갱신 전 초기 실행
    /// </summary>
    void Start()
    {
        // Starts the release loop. PlayBGM stops all coroutines and then starts this loop again.
        StartCoroutine(UpdateReleaseClips());
    }

    /// <summary>
    /// 초기화.
    /// </summary>
    public void Initialize()
    {
        m_pBgmSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Clip 제거
    /// </summary>
    public void ClearClips()
    {
        m_DicClipTable.Clear();
    }

    /// <summary>
    /// True plays at volume 1 and false plays at volume 0, so the clip still plays silently.
    /// m_fFxVolume is not applied here.
    /// </summary>
    public void PlayUiButton(bool bState)
    {
        float fVolume = 0;
        if (bState == true)
        {
            fVolume = 1.0f;
        }
        Debug.Log("bState = " + bState + ", fVolume = " + fVolume);
        m_UiButtonSource.clip = m_pUiButtonClips;
        m_UiButtonSource.volume = fVolume;
        m_UiButtonSource.Play();
    }

    /// <summary>
    /// Takes an idle pooled source, loads or fetches the clip, counts how many pooled sources
    /// already play that clip, and refuses if the entity reports it is not playable. Otherwise it
    /// moves the source to the position and plays the clip.
    /// </summary>
    public void PlaySound(Vector3 position, string key, float fAddVolume = 0)
    {
        AudioSource targetAudioSource = GetUsableAudioSource();
        if (targetAudioSource == null)
        {
            return;
        }
        float fVolScale = 1f;
        
        CSoundClipEntity ClipEntity = GetClip(key);
        if (ClipEntity == null)
        {
            return;
        }
        // the same effect plays at most MaxLimitCount times at once.
        ClipEntity.currentCount = GetPlayingCount(ClipEntity.clip);
        if (ClipEntity.Playable == false)
        {
            return;
        }
        // 효과음 위치.
        targetAudioSource.transform.position = position;
        targetAudioSource.clip = ClipEntity.clip;
        
        // Example: FX volume 0.5, base volume 0.8 and fAddVolume 0.2 give 0.5 × 1.0 × 1 = 0.5.
        targetAudioSource.volume = m_fFxVolume * (ClipEntity.m_fVolume + fAddVolume) * fVolScale;
        targetAudioSource.Play();
    }

	/// <summary>
	/// 효과음 멈추기.
	/// </summary>
	public void StopSound( string fxName )
	{

	}

    /// <summary>
    /// Index로 배경음 즉시 실행. 
    /// </summary>
    public void DirectPlayBGM(int index)
    {
        // Switches the track with no fade and ignores m_bSwichBGM. An out-of-range index, a null
        // clip or the index already playing each leave the music unchanged.
        if (index < 0 || index >= m_pBgmClips.Length)
        {
            return;
        }

        if (m_pBgmClips[index] == null)
        {
            return;
        }
        if (m_nCurrentBGMIndex == index)
        {
            return;
        }
        m_nCurrentBGMIndex = index;
        m_pBgmSource.clip = m_pBgmClips[index];
        m_pBgmSource.volume = m_fBgmVolume;
        m_pBgmSource.Play();
    }

	/// <summary>
	/// Index로 배경음 실행. 
	/// </summary>
	public void PlayBGM(int index)
    {
        if (!m_bSwichBGM)
        {
            return;
        }

        if (index < 0 || index >= m_pBgmClips.Length)
        {
            return;
        }

        if (m_pBgmClips[index] == null)
        {
            return;
        }
        if (m_nCurrentBGMIndex == index)
        {
            return;
        }
        
        m_nCurrentBGMIndex = index;
        // Stops any fade still running and also the release loop, so the next line restarts that
        // loop.
        StopAllCoroutines();
        StartCoroutine(UpdateReleaseClips());
        // Reapplies the stored switches before the fade. If music is off, m_fBgmVolume becomes 0
        // and the fade-in ends at once.
        SetSoundInfo();
        StartCoroutine(PlayBGMProcess());
    }
    public void SetSwichBGM(bool swich)
    {
        bool bSwichOn = swich && !m_bSwichBGM;   // PlayBGM skipped the scene's music while it was off
        m_bSwichBGM = swich;
        if (swich)
        {
            // Turning music on forces the volume to 1, overriding any earlier BGMVolume value.
            m_fBgmVolume = 1.0f;
            m_pBgmSource.volume = m_fBgmVolume;
            if (bSwichOn)
                DirectPlayBGM(CSceneManager.Get.CurrentScene.m_pMap.BgmIndex);
        }
        else
        {
            m_fBgmVolume = 0.0f;
            m_pBgmSource.volume = 0.0f;
        }
    }
    public void SetSwichEffectSound(bool swich)
    {
        m_bSwichEffectSound = swich;
        if (swich)
        {
            // PlaySound sets each source's volume from m_fFxVolume when it plays, so new effects
            // use 1 even though the pool is not updated here.
            NGUITools.soundVolume = 1.0f;
            m_fFxVolume = 1.0f;
        }
        else
        {
            NGUITools.soundVolume = 0.0f;
            m_fFxVolume = 0.0f;
            SetFXVolume();
        }

    }

    public void SetSoundInfo()
    {
        // For each switch, a stored value is loaded and applied. With no stored value, true is
        // saved and applied, so a first run starts with sound on.
        if (CRegistManager.Get.CheckReg_Bool(CRegistManager.E_RegID.eBGMSoundState))
        {
            CGameDataManager.Get.BGMSoundState = CRegistManager.Get.LoadReg_Bool(CRegistManager.E_RegID.eBGMSoundState);
            Get.SetSwichBGM(CGameDataManager.Get.BGMSoundState);
        }
        else
        {
            CGameDataManager.Get.BGMSoundState = true;
            CRegistManager.Get.SaveReg_Value(CRegistManager.E_RegID.eBGMSoundState, CGameDataManager.Get.BGMSoundState);
            Get.SetSwichBGM(CGameDataManager.Get.BGMSoundState);
        }

        if (CRegistManager.Get.CheckReg_Bool(CRegistManager.E_RegID.eEffectSound))
        {
            CGameDataManager.Get.EffectSoundState = CRegistManager.Get.LoadReg_Bool(CRegistManager.E_RegID.eEffectSound);
            Get.SetSwichEffectSound(CGameDataManager.Get.EffectSoundState);
        }
        else
        {
            CGameDataManager.Get.EffectSoundState = true;
            CRegistManager.Get.SaveReg_Value(CRegistManager.E_RegID.eEffectSound, CGameDataManager.Get.EffectSoundState);
            Get.SetSwichEffectSound(CGameDataManager.Get.EffectSoundState);
        }
    }

	/// <summary>
	/// 효과음 클립 만들기.
	/// </summary>
	CSoundClipEntity CreateClip( string fxName )
    {
        // Returns null when there is no data row or the clip fails to load. Nothing is cached in
        // that case, so the next call tries again.
        DSoundClip soundClipData = CDataScriptManager.Get.SoundClipTable.GetData(fxName);
        if (soundClipData == null)
        {
            return null;
        }
        string fileName = System.IO.Path.GetFileNameWithoutExtension(soundClipData.FileName);
        // Example: Path "Fx/" and FileName "hit.wav" give "ProjectData/Sound/Fx/hit".
        string path = "ProjectData/Sound/" + soundClipData.Path + fileName;
        AudioClip audioClip = CResourceManager.Get.LoadSoundClip(path);
        if (audioClip == null)
        {
            Debug.LogError("AudioClip not found. path = " + path);
            return null;
        }

        CSoundClipEntity ClipEntity = new CSoundClipEntity();
        ClipEntity.lastAccessTime = Time.time;
        ClipEntity.clip = audioClip;
        ClipEntity.m_nMaxLimitCount = soundClipData.MaxLimitCount;
        ClipEntity.m_fVolume = soundClipData.BaseVolume;
        
        // Add would throw on a duplicate key, but GetClip calls this only after ContainsKey is
        // false.
        m_DicClipTable.Add(fxName, ClipEntity);

        return ClipEntity;
    }

    CSoundClipEntity GetClip( string key )
    {
        if(m_DicClipTable.ContainsKey(key)== false)
        {
            return CreateClip(key);
        }
        CSoundClipEntity ClipEntity = m_DicClipTable[key];
        // Refreshing the access time keeps a clip in frequent use from being released.
        ClipEntity.lastAccessTime = Time.time;

        return ClipEntity;
    }

	/// <summary>
	/// Immediate, unfaded version of the track switch. It assumes m_nCurrentBGMIndex already holds
	/// a valid index.
	/// </summary>
	void SetPlaySound()
	{
		if( m_pBgmSource != null )
		{
			m_pBgmSource.volume = 0;
			m_pBgmSource.Stop();
			if( m_pBgmSource.clip != null )
			{
				AudioClip CurrentClip = m_pBgmSource.clip;
				m_pBgmSource.clip = null;
				CurrentClip.UnloadAudioData();
			}
		}
        Debug.LogError("FadeIn");
        m_pBgmClips[m_nCurrentBGMIndex].LoadAudioData();
        m_pBgmSource.clip = m_pBgmClips[m_nCurrentBGMIndex];
        m_pBgmSource.loop = true;
        m_pBgmSource.Play();
        SetSoundInfo();
        Debug.LogError("End");
	}

	/// <summary>
	/// 코루틴 함수. 배경음을 페이드 아웃한 뒤 새 배경음을 페이드 인하면서 Play
	/// </summary>
	IEnumerator PlayBGMProcess()
	{

        if (m_pBgmSource != null)
        {
           
            // Fades out at 1.5 per second, so a volume of 1 reaches 0 in about 0.67 s.
            while (m_pBgmSource.volume > 0)
            {
                m_pBgmSource.volume -= Time.deltaTime * 1.5f;
                yield return null;
            }
            m_pBgmSource.volume = 0;
            m_pBgmSource.Stop();
            if (m_pBgmSource.clip != null)
            {

                AudioClip CurrentClip = m_pBgmSource.clip;
                m_pBgmSource.clip = null;
                // Unloads the old clip's audio data before loading the new one.
                CurrentClip.UnloadAudioData();
            }
            yield return null;
        }
        // FadeIn 시작.
        m_pBgmClips[m_nCurrentBGMIndex].LoadAudioData();
        m_pBgmSource.clip = m_pBgmClips[m_nCurrentBGMIndex];
        m_pBgmSource.loop = true;
        m_pBgmSource.Play();
		// Fades in at 0.5 per second, so 0 to 1 takes about 2 s and the last step is clamped. If
		// m_fBgmVolume is 0, the track plays silently and the loop never runs.
		while( m_pBgmSource.volume < m_fBgmVolume )
		{
			m_pBgmSource.volume += Time.deltaTime * 0.5f;
			if ( m_pBgmSource.volume >= m_fBgmVolume )
			{
				m_pBgmSource.volume = m_fBgmVolume;
            }
			yield return null;
        }
	}
    
    /// <summary>
    /// 일정 시간 지난 클립 메모리 해제
    /// </summary>
    void ReleaseClips()
    {
        // Keys are collected first because removing entries while enumerating the dictionary would
        // break the foreach.
        List<string> removeKeyList = new List<string>();

        foreach (KeyValuePair<string, CSoundClipEntity> kvp in m_DicClipTable)
        {
            CSoundClipEntity ClipEntity = kvp.Value;

            // Example: with a delay of 30, last access at 100 and the time now 131, the entry is
            // removed. Checks run every 10 s, so an unused entry can last about 40 s.
            if ((Time.time - ClipEntity.lastAccessTime) > m_fClipReleaseDelay)
            {
                removeKeyList.Add(kvp.Key);
            }
        }

        removeKeyList.ForEach(fxName => m_DicClipTable.Remove(fxName));

        removeKeyList.Clear();
    }

    void SetFXVolume()
    {
        if (m_pAudioSourceArray == null) { return; }
        // Null entries are skipped.
        Array.ForEach(m_pAudioSourceArray, audioSource =>
        {
            if (audioSource != null)
            {
                audioSource.volume = m_fFxVolume;
            }
        });

    }

    public void StopAllSound()
    {
        if (m_pAudioSourceArray == null) { return; }
        Array.ForEach(m_pAudioSourceArray, audioSource =>
        {
            if (audioSource != null)
            {
                audioSource.Stop();
            }
        });
    }

    int GetPlayingCount(AudioClip clip)
    {
        int nCount = 0;
        // Counts only sources that are playing this exact clip.
        foreach (AudioSource audioSource in m_pAudioSourceArray)
        {
            if (audioSource != null && audioSource.isPlaying && audioSource.clip == clip)
            {
                nCount++;
            }
        }
        return nCount;
    }

    AudioSource GetUsableAudioSource()
    {
        // Returns the first null or idle source. It returns null when every source is busy, so
        // PlaySound drops the effect instead of cutting one off.
        foreach (AudioSource audioSource in m_pAudioSourceArray)
        {
            if (audioSource == null)
            {
                return audioSource;
            }

            if (audioSource.isPlaying == false)
            {
                return audioSource;
            }
        }
        return null;
    }

    /// <summary>
    /// 클립 메모리 정리용 코루틴
    /// </summary>
    IEnumerator UpdateReleaseClips()
    {
        while (true)
        {
            ReleaseClips();
            // Fixed 10-second period between release passes.
            yield return new WaitForSeconds(10f);
        }
    }

    /// <summary>
    /// 갱신 - 프레임당 한 번 실행
    /// </summary>
    void Update()
    {

    }
    #endregion
}
