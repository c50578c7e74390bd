/*
 * Three test classes share StageEndBase, which adds readers for the result screen and the
 * mission-fail popup, stage records from the player data, and frame stepping to wait for success
 * effects. StageEndTests plays a stage to its end and follows the screens after it.
 * StageEndRuleTests isolates each rule by presetting saved data, gold or moves before the start,
 * or by calling the HUD directly. StartStage boots first and reads the save, so any preset must be
 * saved before it. Saved results are confirmed by booting again after the end.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Shared by the stage-end tests: stage 9 is cleared by the one swap 31-40 (5 moves, stars at 100/1500/100000),
// stage 10 has one move and a quest it cannot reach (the same swap spends it).
public abstract class StageEndBase : InGameTest
{
    /// <summary>
    /// UI&lt;T&gt; can return null when the screen is not loaded, as the replay tests assert, so
    /// callers must not assume an object.
    /// </summary>
    protected CUIResultManager Result { get { return UI<CUIResultManager>("UIResultManager"); } }
    protected CUIMissionFailPopup FailPopup { get { return UI<CUIMissionFailPopup>("UIMissionFailPopup"); } }
    /// <summary>
    /// Looks up the player's record by stage number, counted from 1.
    /// </summary>
    protected static StageInfo Stage(int nStage) { return CGameDataManager.Get.PlayerInfo.FindStage(nStage); }

    /// <summary>
    /// Counts objects named exactly name under root that are active in the hierarchy. Inactive ones
    /// are searched (true) but not counted, so a result showing 2 of 3 stars gives 2.
    /// </summary>
    protected static int ActiveCount(Component root, string name)
    {
        int n = 0;
        foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) if (t.name == name && t.gameObject.activeInHierarchy) n++;
        return n;
    }

    /// <summary>
    /// Collects every CUISuccessEffect under each scene root whatever its name, so the last-count
    /// effect is found too.
    /// </summary>
    protected static System.Collections.Generic.List<CUISuccessEffect> Effects()
    {
        System.Collections.Generic.List<CUISuccessEffect> list = new System.Collections.Generic.List<CUISuccessEffect>();
        foreach (GameObject root in Engine.SceneRoots) list.AddRange(root.GetComponentsInChildren<CUISuccessEffect>());
        return list;
    }

    // runs frames until an effect of that name is on screen (at most S seconds)
    protected static bool EffectShows(string name, float fSeconds)
    {
        // Runs fSeconds * 30 steps of one frame (90 for 3 seconds), searching after each and
        // returning on the first effect whose name starts with name.
        for (int i = 0; i < fSeconds * 30; i++)
        {
            Engine.RunFrames(1);
            foreach (CUISuccessEffect e in Effects()) if (e.name.StartsWith(name)) return true;
        }
        return false;
    }

    // out of moves on stage 10: its one swap, then the popup
    protected void FailStage10()
    {
        StartStage(10);
        Run("swap 31 40");
        // Callers read the popup right after this returns, so the wait must cover the board
        // settling and the popup opening.
        Run("wait 4");
    }
}

// A stage cleared to the result screen; out of moves to the mission-fail popup and on.
public class StageEndTests : StageEndBase
{
    /// <summary>
    /// Clears stage 9, waits for the success effect and the bonus phase, then checks the result
    /// screen, the stage record, the lobby slots and the save after a new boot.
    /// </summary>
    [Fact]
    public void ClearedStageShowsTheResultSavesItAndOpensTheNext()
    {
        StartStage(9);
        Run("swap 31 40");
        Assert.True(EffectShows("UISuccessEffect", 3));
        Run("wait 10");
        // bonus moves spent as line jewels, +500 each
        Assert.Equal("0", Label(Hud.gameObject, "m_labelMoveCount"));
        // The bound of 60 + 4 * 500 = 2060 is the swap's score plus the four moves left of five.
        // With thresholds of 1500 and 100000 this lands on 2 stars.
        Assert.True(CGameDataManager.Get.m_pScoreInfo.TotalScore >= 60 + 4 * 500);
        Assert.True(Result.Visible);
        Assert.Equal("Mission Success!", Label(Result.gameObject, "m_labelMissionSuccess"));
        Assert.False(Active(Result, "m_labelMissionFail"));
        Assert.Equal("Stage 9", Label(Result.gameObject, "m_labelStageNo"));
        Assert.Equal(2, ActiveCount(Result, "m_objStar"));
        // The result lists five stage slots, here 6 to 10. SlotStar4_2 belongs to the fourth slot,
        // the one showing 9.
        Assert.Equal(new[] { "6", "7", "8", "9", "10" }, new[] { 1, 2, 3, 4, 5 }.Select(n => Label(Result.gameObject, "SlotStageNo" + n)));
        Assert.True(Active(Result, "SlotStar4_2"));
        Assert.True(Stage(9).CompletionState);
        // StageGrid holds the star count, matching the 2 active stars above.
        Assert.Equal(2, Stage(9).StageGrid);

        Run("click UIResultManager OnClickLobbyBack");
        Run("wait 4");
        Assert.IsType<CSceneLobby>(CSceneManager.Get.CurrentScene);
        CUILobbyStageSlot[] slots = UI<CUILobby>("UILobby").GetComponentsInChildren<CUILobbyStageSlot>();
        // The slots are in stage order from stage 1, so slots[8] is stage 9 and slots[9] is stage
        // 10.
        Assert.True(Active(slots[8], "m_objStar_2"));
        Assert.False(Active(slots[8], "m_objStar_3"));
        // A red channel of 1 shows that stage 10's number is no longer drawn grey as a locked
        // stage is.
        Assert.True(slots[9].GetComponentInChildren<UILabel>().color.r == 1f);

        BootToLobby();
        Assert.True(Stage(9).CompletionState);
        Assert.Equal(2, Stage(9).StageGrid);
        Assert.Equal(9, CGameDataManager.Get.PlayerInfo.LastPlayStage);
    }

    /// <summary>
    /// Continue must take the 500 gold shown (500 - 500 = 0), close the popup, give 5 moves and
    /// resume play. Gold is read again after a new boot to show the spend was saved.
    /// </summary>
    [Fact]
    public void OutOfMovesOpensTheFailPopupAndContinueGivesMoves()
    {
        FailStage10();
        Assert.True(FailPopup.Visible);
        Assert.Equal(E_PositionState.eMissionFailPopup, CStateManager.Get.m_pPositionState.m_eNowState);
        Assert.Equal("You are out of moves!", Label(FailPopup.gameObject, "m_labelDescription"));
        Assert.Equal("+5 Moves", Label(FailPopup.gameObject, "m_labelMoves"));
        Assert.Equal("Continue", Label(FailPopup.gameObject, "m_labelContinue"));
        Assert.Equal("500", Label(FailPopup.gameObject, "m_labelGetGold"));

        Run("click UIMissionFailPopup OnClickGameContinue");
        Run("wait 1");
        Assert.False(FailPopup.Visible);
        Assert.Equal(E_PositionState.eInGame, CStateManager.Get.m_pPositionState.m_eNowState);
        Assert.Equal("5", Label(Hud.gameObject, "m_labelMoveCount"));
        Assert.Equal(0, CGameDataManager.Get.PlayerInfo.Gold);
        Assert.True(CMapInfoManager.Get.IsGamePlayAct);
        BootToLobby();
        Assert.Equal(0, CGameDataManager.Get.PlayerInfo.Gold);
    }

    /// <summary>
    /// Quit turns the fail into a failed result without star or mission panels, and replay builds
    /// stage 10 again with its one move. The last stage, found through StageFileCount, must replay
    /// the same way.
    /// </summary>
    [Fact]
    public void QuitFromTheFailPopupShowsTheFailedResultAndReplayReloads()
    {
        FailStage10();
        Run("click UIMissionFailPopup OnClickGameQuit");
        Assert.False(FailPopup.Visible);
        Assert.True(Result.Visible);
        Assert.Equal("Mission Failed", Label(Result.gameObject, "m_labelMissionFail"));
        Assert.False(Active(Result, "m_labelMissionSuccess"));
        Assert.False(Active(Result, "m_objStarManager"));
        Assert.False(Active(Result, "m_objMissionManager"));
        Assert.Equal("Stage 10", Label(Result.gameObject, "m_labelStageNo"));
        Assert.False(Stage(10).CompletionState);

        Run("click UIResultManager OnClickRePlay");
        Run("wait 6");
        Assert.IsType<CSceneInGame>(CSceneManager.Get.CurrentScene);
        Assert.Null(UI<CUIResultManager>("UIResultManager"));
        Assert.Equal("10", Label(Hud.gameObject, "m_labelStageNo"));
        Assert.Equal("1", Label(Hud.gameObject, "m_labelMoveCount"));

        // the last stage replays as well: its one move left spent, quit, then Replay
        StartStage(CMapInfoManager.Get.StageFileCount);
        // Moves are set to 1 directly so one swap ends the stage. After replay the HUD shows the
        // map's 20 again, so the count comes from the stage data, not from this override.
        CGameDataManager.Get.ActionPoint = 1;
        Run("swap 4 5");
        Run("wait 4");
        Run("click UIMissionFailPopup OnClickGameQuit");
        Assert.True(Result.Visible);
        Run("click UIResultManager OnClickRePlay");
        Run("wait 6");
        Assert.Null(UI<CUIResultManager>("UIResultManager"));
        // The HUD shows 12, the last stage's number, so StageFileCount is 12 in this data.
        Assert.Equal("12", Label(Hud.gameObject, "m_labelStageNo"));
        Assert.Equal("20", Label(Hud.gameObject, "m_labelMoveCount"));
        Assert.Equal("0", Label(Hud.gameObject, "m_labelStagePoint"));
    }
}

// The rules the stage end rests on: stars from score, what a clear and a failure save, the continue's price, the
// ad that pays for it, five moves left, the next-stage buttons and the result's treasure slot.
public class StageEndRuleTests : StageEndBase
{
    /// <summary>
    /// Feeds the HUD's star meter scores on each side of stage 9's thresholds of 100, 1500 and
    /// 100000. The results are 99 gives 0, 100 gives 1, 1499 gives 1, 1500 gives 2, 99999 gives 2
    /// and 100000 gives 3, so a score equal to a threshold reaches it.
    /// </summary>
    [Fact]
    public void StarsComeFromTheScoreThresholds()
    {
        StartStage(9);
        int[] arrScore = { 99, 100, 1499, 1500, 99999, 100000 };
        int[] arrStars = { 0, 1, 1, 2, 2, 3 };
        for (int i = 0; i < arrScore.Length; i++)
        {
            Hud.SetStarProgressUpdate(arrScore[i]);
            Assert.Equal(arrStars[i], Hud.StarCount);
        }
    }

    /// <summary>
    /// Presets stage 9 at 3 stars and stage 10 as cleared with 1 star, then plays both. The 2-star
    /// clear must not lower the 3, and the failure on 10, saved by replay, must neither uncleare it
    /// nor change its 1 star.
    /// </summary>
    [Fact]
    public void AClearKeepsTheBestStarsAndAFailureKeepsAClearedStageCleared()
    {
        BootToLobby();
        Stage(9).StageGrid = 3;
        Stage(10).CompletionState = true;
        Stage(10).RandonRewardItemState = true;     // its chest taken: the lobby slot opens the start popup
        Stage(10).StageGrid = 1;
        // Saved before StartStage, which boots again and would otherwise reload the old record.
        CGameDataManager.Get.SaveAccountData();

        StartStage(9);
        Run("swap 31 40");
        Run("wait 12");
        Assert.True(Result.Visible);
        Assert.Equal(3, Stage(9).StageGrid);

        FailStage10();
        Run("click UIMissionFailPopup OnClickGameQuit");
        Assert.True(Result.Visible);
        Run("click UIResultManager OnClickRePlay");   // saves
        Run("wait 6");
        BootToLobby();
        Assert.Equal(3, Stage(9).StageGrid);
        Assert.True(Stage(10).CompletionState);
        Assert.Equal(1, Stage(10).StageGrid);
    }

    /// <summary>
    /// With 499 gold, one short of the 500 price, Continue keeps the popup and shows the ad button
    /// instead. The ad adds 500, giving 999, and the next Continue takes 500 back to 499 and sets 5
    /// moves.
    /// </summary>
    [Fact]
    public void ShortOfGoldTheAdPaysOnceForTheContinue()
    {
        BootToLobby();
        CGameDataManager.Get.PlayerInfo.Gold = 499;
        CGameDataManager.Get.SaveAccountData();
        FailStage10();

        Run("click UIMissionFailPopup OnClickGameContinue");
        Assert.True(FailPopup.Visible);
        Assert.Equal(499, CGameDataManager.Get.PlayerInfo.Gold);
        Assert.False(Active(FailPopup, "m_btnGameContinue"));
        Assert.True(Active(FailPopup, "m_btnAdsGoldReceipt"));

        Run("click UIMissionFailPopup OnClickShowAds");
        Run("wait 1");
        Assert.Equal(999, CGameDataManager.Get.PlayerInfo.Gold);
        Assert.Equal("999", Label(FailPopup.gameObject, "m_labelGetGold"));
        Assert.True(Active(FailPopup, "m_btnGameContinue"));
        Assert.False(Active(FailPopup, "m_btnAdsGoldReceipt"));

        Run("click UIMissionFailPopup OnClickGameContinue");
        Run("wait 1");
        Assert.False(FailPopup.Visible);
        Assert.Equal(499, CGameDataManager.Get.PlayerInfo.Gold);
        Assert.Equal(5, CGameDataManager.Get.ActionPoint);
    }

    /// <summary>
    /// The swap leaves ActionPoint at 5, the count that must bring up the last-count effect. After
    /// 4 seconds no effect remains and no fail popup shows, as moves are still left.
    /// </summary>
    [Fact]
    public void FiveMovesLeftShowsTheLastCountEffect()
    {
        StartStage(10);
        Hud.SetDecreaseActionCount(5);     // 6 moves
        Run("swap 31 40");
        Assert.True(EffectShows("UILastCountEffect", 3));
        Assert.Equal(5, CGameDataManager.Get.ActionPoint);
        Run("wait 4");
        Assert.Empty(Effects());
        // The popup may never have been loaded, so null counts as not shown.
        Assert.True(FailPopup == null || !FailPopup.Visible);
    }

    /// <summary>
    /// Only the ad-backed Next is active on stage 9's result. It must select stage 10, set
    /// InGameRewardItem and show stage 10's HUD with its one move.
    /// </summary>
    [Fact]
    public void NextStageButtonsLoadTheFollowingStage()
    {
        StartStage(9);
        Run("swap 31 40");
        Run("wait 12");
        Assert.True(Active(Result, "m_btnNextStageAds"));     // stage < 10: next with item
        Assert.False(Active(Result, "m_btnNextStage"));
        Run("click UIResultManager OnClickNextStageAds");
        Run("wait 6");
        Assert.Equal(10, CGameDataManager.Get.LastSelectStage);
        Assert.True(CGameDataManager.Get.InGameRewardItem);
        Assert.Equal("10", Label(Hud.gameObject, "m_labelStageNo"));
        Assert.Equal("1", Label(Hud.gameObject, "m_labelMoveCount"));
    }

    /// <summary>
    /// Next on a failed stage 10 must do nothing: 2 seconds later the result is still up and the
    /// selected stage is still 10.
    /// </summary>
    [Fact]
    public void NextStageIsRefusedWhenTheStageIsNotCleared()
    {
        FailStage10();
        Run("click UIMissionFailPopup OnClickGameQuit");
        Run("click UIResultManager OnClickNextStage");
        Run("wait 2");
        Assert.True(Result.Visible);
        Assert.Equal(10, CGameDataManager.Get.LastSelectStage);
    }

    /// <summary>
    /// With stage 10 marked cleared, the result's fifth slot (stage 10) shows its treasure and the
    /// fourth does not. Clicking it records 10 as the reward stage and opens the reward popup.
    /// </summary>
    [Fact]
    public void ResultTreasureSlotOfAClearedFifthStageOpensTheChest()
    {
        BootToLobby();
        Stage(10).CompletionState = true;
        CGameDataManager.Get.SaveAccountData();
        StartStage(9);
        Run("swap 31 40");
        Run("wait 12");
        Assert.True(Active(Result, "SlotTreasure5"));
        Assert.False(Active(Result, "SlotTreasure4"));
        // The #5 suffix picks the fifth object of that name, the slot showing stage 10.
        Run("click m_listResultStageSlot#5 OnClickTreasureSlot");
        Assert.Equal(10, CGameDataManager.Get.SelectRewardStage);
        Assert.True(UI<CUIBase>("UIRewardRandomItemPopup").Visible);
    }
}
