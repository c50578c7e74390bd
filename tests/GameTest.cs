// Boots the game as the host does, in a fresh engine with its own data folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for every test, so each test gets its own empty data folder.
    /// </summary>
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "puzzle-test-" + Guid.NewGuid().ToString("N"));
    protected readonly GameHost Host = new GameHost();
    private readonly TextWriter m_pStderr = Console.Error;
    private readonly StringWriter m_pLog = new StringWriter();   // what the engine logs to stderr

    protected GameTest()
    {
        Directory.CreateDirectory(DataPath);
        // Engine stderr is captured so Dispose can fail the test on any logged exception.
        Console.SetError(m_pLog);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        GoogleMobileAds.Api.RewardBasedVideoAd.ResetForTests();
        GooglePlayGames.PlayGamesPlatform.ResetForTests();
    }

    // Boots, then runs the logo until the lobby is up.
    protected void BootToLobby()
    {
        Host.Boot();
        // Seeded after Boot so the boot's own seeding cannot replace it.
        UnityEngine.Random.InitState(12345);   // the game seeds from the clock; tests repeat exactly
        Run("wait 6");
    }

    protected string Run(string command) { return Host.Execute(command); }

    // From the lobby: picks the stage's slot, presses the popup's Play (no start bonus), waits for the board
    // and skips the stage's tutorial if one shows.
    protected void PlayFromLobby(int nStage)
    {
        Run("click UILobbyStageSlot#" + nStage + " OnClickStageStart");
        Run("click UIStageStartPopup OnClickPlay");
        Run("wait 6");
        CUIBase tutorial = CUIManager.Get.GetUIUnit("UITutorialPopup");
        if (tutorial != null && tutorial.Visible) Run("click UITutorialPopup OnClickSkip");
    }

    protected T UI<T>(string key) where T : CUIBase { return CUIManager.Get.GetUIUnit(key) as T; }

    protected static string Label(GameObject root, string name)
    {
        // Inactive labels are searched too. The first name match wins, and null means none was
        // found.
        foreach (UILabel label in root.GetComponentsInChildren<UILabel>(true)) if (label.name == name) return label.text;
        return null;
    }

    protected static bool Active(Component root, string name)
    {
        // False both when nothing has the name and when it is inactive.
        foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) if (t.name == name) return t.gameObject.activeInHierarchy;
        return false;
    }

    public void Dispose()
    {
        Engine.Reset();
        // A folder still held open is left behind rather than failing the test.
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
        // Stderr is restored before the assert, so a failure does not leave it redirected.
        Console.SetError(m_pStderr);
        string strLog = m_pLog.ToString();
        int nAt = strLog.IndexOf("Exception: ");
        // The failure shows up to 600 characters from the first logged exception.
        Assert.True(nAt < 0, nAt < 0 ? "" : strLog.Substring(nAt, Math.Min(600, strLog.Length - nAt)));
    }
}
