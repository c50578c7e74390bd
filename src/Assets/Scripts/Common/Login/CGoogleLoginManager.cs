/*
 * Connects the game to Google Play Games for sign-in and for keeping PlayerInfo in a cloud saved
 * game as UTF-8 JSON. Initialize activates the platform, and every later Social.Active cast relies
 * on that. Save, load, check and delete each record their kind in m_eDataStateType, store the
 * caller's callback in one shared field, and open the file named by AccountInfo.GameSaveFileName.
 * OnFileSaveAndLoad then commits, reads or deletes according to that kind, and OnGameSave or
 * OnGameLoad reports the result through the stored callback. Because the kind and the callback are
 * single fields, a second request made before the first completes replaces both.
 */
using UnityEngine;
using System;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class CGoogleLoginManager : MonoBehaviour
{
    /// <summary>
    /// 오브젝트 이름 정의
    /// </summary>
    public static class ObjectName
    {
        public const string Owner = @"GoogleLoginManager";
        public const string FXEffect = @"Effect";
    }

    #region [ ++ Variable ++ ]

    //Action<bool> 타입 선언
    private Action<bool> callback;

    /// <summary>
    /// CheckToSaveData and SaveToCloud set this to true and LoadFromCloud sets it to false; within
    /// this class it is only written and logged.
    /// </summary>
    public bool isSave;


    #endregion
    /// <summary>
    /// Records which cloud request is in flight. OnFileSaveAndLoad and OnGameLoad branch on it.
    /// Only a failed file open resets it to eNone; success paths leave the last value in place.
    /// </summary>
    public E_DataStateType m_eDataStateType = E_DataStateType.eNone;
    string m_strLoadCloudData = string.Empty;

    #region [ ++ Function ++ ]
    //CProjectManager의 Get.Mission을 통해 싱글톤을 구현한다.
    public static CGoogleLoginManager Get
    {
        get
        {
            // The instance comes from CProjectManager, not from a static field here, so Get works
            // only once CProjectManager has created and stored this component.
            return CProjectManager.Get.GoogleLoginManager;
        }
    }

    /// <summary>
    /// Function  : Awake
    /// Description : 초기화
    /// </summary>
    // Use this for initialization
    private void Awake()
    {

    }


    /// <summary>
    /// Function : Start
    /// Description : Start or Reload시 호출
    /// </summary>
    // Use this for initialization
    private void Start()
    {
        
    }

    /// <summary>
    /// Function : OnDestroy
    /// Description : 으용 종료시 리소스 정리
    /// </summary>
    private void OnDestroy()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Initialize()
    {
        // Saved games must be enabled in the configuration, or the SavedGame calls made by the
        // cloud methods below have no service to use.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate makes PlayGamesPlatform the Social.Active implementation, which the
        // (PlayGamesPlatform)Social.Active casts below depend on.
        PlayGamesPlatform.Activate();
        // Signs in automatically only when an earlier successful SignIn stored true under
        // eGoogleLoginState. SignOut stores false, so after a sign-out the next launch stays
        // signed out.
        if (CRegistManager.Get.LoadReg_Bool(CRegistManager.E_RegID.eGoogleLoginState) == true)
        {

            UnityEngine.Debug.Log("구글 로그인 레지스트리에 저장되어 있습니다.");
            SignIn();
        }
    }

    /// <summary>
    /// If the option UI is already registered, its coroutines are stopped. Otherwise it is only
    /// made visible and nothing is stopped.
    /// </summary>
    public void StopOptionUICoroutine()
    {
        if (CUIManager.Get.ExistUIUnit("UIOptionManager") == true)
        {
            CUIOptionManager pOptionManagerUI = CUIManager.Get.GetUIUnit("UIOptionManager") as CUIOptionManager;
            if (pOptionManagerUI != null)
            {
                pOptionManagerUI.StopCoroutineAll();
            }
            else
            {
                UnityEngine.Debug.LogError("pOptionManagerUI == null");
            }
        }
        else
        {
            CUIManager.Get.SetVisible("UIOptionManager", true);
        }
    }

    public void SignIn()//로그인 시키기
    {
        // There are two paths: an unauthenticated user goes through the asynchronous Authenticate
        // call, and an already authenticated user goes straight to the same success steps without
        // a network round trip.
        if(Social.localUser.authenticated == false)
        {
            UnityEngine.Debug.Log("SignIn() : " + Social.localUser.authenticated);
            // This lambda runs later, when authentication finishes, not during SignIn itself.
            Social.localUser.Authenticate((bool _success, string _errorMsg) =>
            {
                if (_success == false)
                {
                    UnityEngine.Debug.Log("구글 로그인 실패 : " + _errorMsg);
                    // The waiting overlay is removed on both failure and success, so it does not
                    // stay on screen after the attempt ends.
                    CUIManager.Get.RemoveWaitingUI();

                    // The failure message box appears only while the lobby's option screen is
                    // active. Elsewhere a failed sign-in is only logged.
                    if (CSceneManager.Get.CurrentScene.SceneType == E_SceneType.eLobby
                        && CStateManager.Get.m_pPositionState.m_eNowState == E_PositionState.eOption)
                    {
                        CStateManager.Get.InState(E_PositionState.eMessageBox, E_PositionState.eNone, true);
                        CUISystemMessage.Get.SetText(CUISystemMessage.eState.OK, "Login failed. please try again.");
                        StopOptionUICoroutine();   // the option screen's save, load or login waits no more for this sign-in
                    }
                }
                else
                {
                    UnityEngine.Debug.Log("구글 로그인 성공 Social.localUser.authenticated : " + Social.localUser.authenticated);
                    CUIManager.Get.RemoveWaitingUI();
                    // Stores the login flag so the next Initialize call signs in without the
                    // player having to ask.
                    CRegistManager.Get.SaveReg_Value(CRegistManager.E_RegID.eGoogleLoginState, true);
                    UnityEngine.Debug.Log("CRegistManager.Get.LoadReg_Bool(CRegistManager.E_RegID.eGoogleLoginState) : " + CRegistManager.Get.LoadReg_Bool(CRegistManager.E_RegID.eGoogleLoginState));

                    // Shows the signed-in account's user id on the option screen, if that screen
                    // exists.
                    SetOptionManagerUI();
                }
            });
        }
        else
        {
            // Already authenticated: repeats the success branch above (overlay removal, registry
            // flag, option UI) directly.
            UnityEngine.Debug.Log("구글 로그인 성공 Social.localUser.authenticated : " + Social.localUser.authenticated);
            CUIManager.Get.RemoveWaitingUI();
            CRegistManager.Get.SaveReg_Value(CRegistManager.E_RegID.eGoogleLoginState, true);
            UnityEngine.Debug.Log("CRegistManager.Get.LoadReg_Bool(CRegistManager.E_RegID.eGoogleLoginState) : " + CRegistManager.Get.LoadReg_Bool(CRegistManager.E_RegID.eGoogleLoginState));
            SetOptionManagerUI();
        }
    }

    public void SignOut()
    {
        // Clears the stored flag together with the platform sign-out, so Initialize will not sign
        // in again on its own.
        PlayGamesPlatform.Instance.SignOut();
        CRegistManager.Get.SaveReg_Value(CRegistManager.E_RegID.eGoogleLoginState, false);
    }

    public bool IsSignIn()  //인증 상태 확인
    {
        // Every cloud method checks this before it opens the saved game.
        return Social.localUser.authenticated;
    }

    public string GetGoogleId()
    {
        string strUserID = string.Empty;
        strUserID = PlayGamesPlatform.Instance.GetUserId();
        UnityEngine.Debug.Log("strUserID : " + strUserID);
        return strUserID;
    }

    /// <summary>
    /// Deletion passes no callback. The waiting UI is removed as soon as the open request is
    /// issued, not when the delete finishes.
    /// </summary>
    public void DeleteToSaveData()
    {
        UnityEngine.Debug.Log("DeleteToSaveData()");
        if (IsSignIn() == true)
        {
            m_eDataStateType = E_DataStateType.eDeleteData;
            // This cast throws InvalidCastException if Social.Active is not the PlayGamesPlatform
            // set up by Initialize.
            PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;

            // ReadCacheOrNetwork allows a cached copy. UseLongestPlaytime settles conflicting
            // versions by keeping the one with the most recorded playtime.
            platform.SavedGame.OpenWithAutomaticConflictResolution(CGameDataManager.Get.AccountInfo.GameSaveFileName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnFileSaveAndLoad);
            CUIManager.Get.RemoveWaitingUI();
        }
        else
        {
            CUIManager.Get.RemoveWaitingUI();
        }
    }

    /// <summary>
    /// Function : CheckToSaveData
    /// Description / 클라우드 세이브 데이타 확인
    /// </summary>
    public void CheckToSaveData( Action<bool> _callback)
    {
        UnityEngine.Debug.Log("CheckToSaveData()");
        // The callback is stored before the sign-in check. For a signed-out user this method only
        // removes the waiting UI and never calls the callback, unlike SaveToCloud.
        callback = _callback;

        if (IsSignIn() == true)
        {
            isSave = true;
            m_eDataStateType = E_DataStateType.eCheckData;
            UnityEngine.Debug.Log("isSave : " + isSave);
            PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;

            // The file is read in OnFileSaveAndLoad; OnGameLoad then reports whether any bytes
            // exist, without loading them into PlayerInfo.
            platform.SavedGame.OpenWithAutomaticConflictResolution(CGameDataManager.Get.AccountInfo.GameSaveFileName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnFileSaveAndLoad);
        }
        else
        {
            CUIManager.Get.RemoveWaitingUI();
        }
    }

    public void SaveToCloud(Action<bool> _callback)//클라우드에 데이터 저장
    {
        UnityEngine.Debug.Log("SaveToCloud()");
        callback = _callback;

        if (IsSignIn() == true)
        {
            isSave = true;
            m_eDataStateType = E_DataStateType.eSaveState;
            UnityEngine.Debug.Log("isSave : " + isSave);
            PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;

            platform.SavedGame.OpenWithAutomaticConflictResolution(CGameDataManager.Get.AccountInfo.GameSaveFileName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnFileSaveAndLoad);
        }
        else
        {
            CUIManager.Get.RemoveWaitingUI();
            // A signed-out save reports false at once, so the caller does not wait for a cloud
            // reply that will never come.
            if (callback != null)
            {
                callback(false);
            }
        }
    }

    public void LoadFromCloud(Action<bool> _callback)//클라우드에서 데이터 가져오기
    {
        callback = _callback;
        UnityEngine.Debug.Log("LoadFromCloud()");

        if (IsSignIn() == true)
        {
            UnityEngine.Debug.Log("CGameDataManager.Get.AccountInfo.GameSaveFileName : " + CGameDataManager.Get.AccountInfo.GameSaveFileName);
            // LoadFromCloud is the only path that sets isSave to false.
            isSave = false;
            m_eDataStateType = E_DataStateType.eLoadState;
            PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;

            platform.SavedGame.OpenWithAutomaticConflictResolution(CGameDataManager.Get.AccountInfo.GameSaveFileName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnFileSaveAndLoad);

        }
        else
        {
            // A signed-out load removes the waiting UI without calling the callback.
            CUIManager.Get.RemoveWaitingUI();
        }
    }

    //파일을 읽거나 쓸 준비가 되었을 떄 호출되는 함수
    private void OnFileSaveAndLoad(SavedGameRequestStatus _status, ISavedGameMetadata _metaData)
    {
        //Google SavedGame cloud 사이트에서 파일 등록을 해놔야 한다.
        //_metaData에 표시된 정보가 이 곳에 표시되는데
        //이 _metaData 는 구글 서버에 등록한 파일 이름과 GPSG Settings Android/ Application ID / bundleIdentifier 와 매치된다.

        UnityEngine.Debug.Log("OnFileSaveAndLoad()");
        // The platform calls this after the open requested by any of the four cloud methods. The
        // kind recorded in m_eDataStateType decides what happens to the opened file.
        if (_status == SavedGameRequestStatus.Success)
        {
            switch (m_eDataStateType)
            {
                case E_DataStateType.eSaveState:
                    UnityEngine.Debug.Log("m_eDataStateType : " + m_eDataStateType);
                    // The JSON of the current PlayerInfo is encoded as UTF-8. ProcessCloudData
                    // reverses this with BytesToString and FromJson, so both sides must keep the
                    // same format.
                    byte[] _binaryData = StringToBytes(JsonUtility.ToJson(CGameDataManager.Get.PlayerInfo)); //데이터를 Binary형식으로 저장하기 위해 변환
                    SavedGameMetadataUpdate.Builder _builder = new SavedGameMetadataUpdate.Builder();
                    // The metadata update sets no fields, so the commit changes only the stored
                    // bytes.
                    SavedGameMetadataUpdate _updatedMetadata = _builder.Build();

                    //업데이트된 데이터를 모든 정보와 함께 최종적으로 구글 클라우드 서버에 저장
                    ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(_metaData, _updatedMetadata, _binaryData, OnGameSave);
                    break;
                // Load and check both read the bytes. OnGameLoad tells them apart again through
                // m_eDataStateType.
                case E_DataStateType.eLoadState:
                    UnityEngine.Debug.Log("m_eDataStateType : " + m_eDataStateType);
                    ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(_metaData, OnGameLoad);
                    break;
                case E_DataStateType.eCheckData:
                    UnityEngine.Debug.Log("m_eDataStateType : " + m_eDataStateType);

                    ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(_metaData, OnGameLoad);
                    break;
                case E_DataStateType.eDeleteData:
                    ((PlayGamesPlatform)Social.Active).SavedGame.Delete(_metaData);
                    break;
            }
        }
        else
        {
            UnityEngine.Debug.LogWarning("Error opening Saved Game" + _status);
            // a save or load reports it; a check's false would read as "nothing saved" and save over the cloud data
            if ((m_eDataStateType == E_DataStateType.eSaveState || m_eDataStateType == E_DataStateType.eLoadState) && callback != null)
            {
                callback(false);
            }
            // Clearing the kind keeps this failed request from steering any later callback.
            m_eDataStateType = E_DataStateType.eNone;
            CUIManager.Get.RemoveWaitingUI();
        }

    }

    private void OnGameSave(SavedGameRequestStatus _status, ISavedGameMetadata _metaData)
    {
        UnityEngine.Debug.Log("OnGameSave()");
        // The overlay is removed before the callback runs, so whatever the callback shows is not
        // covered by it.
        CUIManager.Get.RemoveWaitingUI();
        if (_status != SavedGameRequestStatus.Success)
        {
            UnityEngine.Debug.LogWarning("Error Saving" + _status);
            if (callback != null)
            {
                callback(false);
            }
        }
        else
        {
            UnityEngine.Debug.Log("Saving");
            if (callback != null)
            {
                // True here means the commit succeeded.
                callback(true);
            }
        }
    }

    private void OnGameLoad(SavedGameRequestStatus _status, byte[] bytes)
    {
        UnityEngine.Debug.Log("OnGameLoad()");
        CUIManager.Get.RemoveWaitingUI();
        // Only load and check are handled. For any other recorded kind, this method only removes
        // the waiting UI.
        switch (m_eDataStateType)
        {
            case E_DataStateType.eLoadState:
                if (_status != SavedGameRequestStatus.Success)
                {
                    UnityEngine.Debug.LogWarning("Error Loading" + _status);
                    if (callback != null)
                    {
                        callback(false);
                    }
                }
                else
                {
                    UnityEngine.Debug.Log("bytes : " + bytes);
                    UnityEngine.Debug.Log("bytes.Length : " + bytes.Length);
                    // On success the bytes go to ProcessCloudData, which calls the callback with
                    // true or false depending on whether the data is empty.
                    ProcessCloudData(bytes);
                }
                break;
            case E_DataStateType.eCheckData:
                UnityEngine.Debug.Log("bytes.Length : " + (bytes == null ? 0 : bytes.Length));
                // A null or empty read counts as "nothing saved" and reports false. Any stored
                // bytes report true, and PlayerInfo stays unchanged in this case.
                if (bytes == null || bytes.Length == 0)
                {
                    UnityEngine.Debug.Log("No Data saved to the Cloud!");
                    if (callback != null)
                    {
                        callback(false);
                    }
                }
                else
                {
                    UnityEngine.Debug.Log("데이타가 존재한다!");
                    if (callback != null)
                    {
                        callback(true);
                    }
                }
                break;
        }

    }

    private void ProcessCloudData(byte[] _cloudData)
    {
        string strData = System.Text.Encoding.Default.GetString(_cloudData);
        UnityEngine.Debug.Log("strData : " + strData);
        // Empty cloud data reports false and leaves the current PlayerInfo in place.
        if (_cloudData == null || _cloudData.Length == 0)
        {
            UnityEngine.Debug.Log("No Data saved to the Cloud!");
            if (callback != null)
            {
                callback(false);
            }
        }
        else
        {
            UnityEngine.Debug.Log("데이타 로드 성공!");
            // The whole PlayerInfo object is replaced by the deserialized copy, so fields missing
            // from the saved JSON take JsonUtility's defaults rather than their current values.
            CGameDataManager.Get.PlayerInfo = JsonUtility.FromJson<PlayerInfo>(BytesToString(_cloudData));

            if (callback != null)
            {
                callback(true);
            }
        }
    }

    // string을 byte[]로 받기
    private byte[] StringToBytes(string _stringToConvert)
    {
        // UTF-8 uses one byte for an ASCII character and three for a Hangul syllable, so a
        // two-syllable Korean name becomes six bytes.
        return System.Text.Encoding.UTF8.GetBytes(_stringToConvert);
    }

    // byte[]을 string으로 받기
    private string BytesToString(byte[] _bytes)
    {
        // This must be the same encoding StringToBytes uses, or non-ASCII text would not survive
        // the round trip.
        return System.Text.Encoding.UTF8.GetString(_bytes);
    }

    /// <summary>
    /// The user id is pushed only when the option UI is registered; if it is absent, nothing
    /// happens.
    /// </summary>
    public void SetOptionManagerUI()
    {
        if (CUIManager.Get.ExistUIUnit("UIOptionManager") == true)
        {

            CUIOptionManager pOptionManagerUI = CUIManager.Get.GetUIUnit("UIOptionManager") as CUIOptionManager;
            if (pOptionManagerUI != null)
            {
                string strUserID = string.Empty;
                UnityEngine.Debug.Log("strUserID : " + strUserID);
                strUserID = PlayGamesPlatform.Instance.GetUserId();
                // The option screen shows the id returned by PlayGamesPlatform, not the empty
                // placeholder logged above.
                pOptionManagerUI.SetGoogleID(strUserID);
            }
            else
            {
                UnityEngine.Debug.LogError("pOptionManagerUI == null");
            }
        }
    }

    public void OnAchievementTest()
    {
        // Nothing happens for a signed-out user; the achievements UI opens only once
        // authenticated.
        if (Social.localUser.authenticated == true)
        {
            UnityEngine.Debug.Log("Social.localUser.authenticated : " + Social.localUser.authenticated);

            Social.ShowAchievementsUI();
        }
    }

    // the moment the data is synchronised with the Online Data Store
    void OnKeyValueStoreDidSynchronise(bool _success)
    {
        CUIManager.Get.RemoveWaitingUI();
        UnityEngine.Debug.Log("_success = " + _success);

        if (_success == true)
        {
            UnityEngine.Debug.Log("m_eDataStateType = " + m_eDataStateType);
            switch (m_eDataStateType)
            {
                case E_DataStateType.eSaveState:
                    if (callback != null)
                    {
                        callback(false);
                    }
                    break;
                case E_DataStateType.eLoadState:
                    if ((m_strLoadCloudData != null) && (m_strLoadCloudData != string.Empty))
                    {
                        CGameDataManager.Get.PlayerInfo = JsonUtility.FromJson<PlayerInfo>(m_strLoadCloudData);
                        if (callback != null)
                        {
                            callback(true);
                        }
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(false);
                        }
                    }
                    break;
                case E_DataStateType.eCheckData:
                    if ((m_strLoadCloudData != null) && (m_strLoadCloudData != string.Empty))
                    {
                        CGameDataManager.Get.PlayerInfo = JsonUtility.FromJson<PlayerInfo>(m_strLoadCloudData);
                        if (callback != null)
                        {
                            callback(true);
                        }
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(false);
                        }
                    }
                    break;
            }
        }
        else
        {
            switch (m_eDataStateType)
            {
                case E_DataStateType.eSaveState:
                    if (callback != null)
                    {
                        callback(false);
                    }
                    break;
                case E_DataStateType.eLoadState:
                    if ((m_strLoadCloudData != null) && (m_strLoadCloudData != string.Empty))
                    {
                        CGameDataManager.Get.PlayerInfo = JsonUtility.FromJson<PlayerInfo>(m_strLoadCloudData);
                        if (callback != null)
                        {
                            callback(true);
                        }
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(false);
                        }
                    }
                    break;
                case E_DataStateType.eCheckData:
                    if ((m_strLoadCloudData != null) && (m_strLoadCloudData != string.Empty))
                    {
                        CGameDataManager.Get.PlayerInfo = JsonUtility.FromJson<PlayerInfo>(m_strLoadCloudData);
                        if (callback != null)
                        {
                            callback(true);
                        }
                    }
                    else
                    {
                        if (callback != null)
                        {
                            callback(false);
                        }
                    }
                    break;
            }


        }
    }
    #endregion
}
