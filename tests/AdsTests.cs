/*
 * Drives the booted game through its ad-reward flows with scripted commands, then checks gold, the
 * ad count, labels, saved values and banner states. Each test boots to the lobby and clicks screen
 * buttons through Run. It advances frames or seconds so that ad callbacks and timers can run, then
 * reads player data from CGameDataManager and UI state through the GameTest helpers. AdsRuleTests
 * also reads CAdmobManager's private ad fields by reflection to see what the screens have shown.
 * Within a test the order matters: the popup has to be opened from the lobby before its buttons
 * are clicked.
 */
using System;
using System.Reflection;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

// Gold for ads, in the lobby (timed button) and in the ad-reward popup (count ladder).
public class AdsTests : GameTest
{
    [Fact]
    public void AdWatchedInThePopupThenItsGoldClaimed()
    {
        // Gold starts at 500 here, since the timed-ad test reaches 1000 after a single +500.
        BootToLobby();
        Run("click UILobby/m_btnGold OnClick");
        CUIAdvertisingRewardPopup popup = UI<CUIAdvertisingRewardPopup>("UIAdvertisingRewardPopup");
        Assert.True(popup.Visible);
        Assert.Equal("200", Label(popup.gameObject, "m_labelRewardGold_3"));
        Assert.Equal("+50", Label(popup.gameObject, "m_labelRewardAddGold_3"));

        Run("click UIAdvertisingRewardPopup OnClickShowAdvertising");
        // Two frames let the ad's reward callback run before the count is read.
        Run("frames 2");
        Assert.Equal(1, CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardCount);
        // The bar shows the count over the last grade's 20, so one ad gives 1/20 = 0.05, compared
        // to three decimal places.
        Assert.Equal(1f / 20f, popup.GetComponentInChildren<UIProgressBar>(true).value, 3);
        Assert.True(Active(popup, "m_btnGetGold"));

        // At count 1 the first grade is reached and pays 100, so the gold goes from 500 to 600 and
        // the claim button hides again.
        Run("click UIAdvertisingRewardPopup OnClickGetGold");
        Run("wait 1.5");
        Assert.Equal(600, CGameDataManager.Get.PlayerInfo.Gold);
        Assert.Equal("600", Label(popup.gameObject, "m_labelGold"));
        Assert.Equal("600 G", Label(UI<CUILobby>("UILobby").gameObject, "m_labelGold"));
        Assert.False(Active(popup, "m_btnGetGold"));

        // Booting a second time shows that the 600 was saved, and not only displayed.
        BootToLobby();
        Assert.Equal("600 G", Label(UI<CUILobby>("UILobby").gameObject, "m_labelGold"));
    }

    [Fact]
    public void LobbyTimedAdGivesFiveHundredAndSavesItsTime()
    {
        BootToLobby();
        CUILobby lobby = UI<CUILobby>("UILobby");
        Assert.True(Active(lobby, "m_btnTimeLimitAds"));
        // The timed button pays 500, so gold goes from 500 to 1000, and the button hides until its
        // timer runs out.
        Run("click UILobby/m_btnTimeLimitAds OnClick");
        Run("frames 2");
        Assert.Equal(1000, CGameDataManager.Get.PlayerInfo.Gold);
        Assert.Equal("1000 G", Label(lobby.gameObject, "m_labelGold"));
        Assert.False(Active(lobby, "m_btnTimeLimitAds"));
        // This saved watch time is the value that TimedButtonComesBackAfterTwentyMinutes writes by
        // hand to move the timer.
        Assert.NotEqual("", CRegistManager.Get.LoadReg_String(CRegistManager.E_RegID.eAdsShowLastSaveTime));
    }
}

// The rules the ad rewards rest on: grades, one payment per ad, the 20-minute timer, failed loads, banners.
public class AdsRuleTests : GameTest
{

    /// <summary>
    /// Reads a private BannerView field of the CAdmobManager singleton by name. A wrong name makes
    /// GetField return null, and the test then throws.
    /// </summary>
    static BannerView Banner(string field)
    {
        return (BannerView)typeof(CAdmobManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CAdmobManager.Get);
    }

