using UnityEngine;
using Xunit;

// Shared by the tutorial tests: a stage started from the lobby with its tutorial left open.
public abstract class TutorialTest : InGameTest
{
    protected static CTutorialManager Tutorial { get { return CTutorialManager.Get; } }
    protected static E_PositionState Now { get { return CStateManager.Get.m_pPositionState.m_eNowState; } }
    protected CUITutorialPopup Popup { get { return UI<CUITutorialPopup>("UITutorialPopup"); } }
    protected string Text { get { return Label(Popup.gameObject, "m_labelExplantion"); } }
    protected string Moves { get { return Label(Hud.gameObject, "m_labelMoveCount"); } }

    // a swap, then a second for the move to be counted
    protected void Swap(int a, int b)
    {
        Run("swap " + a + " " + b);
        Run("wait 1");
    }

    // play = OnClickPlayWithItem (what the popup offers below stage 11) or OnClickPlay
    protected void StartTutorialStage(int nStage, string play)
    {
        BootToLobby();
        Run("click UILobbyStageSlot#" + nStage + " OnClickStageStart");
        Run("click UIStageStartPopup " + play);
        // Six seconds for the stage to load and its tutorial popup to open.
        Run("wait 6");
    }
}

// The tutorial of the first stages, run through its steps to the end.
public class TutorialTests : TutorialTest
{
    [Fact]
    public void Stage1TutorialRunsThroughItsStepsThenTheRandomBoxComes()
    {
        StartTutorialStage(1, "OnClickPlayWithItem");
        Assert.True(Popup.Visible);
        Assert.Equal(E_PositionState.eTutorialPopup, Now);
        Assert.Equal("Swap two jewels side by side to line up 3 of the same colour.", Text);

        Run("click UITutorialPopup OnClickOK");
        Assert.Equal(E_TutorialType.eMove, Tutorial.NowTutorialGroupData.TutorialType);
        Assert.Equal("Drag this jewel to the right to make a line of 3!", Text);

        Swap(40, 41);
        // Twenty moves at the start, and the one swap is counted.
        Assert.Equal("19", Moves);
        Assert.Equal(E_TutorialType.eButtonClick, Tutorial.NowTutorialGroupData.TutorialType);
        Assert.Equal("Your goal is shown up here. Reach it before your moves run out.", Text);
        // its pointer, with no target tile (-1), at the default spot
        Assert.Equal(new Vector3(276, 538, 0), Host.Find("UITutorialPopup/m_tutorialTypeManager#3").transform.localPosition);

        // Bounded, so a board that never settles fails the test instead of hanging it.
        for (int i = 0; i < 300 && !CMapInfoManager.Get.IsGamePlayAct; i++) Run("frames 1");   // the board at rest
        Run("click UITutorialPopup OnClickNextProgress");
        Assert.False(Popup.Visible);
        Assert.False(Tutorial.TutorialProgressState);
        Run("wait 1");
        // The random box comes only after the tutorial has ended and a second has passed.
        Assert.Equal(E_PositionState.eRandomBoxPopup, Now);
    }
}

// The rules the tutorial rests on: which stage runs which group, only the step's move, skip and the back key ending it.
public class TutorialRuleTests : TutorialTest
{
    [Fact]
    public void EachTutorialStageRunsItsOwnGroupAndOtherStagesNone()
    {
        StartTutorialStage(3, "OnClickPlayWithItem");
        Assert.Equal(3, Tutorial.m_nowTutorialData.GroupIndex);
        Assert.Equal(100301, Tutorial.NowTutorialGroupData.GeneralTypeCode);
        Assert.Equal("Match jewels on the floor tiles to break them.", Text);

        // Set directly without starting a stage, since the check reads the last selected stage.
        CGameDataManager.Get.LastSelectStage = 12;
        Assert.False(Tutorial.CheckTutorialStage());
    }

    [Fact]
    public void MoveStepTakesOnlyItsOwnSwap()
    {
        StartTutorialStage(1, "OnClickPlay");
        // no swap while a step other than a move is shown
        Swap(40, 41);
        // Refused, so the count stays at the start's twenty.
        Assert.Equal("20", Moves);
        Run("click UITutorialPopup OnClickOK");
        // on the move step, a swap from another tile than the step's is refused
        Swap(30, 31);
        Assert.Equal("20", Moves);
        Assert.Equal(E_TutorialType.eMove, Tutorial.NowTutorialGroupData.TutorialType);
        Swap(40, 41);
        Assert.Equal("19", Moves);
        Assert.Equal(E_TutorialType.eButtonClick, Tutorial.NowTutorialGroupData.TutorialType);
    }

    [Fact]
    public void AStageWonDuringItsTutorialEndsItAndTheNextStageTakesSwaps()
    {
        StartTutorialStage(1, "OnClickPlayWithItem");
        Run("click UITutorialPopup OnClickOK");
        // A different seed changes the refills, and the quest may not complete.
        Random.InitState(4);    // refills on which the move's cascade completes the quest
        Swap(40, 41);
        Run("wait 20");
        Assert.True(UI<CUIResultManager>("UIResultManager").Visible);
        Assert.False(Popup.Visible);
        Assert.False(Tutorial.TutorialProgressState);
        // A stage won during its tutorial brings no random box.
        Assert.Null(UI<CUIRandomBoxPopup>("UIRandomBoxPopup"));

        Run("click UIResultManager/m_btnLobbyBack OnClick");
        Run("wait 3");
        // Reseeded so stage 12's board is the same each run, and swap 4 5 makes a move.
        Random.InitState(12345);
        PlayFromLobby(12);
        Swap(4, 5);
        // The tutorial's swap rule doesn't carry into the next stage.
        Assert.Equal("19", Moves);
    }

    [Fact]
    public void SkipOrTheBackKeyEndsTheTutorialAndFreesTheBoard()
    {
        StartTutorialStage(1, "OnClickPlay");
        Run("click UITutorialPopup OnClickSkip");
        Assert.False(Popup.Visible);
        Assert.False(Tutorial.TutorialProgressState);
        Assert.Equal(E_PositionState.eInGame, Now);
        Swap(40, 41);
        Assert.Equal("19", Moves);

        // Boots again to the lobby, so this half starts from a fresh tutorial.
        StartTutorialStage(1, "OnClickPlay");
        Run("key escape");
        Assert.False(Popup.Visible);
        Assert.False(Tutorial.TutorialProgressState);
        Swap(40, 41);
        Assert.Equal("19", Moves);
    }
}
