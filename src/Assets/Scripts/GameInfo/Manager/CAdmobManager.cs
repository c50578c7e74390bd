/*
 * Wraps the Google Mobile Ads SDK for the game. Awake chooses the ad unit ids, and Initialize must
 * run after it, since it starts the SDK with m_appId and builds one AdRequest. That request then
 * loads a rewarded video, an interstitial, and a top and a bottom banner, both banners hidden.
 * RewardShow and InterstitialShow record the pending ad type in m_eAdsType. The SDK callbacks read
 * that type and the position state from CStateManager to pass the result or failure to the
 * matching UI screen and to load the next ad. While a rewarded ad is awaited, Update counts toward
 * a timeout and shows an error message box when it expires.
 */
using System;
using UnityEngine;

using GoogleMobileAds.Api;

/// <summary>
/// The instance is reached through the static Get property, which returns the one CProjectManager
/// holds, not a field of this class.
/// </summary>
public sealed class CAdmobManager : MonoBehaviour
{
    public static class ObjectName
    {
        public const string Owner = "AdmobManager";
    }

    /// <summary>
    /// Read only in Awake, so changing it later has no effect until the component wakes again;
    /// false selects the test unit ids and true the live ones.
    /// </summary>
    public bool m_bIsLiveBuild = false;

    #region 광고 코드

    /// <summary>
    /// RewardBasedVideoAd.Instance is one shared SDK object, so this field and its event
    /// subscriptions outlive each Initialize call.
    /// </summary>
    private RewardBasedVideoAd m_rewardAd;
    private InterstitialAd m_fullScreenAd;
    private BannerView m_topBannerAd;
    private BannerView m_bottomBannerAd;

    /// <summary>
    /// Built once in Initialize and reused by every LoadAd call, including the reloads made from
    /// OnAdClosed and OnAdFailedToLoad.
    /// </summary>
    private AdRequest m_request;
    /// <summary>
    /// Set to true by RewardShow and InterstitialShow, and cleared by OnAdRewarded, OnAdClosed and
    /// OnAdFailedToLoad; outside code can also set it through CheckAdsOpenState.
    /// </summary>
    private bool m_checkAdsOpenState;
    #region 변수 선언 area
    [SerializeField]
    public bool isFinishRewardAD = false;
    [SerializeField]
    public bool isEndRewardAD = false;
    [SerializeField]
    public bool isRewardADShowClose = false;
    [SerializeField]
    public float m_nowADLoadingtime;
    [SerializeField]
    public float m_maxADLoadingtime;
    [SerializeField]
    private bool m_checkADLoading = false;
    #endregion

    #region 변수 선언 area
    [SerializeField]
    public bool m_checkShowInterstitialADState;
    [SerializeField]
    private eDeviceType m_deviceType;
    [SerializeField]
    private eAdmobType m_eAdsType = eAdmobType.eNone;

    private string m_AndroidAppId = "ANDROID_ADMOB_APP_ID";

    private string m_AndroidTestAdRewardId = "ca-app-pub-3940256099942544/5224354917";
    private string m_AndroidTestAdBannerId = "ca-app-pub-3940256099942544/6300978111";
    private string m_AndroidTestAdFullScreenId = "ca-app-pub-3940256099942544/1033173712";

    private string m_AndroidLiveAdRewardId = "ANDROID_ADMOB_REWARD_UNIT_ID";
    private string m_AndroidLiveAdBannerId = "ANDROID_ADMOB_BANNER_UNIT_ID";
    private string m_AndroidLiveAdFullScreenId = "ANDROID_ADMOB_INTERSTITIAL_UNIT_ID";

    private string m_IosTestAppId = "ca-app-pub-3940256099942544/2934735716";

    private string m_IOSTestAdRewardId = "ca-app-pub-3940256099942544/1712485313";
    private string m_IOSTestAdBannerId = "ca-app-pub-3940256099942544/2934735716";
    private string m_IOSTestAdFullScreenId = "ca-app-pub-3940256099942544/4411468910";

    private string m_IOSLiveAppId = "IOS_ADMOB_APP_ID";

    private string m_IOSLiveAdRewardId = "IOS_ADMOB_REWARD_UNIT_ID";
    private string m_IOSLiveAdBannerId = "IOS_ADMOB_BANNER_UNIT_ID";
    private string m_IOSLiveAdFullScreenId = "IOS_ADMOB_INTERSTITIAL_UNIT_ID";

