/*
 * Boots the application from one persistent object. On Awake it registers itself as the shared
 * instance, survives scene loads, finds each sub-manager on a named child object and initializes
 * them in a fixed order. Its Start coroutine then loads the logo scene. Other code reaches the
 * sub-managers through Get and the read-only properties, and several sub-managers' own Get
 * properties route through here. It also watches pause and resume: going to the background records
 * a back-button time through m_gameBackTime unless an ad is open, and coming back after a long
 * enough absence sends the player to the logo scene.
 */
using System.Collections;
using UnityEngine;

public sealed class CProjectManager : MonoBehaviour
{
    #region [#. struct]
    [System.Serializable] public struct DeveloperOption
    {
        public bool        m_bDisplayFPSCounter;
    };

    public static class ObjectName
    {
        public const string Owner = "ProjcetManager";
        public const string FPSCounter = "FPSCounter";
    };

    /// <summary>
    /// MakeVersion joins these numbers into the ClientVersion string, so 1, 0 and 0 give "1.0.0".
    /// </summary>
    public static class Version
    {
        public const int Major = 1;
        public const int Minor = 0;
        public const int Build = 0;
    };
    #endregion

    public E_Language m_eLanguage;
    private string m_Version = string.Empty;

    public CGameBackTime m_gameBackTime;
    /// <summary>
    /// Set in Awake and cleared by the first OnApplicationPause call, so a back-button time left
    /// over from an earlier run is deleted once per launch.
    /// </summary>
    bool                 m_checkProjectStart;

    /// <summary>
    /// Lazy lookup: with no instance registered, it searches the scene for the manager object by
    /// name and, failing that, instantiates the prefab of the same name from Resources.
    /// Instantiating runs Awake, which registers the new instance, and the component is then read
    /// from the object either way.
    /// </summary>
    public static CProjectManager Get
    {
        get
        {

            if(m_pSingleton == null)
            {
                var gameObject = GameObject.Find("ProjcetManager");

                if(gameObject == null)
                {
                    var _singletonObj = Resources.Load("ProjcetManager", typeof(GameObject)) as GameObject;
                    gameObject = Instantiate(_singletonObj);
                }
                m_pSingleton = gameObject.GetComponent<CProjectManager>();
            }

            return m_pSingleton;
        }
    }

    public string ClientVersion
    {
        get { return m_Version; }
    }

    public CProjectSettingManager ProjectSettingManager
    {
        get { return m_pProjectSettingManager; }
    }

    public CDataScriptManager DataScriptManager
    {
        get { return m_pDataScriptManager; }
    }

    public CGameDataManager GameDataManager
    {
        get { return m_pGameDataManager; }
    }
    public CResourceManager ResourceManager
    {
        get { return m_pResourceManager; }
    }

    public CEffectManager EffectManager
    {
        get { return m_pEffectManager; }
    }

    public CMapInfoManager MapInfoManager
    {
        get { return m_pMapInfoManager; }
    }

    public CStateManager StateManager
    {
        get { return m_pStateManager; }
    }

    public CSceneManager SceneManager
    {
        get { return m_pSceneManager; }
    }

    public CUIManager UIManager
    {
        get { return m_pUIManager; }
    }

    public CSoundManager SoundManager
    {
        get { return m_pSoundManager; }
    }

    public CRegistManager RegistManager
    {
        get { return m_pRegistManager; }
    }

    public CGoogleLoginManager GoogleLoginManager
    {
        get { return m_pGoogleLoginManager; }
    }

    public CAdvertisingTimeManager AdvertisingTimeManager
    {
        get { return m_pAdvertisingTimeManager; }
    }

    public CAdmobManager AdmobManager
    {
        get { return m_pAdmobManager;}
    }

    public CTutorialManager TutorialManager
    {
        get { return m_pTutorialManager; }
    }

    public CLogManager LogManager
    {
        get { return m_pLogManager; }
    }

    private        CProjectSettingManager m_pProjectSettingManager;
    private        CDataScriptManager     m_pDataScriptManager;
    private        CGameDataManager       m_pGameDataManager;
    private        CResourceManager       m_pResourceManager;
    private        CEffectManager         m_pEffectManager;
    private        CMapInfoManager        m_pMapInfoManager;
    private        CStateManager          m_pStateManager;
    private        CUIManager             m_pUIManager;
    private        CSceneManager          m_pSceneManager;
    private        CSoundManager          m_pSoundManager;
    private        CRegistManager         m_pRegistManager;
    private        CGoogleLoginManager    m_pGoogleLoginManager;
    private        CAdvertisingTimeManager m_pAdvertisingTimeManager;
    private        CAdmobManager            m_pAdmobManager;
    private        CTutorialManager         m_pTutorialManager;
    private        CLogManager              m_pLogManager;

    static CProjectManager m_pSingleton;
    
    /// <summary>
    /// Registration comes first so that a sub-manager reaching back through Get during Initialize
    /// receives this instance instead of starting a search or a second instantiation.
    /// DontDestroyOnLoad keeps every manager alive across the scene change that Start begins.
    /// </summary>
    private void Awake()
    {
        m_pSingleton = this;
        DontDestroyOnLoad(gameObject);

        m_checkProjectStart = true;

        Initialize();
    }

