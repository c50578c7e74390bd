using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BoardScratch : GameTest
{
    readonly ITestOutputHelper o;
    public BoardScratch(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Scratch()
    {
        BootToLobby();
        Run("click UILobbyStageSlot#1 OnClickStageStart");
        Run("click UIStageStartPopup OnClickPlay");
        Run("wait 6");
        Run("swap 40 41");
        Run("wait 5");
        foreach (CUIGetPoint p in UI<CUIInGameManager>("UIInGameManager").GetComponentsInChildren<CUIGetPoint>())
        {
            var f = typeof(CUIGetPoint).GetField("m_bRelease", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            var t = typeof(CUIGetPoint).GetField("m_fReleaseTick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            o.WriteLine(p.name + " " + f.GetValue(p) + " " + t.GetValue(p) + " enabled=" + p.enabled);
        }
    }
}
