using System.IO;
using UnityEngine;
using Xunit;

// Shared by the in-game tests: start a stage from the lobby as a player does, and read the board.
public abstract class InGameTest : GameTest
{
    // Boots, then plays the stage from the lobby.
    protected CSceneInGame StartStage(int nStage)
    {
        BootToLobby();
        PlayFromLobby(nStage);
        // Null when the scene that loaded is not the in-game one.
        return CSceneManager.Get.CurrentScene as CSceneInGame;
    }

    protected CUIInGameManager Hud { get { return UI<CUIInGameManager>("UIInGameManager"); } }

    /// <summary>
    /// The area in play; jewels are read from it, so tile indexes are relative to it.
    /// </summary>
    protected static int Area { get { return CMapInfoManager.Get.CurrentStageData.m_nNowPlayBlock; } }

    /// <summary>
    /// Null for a tile with no entity or one that is not a jewel.
    /// </summary>
    protected static CJewelEntity Jewel(int nTile) { return CMapInfoManager.Get.GetJewelEntity(Area, nTile) as CJewelEntity; }

    protected static E_EntityObjectType Type(int nTile)
    {
        CJewelEntity jewel = Jewel(nTile);
        return jewel == null ? E_EntityObjectType.eNone : jewel.EntityObjectType;
    }

    // the colour group of a coloured jewel (normal, line, bomb, timer), else eNone
    static E_EntityObjectType Colour(int nTile)
    {
        CJewelEntity jewel = Jewel(nTile);
        // Relies on enum order: every type after eJewel_TB6 has no colour group.
        if (jewel == null || jewel.EntityObjectType > E_EntityObjectType.eJewel_TB6) return E_EntityObjectType.eNone;
        return jewel.GroupObjectType;
    }

    // a row or column of three jewels of one colour in the current area
    protected static bool HasLineOfThree()
    {
        // The area is a 9 x 9 grid with tile = row * 9 + column, so row 2, column 3 is tile 21.
        for (int r = 0; r < 9; r++)
            for (int c = 0; c < 9; c++)
            {
                E_EntityObjectType e = Colour(r * 9 + c);
                if (e == E_EntityObjectType.eNone) continue;
                // c <= 6 keeps c + 2 within column 8; only rightward and downward runs are
                // checked, each found from its first tile.
                if (c <= 6 && Colour(r * 9 + c + 1) == e && Colour(r * 9 + c + 2) == e) return true;
                if (r <= 6 && Colour((r + 1) * 9 + c) == e && Colour((r + 2) * 9 + c) == e) return true;
            }
        return false;
    }

    // Lays out the current area's jewels, row by row from the top, in the codes of the host's show
    // (1..6 normal, H/V/B/T plus a colour, SB); "." leaves a tile as it is.
    protected static void Lay(params string[] arrRow)
    {
        for (int r = 0; r < arrRow.Length; r++)
        {
            // Empty entries are dropped, so extra spaces may line the columns up.
            string[] arrCell = arrRow[r].Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            // Only tiles holding a jewel of type up to eJewel_SB are reset; a row shorter than 9
            // leaves the rest untouched.
            for (int c = 0; c < arrCell.Length; c++)
                if (arrCell[c] != "." && Jewel(r * 9 + c) != null && Type(r * 9 + c) <= E_EntityObjectType.eJewel_SB) Jewel(r * 9 + c).ResetEntity(Code(arrCell[c]));
        }
    }

    protected static E_EntityObjectType Code(string s)
    {
        if (s == "SB") return E_EntityObjectType.eJewel_SB;
        // The last character '1' to '6' gives 0 to 5, so "H3" is eJewel_H1 + 2; each kind's six
        // members must be consecutive.
        int nColour = s[s.Length - 1] - '1';
        switch (s[0])
        {
            case 'H': return E_EntityObjectType.eJewel_H1 + nColour;
            case 'V': return E_EntityObjectType.eJewel_V1 + nColour;
            case 'B': return E_EntityObjectType.eJewel_B1 + nColour;
            case 'T': return E_EntityObjectType.eJewel_TB1 + nColour;
        }
        // A bare digit is a normal jewel: "4" gives eJewel_1 + 3.
        return E_EntityObjectType.eJewel_1 + nColour;
    }

    // the board's idle state: no move under way
    protected static bool Idle { get { return CMapInfoManager.Get.IsGamePlayAct && CMapInfoManager.Get.GamePlayEvent == E_GamePlayEvent.eNone; } }
}

