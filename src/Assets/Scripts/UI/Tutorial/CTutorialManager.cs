/*
 * Picks the tutorial entry for the selected stage, loads its ordered group steps from the data
 * table and steps through them in the tutorial popup. Opening and closing the popup goes through
 * CStateManager: CreateTutorialUI pushes eTutorialPopup, and SetNextTutorialProgress calls
 * OutState once the last step is consumed. OutState's eTutorialPopup case then clears
 * TutorialProgressState and may start StartAdmobRewardItemShow. Initialize has to run before
 * SetProgressTutorialData, because it fills m_tutorialDataList from the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Data;
using constants;

public sealed class CTutorialManager : MonoBehaviour
{
    public static class ObjectName
    {
        public const string Owner = "TutorialManager";
    }

    /// <summary>
    /// Resolves through CProjectManager.Get on each access, the same way CStateManager.Get does.
    /// </summary>
    public static CTutorialManager Get
    {
        get
        {
            return CProjectManager.Get.TutorialManager;
        }
    }

    /// <summary>
    /// The entry whose TutorialStage matched the selected stage; null until SetProgressTutorialData
    /// finds one.
    /// </summary>
    [SerializeField]
    public DTutorialManagerData m_nowTutorialData;
    /// <summary>
    /// The step currently shown; always the head of m_listTutorialGroupData while steps remain.
    /// </summary>
    [SerializeField]
    DTutorialGroupData m_nowTutorialGroupData;
    [SerializeField]
    public List<DTutorialManagerData> m_tutorialDataList = new List<DTutorialManagerData>();
    CUITutorialPopup m_tutorialManagerUI;

    [SerializeField]
    bool m_checkTutorialProgressState = false;

    /// <summary>
    /// Inspector toggles: the start and next flags each fire once in Update and reset themselves,
    /// and m_checkTutorialTest gates SetTutorialData.
    /// </summary>
    [SerializeField]
    bool m_checkTutorialStartTest = false;

    [SerializeField]
    bool m_checkTutorialTest = false;

    [SerializeField]
    bool m_checkTutorialNextTest = false;
    [SerializeField]
    List<DTutorialGroupData> m_listTutorialGroupData = new List<DTutorialGroupData>();

    public bool TutorialProgressState
    {
        get => m_checkTutorialProgressState;
        set => m_checkTutorialProgressState = value;
    }

    public DTutorialGroupData NowTutorialGroupData => m_nowTutorialGroupData;

    private void Awake()
    {

    }

    private void Start()
    {
    
    }

    private void Update()
    {
        // The start toggle only runs the tutorial setup when the selected stage is 11 or below.
        if (m_checkTutorialStartTest == true)
        {
            m_checkTutorialStartTest = false;
            if (CGameDataManager.Get.LastSelectStage <= 11)
            {
                SetTutorialData();
            }
        }

        if (m_checkTutorialNextTest == true)
        {
            m_checkTutorialNextTest = false;
            SetNextTutorialProgress();
        }
    }

    public void Initialize()
    {
        Debug.LogWarning("Initialize::CTutorialManager");

        m_tutorialDataList.Clear();
        m_nowTutorialData = null;
        m_tutorialManagerUI = null;

        InitTutorialData();

        Dictionary<int, DTutorialManagerData> tableTutorialManager;
        tableTutorialManager = CDataScriptManager.Get.TutorialManagerDataTable.GetDictionaryAllData();

        foreach (DTutorialManagerData iter in tableTutorialManager.Values)
        {
            m_tutorialDataList.Add(iter);
        }
    }

    public void InitTutorialData()
    {
        m_nowTutorialGroupData = null;
    }

    public void SetTutorialManager()
    {

    }

    /// <summary>
    /// Clearing m_nowTutorialData first lets SetProgressTutorialData detect a stage with no entry.
    /// Setup continues only when m_checkTutorialTest is set and the current scene is in-game.
    /// </summary>
    public void SetTutorialData()
    {
        Debug.Log("SetTutorialData()");
        m_nowTutorialData = null;

        if (m_checkTutorialTest == true)
        {
            if (CSceneManager.Get.CurrentScene.SceneType == E_SceneType.eInGame)
            {
                SetProgressTutorialData();
            }
        }
    }

    /// <summary>
    /// Takes the first entry whose TutorialStage equals the selected stage. If none matches, the
    /// field keeps its earlier value, so this relies on the caller having cleared it.
    /// </summary>
    public void SetProgressTutorialData()
    {
        Debug.Log("SetProgressTutorialData() : " + m_tutorialDataList.Count);
        if (m_tutorialDataList.Count > 0)
        {
            for (int i = 0; i < m_tutorialDataList.Count; i++)
            {
                if (m_tutorialDataList[i].TutorialStage == CGameDataManager.Get.LastSelectStage)
                {
                    m_nowTutorialData = m_tutorialDataList[i];
                    break;
                }
            }

            if (m_nowTutorialData != null)
            {
                m_checkTutorialProgressState = true;
                CreateTutorialUI();
            }
            else
            {
                Debug.LogError("m_nowTutorialData == 0");
            }
        }
        else
        {
            Debug.LogError("m_tutorialDataList.Count == 0");
        }
    }

    /// <summary>
    /// InState runs before the lookup so the popup has been made visible through CUIManager first.
    /// With a null popup, no group data is loaded.
    /// </summary>
    public void CreateTutorialUI()
    {
        CStateManager.Get.InState(E_PositionState.eTutorialPopup, E_PositionState.eNone, true);
        m_tutorialManagerUI = CUIManager.Get.GetUIUnit("UITutorialPopup") as CUITutorialPopup;

        if (m_tutorialManagerUI != null)
        {
            SetTutorialGroupDataInfo();
            m_tutorialManagerUI.SetTutorialGroupData(m_nowTutorialGroupData);
        }
        else
        {
            Debug.LogError("CUISetKeyName.UITutorialPopup == null");
        }
    }

    /// <summary>
    /// Dereferences m_nowTutorialData, so a matching entry must have been chosen first. The table's
    /// list for its GroupIndex replaces the previous steps, and the first one becomes current.
    /// </summary>
    public void SetTutorialGroupDataInfo()
    {
        Debug.Log("SetTutorialGroupDataInfo()");
        m_listTutorialGroupData.Clear();

        List<DTutorialGroupData> listTutorialGroupData = new List<DTutorialGroupData>();

        listTutorialGroupData = CDataScriptManager.Get.TutorialGroupDataTable.GetListData(m_nowTutorialData.GroupIndex);
        m_listTutorialGroupData.AddRange(listTutorialGroupData);

        if (m_listTutorialGroupData.Count > 0)
        {
            Debug.Log("m_listTutorialGroupData.Count : " + m_listTutorialGroupData.Count);
            m_nowTutorialGroupData = m_listTutorialGroupData[0];
        }
        else
        {
            Debug.LogError("m_listTutorialGroupData.Count == 0");
        }
    }

    /// <summary>
    /// Drops the shown step and shows the next. Example: with three steps, two calls leave one, and
    /// the third call empties the list, clears the progress flag and pops the tutorial state.
    /// </summary>
    public void SetNextTutorialProgress()
    {
        Debug.Log("SetNextTutorialProgress()");

        if (m_listTutorialGroupData.Count > 0)
        {
            Debug.Log("m_listTutorialGroupData.Count : " + m_listTutorialGroupData.Count);
            m_listTutorialGroupData.Remove(m_nowTutorialGroupData);
            m_nowTutorialGroupData = null;

            if (m_listTutorialGroupData.Count > 0)
            {
                m_nowTutorialGroupData = m_listTutorialGroupData[0];
                m_tutorialManagerUI.SetTutorialGroupData(m_nowTutorialGroupData);
            }
            else
            {
                m_checkTutorialProgressState = false;
                CStateManager.Get.OutState(E_PositionState.eNone);
            }
        }
        else
        {
            Debug.LogError("m_listTutorialGroupData.Count == 0");
        }
    }

    public void SetAdsRewardItem()
    {
        StartCoroutine(StartAdmobRewardItemShow());
    }
 
    /// <summary>
    /// Polls once per frame until the map manager reports active play, so the random box popup is
    /// pushed only once the game is running.
    /// </summary>
    IEnumerator StartAdmobRewardItemShow()
    {
        Debug.Log("1 - StartAdmobRewardItemShow()");
        while (!(CMapInfoManager.Get.IsGamePlayAct))
        {
            yield return null;
        }
        Debug.Log("2 - StartAdmobRewardItemShow()");


        CStateManager.Get.InState(E_PositionState.eRandomBoxPopup, E_PositionState.eNone, true);
        yield return null;
    }

    public bool CheckTutorialProgress()
    {
        return TutorialProgressState;
    }

    /// <summary>
    /// Reads the table on every call instead of m_tutorialDataList, so it does not depend on
    /// Initialize having run.
    /// </summary>
    public bool CheckTutorialStage()
    {
        bool checkNowTutorial = false;
        Dictionary<int, DTutorialManagerData> tutorialDatas = CDataScriptManager.Get.TutorialManagerDataTable.GetDictionaryAllData();

        foreach (DTutorialManagerData iter in tutorialDatas.Values)
        {
            if (iter.TutorialStage == CGameDataManager.Get.LastSelectStage)
            {
                checkNowTutorial = true;
                break;
            }
        }

        return checkNowTutorial;
    }

    public bool CheckTutorialNextStage()
    {
        bool checkNowTutorial = false;
        Dictionary<int, DTutorialManagerData> tutorialDatas = CDataScriptManager.Get.TutorialManagerDataTable.GetDictionaryAllData();

        // Example: with the last selected stage 10 and StageFileCount 10, stage 11 does not exist
        // and the method returns false before searching.
        int nextStageNumber = CGameDataManager.Get.LastSelectStage + 1;

        if (nextStageNumber > CMapInfoManager.Get.StageFileCount)
        {
            return false;
        }

        foreach (DTutorialManagerData iter in tutorialDatas.Values)
        {
            if (iter.TutorialStage == nextStageNumber)
            {
                checkNowTutorial = true;
                break;
            }
        }

        return checkNowTutorial;
    }
}
