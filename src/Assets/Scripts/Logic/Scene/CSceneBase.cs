/*
 * Base scene component that runs a scene's loading sequence behind a loading screen and shares an
 * ambient light colour per scene type through CSceneManager. Awake builds the sequential task
 * manager with OnLoadingComplete as its callback and applies any stored ambient colour for the
 * current scene type. StartLoad shows the loading UI, clears old tasks, lets subclasses prepare
 * and add tasks through InitializeScene and BuildTasks, then runs the tasks and a progress
 * coroutine side by side. When the tasks finish, the progress coroutine fills the bar and stores
 * the ambient colour if none is stored yet. It also hides the loading UI when AutoHide is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CSceneBase : MonoBehaviour {

	public static class ObjectName
	{
		public const string SceneLogo		    = "SceneLogo";
		public const string SceneLobby			= "SceneLobby";
		public const string SceneGameSelect     = "SceneGameSelect";
		public const string SceneLogin			= "SceneLogin";
		public const string SceneCharacterSelect= "SceneCharacterSelect";
		public const string SceneTown			= "SceneTown";
		public const string SceneInGame			= "SceneInGame";
		public const string SceneToolMode		= "ToolMode";
		public const string MapRoot             = "Map";
	}

	/// <summary>
	/// Set by subclasses through MapFileLoad; nothing shown here reads it.
	/// </summary>
	protected bool						m_bCompletedLoad		= false;
	protected AsyncOperation			m_pAsync					= null;
	protected CSequencialTaskManager	m_pLoadingTaskManager	= null;
	private E_SceneType					m_eSceneType;
	protected CUIBaseLoading 			m_pLoadingGUI			= null;
	private bool						m_bAutoHide				= true;
    protected int                       m_nAreaGeneralTypeCode;  // 일반에서 처리하는 Map의 AreaCode
	protected int						m_nMapGeneralTypeCode;  // 일반에서 처리하는 Map의 MapCode
    private bool                        m_bIsLoadingProgressUseState = true;
    protected string                    m_strNpcDeployFileName = string.Empty;  //  현재 맵이 가지구 있는 NPC 배치파일 이름

	protected bool m_bMapFileLoad = false; //맵파일 체크 여부
	public DMap m_pMap = null;             //파일 배치 가지고 있는 자료정보
	/// <summary>
	/// Keyed by parse order; MapFileParseGeneralTypeCode consumes entries one at a time starting at
	/// m_nMapFileParseIndex.
	/// </summary>
	protected Dictionary<int, string> m_dicTable                         = new Dictionary<int, string>(); //파싱시 날아온 자료
	protected int m_nMapFileParseIndex                                   = 0;                        // 맵정보 분별을 위한 Index

    public float m_fLoadingFadeInDelay = 0.5f;
    public float m_fLoadingFadeOutDelay = 0.5f;
    public float m_fAnimationFadeInDelay = 0.5f;
    //InGame Data Check
	[SerializeField] public CTileEntity m_CheckTileEntity;
	[SerializeField] public int m_nCheckArea;
	[SerializeField] public int m_ncheckTile;
	[SerializeField] public int m_nJewelCount;
    public AsyncOperation Async { get { return m_pAsync; } }
    public E_SceneType SceneType { get { return m_eSceneType; } set { m_eSceneType = value; } }
	public bool AutoHide { get { return m_bAutoHide; } set { m_bAutoHide = value; } }

    public int AreaGeneralTypeCode
    {
        set { m_nAreaGeneralTypeCode = value; }
        get { return m_nAreaGeneralTypeCode; }
    }

	public int MapGeneralTypeCode
	{
		set { m_nMapGeneralTypeCode = value; }
		get { return m_nMapGeneralTypeCode; }
	}

    public string NpcDeployFileName
    {
        set { m_strNpcDeployFileName = value; }
        get { return m_strNpcDeployFileName; }
    }

	public bool MapFileLoad
	{
		set { m_bMapFileLoad = value; }
		get { return m_bMapFileLoad; }
	}

    protected virtual void OnDestroy()
    {

    }

    /// <summary>
    /// Ambient colour is looked up with whatever m_eSceneType holds at Awake time.
    /// </summary>
    protected virtual void Awake ()
    {
        SetLoadingProgressUseState(true);
        // OnLoadingComplete is handed to the task manager, so subclasses react to the end of
        // loading by overriding it.
        m_pLoadingTaskManager = new CSequencialTaskManager(OnLoadingComplete);
        LoadAmbientColor();
	}

	void Start () {
	}

    public void StartLoad()
    {
        CreateLoadingUI();

		// Without a loading UI nothing is started: no tasks are built and neither coroutine runs.
		if(m_pLoadingGUI == null)
		{
			Debug.LogError("Scene Loading GUI is null. ");
			return;
		}

		// Clearing first keeps a repeated StartLoad from running tasks left over from an earlier
		// load.
		m_pLoadingTaskManager.ClearTask();
        // InitializeScene runs before BuildTasks so tasks can rely on state it sets up.
        InitializeScene();
        BuildTasks();
        StartCoroutine(	m_pLoadingTaskManager.Run() );
		
		StartCoroutine(UpdateLoadingProgress());
	}

    protected virtual void InitializeScene()
    {
    }

    protected virtual void CreateLoadingUI()
    {
		Debug.Log("----------------------------------CreateLoadingUI()-------------------------------------");
        if (m_pLoadingGUI == null)
        {
            m_pLoadingGUI = CUIManager.Get.GenerateUIUnit(EDataScriptUI.UILoading)as CUIBaseLoading;
        }

        if(m_pLoadingGUI != null)
        {
            m_pLoadingGUI.IgnoreFadeIn();
            m_pLoadingGUI.SetVisible(true);
        }
    }

	public virtual void CreateInGameClearWindow()
	{
		Debug.Log("CreateInGameClearWindow()");
		
	}

    /// <summary>
    /// With false, intermediate progress is not pushed to the UI, but the bar is still set to 1.0
    /// when loading ends.
    /// </summary>
    public void SetLoadingProgressUseState (bool bUse)
    {
        m_bIsLoadingProgressUseState = bUse;   
    }

    private void LoadAmbientColor()
    {
        if (CSceneManager.Get.ExistAmbientLightColor(m_eSceneType))
        {
            RenderSettings.ambientLight = CSceneManager.Get.GetAmbientLightColor(m_eSceneType);
        }
    }

    /// <summary>
    /// Only the first completed load of a scene type records its colour; later loads keep the
    /// stored one, which LoadAmbientColor reapplies in Awake.
    /// </summary>
    private void RegisterAmbientColor()
    {
        if (!CSceneManager.Get.ExistAmbientLightColor(m_eSceneType))
        {
            CSceneManager.Get.SetAmbientLightColor(m_eSceneType, RenderSettings.ambientLight);
        }
    }

    /// <summary>
    /// Build each scene's task
    /// </summary>
    virtual protected void BuildTasks()
	{
	}
	
	virtual protected void OnLoadingComplete()
	{
	}

    virtual public void SetFadeInUI()
    {

    }

    virtual public void SetFadeOutUI()
    {

    }

    virtual public void SetGamePlayTime(float fPlayTime)
    {

    }

    virtual public void SetGameClearGrade(int nGrade)
    {

    }

    virtual public float GetGamePlayTime()
    {
        return 0;
    }

	/// <summary>
	/// Reads the entry at the current index, removes it, advances the index and parses it into
	/// MapGeneralTypeCode. With {0:"12", 1:"34"} and index 0, the first call sets 12 and leaves
	/// index 1. An empty table changes nothing, and a missing key or non-numeric text throws.
	/// </summary>
	public void MapFileParseGeneralTypeCode()
	{
        if (m_dicTable.Count <= 0) return;

		string str = m_dicTable[m_nMapFileParseIndex];
		m_dicTable.Remove(m_nMapFileParseIndex++);
		MapGeneralTypeCode = int.Parse(str);
	}

	private IEnumerator UpdateLoadingProgress()
    {   
		// Polled once per frame until the task manager reports IsDone.
		while (false == m_pLoadingTaskManager.IsDone)
		{
			if(m_pLoadingGUI != null && m_bIsLoadingProgressUseState)
			{
				m_pLoadingGUI.SetProgress(m_pLoadingTaskManager.Progress);
			}
			yield return null;
		}
            
        // Not null-checked here because StartLoad starts this coroutine only after confirming the
        // loading UI exists.
        m_pLoadingGUI.SetProgress(1.0f);

        RegisterAmbientColor();

        if (m_bAutoHide)
        {
            m_pLoadingGUI.SetVisible(false);
        }
    }

    // Update is called once per frame
    void Update () {
	
	}
}
