/*
 * Builds and runs the lobby scene. Create instantiates the scene prefab under a parent, Start
 * calls StartLoad, and BuildTasks queues Initialize and then GameLobbyUI on m_pLoadingTaskManager.
 * When loading completes, the waiting UI is removed and ProcessStart plays the map's music, enters
 * the lobby position state and hides the top banner.
 */
using UnityEngine;
using System.Collections;

public class CSceneLobby : CSceneBase
{
  
    private int m_nCount;

    public CSceneLobby()
    {
    }

    /// <summary>
    /// Loads the prefab through the resource manager, names it, parents it to parent at zero local
    /// position and returns its CSceneLobby component; if the prefab carries none, it logs an
    /// exception and returns null.
    /// </summary>
    public static CSceneLobby Create(Transform parent)
    {
        Debug.Log("CSceneLobby::Create()");

        CSceneLobby pScene = null;

        GameObject pPrefab = CProjectManager.Get.ResourceManager.GetResData("ProjectData/ScenePrefab/SceneLobby", eResFileType.Prefab) as GameObject;
        GameObject pNodeObject = Instantiate(pPrefab);
        pNodeObject.name = "SceneLobby";
        pNodeObject.transform.parent = parent;
        pNodeObject.transform.localPosition = Vector3.zero;
        pScene = pNodeObject.GetComponent<CSceneLobby>();

        if (pScene == null)
        {
            Debug.LogException(new System.NullReferenceException("장면 객체 생성 실패!"));
            return null;
        }

        return pScene;
    }

    protected override void BuildTasks()
    {
        Debug.Log("LorlariaSceneLobby::BuildTasks()");

        // Records reachability in NetworkConnect; ads are initialized only when some network is
        // reachable.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            CGameDataManager.Get.NetworkConnect = false;
        }
        else {
            CGameDataManager.Get.NetworkConnect = true;

            CAdmobManager.Get.Initialize();
        }

        // Initialize is queued before GameLobbyUI, so save data and m_pMap are prepared before the
        // lobby UI is shown.
        m_pLoadingTaskManager.Add(Initialize());

        m_pLoadingTaskManager.Add(GameLobbyUI());
    }

    void Start()
    {
        //  로딩 시작..
        StartLoad();
    }

    private IEnumerator Initialize()
    {
        CGameDataManager.Get.InitSaveDataInfo();

        m_pMap = CDataScriptManager.Get.MapTable.GetData(MapGeneralTypeCode);
        if (m_pMap == null)
        {
            Debug.LogError("m_pMap == null : MapGeneralTypeCode = " + MapGeneralTypeCode);
        }

        yield return true;
    }

    private IEnumerator GameLobbyUI()
    {
        CUIManager.Get.SetVisible("UILobby", true);

        yield return true;
    }

    protected override void OnLoadingComplete()
    {
        Debug.LogWarning("OnLoadingComplete()");
        CUIManager.Get.RemoveWaitingUI();

        StartCoroutine(ProcessStart());
    }

    private IEnumerator ProcessStart()
    {
        Debug.LogWarning("ProcessStart()");

        // m_pMap is filled by Initialize, so this relies on that loading task having run first.
        CSoundManager.Get.PlayBGM(m_pMap.BgmIndex);        
        CStateManager.Get.InState(E_PositionState.eLobby, E_PositionState.eNone, true);

        CAdmobManager.Get.TopBannerHide();

        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
