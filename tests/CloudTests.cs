/*
 * Drives Google sign-in, cloud save and cloud load from the option screen by sending click, frame
 * and wait commands to the game host, then checks the game's popup text, its data and the
 * saved-game file. CloudTests follows the player's jobs. CloudRuleTests pins down the rules
 * beneath them: the overwrite prompt, a load with nothing saved, failed opens and a failed
 * sign-in. Both classes share the static helpers Message and OpenOptionsLoggedIn. Every test
 * starts from BootToLobby, and a second BootToLobby inside a test checks what survives a restart.
 */
using System.IO;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Xunit;

// Google sign-in, cloud save and cloud load from the option screen.
public class CloudTests : GameTest
{
    /// <summary>
    /// Returns null while the system message box is hidden, so Assert.Null(Message()) means no
    /// popup is up, and a stale label left on a hidden box is never read.
    /// </summary>
    internal static string Message()
    {
        CUISystemMessage box = CUIManager.Get.GetUIUnit("UISystemMessage") as CUISystemMessage;
        return box != null && box.Visible ? box.messageLabel.text : null;
    }

    /// <summary>
    /// Takes the command runner as a delegate so the static helper can be called from
    /// CloudRuleTests with its own Run; the two frames after the login click let sign-in finish
    /// before the next click.
    /// </summary>
    internal static void OpenOptionsLoggedIn(System.Func<string, string> run)
    {
        run("click UILobby/m_btnOption OnClick");
        run("click UIOptionManager OnClickBtnLogIn");
        run("frames 2");
    }

    /// <summary>
    /// Reads the option screen's last-save label.
    /// </summary>
    string SaveDate { get { return Label(UI<CUIOptionManager>("UIOptionManager").gameObject, "m_labelLastSaveTimeValue"); } }

    [Fact]
    public void CloudSaveThenLoadRestoresThePlayerData()
    {
        BootToLobby();
        OpenOptionsLoggedIn(Run);
        // This first save finds no file yet, so it succeeds without the overwrite question.
        Run("click UIOptionManager OnClickBtnSave");
        Run("frames 4");
        Assert.Equal("Save succeed", Message());
        // The waiting screen has been taken down once the save has finished.
        Assert.False(CGameDataManager.Get.CheckWaitingState);
        // The label shows year, month and day with no zero padding, built the same way here.
        Assert.Equal(string.Format("{0}-{1}-{2}", System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day), SaveDate);
        Run("click UISystemMessage OnOK");

        // Gold goes from the starting 500 to 10500, so a load that works must bring it back to the
        // saved 500.
        Run("click UIOptionManager OnClickTestConsumeGold10000");
        Assert.Equal(10500, CGameDataManager.Get.PlayerInfo.Gold);
        // Load first asks for confirmation with a line from the game's text table; the load itself
        // runs only after OnOK.
        Run("click UIOptionManager OnClickBtnLoad");
        Assert.Equal(CDataScriptManager.Get.GetText(1010), Message());
        Run("click UISystemMessage OnOK");
        Run("frames 4");
        Assert.False(CGameDataManager.Get.CheckWaitingState);
        Assert.Equal(500, CGameDataManager.Get.PlayerInfo.Gold);
        // The lobby's gold label is refreshed as well as the data.
        Assert.Equal("500 G", Label(UI<CUILobby>("UILobby").gameObject, "m_labelGold"));

        // A restart still shows 500, so the loaded data was also stored locally.
        BootToLobby();
        Assert.Equal(500, CGameDataManager.Get.PlayerInfo.Gold);
    }

