/*
 * Holds the player's session state and account data and saves them on request. Initialize records
 * whether the device reports internet reachability and loads the saved account through
 * Account.GoogleAccountSaveDataLoad. Other code asks for a save by setting m_checkEditSaveData or
 * m_checkInitAllStageInfo. Update checks both every frame, does the reset or the last-stage
 * update, copies PlayerInfo into the account and saves it, then refreshes the lobby UI when the
 * lobby scene is showing. Most other members are plain flags and counters read and written through
 * properties.
 */
using UnityEngine;
using GameAccount.Data;

/// <summary>
/// 게임 상태 및 사운드, 게임의 전체적인 데이터 관리하는 매니저 객체
/// </summary>
public class CGameDataManager : MonoBehaviour
{
    public static class ObjectName
    {
        public const string Owner = "GameDataManager";
    }


    #region GameData variables
    //---------------------------------------------------------------------------------------------------
    /// <summary> Game 데이터 매니저 접근 포인터 </summary>
    //---------------------------------------------------------------------------------------------------
    public static CGameDataManager Get { get { return CProjectManager.Get.GameDataManager; } }

    #endregion


    #region GameData selection variables
    public CScoreInfo   m_pScoreInfo = new CScoreInfo();                        // 유저 ScoreInfo

    #endregion





    /// <summary>
    /// Set to true by other code to request a save; Update clears it and handles it once on the
    /// next frame.
    /// </summary>
    public bool m_checkEditSaveData = false;            // 저장된 유저 데이터가 수정이 되었다
    public bool m_checkBGMSoundState = true;
    public bool m_checkEffectSoundState = true;
    public bool m_checkInGameContinueState = true;

    public PlayerInfo m_PlayerInfo;

    private string m_strGoogleUserID = string.Empty;
    public int m_nLastStageIndex = 0;

    #region network variables
    private float m_nowNetworkTime = 0f;
    private float m_maxNetworkTime = 2f;
    #endregion

    /// <summary> 일반 입장 상태 </summary>
    public int m_nStagePlayCount = 1;

    private int m_nActionPoint = 0;
    public int m_nSelectRewardStage = 0;
    public bool m_checkGameResult = false;
    private bool m_checkStageFirstSelect = false;
    /// <summary>
    /// Request flag for a full stage reset, handled once in Update like m_checkEditSaveData.
    /// </summary>
    public bool m_checkInitAllStageInfo = false;                // 데이터 초기화 할때 체크
    private bool m_checkWaitingState = false;              // 대기실 입장 상태를 체크
    public bool m_checkInGameRewardItem = false; // 인게임에서 나온 아이템 보유 체크
    
    public bool m_checkNetworkConnect = false;          // 네트워크 체크

    private void Start()
    {
    }

    /// <summary> 씬 전환시 어떤 스테이지를 최초 선택하여 이동했는지 체크 </summary>
    public bool CheckStageFirstSelect
    {
        get { return m_checkStageFirstSelect; }
        set { m_checkStageFirstSelect = value; }
    }

    /// <summary> 스테이지 대기실에 있는지 여부 체크 </summary>
    public bool CheckWaitingState
    {
        get { return m_checkWaitingState; }
        set { m_checkWaitingState = value; }
    }

    public PlayerInfo PlayerInfo
    {
        get { return m_PlayerInfo; }
        set { m_PlayerInfo = value; }
    }

    /// <summary> 마지막 선택한 스테이지 </summary>
    public int LastSelectStage
    {
        get { return m_nLastStageIndex; }
        set { m_nLastStageIndex = value; }
    }

    /// <summary> 플레이어의 액션 포인트 </summary>
    public int ActionPoint
    {
        get => m_nActionPoint;
        set => m_nActionPoint = value;
    }

    /// <summary> 스테이지 사냥 회수 </summary>
    public int StagePlayCount
    {
        get => m_nStagePlayCount;
        set { m_nStagePlayCount = value; }
    }
    
    /// <summary> 스테이지 보상을 받을 시 보상 값을 셋팅해놓은 임시 공간 </summary>
    public int SelectRewardStage
    {
        get { return m_nSelectRewardStage; }
        set { m_nSelectRewardStage = value; }
    }

    public bool GameResult
    {
        get { return m_checkGameResult; }
        set { m_checkGameResult = value; }
    }

    public bool BGMSoundState
    {
        get { return m_checkBGMSoundState; }
        set { m_checkBGMSoundState = value; }
    }
    public bool EffectSoundState
    {
        get { return m_checkEffectSoundState; }
        set { m_checkEffectSoundState = value; }
    }

    public bool InGameContinueState
    {
        get { return m_checkInGameContinueState; }
        set { m_checkInGameContinueState = value; }
    }