    /// <summary>
    /// These stay empty until Awake copies the platform ids into them, and Initialize reads them
    /// afterwards.
    /// </summary>
    private string m_appId = string.Empty;
    private string m_adRewardId = string.Empty;
    private string m_adBannerId = string.Empty;
    private string m_adFullScreenId = string.Empty;
    #endregion

    #region 함수-->프로퍼티
    public bool CheckAdsOpenState { get { return m_checkAdsOpenState; } set { m_checkAdsOpenState = value; } }

    public static CAdmobManager Get
    {
        get { return CProjectManager.Get.AdmobManager; }
    }
    #endregion
    #endregion

    #region Unity 함수
    private void Awake()
    {
        // Both branches use the Android app id; only the three ad unit ids depend on
        // m_bIsLiveBuild.
        if (m_bIsLiveBuild == false)
        {
            m_appId = m_AndroidAppId;
            m_adRewardId = m_AndroidTestAdRewardId;
            m_adBannerId = m_AndroidTestAdBannerId;
            m_adFullScreenId = m_AndroidTestAdFullScreenId;
        }
        else
        {
            m_appId = m_AndroidAppId;
            m_adRewardId = m_AndroidLiveAdRewardId;
            m_adBannerId = m_AndroidLiveAdBannerId;
            m_adFullScreenId = m_AndroidLiveAdFullScreenId;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The timer runs only between a show or InitTestNetworkDelay and the next
        // InitAdLoadingState, which comes from this timeout, OnAdLoaded, OnAdStarted or
        // OnAdRewarded.
        if (m_checkADLoading)
        {
            m_nowADLoadingtime += Time.deltaTime;

            if (m_nowADLoadingtime >= m_maxADLoadingtime)
            {
                CUIManager.Get.RemoveWaitingUI();
                // The timer is reset before the message box opens, so the timeout fires only once
                // rather than again on the next frame.
                InitAdLoadingState();

                CStateManager.Get.InState(E_PositionState.eMessageBox, E_PositionState.eNone, true);
                // The OK button calls OnMessageFailAdConnecting, which clears isRewardADShowClose.
                CUISystemMessage.Get.SetText(CUISystemMessage.eState.OK, "Ads is not loaded. Please try again", OnMessageFailAdConnecting, null, null);
            }
        }
    }
    #endregion

    #region 일반 함수
    public void Initialize()
    {
        Debug.LogWarning("Initialize::CAdmobManager");

        // All four ad references are cleared before being recreated below; the reward ad comes
        // back as the same SDK singleton.
        m_rewardAd = null;
        m_fullScreenAd = null;
        m_topBannerAd = null;
        m_bottomBannerAd = null;
        m_request = null;

        m_checkADLoading = false;
        m_checkAdsOpenState = false;

        m_maxADLoadingtime = 20;

        // This uses the m_appId that Awake set; if Initialize ran before Awake, the string would
        // still be empty.
        MobileAds.Initialize(m_appId);
        // The request must exist before the four Request calls below, since each one passes it to
        // LoadAd.
        m_request = new AdRequest.Builder().Build();
        //Initialize Ad
        RequestRewardAD();
        RequestInterstitialAD();
        RequestTopBannerAD();
        RequestBottomBannerAD();
    }
    #region 광고 로딩 시간 초기화
    public void InitAdLoadingState()
    {
        m_checkADLoading = false;
        m_nowADLoadingtime = 0;
    }

    #endregion

    //테스트 네트워크 딜레이 함수
    public void InitTestNetworkDelay()
    {
        CUIManager.Get.CreateWaitingUI(true, true);
        m_checkADLoading = true;
    }

    public void SetAdmobManager()
    {
    }
    #endregion

    #region 동영상 광고
    //동영상 광고
    private void RequestRewardAD()
    {
        // Because the instance is shared, the removals below come before the additions so that
        // each handler stays subscribed once, even if Initialize runs again.
        m_rewardAd = RewardBasedVideoAd.Instance;

        //OnAdRewarded() -> 완료
        //OnAdClosed() -> 광고 닫혔을 때
        //OnAdFailedToLoad() -> 광고 로딩 실패
        //OnAdLoaded() -> 광고 로딩 성공
        //OnAdOpening() -> 오픈
        //OnAdStarted() -> 시작

        m_rewardAd.OnAdRewarded -= OnAdRewarded;
        m_rewardAd.OnAdClosed -= OnAdClosed;
        m_rewardAd.OnAdFailedToLoad -= OnAdFailedToLoad;
        m_rewardAd.OnAdLoaded -= OnAdLoaded;
        m_rewardAd.OnAdOpening -= OnAdOpening;
        m_rewardAd.OnAdStarted -= OnAdStarted;
        m_rewardAd.OnAdRewarded += OnAdRewarded;
        m_rewardAd.OnAdClosed += OnAdClosed;
        m_rewardAd.OnAdFailedToLoad += OnAdFailedToLoad;
        m_rewardAd.OnAdLoaded += OnAdLoaded;
        m_rewardAd.OnAdOpening += OnAdOpening;
        m_rewardAd.OnAdStarted += OnAdStarted;

        // The rewarded ad takes its unit id on each LoadAd call, while the interstitial and
        // banners receive theirs in their constructors.
        m_rewardAd.LoadAd(m_request, m_adRewardId);
    }

    #region 함수-->프로퍼티

    /// <summary>
    /// The waiting UI and the timeout start before the loaded check, so on a false return they keep
    /// running until the timeout in Update or a load callback clears them.
    /// </summary>
    public bool RewardShow()
    {
        CUIManager.Get.CreateWaitingUI(true, true);
        m_checkADLoading = true;

        isFinishRewardAD = false;
        isRewardADShowClose = false;
        m_checkAdsOpenState = true;

        // The type is recorded even when the ad is not loaded, so a later load failure of the
        // rewarded ad is still reported to the current screen.
        m_eAdsType = eAdmobType.eReward;

        if (m_rewardAd.IsLoaded())
        {
            m_rewardAd.Show();
            m_checkAdsOpenState = true;
            return true;
        }
        else
        {
            return false;
        }
    }
    #endregion
    #endregion

    #region 전면광고
    private void RequestInterstitialAD()
    {
        // Each call makes a new InterstitialAd, and only the close and load-failure handlers are
        // attached, so OnAdLoaded, OnAdStarted and OnAdRewarded never run for it.
        m_fullScreenAd = new InterstitialAd(m_adFullScreenId);
        m_fullScreenAd.OnAdClosed += OnAdClosed;
        m_fullScreenAd.OnAdFailedToLoad += OnAdFailedToLoad;

        m_fullScreenAd.LoadAd(m_request);
    }
    #region 함수-->프로퍼티
    /// <summary>
    /// Unlike RewardShow, this starts neither the waiting UI nor the timeout; it returns false when
    /// no interstitial has finished loading.
    /// </summary>
    public bool InterstitialShow()
    {
        isEndRewardAD = false;
        m_checkAdsOpenState = true;

        m_eAdsType = eAdmobType.eInterstitial;

        if (m_fullScreenAd.IsLoaded())
        {
            m_fullScreenAd.Show();
            m_checkAdsOpenState = true;
            return true;
        }
        else
        {
            return false;
        }
    }

    public void InterstitialDestroy()
    {
        // The field keeps the destroyed object; OnAdClosed and OnAdFailedToLoad make a new one
        // through RequestInterstitialAD.
        m_fullScreenAd.Destroy();
    }
    #endregion
    #endregion

    #region 배너
    #region 배너-Top
    private void RequestTopBannerAD()
    {
        // The top banner uses SmartBanner size; it is hidden right after LoadAd, so it appears
        // only once TopBannerShow is called.
        m_topBannerAd = new BannerView(m_adBannerId, AdSize.SmartBanner, AdPosition.Top);
        m_topBannerAd.LoadAd(m_request);

        TopBannerHide();
    }
    #region 함수-->프로퍼티
    public void TopBannerHide()
    {
        m_topBannerAd.Hide();
    }
    public void TopBannerShow()
    {
        m_topBannerAd.Show();
    }
    public void TopBannerDestroy()
    {
        m_topBannerAd.Destroy();
    }
    #endregion
    #endregion

    #region 배너-Bottom
    private void RequestBottomBannerAD()
    {
        // The bottom banner shares m_adBannerId with the top one but uses MediumRectangle size,
        // and it is likewise hidden until BottomBannerShow.
        m_bottomBannerAd = new BannerView(m_adBannerId, AdSize.MediumRectangle, AdPosition.Bottom);
        m_bottomBannerAd.LoadAd(m_request);

        BottomBannerHide();
    }
    #region 함수-->프로퍼티
    public void BottomBannerHide()
    {
        m_bottomBannerAd.Hide();
    }
    public void BottomBannerShow()
    {
        m_bottomBannerAd.Show();
    }
    public void BottomBannerDestroy()
    {
        m_bottomBannerAd.Destroy();
    }
    #endregion
    #endregion
    #endregion

    #region 광고 이벤트 - 자동 호출
    #region 보상(val : string;double)
    //광고 로딩 완료
    private void OnAdLoaded(object sender, EventArgs args)
    {
        // Only the rewarded ad subscribes to this handler; it removes the waiting UI and stops the
        // timeout when a load completes.
        Debug.Log("OnAdLoaded()");

        Debug.Log("CGameDataManager.Get.PlayerInfo = " + CGameDataManager.Get.PlayerInfo);

        CUIManager.Get.RemoveWaitingUI();
        InitAdLoadingState();
    }
    //보상형 비디오가 열릴 때
    private void OnAdOpening(object sender, EventArgs args)
    {
        Debug.Log("OnAdOpening()");
    }
    //광고 보여지는 순간
    private void OnAdStarted(object sender, EventArgs args)
    {
        // This stops the timeout once playback starts, so a long video cannot trigger the "not
        // loaded" message.
        Debug.Log("OnAdStarted()");
        InitAdLoadingState();
        CUIManager.Get.RemoveWaitingUI();
    }
    //보상 지급 순간
    private void OnAdRewarded(object sender, Reward args)
    {
        // The result goes to the screen for the current position state: each case checks that the
        // UI unit exists, casts it and calls its reward method. States not listed here grant
        // nothing.
        Debug.Log("OnAdRewarded()");
        InitAdLoadingState();

        isFinishRewardAD = true;
        isEndRewardAD = true;

        m_checkAdsOpenState = false;

        CUIManager.Get.RemoveWaitingUI();

        switch (CStateManager.Get.m_pPositionState.m_eNowState)
        {
            #region 스테이지 내 보상형 광고
            case E_PositionState.eInGame:
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UIInGameManager))
                {
                    CUIInGameManager pUIInGameManagerUI = (CUIInGameManager)CUIManager.Get.GetUIUnit(CUISetKeyName.UIInGameManager);
                    if (pUIInGameManagerUI != null)
                    {
                        Debug.Log("pUIInGameManagerUI != null");
                        pUIInGameManagerUI.SetResultAdmobReward();
                    }
                    else
                    {
                        Debug.LogError("pUIInGameManagerUI == null");
                    }
                }
                break;
            #endregion

            #region 리절트 매니저 보상 광고
            case E_PositionState.eResultManager:
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UIResultManager))
                {
                    CUIResultManager pUIResultManagerUI = (CUIResultManager)CUIManager.Get.GetUIUnit(CUISetKeyName.UIResultManager);
                    if (pUIResultManagerUI != null)
                    {
                        Debug.Log("pUIResultManagerUI != null");
                        pUIResultManagerUI.SetResultAdmobReward();
                    }
                    else
                    {
                        Debug.LogError("pUIResultManagerUI == null");
                    }
                }
                break;
            #endregion

            #region 광고 보상 팝업
            case E_PositionState.eAdvertiseRewardPopup:
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UIAdvertisingRewardPopup))
                {
                    CUIAdvertisingRewardPopup pAdvertisingRewardPopupUI = (CUIAdvertisingRewardPopup)CUIManager.Get.GetUIUnit(CUISetKeyName.UIAdvertisingRewardPopup);
                    if (pAdvertisingRewardPopupUI != null)
                    {
                        pAdvertisingRewardPopupUI.SetResultAdmobReward();
                    }
                    else
                    {
                        Debug.LogError("pAdvertisingRewardPopupUI == null");
                    }
                }
                else
                {
                    Debug.LogWarning("CUIManager.Get.ExistUIUnit(CUISetKeyName.UIAdvertisingRewardPopup) == false");
                }
                break;
            #endregion

            #region 로비
            case E_PositionState.eLobby:
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UILobby))
                {
                    CUILobby pLobbyUI = (CUILobby)CUIManager.Get.GetUIUnit(CUISetKeyName.UILobby);
                    if (pLobbyUI != null)
                    {
                        pLobbyUI.SetResultAdmobReward();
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
                break;
            #endregion

            #region 스테이지 시작 팝업창
            case E_PositionState.eStageStartPopup:
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UIStageStartPopup))
                {
                    CUIStageStartPopup pStageStartPopupUI = (CUIStageStartPopup)CUIManager.Get.GetUIUnit(CUISetKeyName.UIStageStartPopup);
                    if (pStageStartPopupUI != null)
                    {
                        pStageStartPopupUI.SetResultAdmobReward();
                    }
                    else
                    {
                        Debug.LogError("pStageStartPopupUI == null");
                    }
                }
                else
                {
                    Debug.LogWarning("CUIManager.Get.ExistUIUnit(CUISetKeyName.UIStageStartPopup) == false");
                }
                break;
            #endregion

            #region 보상 개별 아이템 팝업
            case E_PositionState.eRewardRandomItemPopup:
                Debug.Log("CSceneManager.Get.CurrentScene.SceneType : " + CSceneManager.Get.CurrentScene.SceneType);
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UIRewardRandomItemPopup))
                {
                    CUIRewardRandomItemPopup pRewardRandomItemPopupUI = (CUIRewardRandomItemPopup)CUIManager.Get.GetUIUnit(CUISetKeyName.UIRewardRandomItemPopup);
                    if (pRewardRandomItemPopupUI != null)
                    {
                        // This screen gets SetResultAdmobRandomItemReward instead of the
                        // SetResultAdmobReward that the other cases call.
                        pRewardRandomItemPopupUI.SetResultAdmobRandomItemReward();
                    }
                    else
                    {
                        Debug.LogError("pRewardRandomItemPopupUI == null");
                    }
                }
                else
                {
                    Debug.LogWarning("CUIManager.Get.ExistUIUnit(CUISetKeyName.UIRewardRandomItemPopup) == false");
                }
                break;
            #endregion

            #region 미션 실패 팝업창
            case E_PositionState.eMissionFailPopup:
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UIMissionFailPopup))
                {
                    CUIMissionFailPopup pMissionFailPopupUI = (CUIMissionFailPopup)CUIManager.Get.GetUIUnit(CUISetKeyName.UIMissionFailPopup);
                    if (pMissionFailPopupUI != null)
                    {
                        Debug.Log("pMissionFailPopupUI != null");
                        pMissionFailPopupUI.SetResultAdmobReward();
                    }
                    else
                    {
                        Debug.LogError("pMissionFailPopupUI == null");
                    }
                }
                break;
                #endregion
        }
    }
    #endregion
    //광고 닫히는 순간
    private void OnAdClosed(object sender, EventArgs args)
    {
        // Both the rewarded ad and the interstitial raise this handler; m_eAdsType decides what is
        // reloaded. With eNone, nothing is reloaded.
        CUIManager.Get.RemoveWaitingUI();

        Debug.Log("OnAdClosed()");
        Debug.Log("CStateManager.Get.m_pPositionState.m_eNowState : " + CStateManager.Get.m_pPositionState.m_eNowState);

        isRewardADShowClose = true;
        m_checkAdsOpenState = false;

        Debug.Log("isRewardADShowClose : " + isRewardADShowClose);

        switch(m_eAdsType)
        {
            case eAdmobType.eReward:
                // The same singleton is reloaded with the shared request, so the next RewardShow
                // can find an ad ready.
                m_rewardAd.LoadAd(m_request, m_adRewardId);

                isFinishRewardAD = true;
                break;
            case eAdmobType.eInterstitial:
                //한 번 보여준 전면광고는 다시 로드되지 않는다: 새로 만든다
                m_fullScreenAd.Destroy();
                RequestInterstitialAD();
                break;
        }

        // The type is reset so that later events from either ad are not credited to this show.
        m_eAdsType = eAdmobType.eNone;
    }
    //광고 로딩 실패
    private void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // Both ads raise this handler, including for the loads that Initialize starts while
        // m_eAdsType is still eNone.
        Debug.Log("OnAdFailedToLoad() - Rewarded video ad failed to load : " + args.Message);
        CUIManager.Get.RemoveWaitingUI();
        isRewardADShowClose = true;
        m_checkAdsOpenState = false;

        //화면의 실패 처리는 요청한 보상형 광고의 로딩 실패일 때만
        if (sender == m_rewardAd && m_eAdsType == eAdmobType.eReward)
        switch (CStateManager.Get.m_pPositionState.m_eNowState)
        {
            // Each case below checks that the screen's UI unit exists and then calls its
            // FaileAdmobReward; states not listed change no screen.
            case E_PositionState.eInGame:
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UIInGameManager))
                {
                    CUIInGameManager pUIInGameManagerUI = (CUIInGameManager)CUIManager.Get.GetUIUnit(CUISetKeyName.UIInGameManager);
                    if (pUIInGameManagerUI != null)
                    {
                        pUIInGameManagerUI.FaileAdmobReward();
                    }
                }
                break;
            
            #region 광고 보상 팝업
            case E_PositionState.eAdvertiseRewardPopup:
                Debug.Log("args.Message : " + args.Message);
                // The failure text is compared exactly; only this state marks the network as
                // disconnected in CGameDataManager.
                if (args.Message == "Network Error")
                {
                    CGameDataManager.Get.NetworkConnect = false;
                }
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UIAdvertisingRewardPopup))
                {
                    CUIAdvertisingRewardPopup pAdvertisingRewardPopupUI = (CUIAdvertisingRewardPopup)CUIManager.Get.GetUIUnit(CUISetKeyName.UIAdvertisingRewardPopup);
                    if (pAdvertisingRewardPopupUI != null)
                    {
                        pAdvertisingRewardPopupUI.FaileAdmobReward();
                    }
                }
                break;
            #endregion

            #region 로비
            case E_PositionState.eLobby:
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UILobby))
                {
                    CUILobby pLobbyUI = (CUILobby)CUIManager.Get.GetUIUnit(CUISetKeyName.UILobby);
                    if (pLobbyUI != null)
                    {
                        pLobbyUI.FaileAdmobReward();
                    }
                }
                break;
            #endregion

            #region 스테이지 시작 팝업창
            case E_PositionState.eStageStartPopup:
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UIStageStartPopup))
                {
                    CUIStageStartPopup pStageStartPopupUI = (CUIStageStartPopup)CUIManager.Get.GetUIUnit(CUISetKeyName.UIStageStartPopup);
                    if (pStageStartPopupUI != null)
                    {
                        pStageStartPopupUI.FaileAdmobReward();
                    }
                }
                break;
            #endregion

            #region 보상 개별 아이템 팝업
            case E_PositionState.eRewardRandomItemPopup:
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UIRewardRandomItemPopup))
                {
                    CUIRewardRandomItemPopup pRewardRandomItemPopupUI = (CUIRewardRandomItemPopup)CUIManager.Get.GetUIUnit(CUISetKeyName.UIRewardRandomItemPopup);
                    if (pRewardRandomItemPopupUI != null)
                    {
                        pRewardRandomItemPopupUI.FaileAdmobReward();
                    }
                }
                break;
            #endregion

            #region 결과창
            case E_PositionState.eResultManager:
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UIResultManager))
                {
                    CUIResultManager pUIResultManagerUI = (CUIResultManager)CUIManager.Get.GetUIUnit(CUISetKeyName.UIResultManager);
                    if (pUIResultManagerUI != null)
                    {
                        pUIResultManagerUI.FaileAdmobReward();
                    }
                }
                break;
            #endregion

            #region 미션 실패 창
            case E_PositionState.eMissionFailPopup:
                if (CUIManager.Get.ExistUIUnit(CUISetKeyName.UIMissionFailPopup))
                {
                    CUIMissionFailPopup pMissionFailPopupUI = (CUIMissionFailPopup)CUIManager.Get.GetUIUnit(CUISetKeyName.UIMissionFailPopup);
                    if (pMissionFailPopupUI != null)
                    {
                        pMissionFailPopupUI.FaileAdmobReward();
                    }
                }
                break;
                #endregion
        }

        // A retry happens only when a show is pending; with eNone, as during the loads that
        // Initialize starts, the failed ad is not requested again here.
        switch (m_eAdsType)
        {
            case eAdmobType.eReward:
                m_rewardAd.LoadAd(m_request, m_adRewardId);
                break;
            case eAdmobType.eInterstitial:
                m_fullScreenAd.Destroy();
                RequestInterstitialAD();
                break;
        }

        m_eAdsType = eAdmobType.eNone;
    }

    /// <summary>
    /// This is the OK callback of the timeout message box from Update.
    /// </summary>
    private void OnMessageFailAdConnecting()
    {
        Debug.Log("OnMessageFailAdConnecting()");

        isRewardADShowClose = false;
    }
    #endregion
}