    [Fact]
    public void LoginIsKeptForTheNextStartUntilLogout()
    {
        BootToLobby();
        OpenOptionsLoggedIn(Run);
        Assert.True(CGoogleLoginManager.Get.IsSignIn());
        Assert.Equal("User ID(local_player)", Label(UI<CUIOptionManager>("UIOptionManager").gameObject, "m_labelGoogleUserID"));
        // The option screen now offers logout instead of login.
        Assert.Contains("(button) m_btnLogOut", Run("show"));

        // Clears the Play Games sign-in state, so the sign-in seen after the boot must come from
        // what the game kept.
        PlayGamesPlatform.ResetForTests();
        BootToLobby();
        Assert.True(CGoogleLoginManager.Get.IsSignIn());
        Run("click UILobby/m_btnOption OnClick");
        string shown = Run("show");
        Assert.Contains("m_labelGoogleUserID: User ID(local_player)", shown);
        Assert.Contains("(button) m_btnLogOut", shown);

        Run("click UIOptionManager OnClickBtnLogOut");
        Assert.False(CGoogleLoginManager.Get.IsSignIn());
        // The user ID label is cleared as soon as the player logs out.
        Assert.Equal("", Label(UI<CUIOptionManager>("UIOptionManager").gameObject, "m_labelGoogleUserID"));
        // The button swap is only checked after 1.1 seconds of game time.
        Run("wait 1.1");
        shown = Run("show");
        Assert.Contains("(button) m_btnLogIn", shown);
        Assert.DoesNotContain("m_btnLogOut", shown);

        // a logout holds at the next start
        PlayGamesPlatform.ResetForTests();
        BootToLobby();
        Assert.False(CGoogleLoginManager.Get.IsSignIn());
        Run("click UILobby/m_btnOption OnClick");
        Assert.Contains("(button) m_btnLogIn", Run("show"));
    }
}

// The rules under the jobs: the overwrite question, a load with nothing saved, the save date kept, a refused saved game, a save that fails to open, a failed sign-in.
public class CloudRuleTests : GameTest
{
    /// <summary>
    /// Location of the saved-game file under the test's data folder; tests read its text directly
    /// to see whether a save wrote it.
    /// </summary>
    static string CloudFile(string dataPath) { return Path.Combine(dataPath, "savedgames", "TurtlePuzzleSaveData.bin"); }

    [Fact]
    public void OverwriteIsAskedOnlyWhenASaveExistsAndCancelKeepsIt()
    {
        BootToLobby();
        CloudTests.OpenOptionsLoggedIn(Run);
        Run("click UIOptionManager OnClickBtnSave");
        Run("frames 4");
        Assert.Equal("Save succeed", CloudTests.Message());
        Run("click UISystemMessage OnOK");
        // This snapshot lets the test show later that cancelling the overwrite leaves the file
        // byte for byte the same.
        string saved = File.ReadAllText(CloudFile(DataPath));

        Run("click UIOptionManager OnClickTestConsumeGold10000");
        Run("click UIOptionManager OnClickBtnSave");
        Run("frames 4");
        // A second save, with a file now present, stops at the overwrite question instead of
        // writing.
        Assert.Equal("Other saved data exist. Do you want overwrite?", CloudTests.Message());
        Run("click UISystemMessage OnCancel");
        Run("frames 4");
        // After cancelling, no further popup appears.
        Assert.Null(CloudTests.Message());
        Assert.Equal(saved, File.ReadAllText(CloudFile(DataPath)));

        Run("click UIOptionManager OnClickBtnSave");
        Run("frames 4");
        // OK confirms the overwrite, and the file then holds the gold after the 10000 was added.
        Run("click UISystemMessage OnOK");
        Run("frames 4");
        Assert.Equal("Save succeed", CloudTests.Message());
        Assert.Contains("\"Gold\":10500", File.ReadAllText(CloudFile(DataPath)));
    }

    [Fact]
    public void LoadWithNothingSavedSaysSoAndKeepsTheData()
    {
        BootToLobby();
        CloudTests.OpenOptionsLoggedIn(Run);
        Run("click UIOptionManager OnClickBtnSave");
        Run("frames 4");
        Run("click UISystemMessage OnOK");
        // the test button deletes the cloud save
        Run("click UIOptionManager OnClickBtnAchievementTest");
        Run("frames 2");
        Assert.False(File.Exists(CloudFile(DataPath)));

        Run("click UIOptionManager OnClickTestConsumeGold10000");
        // Keeps the object reference so Assert.Same can show that a failed load does not replace
        // PlayerInfo at all.
        PlayerInfo before = CGameDataManager.Get.PlayerInfo;
        Run("click UIOptionManager OnClickBtnLoad");
        // Confirms the load prompt; only then does the game look for the deleted save.
        Run("click UISystemMessage OnOK");
        Run("frames 4");
        Assert.Equal("There is no data saved.", CloudTests.Message());
        Assert.Same(before, CGameDataManager.Get.PlayerInfo);
        Assert.Equal(10500, CGameDataManager.Get.PlayerInfo.Gold);
        Assert.False(CGameDataManager.Get.CheckWaitingState);
    }

