using System.IO;
using GameAccount.Data;
using UnityEngine;
using Xunit;

// Boot through the logo into the lobby and its stage map, with the account save.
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
        // stage 1 open, the next locked (grey number) until stage 1 is cleared
        string shown = Run("show");
        Assert.Contains("m_labelStageNumber: 1\n", shown);
        Assert.Contains("m_labelStageNumber: 2 (grey)", shown);
        Assert.True(File.Exists(Path.Combine(DataPath, "TurtlePuzzleSaveData.dat")));
    }
}

// The rules the start rests on: table rows read by their readers, the account save, missing data reported.
public class StartRuleTests : GameTest
{
    [Fact]
    public void TableRowsAreParsedIntoTheirColumns()
    {
        BootToLobby();
        CDataScriptManager data = CDataScriptManager.Get;
        Assert.Equal("Stage {0}", data.GetText(2001));
        Assert.Equal("ProjectData/Atlas/GameAtlas", data.ImageTable.GetData(10200101).AtlasName);
        Assert.Equal("quest_score", data.ImageTable.GetData(10200101).FileName);
        Assert.Equal(1, data.MapTable.GetData(201001).BgmIndex);
        Assert.Equal("", data.MapTable.GetData(101002).FileName);
        DSoundClip clip = data.SoundClipTable.GetData("BonusItemCreate");
        Assert.Equal("Effect/", clip.Path);
        Assert.Equal(2, clip.MaxLimitCount);
        // rows sharing a key stay in file order
        var steps = data.TutorialGroupDataTable.GetListData(1);
        Assert.Equal(new[] { E_TutorialType.eImage, E_TutorialType.eMove, E_TutorialType.eButtonClick, E_TutorialType.eComplete }, steps.ConvertAll(s => s.TutorialType).ToArray());
        Assert.Equal(40, steps[1].MoveIndex);
    }

    [Fact]
    public void SaveIsWrittenThenReadBackAtTheNextStart()
    {
        BootToLobby();
        Assert.Equal(500, CGameDataManager.Get.PlayerInfo.Gold);
        Assert.Equal(CMapInfoManager.Get.StageFileCount, CGameDataManager.Get.PlayerInfo.GameStageInfo.Count);
        CGameDataManager.Get.PlayerInfo.AddGold(250);
        CGameDataManager.Get.PlayerInfo.FindStage(1).CompletionState = true;
        CGameDataManager.Get.SaveAccountData();

        BootToLobby();
        Assert.Equal(750, CGameDataManager.Get.PlayerInfo.Gold);
        Assert.True(CGameDataManager.Get.PlayerInfo.FindStage(1).CompletionState);
        Assert.Equal("750 G", Label(UI<CUILobby>("UILobby").gameObject, "m_labelGold"));
    }

    [Fact]
    public void MissingTableOrStageIsReported()
    {
        BootToLobby();
        StringWriter log = new StringWriter();
        TextWriter stderr = System.Console.Error;
        System.Console.SetError(log);
        try
        {
            var rows = new System.Collections.Generic.Dictionary<int, DItem>();
            new CTextParseMng().Read_Int_OnlyKey_Table("NoSuchTable", rows);
            Assert.Empty(rows);
            Assert.Null(CMapInfoManager.Get.GetQuestData(CMapInfoManager.Get.StageFileCount + 1));
        }
        finally { System.Console.SetError(stderr); }
        Assert.Contains("NoSuchTable", log.ToString());
        Assert.Contains("nStageIndex = " + (CMapInfoManager.Get.StageFileCount + 1), log.ToString());
    }
}
