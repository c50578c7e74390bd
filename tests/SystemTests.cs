/*
 * These tests drive the game from the lobby with text commands given to Run, then check the
 * position state, the current scene and which UI objects are shown. SystemTests covers the back
 * key, return from the background, the on-screen log and FPS counter, and the store buttons.
 * SystemRuleTests checks the rules behind them: the state stack, the ten-minute restart and the
 * message box callbacks. The pause and resume tests fake time spent in the background by
 * overwriting the back time that "pause" saves in the registry.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The back key and quit confirmation, return from background, on-screen log and FPS, store links, the message box.
public class SystemTests : GameTest
{
    /// <summary>
    /// Read after each command, so it always gives the state left by the last Run.
    /// </summary>
    static E_PositionState Now { get { return CStateManager.Get.m_pPositionState.m_eNowState; } }

    // the back time as if the game had gone to the background the given minutes ago
    internal static void BackTimeMinutesAgo(double minutes)
    {
        // Call this after "pause", because pause writes its own back time and would replace this
        // one.
        CRegistManager.Get.SaveReg_Value(CRegistManager.E_RegID.eBackButtonSaveTime, DateTime.Now.AddMinutes(-minutes).ToString("yyyy;MM;dd;HH;mm;ss"));
    }

    [Fact]
    public void BackKeyAsksToQuitInTheLobbyAndClosesAPopup()
    {
        BootToLobby();
        Run("key escape");
        Assert.Equal(E_PositionState.eGameEndManager, Now);
        Assert.Contains("[UIGameEndManager]", Run("show"));
        Run("click UIGameEndManager OnClickCancel");
        Assert.Equal(E_PositionState.eLobby, Now);
        Assert.DoesNotContain("[UIGameEndManager]", Run("show"));

        Run("click UILobby/m_btnOption OnClick");
        // With the option screen open, escape closes the option screen and leaves the lobby state,
        // instead of opening the quit prompt.
        Run("key escape");
        Assert.Equal(E_PositionState.eLobby, Now);
        Assert.False(UI<CUIOptionManager>("UIOptionManager").Visible);
        Assert.True(UI<CUILobby>("UILobby").Visible);
    }

    [Fact]
    public void ResumingAfterTenMinutesRestartsAtTheLogoThenTheLobby()
    {
        BootToLobby();
        Run("pause");
        Assert.NotEqual("", CRegistManager.Get.LoadReg_String(CRegistManager.E_RegID.eBackButtonSaveTime));
        // Eleven minutes is past the ten-minute limit, so the resume that follows must restart the
        // game.
        BackTimeMinutesAgo(11);
        Run("resume");
        Assert.Equal(E_SceneType.eLogo, CSceneManager.Get.CurrentScene.SceneType);
        Run("wait 6");
        Assert.Equal(E_SceneType.eLobby, CSceneManager.Get.CurrentScene.SceneType);
        Assert.True(UI<CUILobby>("UILobby").Visible);
        Run("key escape");
        Assert.Equal(E_PositionState.eGameEndManager, Now);
    }

    [Fact]
    public void StoreButtonsOpenTheStoreAddressOnce()
    {
        BootToLobby();
        StringWriter output = new StringWriter();
        TextWriter stdout = Console.Out;
        // Console output is captured to catch the OpenURL lines, and the finally block restores it
        // so a failing click cannot leave later output going into the buffer.
        Console.SetOut(output);
        try
        {
            Run("click UILobby/m_btnMoveMarket OnClick");
            Run("click UILobby/m_btnGameMore OnClick");
        }
        finally { Console.SetOut(stdout); }
        string url = "OpenURL: https://play.google.com/store/apps/details?id=com.turtle.puzzle" + Environment.NewLine;
        // Two clicks give exactly two identical lines, so a skipped or doubled call fails the
        // test.
        Assert.Equal(url + url, output.ToString());
    }

    [Fact]
    public void LogAndFpsAreDrawnOnScreenByTheirSwitches()
    {
        BootToLobby();
        CProjectSettingManager setting = CProjectSettingManager.Get;
        Assert.Equal(1280, setting.LastHeight);
        // The log switch is not public, so it is set through reflection; if the field were
        // renamed, GetField would return null and SetValue would throw.
        typeof(CProjectSettingManager).GetField("m_bLogBuildMode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(setting, true);
        setting.m_bDisplayFPSCounter = true;
        CLogManager.Get.LogToGUI("stage loaded", this);
        Run("wait 1");
        string shown = Run("show");
        // The log line is prefixed with the sender's type name and followed by the log's X and Cls
        // buttons.
        Assert.Contains("[GUI]\n  (SystemTests) stage loaded\n  X\n  Cls\n", shown);
        Assert.Contains("FPS: 30", shown);

        // the log's "Cls" button, pressed
        typeof(CLogManager).GetField("m_bClearDropList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(CLogManager.Get, true);
        setting.m_bDisplayFPSCounter = false;
        // Cls is still shown because log mode stays on; only the entries and the counter go away.
        Run("frames 2");
        shown = Run("show");
        Assert.DoesNotContain("stage loaded", shown);
        Assert.DoesNotContain("FPS", shown);
        Assert.Contains("Cls", shown);
    }
}

// The rules under the jobs: the state stack, the back key's cases, the ten-minute threshold, the message box's callbacks.
public class SystemRuleTests : GameTest
{
    static CSceneState State { get { return CStateManager.Get.m_pPositionState; } }

    [Fact]
    public void StateStackFollowsStatesAsTheyComeAndGo()
    {
        BootToLobby();
        // The stack keeps every state entered, from the bottom up; booting pushes the logo state,
        // then the lobby state.
        Assert.Equal(new[] { E_PositionState.eLogo, E_PositionState.eLobby }, State.m_lstAllState.ToArray());
        Run("click UILobby/m_btnOption OnClick");
        Run("click UIOptionManager OnClickBtnCustomerCenter");
        Assert.Equal(new[] { E_PositionState.eLogo, E_PositionState.eLobby, E_PositionState.eOption, E_PositionState.eEmailPopup }, State.m_lstAllState.ToArray());
        // m_eOldState is the entry just under the top of the stack.
        Assert.Equal(E_PositionState.eOption, State.m_eOldState);

        // the back key is ignored while the waiting screen is up
        CUIManager.Get.CreateWaitingUI(true, true);
        Run("key escape");
        Assert.Equal(E_PositionState.eEmailPopup, State.m_eNowState);
        // The waiting screen must be removed first, or the next escape would be ignored as well.
        CUIManager.Get.RemoveWaitingUI();

        // Each escape pops one state: the email popup first, then the option screen at the next
        // escape.
        Run("key escape");
        Assert.Equal(E_PositionState.eOption, State.m_eNowState);
        Assert.Equal(E_PositionState.eLobby, State.m_eOldState);
        Assert.True(UI<CUIOptionManager>("UIOptionManager").Visible);
        Run("key escape");
        Assert.Equal(new[] { E_PositionState.eLogo, E_PositionState.eLobby }, State.m_lstAllState.ToArray());

        // in a stage: the pause menu, then back to the game
        PlayFromLobby(1);
        Assert.Equal(new[] { E_PositionState.eLogo, E_PositionState.eLobby, E_PositionState.eInGame }, State.m_lstAllState.ToArray());
        Run("key escape");
        Assert.Equal(E_PositionState.ePause, State.m_eNowState);
        Assert.True(UI<CUIPauseManager>("UIPauseManager").Visible);
        // A second escape in a stage leaves the pause menu and returns to eInGame.
        Run("key escape");
        Assert.Equal(E_PositionState.eInGame, State.m_eNowState);
        Assert.False(UI<CUIPauseManager>("UIPauseManager").Visible);
    }

    [Fact]
    public void OnlyTenMinutesInTheBackgroundRestartTheGame()
    {
        BootToLobby();
        CSceneBase lobby = CSceneManager.Get.CurrentScene;
        Run("pause");
        SystemTests.BackTimeMinutesAgo(9);
        Run("resume");
        // Nine minutes is under the limit, so the same lobby object stays current.
        Assert.Same(lobby, CSceneManager.Get.CurrentScene);

        // while an ad is open no back time is kept
        CAdmobManager.Get.CheckAdsOpenState = true;
        Run("pause");
        Assert.Equal("", CRegistManager.Get.LoadReg_String(CRegistManager.E_RegID.eBackButtonSaveTime));
        Run("resume");
        Assert.Same(lobby, CSceneManager.Get.CurrentScene);
        // The flag is cleared so that the last pause writes a back time again.
        CAdmobManager.Get.CheckAdsOpenState = false;

        Run("pause");
        // Exactly ten minutes already restarts the game, while nine did not.
        SystemTests.BackTimeMinutesAgo(10);
        Run("resume");
        Assert.Equal(E_SceneType.eLogo, CSceneManager.Get.CurrentScene.SceneType);
    }

    [Fact]
    public void MessageBoxShowsItsTextAndCallsBackThroughOkOrCancel()
    {
        BootToLobby();
        Run("click UILobby/m_btnOption OnClick");
        string called = "";
        // The message box state is pushed before the text is set, so closing the box pops back to
        // eOption.
        CStateManager.Get.InState(E_PositionState.eMessageBox);
        CUISystemMessage.Get.SetText(CUISystemMessage.eState.OKCancel, "Really?", () => called += "ok", () => called += "cancel");
        Run("frames 1");
        Assert.Contains("[UISystemMessage]\n  messageLabel: Really?\n  (button) okCancelNode/m_btnOK\n  (button) okCancelNode/m_btnCancel\n", Run("show"));
        Run("click UISystemMessage OnCancel");
        Assert.Equal("cancel", called);
        // The box is destroyed after a button is pressed, so looking it up returns null.
        Assert.Null(UI<CUISystemMessage>("UISystemMessage"));
        Assert.Equal(E_PositionState.eOption, State.m_eNowState);

        CStateManager.Get.InState(E_PositionState.eMessageBox);
        CUISystemMessage.Get.SetText(CUISystemMessage.eState.OK, "Done", () => called += "+ok");
        Run("frames 1");
        Assert.Contains("[UISystemMessage]\n  messageLabel: Done\n  (button) okNode/m_btnOK\n", Run("show"));
        Run("click UISystemMessage OnOK");
        // The string is added to across both boxes, so this shows that cancel did not fire again
        // and OK fired once.
        Assert.Equal("cancel+ok", called);
        Assert.Null(UI<CUISystemMessage>("UISystemMessage"));
        Assert.Equal(E_PositionState.eOption, State.m_eNowState);
    }
}