    /// <summary> 인게임에서 나온 아이템 보유 체크 </summary>
    public bool InGameRewardItem
    {
        get { return m_checkInGameRewardItem; }
        set { m_checkInGameRewardItem = value; }
    }

    /// <summary> 네트워크 접속여부 </summary>
    public bool NetworkConnect
    {
        get { return m_checkNetworkConnect; }
        set { m_checkNetworkConnect = value; }
    }

    public string GoogleUserID
    {
        get { return m_strGoogleUserID; }
        set { m_strGoogleUserID = value; }
    }

    /// <summary> 초기에 한번 계정 데이터를 로드해온다. </summary>
    public void InitSaveDataInfo()
    {
        // Assigns through the static Get accessor, so the loaded account lands on the instance
        // CProjectManager returns, which need not be this object.
        Get.AccountInfo = Account.GoogleAccountSaveDataLoad();
    }

    private GameAccount.Data.Account accountInfo;

    public GameAccount.Data.Account AccountInfo
    {
        get
        {
            return accountInfo;
        }
        set
        {
            accountInfo = value;
        }
    }

    #region function
    public void Initialize()
    {
        // Reachability is checked once here; it reports only whether a network route is available,
        // not that a server answers, and this class does not refresh NetworkConnect later.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NetworkConnect = false;
        }
        else
        {
            NetworkConnect = true;
        }

        // 게임 실행 즉시 저장되어 있던 데이터 로드
        InitSaveDataInfo();
    }

    public void SaveAccountData()
    {
        // PlayerInfo is copied into the account just before saving, so AccountInfo must already be
        // loaded by Initialize, or the assignment throws on null.
        UnityEngine.Debug.Log("SaveAccountData() - accountInfo.Save()");

        // 데이터 원격 저장용 데이터 Set
        AccountInfo.PlayerInfoData = Get.PlayerInfo;
        AccountInfo.SaveGoogleData();
    }

    public bool CheckGoogleLogin()
    {
        // Returns the login flag stored locally in the registry as is.
        bool bResult = false;

        // 기본 로그인 정보 로컬 data
        if (CRegistManager.Get.LoadReg_Bool(CRegistManager.E_RegID.eGoogleLoginState))
        {
            bResult = true;
        }

        return bResult;
    }
    #endregion

    #region Update function
    void Update()
    {
        // The flag is cleared before the work so the reset runs once per request, and PlayerInfo
        // must already be set because both branches use it. If both flags are set in the same
        // frame, the reset runs first and the edit save after it, saving twice.
        if (m_checkInitAllStageInfo == true)
        {
            m_checkInitAllStageInfo = false;
            // The last played stage goes back to 1, and every stage goes back to grid 1, not
            // completed and random reward not taken; with three stages, all three are rewritten
            // before the single save below.
            PlayerInfo.LastPlayStage = 1;
            for (int i = 0; i < PlayerInfo.GameStageInfo.Count; i++)
            {
                StageInfo pStageInfo = PlayerInfo.GameStageInfo[i];
                pStageInfo.StageGrid = 1;
                pStageInfo.CompletionState = false;
                pStageInfo.RandonRewardItemState = false;
            }

            Get.SaveAccountData();

            // 로비 씬일 경우 
            if (CSceneManager.Get.CurrentScene.SceneType == E_SceneType.eLobby)
            {
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UILobby) == true)
                {
                    CUILobby pLobbyUI = CUIManager.Get.GetUIUnit(CUISetKeyName.UILobby) as CUILobby;
                    if (pLobbyUI != null)
                    {
                        pLobbyUI.ResetLobbyInfo();
                    }
                    else
                    {
                        Debug.LogError("pLobbyUI == null");
                    }
                }
                else
                {
                    Debug.LogWarning("CUIManager.Get.ExistUIUnit(CUISetKeyName.UILobby) == false");
                }
            }
        }

        if (m_checkEditSaveData == true)
        {
            m_checkEditSaveData = false;
            // PlayerInfo.SetLastPlayStage runs before the save, so its result is included in the
            // saved data.
            PlayerInfo.SetLastPlayStage();
            Get.SaveAccountData();

            // 로비 씬일 경우 
            if (CSceneManager.Get.CurrentScene.SceneType == E_SceneType.eLobby)
            {
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UILobby) == true)
                {
                    CUILobby pLobbyUI = CUIManager.Get.GetUIUnit(CUISetKeyName.UILobby) as CUILobby;
                    if (pLobbyUI != null)
                    {
                        pLobbyUI.ResetLobbyInfo();
                    }
                    else
                    {
                        Debug.LogError("pLobbyUI == null");
                    }
                }
                else
                {
                    Debug.LogWarning("CUIManager.Get.ExistUIUnit(CUISetKeyName.UILobby) == false");
                }
            }
        }
    }
    #endregion
}