    [Fact]
    public void SaveDateIsKeptInTheAccountSaveForTheNextStart()
    {
        BootToLobby();
        CloudTests.OpenOptionsLoggedIn(Run);
        Run("click UIOptionManager OnClickBtnSave");
        Run("frames 4");

        // A restart reads the save year back from the account save, and the option label is
        // rebuilt from it.
        BootToLobby();
        Assert.Equal(System.DateTime.Now.Year, CGameDataManager.Get.PlayerInfo.LastSaveYears);
        Run("click UILobby/m_btnOption OnClick");
        Assert.Contains("m_labelLastSaveTimeValue: " + System.DateTime.Now.Year + "-", Run("show"));
    }

    [Fact]
    public void RefusedSavedGameTakesTheWaitingScreenDown()
    {
        // a Play Games set up without saved games refuses to open one
        PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
        // Boots after the platform is set up, so the game uses the configuration without saved
        // games.
        BootToLobby();
        CloudTests.OpenOptionsLoggedIn(Run);
        Run("click UIOptionManager OnClickBtnSave");
        Run("frames 4");
        // Even though the platform refuses to open the saved game, the waiting state is cleared
        // and the gold is unchanged.
        Assert.False(CGameDataManager.Get.CheckWaitingState);
        Assert.Equal(500, CGameDataManager.Get.PlayerInfo.Gold);
        // Escape closing the option screen shows that input is no longer held by a waiting screen.
        Run("key escape");
        Assert.False(UI<CUIOptionManager>("UIOptionManager").Visible);
    }

    [Fact]
    public void SaveWhoseSavedGameFailsToOpenSaysItFailed()
    {
        BootToLobby();
        CloudTests.OpenOptionsLoggedIn(Run);
        Run("click UIOptionManager OnClickBtnSave");
        Run("frames 4");
        Run("click UISystemMessage OnOK");
        string saved = File.ReadAllText(CloudFile(DataPath));

        Run("click UIOptionManager OnClickBtnSave");
        Run("frames 4");
        // Armed after the overwrite question appears and before OK, so the open that fails is the
        // one the overwrite would use.
        PlayGamesPlatform.FailNextOpen();
        Run("click UISystemMessage OnOK");
        Run("frames 4");
        Assert.Equal("Save failed", CloudTests.Message());
        Assert.False(CGameDataManager.Get.CheckWaitingState);
        // The failed open leaves the earlier save untouched.
        Assert.Equal(saved, File.ReadAllText(CloudFile(DataPath)));
    }

    [Fact]
    public void FailedSignInEndsTheSaveThatWaitedForIt()
    {
        BootToLobby();
        // The option screen is opened without logging in, so the save click has to sign in first.
        Run("click UILobby/m_btnOption OnClick");
        // The next sign-in fails with the reason "cancelled".
        PlayGamesPlatform.FailNextSignIn("cancelled");
        Run("click UIOptionManager OnClickBtnSave");
        Run("frames 2");
        Assert.Equal("Login failed. please try again.", CloudTests.Message());
        // The failure message also clears the waiting state that the pending save had raised.
        Assert.False(CGameDataManager.Get.CheckWaitingState);
        Run("click UISystemMessage OnOK");

        // a later login saves nothing that the player did not ask for
        Run("click UIOptionManager OnClickBtnLogIn");
        // Six frames give the new sign-in time to finish and to run any save still pending; none
        // runs.
        Run("frames 6");
        Assert.True(CGoogleLoginManager.Get.IsSignIn());
        Assert.Null(CloudTests.Message());
        Assert.False(File.Exists(CloudFile(DataPath)));
    }
}
