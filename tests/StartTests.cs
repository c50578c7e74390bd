using System.IO;
using GameAccount.Data;
using UnityEngine;
using Xunit;

// J01/J02/J32: boot through the logo into the lobby and its stage map, with the account save.
public class StartTests : GameTest
{
    [Fact]
    public void BootReachesLobbyWithSlotsAndGold()
    {
        BootToLobby();
        CUILobby lobby = UI<CUILobby>("UILobby");
        Assert.NotNull(lobby);
        Assert.True(lobby.Visible);
        Assert.Equal("500 G", Label(lobby.gameObject, "m_labelGold"));
        CUILobbyStageSlot[] slots = lobby.GetComponentsInChildren<CUILobbyStageSlot>(true);
        Assert.Equal(CMapInfoManager.Get.StageFileCount, slots.Length);
        Assert.Equal("1", Label(slots[0].gameObject, "m_labelStageNumber"));
        Assert.True(File.Exists(Path.Combine(DataPath, "TurtlePuzzleSaveData.dat")));
    }
}
