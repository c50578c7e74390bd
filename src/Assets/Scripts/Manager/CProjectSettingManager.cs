/*
 * Applies device-wide display settings at startup and keeps an FPS counter in step with a flag.
 * Awake fixes the target frame rate, disables screen sleep, optionally lowers the full-screen
 * resolution to a configured height and seeds Unity's random generator. Start finds the counter
 * child; after that, Update shows or hides it every frame to match m_bDisplayFPSCounter. The class
 * also converts screen positions to centred UI positions.
 */
using System;
using UnityEngine;

public class CProjectSettingManager : MonoBehaviour
{
    #region [#. Object Name]
    public static class ObjectName
    {
        public const string Owner = "ProjectSettingManager";
        public const string FPSCounter = "FPSCounter";
        public static string BaseCameraConfig = "BaseCameraConfig";
    }
    #endregion

    #region property
    [SerializeField] private bool m_FullScreenMod = true;
    private Resolution m_pResolution = new Resolution();
    [SerializeField] private bool m_bLogBuildMode = false;
    public int m_nFramePerSecondMax = 70;

    public string m_strAndroidDownLoadHttp = string.Empty;
    public string m_strIOSDownLoadHttp = string.Empty;
  
    private int m_nLastHeight;
    private int m_nLastWidth;
    public bool m_bDisplayFPSCounter = false;

    [HideInInspector]public CFPSCounter m_pGuiFPSCounter = null;

    public int m_nMaximumFullScreenResolutionHeight;
    
    public static CProjectSettingManager Get
    {
        get
        {
            return CProjectManager.Get.ProjectSettingManager;
        }
    }
    public int LastHeight
    {
        get
        {
            return m_nLastHeight;
        }
    }

    public int LastWidth
    {
        get
        {
            return m_nLastWidth;
        }
    }

    public bool FullScreenMod
    {
        get
        {
            return m_FullScreenMod;
        }
        set
        {
            m_FullScreenMod = value;
        }
    }

    public bool IsLogBuildMode
    {
        get { return m_bLogBuildMode; }
    }

    #endregion

    public void InitializeOption()
    {
       
    }

    private void Awake()
    {
        Application.targetFrameRate = m_nFramePerSecondMax;

        //최대 절전모드 시마다 게임이 sleep되므로 최대 절전모드를 금지함.
        //모든 기기에 영향을 미치므로 필요없이 다른 장소에 불러주지 않는다.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        m_pResolution = Screen.currentResolution;

        SetupFullscreenResolution();
        
        // The shifts keep bits 32 to 47 of the tick count as a signed 16-bit number. The seed
        // therefore falls between -32768 and 32767 and changes only about every 429 seconds (2^32
        // ticks of 100 ns).
        UnityEngine.Random.seed = (int)(DateTime.Now.Ticks << 16 >> 48);
    }

    /// <summary>
    /// Start runs before the first Update, so the counter reference is set before ShowFPSCounterGUI
    /// or HideFPSCounterGUI dereference it, provided the FPSCounter child exists.
    /// </summary>
    private void Start()
    {
        PrepareOptions();        
    }

    private void PrepareOptions()
    {
        if (m_pGuiFPSCounter == null)
        {
            m_pGuiFPSCounter = transform.Find(ObjectName.FPSCounter).GetComponent<CFPSCounter>();
        }
    }

    private void SetupFullscreenResolution()
    {
        Debug.LogWarning("SetupFullscreenResolution()::m_nMaximumFullScreenResolutionHeight = " + m_nMaximumFullScreenResolutionHeight + ", Screen.height = " + Screen.height); 

        // With no positive cap, only LastHeight is recorded and LastWidth stays 0.
        if (m_nMaximumFullScreenResolutionHeight <= 0)
        {
            m_nLastHeight = Screen.height;

            return;
        }

        Debug.LogError("Screen.height = " + Screen.height);

        // For example, a 1080x2400 screen with a cap of 1280 gives a ratio of 0.533 and a size of
        // 576x1280, while a 720-high screen gets ratio 1 and keeps its size.
        float ratio = Math.Min(1f, m_nMaximumFullScreenResolutionHeight / (float)Screen.height);   // capped at the maximum height, same aspect
        int width  = (int)(Screen.width * ratio);
        int height = (int)(Screen.height * ratio);

        Screen.SetResolution(width, height, true);

        Debug.Log("width = " + width + ", height = " + height);

        Debug.Log("Screen.height = " + Screen.height);

        // These store the requested size, not values read back from Screen.
        m_nLastWidth = width;
        m_nLastHeight = height;
    }

    private void ShowFPSCounterGUI()
    {
        // SetActive is called only when the state actually changes, even though this runs every
        // frame.
        if (m_pGuiFPSCounter.gameObject.activeSelf)
        {
            return;
        }

        m_pGuiFPSCounter.gameObject.SetActive(true);
    }

    private void HideFPSCounterGUI()
    {
        if (!m_pGuiFPSCounter.gameObject.activeSelf)
        {
            return;
        }

        m_pGuiFPSCounter.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the origin from the bottom-left screen corner to the centre and scales by the UI
    /// manager's ratio. On a 1080x1920 screen, (540, 960) maps to (0, 0), and (1080, 960) maps to
    /// 540 times the ratio on x.
    /// </summary>
    public Vector3 ScreenSpaceToLocalPosition(Vector3 position)
    {
        float currentRatio = m_nMaximumFullScreenResolutionHeight/(float)Screen.height;

        int currentWidth = (int)(Screen.width * currentRatio);
        int currentHeight = (int)(Screen.height * currentRatio);

        float posX = ((-(Screen.width * 0.5f)) + position.x) * CUIManager.Get.ScreenResolutionRatio;
        float posY = ((-(Screen.height * 0.5f)) + position.y) * CUIManager.Get.ScreenResolutionRatio;

        return new Vector3(posX, posY, 0);
    }

    private void Update()
    {
       UpdateCheckDisplayFPSCounterGUI();
    }

    private void UpdateCheckDisplayFPSCounterGUI()
    {
        if (m_bDisplayFPSCounter == true)
        {
            ShowFPSCounterGUI();
        }
        else
        {
            HideFPSCounterGUI();
        }
    }
}