    IEnumerator Start()
    {
        Debug.LogWarning("Start()");

        Debug.Log("Screen.width : " + Screen.width);
        Debug.Log("Screen.height : " + Screen.height);

        // Runs only after all Awake-time initialization has finished; the same arguments are used
        // on resume and in InitializeScene.
        m_pSceneManager.LoadScene(E_SceneType.eLogo, 101001);

        yield return true;
    }

    private void Initialize()
    {
        Debug.Log("CProjectManager::Initialize()");
        Application.runInBackground = true;

        MakeVersion();

        // Each sub-manager sits on a child with a fixed name. A missing child makes transform.Find
        // return null and the GetComponent call throws, which stops initialization. All references
        // are resolved before InitializeManager, so managers initialized later can already reach
        // the others through their properties.
        m_pProjectSettingManager     = transform.Find("ProjectSettingManager").GetComponent<CProjectSettingManager>();
        m_pDataScriptManager         = transform.Find("DataScriptManager").GetComponent<CDataScriptManager>();
        m_pGameDataManager           = transform.Find("GameDataManager").GetComponent<CGameDataManager>();
        m_pResourceManager           = transform.Find("ResourceManager").GetComponent<CResourceManager>();
        m_pEffectManager             = transform.Find("EffectManager").GetComponent<CEffectManager>();
        m_pMapInfoManager            = transform.Find("MapInfoManager").GetComponent<CMapInfoManager>();
        m_pStateManager              = transform.Find("StateManager").GetComponent<CStateManager>();
        m_pUIManager                 = transform.Find("UIManager").GetComponent<CUIManager>();
        m_pSceneManager              = transform.Find("SceneManager").GetComponent<CSceneManager>();
        m_pSoundManager              = transform.Find("SoundManager").GetComponent<CSoundManager>();
        m_pRegistManager             = transform.Find("RegistManager").GetComponent<CRegistManager>();
        m_pGoogleLoginManager        = transform.Find("GoogleLoginManager").GetComponent<CGoogleLoginManager>();
        m_pAdvertisingTimeManager     = transform.Find("AdvertisingTimeManager").GetComponent<CAdvertisingTimeManager>();
        m_pAdmobManager              = transform.Find("AdmobManager").GetComponent<CAdmobManager>();
        m_pTutorialManager           = transform.Find("TutorialManager").GetComponent<CTutorialManager>();
        m_pLogManager            = transform.Find("LogManager").GetComponent<CLogManager>();
        
        // m_gameBackTime is not looked up like the managers, so it must already be set when Awake
        // runs. It is initialized before any OnApplicationPause callback can use it.
        m_gameBackTime.Initialize();

        InitializeManager();
    }
    
    /// <summary>
    /// The order is fixed here, so a manager whose Initialize reads another manager's data must be
    /// placed after that manager.
    /// </summary>
    private void InitializeManager()
    {
        Debug.Log("CProjectManager::InitializeManager()"); 

        DataScriptManager.Initialize();
        m_pGoogleLoginManager.Initialize();
        
        m_pProjectSettingManager.InitializeOption();
        m_pMapInfoManager.Initialize();
        m_pGameDataManager.Initialize();
        m_pSoundManager.Initialize();
        m_pAdvertisingTimeManager.Initialize();
        m_pAdmobManager.Initialize();
        TutorialManager.Initialize();
    }

    private void MakeVersion()
    {
        m_Version = Version.Major + "." + Version.Minor + "." + Version.Build;
    }

    public void HackingQuitApplication()
    {
        ApplicationQuit();
    }

    private void Update()
    {

    }

    /// <summary>
    /// Process.Kill ends the process at once, so Unity's normal quit handling, such as
    /// OnApplicationQuit, does not run.
    /// </summary>
    public  void ApplicationQuit()
    {
        Debug.LogError("ApplicationQuit()");
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    private void OnApplicationPause(bool paused)
    {
        if (m_checkProjectStart)
        {
            m_checkProjectStart = false;
            CRegistManager.Get.DeleteReg(CRegistManager.E_RegID.eBackButtonSaveTime);
        }

        Debug.LogWarning("OnApplicationPause() : " + paused);

        if (paused)

        {
            // Time spent in an open ad does not count as leaving the game. The saved time is
            // deleted rather than stored, so the resume branch finds no saved time and does
            // nothing.
            if (CAdmobManager.Get.CheckAdsOpenState)
            {
                CRegistManager.Get.DeleteReg(CRegistManager.E_RegID.eBackButtonSaveTime);
            }
           else
            {
                m_gameBackTime.SaveBackButtonTime();
            }
        }
        else
        {
            // Only a stored back-button time can trigger a restart. When CheckBackDelayMinute also
            // returns true, the game goes back to the logo scene; otherwise play simply continues.
            if(m_gameBackTime.CheckSaveBackTimeState()) 
            {
                if (m_gameBackTime.CheckBackDelayMinute())
                {
                    Debug.Log("게임을 재시작 팝업창 띄워준다..");
                    CSceneManager.Get.LoadScene(E_SceneType.eLogo, 101001);
                }
                else
                {
                    Debug.Log("Home button time, Not One Minute!");
                }               
            }
        }
    }

    /// <summary>
    /// Both banners are destroyed before the reload so they do not stay on screen over the logo
    /// scene.
    /// </summary>
    public  void InitializeScene()
    {
        CAdmobManager.Get.TopBannerDestroy();
        CAdmobManager.Get.BottomBannerDestroy();
        CSceneManager.Get.LoadScene(E_SceneType.eLogo, 101001);
    }


    public  void OnApplicationFocus(bool focused)
    {

    }
}
