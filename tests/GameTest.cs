// Boots the game as the host does, in a fresh engine with its own data folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "puzzle-test-" + Guid.NewGuid().ToString("N"));
    protected readonly GameHost Host = new GameHost();

    protected GameTest()
    {
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        GoogleMobileAds.Api.RewardBasedVideoAd.ResetForTests();
        GooglePlayGames.PlayGamesPlatform.ResetForTests();
    }

    // Boots, then runs the logo until the lobby is up.
    protected void BootToLobby()
    {
        Host.Boot();
        UnityEngine.Random.InitState(12345);   // the game seeds from the clock; tests repeat exactly
        Run("wait 6");
    }

    protected string Run(string command) { return Host.Execute(command); }

    protected T UI<T>(string key) where T : CUIBase { return CUIManager.Get.GetUIUnit(key) as T; }

    protected static string Label(GameObject root, string name)
    {
        foreach (UILabel label in root.GetComponentsInChildren<UILabel>(true)) if (label.name == name) return label.text;
        return null;
    }

    public void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
