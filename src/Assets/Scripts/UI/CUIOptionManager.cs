/*
 * Drives the options screen. Showing it with SetVisible(true) runs Initialize, which reloads the
 * labels, applies and persists both sound toggles, sets the login/logout buttons from Google
 * sign-in state, fills the last save date and user ID, and shows the top banner. Button handlers
 * ignore multi-touch, and the two sound toggles share a 0.2 second debounce that Update counts
 * down. Cloud save and load are asynchronous chains: a handler makes sure the player is signed in
 * (directly or through a polling coroutine), calls CGoogleLoginManager with one of the OnEvent
 * callbacks, and those callbacks show the result, refresh labels and save account data locally.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ClientData;

public sealed class CUIOptionManager : CUIBase
{
    [SerializeField]
    private UIButton m_btnBack;
    
    [SerializeField]
    private UIButton m_btnBackgroundSound;

    [SerializeField]
    private UIButton m_btnEffectSound;

    [SerializeField]
    private UIButton m_btnSave;

    [SerializeField]
    private UIButton m_btnLoad;

    [SerializeField]
    private UIButton m_btnCustomerCenter;

    [SerializeField]
    private UIButton m_btnLogOut;

    [SerializeField]
    private UIButton m_btnLogIn;

    [SerializeField]
    public UILabel m_labelLastSaveTimeDesc;

    [SerializeField]
    public UILabel m_labelLastSaveTimeValue;

    [SerializeField]
    public UILabel m_labelGoogleUserID;

	/// <summary>
	/// Debug buttons for the OnClickTest handlers; Initialize hides them when CAdmobManager reports
	/// a live build and shows them otherwise.
	/// </summary>
	public GameObject m_btItemTest0;
	public GameObject m_btItemTest1;
	public GameObject m_btItemTest2;

    /// <summary>
    /// Seconds left before another sound toggle click is accepted; the sound handlers set it to 0.2
    /// and Update counts it down each frame.
    /// </summary>
    private float m_fClickTimeTick;
    private float m_currentTime = 1.0f;

    void Awake()
    {

    }
    
    void Start()
    {

    }

    void Update()
    {

        // Counts down only while a debounce is active, and clamps at 0 so the counter never goes
        // negative.
        if (m_fClickTimeTick > 0)
        {
            m_fClickTimeTick -= Time.deltaTime;
            if (m_fClickTimeTick < 0)
            {
                m_fClickTimeTick = 0;
            }
        }

    }

    /// <summary>
    /// Runs on every show through SetVisible, so each opening re-reads sound, login and save state
    /// instead of keeping values from the last visit.
    /// </summary>
    public void Initialize()
    {
        Debug.Log("Initialize()");

        InitializeText();

        // SetSoundState also pushes each state to CSoundManager and writes it to the registry, so
        // every opening re-applies and re-saves the stored BGM and effect settings.
        SetSoundState(E_SoundState.BGMSound, CGameDataManager.Get.BGMSoundState);
        SetSoundState(E_SoundState.FXSound, CGameDataManager.Get.EffectSoundState);

        SetLogInState();

        SetSavedateState();

        SetGoogleIDState();


        CAdmobManager.Get.TopBannerShow();

        m_fClickTimeTick = 0;

		// Test buttons are visible only when m_bIsLiveBuild is false.
		if (CAdmobManager.Get.m_bIsLiveBuild) 
		{
			m_btItemTest0.gameObject.SetActive(false);
			m_btItemTest1.gameObject.SetActive(false);
			m_btItemTest2.gameObject.SetActive(false);
		}
		else 
		{
			m_btItemTest0.gameObject.SetActive(true);
			m_btItemTest1.gameObject.SetActive(true);
			m_btItemTest2.gameObject.SetActive(true);
		}
    }

    /// <summary>
    /// Clears all three labels, then fills only the description with script text 1001;
    /// SetSavedateState and SetGoogleIDState fill the value and ID labels afterwards.
    /// </summary>
    private void InitializeText()
    {
        m_labelLastSaveTimeDesc.text = string.Empty;
        m_labelLastSaveTimeValue.text = string.Empty;
        m_labelGoogleUserID.text = string.Empty;

        m_labelLastSaveTimeDesc.text = CDataScriptManager.Get.GetText(1001);
    }

    private void InitGoogleUserID()
    {
        this.m_labelGoogleUserID.text = string.Empty;
    }

    private void InitLastSaveTime()
    {
        this.m_labelLastSaveTimeValue.text = string.Empty;
    }

    /// <summary>
    /// Ends with exactly one of the two buttons active: logout when bCheck is true (signed in),
    /// login when it is false.
    /// </summary>
    public void ActiveGoogleLogin(bool bCheck)
    {
        NGUITools.SetActive(m_btnLogOut.gameObject, true);

        NGUITools.SetActive(m_btnLogIn.gameObject, false);

        if (bCheck)
        {
            NGUITools.SetActive(m_btnLogOut.gameObject, true);

            NGUITools.SetActive(m_btnLogIn.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(m_btnLogIn.gameObject, true);

            NGUITools.SetActive(m_btnLogOut.gameObject, false);
        }
    }

    /// <summary>
    /// Base visibility is set first, then Initialize runs only when showing; hiding does no reset.
    /// </summary>
    public override void SetVisible(bool visible)
    {
        base.SetVisible(visible);

        if (visible)
        {
            Initialize();
        }
    }

    /// <summary>
    /// For each channel, the button's normal sprite becomes its hover sprite when the sound is on
    /// and its disabled sprite when off, so the idle button shows the setting. The value is then
    /// applied to CSoundManager and saved under that channel's registry key. Any other enum value
    /// does nothing.
    /// </summary>
    public void SetSoundState(E_SoundState soundState, bool checkSound)
    {
        switch (soundState)
        {
            default:
                break;

            case E_SoundState.BGMSound:
                if (checkSound)
                {
                    m_btnBackgroundSound.normalSprite = m_btnBackgroundSound.hoverSprite;
                }
                else
                {
                    m_btnBackgroundSound.normalSprite = m_btnBackgroundSound.disabledSprite;
                }

                CSoundManager.Get.SetSwichBGM(checkSound);

                CRegistManager.Get.SaveReg_Value(CRegistManager.E_RegID.eBGMSoundState, checkSound);
                break;

            case E_SoundState.FXSound:
                if (checkSound)
                {
                    m_btnEffectSound.normalSprite = m_btnEffectSound.hoverSprite;
                }
                else
                {
                    m_btnEffectSound.normalSprite = m_btnEffectSound.disabledSprite;
                }

                CSoundManager.Get.SetSwichEffectSound(checkSound);

                CRegistManager.Get.SaveReg_Value(CRegistManager.E_RegID.eEffectSound, checkSound);
                break;
        }

    }

    /// <summary>
    /// The label is cleared first, so a signed-out player sees no ID.
    /// </summary>
    public void SetGoogleIDState()
    {
        m_labelGoogleUserID.text = string.Empty;

        if (CGoogleLoginManager.Get.IsSignIn())
        {
            SetGoogleID(CGoogleLoginManager.Get.GetGoogleId());
        }
    }

    /// <summary>
    /// Example: "abc" yields "User ID(abc)"; an empty ID leaves the label blank.
    /// </summary>
    public void SetGoogleID(string strID)
    {
        m_labelGoogleUserID.text = string.Empty;

        if (strID != string.Empty || strID != string.Empty)
        {
            m_labelGoogleUserID.text = "User ID(" + strID + ")";
        }
    }

    /// <summary>
    /// Refreshes the lobby only if a UI unit named "UILobby" exists and is a CUILobby; otherwise
    /// nothing happens.
    /// </summary>
    public void ResetLobbyInfo()
    {
        if(CUIManager.Get.ExistUIUnit("UILobby"))
        {
            CUILobby pLobbyUI = CUIManager.Get.GetUIUnit("UILobby") as CUILobby;
            if(pLobbyUI != null)
            {
                pLobbyUI.ResetInitialize();
            }
        }
    }

    /// <summary>
    /// Prepares the player's data for upload; every path that calls SaveToCloud runs this first so
    /// the uploaded copy reflects current state.
    /// </summary>
    public void SetDataSaveData()
    {
        Debug.Log("3 SetDataSaveData()");
        Debug.Log("CGameDataManager.Get.PlayerInfo = " + CGameDataManager.Get.PlayerInfo);
        CGameDataManager.Get.PlayerInfo.SetDataSaveData();
    }

    public void SetLogInState()
    {
        if (CGoogleLoginManager.Get.IsSignIn())
        {
            ActiveGoogleLogin(true);
        }
        else
        {
            ActiveGoogleLogin(false);
        }
    }

    /// <summary>
    /// Writes the date only when LastSaveYears is above 0; otherwise the label keeps its text,
    /// which is empty after InitializeText or logout. Parts are not zero padded, so month 4 shows
    /// as "4".
    /// </summary>
    public void SetSavedateState()
    {
        if (CGameDataManager.Get.PlayerInfo.LastSaveYears > 0)
        {
            m_labelLastSaveTimeValue.text = string.Format("{0}-{1}-{2}", CGameDataManager.Get.PlayerInfo.LastSaveYears, CGameDataManager.Get.PlayerInfo.LastSaveMons, CGameDataManager.Get.PlayerInfo.LastSaveDays);
        }
    }

    /// <summary>
    /// All four sign-in coroutines share one pattern: request sign-in, wait one frame, then poll
    /// IsSignIn once per frame until it is true. This one then prepares the data and uploads it,
    /// reporting to OnEventSaveData.
    /// </summary>
    private IEnumerator StartGoogleLoginSave()
    {
        Debug.Log("StartGoogleLoginSave()");

        CGoogleLoginManager.Get.SignIn();

        yield return true;

        while (!CGoogleLoginManager.Get.IsSignIn())
        {
            yield return true;
        }

        SetDataSaveData();


        CGoogleLoginManager.Get.SaveToCloud(OnEventSaveData);

        yield return null;
    }

    /// <summary>
    /// Same sign-in wait, then shows the waiting UI and downloads, reporting to OnEventLoadData.
    /// </summary>
    private IEnumerator StartGoogleLoginLoad()
    {
        Debug.Log("StartGoogleLoginLoad()");

        CGoogleLoginManager.Get.SignIn();

        yield return true;

        while (!CGoogleLoginManager.Get.IsSignIn())
        {
            yield return true;
        }

        CUIManager.Get.CreateWaitingUI(true, true);

        CGoogleLoginManager.Get.LoadFromCloud(OnEventLoadData);

        yield return null;
    }

    /// <summary>
    /// Same sign-in wait, then asks whether cloud data already exists, reporting to
    /// OnEventCheckSaveData.
    /// </summary>
    private IEnumerator StartGoogleLoginDataCheck()
    {
        Debug.Log("StartGoogleLoginDataCheck()");

        CGoogleLoginManager.Get.SignIn();

        yield return true;

        while (!CGoogleLoginManager.Get.IsSignIn())
        {
            yield return true;
        }

        CGoogleLoginManager.Get.CheckToSaveData(OnEventCheckSaveData);

        yield return null;
    }

    /// <summary>
    /// Same sign-in wait, then only refreshes the login/logout buttons.
    /// </summary>
    private IEnumerator StartGoogleLogin()
    {
        Debug.Log("StartGoogleLogin()");

        CGoogleLoginManager.Get.SignIn();

        yield return true;

        while (!CGoogleLoginManager.Get.IsSignIn())
        {
            yield return true;
        }

        SetLogInState();
        yield return null;
    }

    /// <summary>
    /// Stops every coroutine on this component, including any sign-in polling loop that is still
    /// waiting.
    /// </summary>
    public void StopCoroutineAll()
    {       
        StopAllCoroutines();
    }

    /// <summary>
    /// Lets the lobby animate its gold display after gold was added here; logs an error or a
    /// warning when the lobby UI is of another type or missing.
    /// </summary>
    public void SetAdsRewardGoldState()
    {

        if (CUIManager.Get.ExistUIUnit("UILobby"))
        {
            CUILobby pLobbyUI = CUIManager.Get.GetUIUnit("UILobby") as CUILobby;
            if (pLobbyUI != null)
            {
                pLobbyUI.UpdateGoldTween();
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

    #region UI Button Event
    public void OnClickClose()
    {
        Debug.Log("OnClickClose()");

        // Like every click handler here, ignores the click while more than one finger is on
        // screen.
        if (Input.touchCount > 1)
        {
            return;
        }

        SetVisible(false);
    }

    public void OnClickBtnBack()
    {
        Debug.Log("OnClickBtnBack()");

        if (Input.touchCount > 1)
        {
            return;
        }

        // Hides the banner that Initialize showed, then leaves the options state.
        CAdmobManager.Get.TopBannerHide();

        CStateManager.Get.OutState(E_PositionState.eNone);
    }

    public void OnClickBtnBackgroundSound()
    {
        Debug.Log("OnClickBtnBackgroundSound()");

        if (Input.touchCount > 1)
        {
            return;
        }

        // Debounce: because both toggles share m_fClickTimeTick, a BGM or effect click within 0.2
        // seconds of the last accepted one is dropped.
        if (m_fClickTimeTick > 0)
        {
            return;
        }

        m_fClickTimeTick = 0.2f;

        // The click sound plays with the state before the toggle. The flag is then flipped and
        // applied, so on (true) becomes false and the button gets its disabled sprite.
        CSoundManager.Get.PlayUiButton(CGameDataManager.Get.BGMSoundState);

        CGameDataManager.Get.BGMSoundState = !CGameDataManager.Get.BGMSoundState;

        SetSoundState(E_SoundState.BGMSound, CGameDataManager.Get.BGMSoundState);
    }

    public void OnClickBtnEffectSound()
    {
        Debug.Log("OnClickBtnEffectSound()");

        if (Input.touchCount > 1)
        {
            return;
        }

        if (m_fClickTimeTick > 0)
        {
            return;
        }

        m_fClickTimeTick = 0.2f;

        CSoundManager.Get.PlayUiButton(CGameDataManager.Get.EffectSoundState);

        CGameDataManager.Get.EffectSoundState = !CGameDataManager.Get.EffectSoundState;

        SetSoundState(E_SoundState.FXSound, CGameDataManager.Get.EffectSoundState);
    }

    public void OnClickBtnSave()
    {
        Debug.Log("OnClickBtnSave()");

        if (Input.touchCount > 1)
        {
            return;
        }

        // The waiting UI appears before any cloud call; OnEventCheckSaveData removes it once the
        // existence check answers.
        CUIManager.Get.CreateWaitingUI(true, true);

        // When signed in, the data is prepared and the existence check runs at once; when signed
        // out, the coroutine signs in first and then runs the same check.
        if (CGoogleLoginManager.Get.IsSignIn())
        {
            SetDataSaveData();

            CGoogleLoginManager.Get.CheckToSaveData(OnEventCheckSaveData);
        }
        else
        {
            StartCoroutine(StartGoogleLoginDataCheck());
        }
    }

    public void OnClickBtnLoad()
    {
        Debug.Log("OnClickBtnLoad()");

        if (Input.touchCount > 1)
        {
            return;
        }

        // Loading asks for confirmation with prompt text 1010; only the OK button continues,
        // through OnMessageDataLoadOK.
        CStateManager.Get.InState(E_PositionState.eMessageBox);

        CUISystemMessage.Get.SetText(CUISystemMessage.eState.OKCancel, CDataScriptManager.Get.GetText(1010), OnMessageDataLoadOK, null);
    }

    public void OnClickBtnCustomerCenter()
    {
        Debug.Log("OnClickBtnCustomerCenter()");

        if (Input.touchCount > 1)
        {
            return;
        }

        CStateManager.Get.InState(E_PositionState.eEmailPopup);
    }

    public void OnClickBtnLogOut()
    {
        Debug.Log("OnClickBtnLogOut()");

        if (Input.touchCount > 1)
        {
            return;
        }

        // Labels are cleared at once, and SetLogInState is invoked by name after 1 second, so
        // renaming that method stops the buttons from refreshing after logout.
        CGoogleLoginManager.Get.SignOut();
        InitGoogleUserID();
        InitLastSaveTime();

        Invoke("SetLogInState", 1.0f);
    }

    public void OnClickBtnLogIn()
    {
        Debug.Log("OnClickBtnLogOut()");

        if (Input.touchCount > 1)
        {
            return;
        }

        CUIManager.Get.CreateWaitingUI(true, true);

        StartCoroutine(StartGoogleLogin());
    }

    public void OnClickBtnAchievementTest()
    {
        Debug.Log("OnClickBtnAchievementTest()");

        if (Input.touchCount > 1)
        {
            return;
        }

        CUIManager.Get.CreateWaitingUI(true, true);

        // When signed in, deletes the cloud save data through DeleteToSaveData; when signed out,
        // removes the waiting UI that was just shown.
        if (CGoogleLoginManager.Get.IsSignIn())
        {
            Debug.Log("CGoogleLoginManager.Get.IsSignIn() : " + CGoogleLoginManager.Get.IsSignIn());

            CGoogleLoginManager.Get.DeleteToSaveData();
        }
        else
        {
            Debug.Log("CGoogleLoginManager.Get.IsSignIn() : " + CGoogleLoginManager.Get.IsSignIn());
            CUIManager.Get.RemoveWaitingUI();
        }

    }

    /// <summary>
    /// Contains only the multi-touch guard; no action follows it.
    /// </summary>
    public void OnClickBtnLoginTest()
    {
        Debug.Log("OnClickBtnLoginTest()");

        if (Input.touchCount > 1)
        {
            return;
        }
    }


    public void OnClickTestConsumeItem0()
    {
        Debug.Log("OnClickTestConsumeItem0()");

        if (Input.touchCount > 1)
        {
            return;
        }

        // Sets every consumable item count to 0 and saves the account; nothing happens when the
        // player has no consumable entries.
        if (CGameDataManager.Get.PlayerInfo.ConsumeItemInfo.Count > 0)
        {
            foreach (var item in CGameDataManager.Get.PlayerInfo.ConsumeItemInfo)
            {
                item.ItemCount = 0;
            }

			CGameDataManager.Get.SaveAccountData();
        }
    }

    public void OnClickTestConsumeItem100()
    {
        Debug.Log("OnClickTestConsumeItem100()");

        if (Input.touchCount > 1)
        {
            return;
        }

        // Same as the zero case, but sets each count to 100.
        if (CGameDataManager.Get.PlayerInfo.ConsumeItemInfo.Count > 0)
        {
            foreach (var item in CGameDataManager.Get.PlayerInfo.ConsumeItemInfo)
            {
                item.ItemCount = 100;
            }

			CGameDataManager.Get.SaveAccountData();
        }
    }

    public void OnClickTestConsumeGold10000()
    {
        Debug.Log("OnClickTestConsumeGold10000()");

        if (Input.touchCount > 1)
        {
            return;
        }

        // Gold is added only when the consumable item list is not empty; the lobby gold display is
        // then refreshed and the account saved.
        if (CGameDataManager.Get.PlayerInfo.ConsumeItemInfo.Count > 0)
        {
            CGameDataManager.Get.PlayerInfo.AddGold(10000);

            SetAdsRewardGoldState();

			CGameDataManager.Get.SaveAccountData();
        }
    }

    /// <summary>
    /// End of every save chain: shows success or failure in an OK message box, refreshes the date
    /// and login buttons, and saves account data locally whatever the result.
    /// </summary>
    public void OnEventSaveData(bool result)
    {
        Debug.Log("OnEventSaveData() : " + result);

        CStateManager.Get.InState(E_PositionState.eMessageBox);

        CUISystemMessage.Get.SetText(CUISystemMessage.eState.OK, result ? "Save succeed" : "Save failed");

        SetSavedateState();

        SetLogInState();

        CGameDataManager.Get.SaveAccountData();
    }

    /// <summary>
    /// On success, the loaded data is saved locally, the save date is refreshed and the lobby is
    /// reset. On failure, an OK box says no data is saved. The login buttons are refreshed in both
    /// cases.
    /// </summary>
    public void OnEventLoadData(bool result)
    {
        Debug.Log("OnEventLoadData() : " + result);

        if (result)
        {
			CGameDataManager.Get.SaveAccountData();
			SetSavedateState();

            ResetLobbyInfo();
        }
        else
        {
            CStateManager.Get.InState(E_PositionState.eMessageBox);
            CUISystemMessage.Get.SetText(CUISystemMessage.eState.OK, "There is no data saved.");
        }

        SetLogInState();
    }


    /// <summary>
    /// True means cloud data already exists, so the player is asked whether to overwrite: OK goes
    /// to OnMessageDataSaveOK and Cancel to OnMessageDataSaveCancel. False means there is nothing
    /// to overwrite, so the upload starts at once, signing in first if needed. Both branches remove
    /// the waiting UI.
    /// </summary>
    public void OnEventCheckSaveData(bool result)
    {
        Debug.Log("OnEventCheckSaveData() : " + result);

        if (result)
        {
            CUIManager.Get.RemoveWaitingUI();

            Debug.Log("데이타가 존재한다!");
            Debug.Log("CGameDataManager.Get.PlayerInfo = " + CGameDataManager.Get.PlayerInfo);
            CStateManager.Get.InState(E_PositionState.eMessageBox);
            CUISystemMessage.Get.SetText(CUISystemMessage.eState.OKCancel, "Other saved data exist. Do you want overwrite?", OnMessageDataSaveOK, OnMessageDataSaveCancel);
        }
        else
        {
            CUIManager.Get.RemoveWaitingUI();

            if (CGoogleLoginManager.Get.IsSignIn())
            {
                SetDataSaveData();

                CGoogleLoginManager.Get.SaveToCloud(OnEventSaveData);
            }
            else
            {
                StartCoroutine(StartGoogleLoginSave());
            }
        }
    }
    #endregion


    #region 확인 리스너
    /// <summary>
    /// Continues a confirmed load: downloads right away when signed in, otherwise signs in through
    /// StartGoogleLoginLoad, which shows the waiting UI itself.
    /// </summary>
    public void OnMessageDataLoadOK()
    {
        Debug.Log("OnMessageDataLoadOK()");

        CUIManager.Get.CreateWaitingUI(true, true);

        if (CGoogleLoginManager.Get.IsSignIn())
        {
            CUIManager.Get.CreateWaitingUI(true, true);
            CGoogleLoginManager.Get.LoadFromCloud(OnEventLoadData);
        }
        else
        {
            StartCoroutine(StartGoogleLoginLoad());
        }
    }

    /// <summary>
    /// Continues a confirmed overwrite along the same upload path as the no-conflict branch of
    /// OnEventCheckSaveData.
    /// </summary>
    public void OnMessageDataSaveOK()
    {
        Debug.Log("OnMessageDataSaveOK()");

        CUIManager.Get.CreateWaitingUI(true, true);

        if (CGoogleLoginManager.Get.IsSignIn())
        {
            SetDataSaveData();
            CGoogleLoginManager.Get.SaveToCloud(OnEventSaveData);
        }
        else
        {
            StartCoroutine(StartGoogleLoginSave());
        }
    }

    /// <summary>
    /// Declining the overwrite uploads nothing and resets the login manager's data state to eNone.
    /// </summary>
    public void OnMessageDataSaveCancel()
    {
        Debug.Log("OnMessageDataSaveCancel()");

        CGoogleLoginManager.Get.m_eDataStateType = E_DataStateType.eNone;
    }
    #endregion
}