    static InterstitialAd Interstitial()
    {
        // Reads the interstitial that the manager holds right now. After a new load this is a
        // different object, so handlers have to be added again.
        return (InterstitialAd)typeof(CAdmobManager).GetField("m_fullScreenAd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CAdmobManager.Get);
    }

    int Gold { get { return CGameDataManager.Get.PlayerInfo.Gold; } }

    [Fact]
    public void ClaimPaysTheGradeReachedByTheCount()
    {
        BootToLobby();
        AdsRewardCountInfo info = CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo;
        // count -> gold of the highest grade whose ShowAdsCount is reached (rows 1,3,5,10,20)
        int[,] cases = { { 2, 100 }, { 9, 400 }, { 20, 1500 } };
        // Worked cases: count 9 reaches row 5 but not row 10, so it pays 400. Count 20 reaches the
        // last row and pays 1500. Each claim resets the count to 0, and the popup is closed so
        // that the next case reopens it from the lobby.
        for (int i = 0; i < cases.GetLength(0); i++)
        {
            info.NowAdsRewardCount = cases[i, 0];
            Run("click UILobby/m_btnGold OnClick");
            int before = Gold;
            Run("click UIAdvertisingRewardPopup OnClickGetGold");
            Assert.Equal(cases[i, 1], Gold - before);
            Assert.Equal(0, info.NowAdsRewardCount);
            Run("click UIAdvertisingRewardPopup OnClickClose");
        }
        // the count stops at the last grade
        info.NowAdsRewardCount = 20;
        Run("click UILobby/m_btnGold OnClick");
        Run("click UIAdvertisingRewardPopup OnClickShowAdvertising");
        Run("frames 2");
        // One more ad at count 20 leaves it at 20 and keeps the bar full at 1.
        Assert.Equal(20, info.NowAdsRewardCount);
        Assert.Equal(1f, UI<CUIAdvertisingRewardPopup>("UIAdvertisingRewardPopup").GetComponentInChildren<UIProgressBar>(true).value);
    }

    [Fact]
    public void OneAdPaysOnceAndOnlyItsOwnReward()
    {
        BootToLobby();   // CAdmobManager.Initialize has run three times by now
        Run("click UILobby/m_btnTimeLimitAds OnClick");
        Run("frames 2");
        // Gold is 1000 after the timed ad, so that single ad paid 500 once.
        Assert.Equal(1000, Gold);

        // the next ad, in the popup, counts one and pays nothing in the lobby
        Run("click UILobby/m_btnGold OnClick");
        // The popup's free-gold button is hidden because the timed ad has just restarted the
        // timer.
        Assert.False(Active(UI<CUIAdvertisingRewardPopup>("UIAdvertisingRewardPopup"), "m_btnAdsGoldReceipt"));
        Run("click UIAdvertisingRewardPopup OnClickShowAdvertising");
        Run("frames 2");
        Assert.Equal(1, CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardCount);
        // The popup ad raises the count but leaves the gold at 1000.
        Assert.Equal(1000, Gold);
    }

    [Fact]
    public void FreeGoldFollowsTheTimerAndTheCountAdLeavesIt()
    {
        BootToLobby();
        CUILobby lobby = UI<CUILobby>("UILobby");
        Run("click UILobby/m_btnGold OnClick");
        CUIAdvertisingRewardPopup popup = UI<CUIAdvertisingRewardPopup>("UIAdvertisingRewardPopup");
        Run("click UIAdvertisingRewardPopup OnClickShowAdvertising");
        Run("frames 2");
        // a count ad does not reset the free-gold timer
        Assert.True(CAdvertisingTimeManager.Get.CheckAdsRewardTime());
        Assert.True(Active(popup, "m_btnAdsGoldReceipt"));

        // Free gold from the popup pays the same 500 as the lobby button. It hides that button in
        // both screens and restarts the timer, while the count ad's 1 stays.
        Run("click UIAdvertisingRewardPopup OnClickAdsGoldReceipt");
        Run("frames 2");
        Assert.Equal(1000, Gold);
        Assert.False(Active(popup, "m_btnAdsGoldReceipt"));
        Assert.False(Active(lobby, "m_btnTimeLimitAds"));
        Assert.False(CAdvertisingTimeManager.Get.CheckAdsRewardTime());
        Assert.Equal(1, CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardCount);
    }

    [Fact]
    public void TimedButtonComesBackAfterTwentyMinutes()
    {
        BootToLobby();
        // last watched 19 min 50 s ago: not yet at the next start's lobby, shown at its 10-second re-check
        CRegistManager.Get.SaveReg_Value(CRegistManager.E_RegID.eAdsShowLastSaveTime, DateTime.Now.AddSeconds(-(19 * 60 + 50)).ToString("yyyy;MM;dd;HH;mm;ss"));
        BootToLobby();
        CUILobby lobby = UI<CUILobby>("UILobby");
        Assert.False(Active(lobby, "m_btnTimeLimitAds"));
        // 19 min 50 s plus the 10-second re-check reaches the 20 minutes, so the button appears.
        Run("wait 10");
        Assert.True(Active(lobby, "m_btnTimeLimitAds"));
    }

    [Fact]
    public void FailedLoadTakesTheScreensFailPath()
    {
        BootToLobby();
        Run("click UILobby/m_btnGold OnClick");
        CUIAdvertisingRewardPopup popup = UI<CUIAdvertisingRewardPopup>("UIAdvertisingRewardPopup");
        Run("click UIAdvertisingRewardPopup OnClickShowAdvertising");
        Run("frames 1");   // closed: the next ad is loading
        // tapped while that load fails: the popup's notice, then OK
        RewardBasedVideoAd.FailNextLoad("No fill");
        Run("click UIAdvertisingRewardPopup OnClickShowAdvertising");
        Assert.True(Active(popup, "m_objAdvertisingPopup"));
        Run("click UIAdvertisingRewardPopup OnClickOK");
        Assert.False(Active(popup, "m_objAdvertisingPopup"));
        // A failed load pays nothing, so the count stays at 1.
        Assert.Equal(1, CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardCount);

        // no ad loaded when tapped: after 20 s the message box
        Run("frames 1");
        RewardBasedVideoAd.FailNextLoad("No fill");
        Run("click UIAdvertisingRewardPopup OnClickShowAdvertising");
        Run("frames 2");
        // This tap still plays the ad that had loaded, so the count reaches 2. The reload that
        // follows it is the one that fails.
        Assert.Equal(2, CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardCount);
        Run("click UIAdvertisingRewardPopup OnClickShowAdvertising");
        Run("wait 20");
        // With no ad for 20 s the state moves to the message box. OK returns to the popup state
        // and adds no count.
        Assert.Equal(E_PositionState.eMessageBox, CStateManager.Get.m_pPositionState.m_eNowState);
        Assert.Equal("Ads is not loaded. Please try again", Label(UI<CUISystemMessage>("UISystemMessage").gameObject, "messageLabel"));
        Run("click UISystemMessage OnOK");
        Assert.Equal(E_PositionState.eAdvertiseRewardPopup, CStateManager.Get.m_pPositionState.m_eNowState);
        Assert.Equal(2, CGameDataManager.Get.PlayerInfo.AdsRewardCountInfo.NowAdsRewardCount);
    }

    [Fact]
    public void BannersShownOnlyWhereTheScreensSay()
    {
        BootToLobby();
        // The lobby shows neither banner. The quit dialog shows the bottom one and the options
        // screen the top one, and closing either screen hides its banner.
        Assert.False(Banner("m_topBannerAd").IsShown);
        Assert.False(Banner("m_bottomBannerAd").IsShown);
        Run("click UILobby/m_btnQuit OnClick");
        Assert.True(Banner("m_bottomBannerAd").IsShown);
        Run("click UIGameEndManager OnClickCancel");
        Assert.False(Banner("m_bottomBannerAd").IsShown);
        Run("click UILobby/m_btnOption OnClick");
        Assert.True(Banner("m_topBannerAd").IsShown);
        Run("click UIOptionManager OnClickBtnBack");
        Assert.False(Banner("m_topBannerAd").IsShown);
    }

    [Fact]
    public void InterstitialOnPlayWithItemAndOnQuitFromPause()
    {
        BootToLobby();
        int opened = 0;
        Interstitial().OnAdOpening += (s, e) => opened++;
        Run("click UILobbyStageSlot#12 OnClickStageStart");    // not a tutorial stage: tutorial stages skip the ad
        Run("click UIStageStartPopup OnClickPlayWithItem");
        // Three seconds let the interstitial open, and the manager then clears its show flag.
        Run("wait 3");
        Assert.Equal(1, opened);
        Assert.False(CAdmobManager.Get.m_checkShowInterstitialADState);
        Run("click UIRandomBoxPopup OnClickRandomBox");
        Run("wait 3");

        Interstitial().OnAdOpening += (s, e) => opened++;   // the in-game load requested a new one
        Run("click UIInGameManager OnClickInGameOption");
        Assert.True(Banner("m_topBannerAd").IsShown);
        Run("click UIPauseManager OnClickGameQuit");
        // Quitting from pause opens the newly loaded interstitial, which brings the total to two,
        // and hides the pause screen's top banner.
        Assert.Equal(2, opened);
        Assert.False(Banner("m_topBannerAd").IsShown);
    }
}