// Pick a stage in the lobby, its start popup, and the in-game scene with its board and HUD.
public class StageTests : InGameTest
{
    [Fact]
    public void PickedStageShowsItsPopupAndPlayLoadsItsBoard()
    {
        BootToLobby();
        // "#3" picks the third stage slot.
        Run("click UILobbyStageSlot#3 OnClickStageStart");
        CUIStageStartPopup popup = UI<CUIStageStartPopup>("UIStageStartPopup");
        Assert.True(popup.Visible);
        Assert.Equal("3", Label(popup.gameObject, "m_labelStageNum"));
        Run("click UIStageStartPopup OnClickBack");
        Assert.False(popup.Visible);

        Run("click UILobbyStageSlot#3 OnClickStageStart");
        Run("click UIStageStartPopup OnClickPlay");
        Run("wait 6");
        Assert.IsType<CSceneInGame>(CSceneManager.Get.CurrentScene);
        Assert.True(Idle);
        Assert.Equal("3", Label(Hud.gameObject, "m_labelStageNo"));
        Assert.Equal("20", Label(Hud.gameObject, "m_labelMoveCount"));
        Assert.Equal("0", Label(Hud.gameObject, "m_labelStagePoint"));
        Assert.Equal("0/9", Label(Hud.gameObject, "m_labelTargetCount"));
        // a jewel on every tile but the map's 4 blocking floors, with no line of three; low floors under the middle 3x3
        Assert.Equal(77, CMapInfoManager.Get.GetJewelEntityList(0).Count);
        Assert.False(HasLineOfThree());
        Assert.Equal(9, CMapInfoManager.Get.GetAreaObstacleEntityList(0).FindAll(o => o.CreateEntityObjectType == E_EntityObjectType.eLowFloor).Count);
        string board = Run("show");
        Assert.Contains("[board] area 1/1\n", board);
        Assert.Contains("/o1.3", board);
    }
}

// The rules the stage start rests on: the map read into the stage data, the quest, an unknown stage.
public class StageRuleTests : InGameTest
{
    [Fact]
    public void StageMapIsReadIntoTheStageData()
    {
        StartStage(6);
        CStageData data = CMapInfoManager.Get.CurrentStageData;
        Assert.Equal(25, data.m_nActCount);
        Assert.Equal(new[] { 1500, 3000, 5000 }, new[] { data.m_nStar1_Score, data.m_nStar2_Score, data.m_nStar3_Score });
        Assert.Equal(5, data.m_pRandomCreateMng.m_lstRandomJewel.Count);
        // two areas, the second below the first; inactive corners in the second
        Assert.Equal(2, data.m_lstAreaBlock.Count);
        // Tile 72 is row 8, column 0 (8 * 9 + 0), the bottom-left corner.
        Assert.False(data.m_lstAreaBlock[1].m_lstTile[72].m_bIsActive);
        Assert.True(data.m_lstAreaBlock[0].m_lstTile[72].m_bIsActive);
        // creators along each area's top row; the moving item is a jewel, the goal an obstacle
        Assert.Equal(9, data.JewelCreatorList(0).Count);
        Assert.Equal(9, data.JewelCreatorList(1).Count);
        Assert.Equal(E_EntityObjectType.eMovingItem, Type(49));
        Assert.Equal(E_EntityObjectType.eGoalInPoint, CMapInfoManager.Get.GetAreaObstacleEntityList(0).Find(o => o.TileIndex == 76).CreateEntityObjectType);
        CQuestData quest = CMapInfoManager.Get.m_pNowQuest;
        Assert.Equal(E_QuestCondition.eObstacleMove, quest.QuestCondition);
        Assert.Equal(2, quest.SuccessMaxValue);

        // stacked obstacles with their levels and depths, and starting jewels with their timers
        CStageData stage7 = CMapInfoManager.Get.InitializeStageInfo(7);
        CObstacleCreator star = stage7.FirstObstacleCreatorList.Find(c => c.TileIndex == 47);
        Assert.Equal(new[] { E_EntityObjectType.eStarItem, E_EntityObjectType.eBlockingFloor }, star.m_lstObstacleListData.ConvertAll(o => o.CreateEntityObjectType).ToArray());
        // The second entry of the stack holds these level and depth values.
        Assert.Equal(2, star.m_lstObstacleListData[1].Level);
        Assert.Equal(10, star.m_lstObstacleListData[1].Depth);
        CStageData stage4 = CMapInfoManager.Get.InitializeStageInfo(4);
        CJewelCreator timer = stage4.FirstJewelCreatorList.Find(c => c.TileIndex == 2);
        Assert.Equal(E_EntityObjectType.eJewel_TB1, timer.CreateEntityObjectType);
        Assert.Equal(30, timer.TurnCount);
        Assert.Equal(E_EntityObjectType.eJewel_SB, stage4.FirstJewelCreatorList.Find(c => c.TileIndex == 22).CreateEntityObjectType);
    }

    [Fact]
    public void StageBeyondTheMapFilesIsNotLoaded()
    {
        BootToLobby();
        // One past the last map file.
        int nUnknown = CMapInfoManager.Get.StageFileCount + 1;
        StringWriter log = new StringWriter();
        TextWriter stderr = System.Console.Error;
        // The error output is captured to check the logged index and restored in finally, so a
        // failing assertion cannot leave it redirected.
        System.Console.SetError(log);
        try
        {
            Assert.Null(CMapInfoManager.Get.GetStageNode(nUnknown));
            Run("click UILobbyStageSlot#1 OnClickStageStart");
            // The popup is opened from a real slot; the selection is then forced to the unknown
            // stage.
            CGameDataManager.Get.LastSelectStage = nUnknown;
            Run("click UIStageStartPopup OnClickPlay");
            Run("wait 2");
        }
        finally { System.Console.SetError(stderr); }
        Assert.Contains("nIndex = " + nUnknown, log.ToString());
        // The load is refused and the game stays in the lobby.
        Assert.IsType<CSceneLobby>(CSceneManager.Get.CurrentScene);
    }
}
