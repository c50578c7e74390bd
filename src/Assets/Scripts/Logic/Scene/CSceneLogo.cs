/*
 * Builds and runs the logo scene the same way as the lobby: Create instantiates the prefab, Start
 * begins loading, and BuildTasks queues the map lookup and then showing UILogo. When loading
 * completes, it tears down every banner and the interstitial, sets NetworkConnect from
 * reachability, reinitializes ads only when reachable, and then enters the logo position state.
 */
using UnityEngine;
using System.Collections;

public class CSceneLogo : CSceneBase
{
  
    private int m_nCount;

    public CSceneLogo()
    {
    }

    /// <summary>
    /// Returns the CSceneLogo component of a new prefab instance parented at zero local position,
    /// or null after logging when the prefab lacks that component.
    /// </summary>
    public static CSceneLogo Create(Transform parent)
    {
        Debug.Log("CSceneLogo::Create()");

        CSceneLogo pScene = null;

        GameObject pPrefab = CProjectManager.Get.ResourceManager.GetResData("ProjectData/ScenePrefab/SceneLogo", eResFileType.Prefab) as GameObject;
        GameObject pNodeObject = Instantiate(pPrefab);
        pNodeObject.name = "SceneLogo";
        pNodeObject.transform.parent = parent;
        pNodeObject.transform.localPosition = Vector3.zero;
        pScene = pNodeObject.GetComponent<CSceneLogo>();

        if (pScene == null)
        {
            Debug.LogException(new System.NullReferenceException("장면 객체 생성 실패!"));
            return null;
        }

        return pScene;
    }

    protected override void BuildTasks()
    {
        Debug.Log("LorlariaSceneLogo::BuildTasks()");

        m_pLoadingTaskManager.Add(Initialize());

        m_pLoadingTaskManager.Add(GameLogoUI());
    }

    void Start()
    {
        //  로딩 시작..
        StartLoad();
    }

    private IEnumerator Initialize()
    {
        m_pMap = CDataScriptManager.Get.MapTable.GetData(MapGeneralTypeCode);
        if (m_pMap == null)
        {
            Debug.LogError("m_pMap == null : MapGeneralTypeCode = " + MapGeneralTypeCode);
        }

        yield return true;
    }

    private IEnumerator GameLogoUI()
    {
        CUIManager.Get.SetVisible("UILogo", true);

        yield return true;
    }

    protected override void OnLoadingComplete()
    {
        Debug.LogWarning("OnLoadingComplete()");

        // Hiding and destroying both banners and the interstitial comes before the network check,
        // so any ad Initialize below begins after the old ones are gone.
        CAdmobManager.Get.TopBannerHide();
        CAdmobManager.Get.BottomBannerHide();

        CAdmobManager.Get.InterstitialDestroy();

        CAdmobManager.Get.TopBannerDestroy();
        CAdmobManager.Get.BottomBannerDestroy();

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            CGameDataManager.Get.NetworkConnect = false;
        }
        else
        {
            CGameDataManager.Get.NetworkConnect = true;

            CAdmobManager.Get.Initialize();            
        }

        CUIManager.Get.RemoveWaitingUI();

        // ProcessStart runs as a coroutine only after the waiting UI has been removed.
        StartCoroutine(ProcessStart());
    }

    private IEnumerator ProcessStart()
    {
        Debug.LogWarning("ProcessStart()");

        CStateManager.Get.InState(E_PositionState.eLogo, E_PositionState.eNone, true);

        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
