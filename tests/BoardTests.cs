using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Board helpers: a known layout laid over a stage's board, the board run until it rests, jewels counted.
public abstract class BoardTest : InGameTest
{
    // five colours, (row + 2 * col) % 5: no line of three and no move; each test plants its own move
    protected static readonly string[] Filler =
    {
        "1 3 5 2 4 1 3 5 2",
        "2 4 1 3 5 2 4 1 3",
        "3 5 2 4 1 3 5 2 4",
        "4 1 3 5 2 4 1 3 5",
        "5 2 4 1 3 5 2 4 1",
        "1 3 5 2 4 1 3 5 2",
        "2 4 1 3 5 2 4 1 3",
        "3 5 2 4 1 3 5 2 4",
        "4 1 3 5 2 4 1 3 5",
    };

    // the filler with a spare move at the top right (2 2 5 2), so that it is not shuffled, and the given rows over it
    protected static void LayOnFiller(params string[] arrRow)
    {
        Lay(Filler);
        // row 0 becomes 1 3 5 2 4 2 2 5 2, and swapping tiles 7 and 8 gives 2 2 2
        Lay(". . . . . 2 2 . .");
        // laid last, so a row given for row 0 can cover the spare move; "." leaves a tile as it
        // was laid
        Lay(arrRow);
    }

    // runs frames until the board has been idle (no move, no moving jewel) for half a second
    protected void Settle()
    {
        int nIdle = 0;
        for (int i = 0; i < 900 && nIdle < 15; i++)
        {
            Run("frames 1");
            // any frame that is not idle sets the count back to 0, so the 15 idle frames must come
            // in a row
            nIdle = Idle && !((CSceneInGame)CSceneManager.Get.CurrentScene).IsCameraMoving
                && CMapInfoManager.Get.GetJewelEntityAllList().TrueForAll(j => !j.IsActive) ? nIdle + 1 : 0;
        }
        // fails when the board has not rested within 900 frames
        Assert.Equal(15, nIdle);
    }

    protected static int Count(E_EntityObjectType e)
    {
        int n = 0;
        // 81 tiles, 9 by 9; tile = row * 9 + column
        for (int i = 0; i < 81; i++) if (Type(i) == e) n++;
        return n;
    }

    protected static CJewelEntity[] Jewels()
    {
        CJewelEntity[] arr = new CJewelEntity[81];
        for (int i = 0; i < 81; i++) arr[i] = Jewel(i);
        return arr;
    }

    protected string HudLabel(string strName) { return Label(Hud.gameObject, strName); }
}

// A swap on the board as the host makes it, one that matches and one that goes back.
public class BoardTests : BoardTest
{
    [Fact]
    public void MatchingSwapClearsScoresCountsAndRefills()
    {
        StartStage(4);
        // stage 4's own line: nb_3 at 37, 38, 40 and 48, nb_4 at 39; "." keeps its timer jewels and super bomb
        Lay("1 3 . 2 4 1 . 5 2",
            "2 4 1 3 5 2 4 1 3",
            "3 . 2 4 . 3 5 . 4",
            "4 1 3 5 2 4 1 3 5",
            "5 3 3 4 3 5 2 4 1",
            "1 3 5 3 4 1 3 5 2",
            "2 4 1 3 5 2 4 1 3",
            "3 5 2 4 1 3 5 2 4",
            "4 1 . 5 2 4 . 3 5");
        // row 4 becomes 5 3 3 3 3: four 3s across at 37 to 40, hence one V3
        Run("swap 39 48");
        Settle();
        Assert.Equal("21", HudLabel("m_labelMoveCount"));
        Assert.Equal("100", HudLabel("m_labelStagePoint"));
        Assert.Equal(1, Count(E_EntityObjectType.eJewel_V3));
        Assert.Equal("4/12", Hud.GetComponentsInChildren<CUITargetSlot>()[0].GetComponentInChildren<UILabel>().text);
        Assert.True(Hud.GetComponentInChildren<UIProgressBar>().value > 0f);
        List<CJewelEntity> lstTimer = CMapInfoManager.Get.GetJewelEntityList(0).ConvertAll(e => (CJewelEntity)e).FindAll(j => CMapInfoManager.Get.IsTimer(j.EntityObjectType));
        Assert.Equal(6, lstTimer.Count);
        Assert.True(lstTimer.TrueForAll(j => j.TimerCount == 29));
        // every one of the 81 tiles holds a jewel once the board rests
        Assert.Equal(81, CMapInfoManager.Get.GetJewelEntityList(0).Count);
        Assert.False(HasLineOfThree());
    }

    [Fact]
    public void SwapWithoutMatchGoesBackAndCostsNoMove()
    {
        StartStage(1);
        LayOnFiller(". . . . . . . . .", ". . . . . . . . .", ". . . . . . . . .", ". . . . . . . . .", ". . . . . . . . .",
                    ". . . . . . . . .", ". . . . . . . . .", ". . . . . . . . .", "6 6 . 6 . . . . .");
        CJewelEntity a = Jewel(40), b = Jewel(41);
        Run("swap 40 41");
        Settle();
        Assert.Same(a, Jewel(40));
        Assert.Same(b, Jewel(41));
        Assert.Equal(CMapInfoManager.Get.TileIndexToLocalPosition(40), a.transform.localPosition);
        // stage 1 starts with 20 moves, and a swap that goes back takes none
        Assert.Equal("20", HudLabel("m_labelMoveCount"));
        Assert.Equal("0", HudLabel("m_labelStagePoint"));
    }
}

// The rules a move rests on: each shape and what it makes, specials' reach and combinations, fall and refill,
// obstacle layers, quests, the shuffle and the idle hint, the next area.
public class BoardRuleTests : BoardTest
{
    const string _ = ". . . . . . . . .";

    /// <summary>
    /// four across makes a vertical (V) special and four down a horizontal (H) one; the L and the T
    /// both make a bomb
    /// </summary>
    [Theory]
    [InlineData("line of 4 across", 31, 40, E_EntityObjectType.eJewel_V6, _, _, _, ". . . . 6 . . . .", ". . 6 6 3 6 . . .", _)]
    [InlineData("line of 4 down", 39, 40, E_EntityObjectType.eJewel_H6, _, _, ". . . . 6 . . . .", ". . . . 6 . . . .", ". . . 6 3 . . . .", ". . . . 6 . . . .")]
    [InlineData("line of 5", 31, 40, E_EntityObjectType.eJewel_SB, _, _, _, ". . . . 6 . . . .", ". . 6 6 3 6 6 . .", _)]
    [InlineData("L", 41, 40, E_EntityObjectType.eJewel_B6, _, _, ". . . . 6 . . . .", ". . . . 6 . . . .", ". . 6 6 3 6 . . .", _)]
    [InlineData("T", 31, 40, E_EntityObjectType.eJewel_B6, _, _, _, ". . . . 6 . . . .", ". . . 6 3 6 . . .", ". . . . 6 . . . .", ". . . . 6 . . . .")]
    public void EachShapeMakesItsSpecial(string strShape, int nFrom, int nTo, E_EntityObjectType eSpecial, params string[] arrRow)
    {
        StartStage(1);
        LayOnFiller(arrRow);
        Run("swap " + nFrom + " " + nTo);
        Settle();
        Assert.True(Count(eSpecial) == 1, strShape);
        // 20 at start, one move taken
        Assert.Equal("19", HudLabel("m_labelMoveCount"));
    }

    [Fact]
    public void SquareOfFourClearsAndSendsATargetBomb()
    {
        StartStage(1);
        LayOnFiller(_, _, _, ". . . 6 6 . . . .", ". . . 6 3 6 . . .");
        CJewelEntity[] before = Jewels();
        Run("swap 41 40");
        bool bProjectile = false;
        for (int i = 0; i < 60 && !bProjectile; i++)
        {
            Run("frames 1");
            // the projectile is caught in flight, within 60 frames, before Settle lets it land
            bProjectile = CMapInfoManager.Get.GetEntityList(E_EntityKind.eProjectile).Count > 0;
        }
        Assert.True(bProjectile);
        Settle();
        // == null, not Assert.Null: Unity's equality reports a destroyed object as null while the
        // reference is still held
        foreach (int nTile in new[] { 30, 31, 39 }) Assert.True(before[nTile] == null);
        Assert.Equal(0, Count(E_EntityObjectType.eJewel_6));
        Assert.False(HasLineOfThree());
    }

    [Fact]
    public void LineJewelClearsItsColumnAndBombItsSquare()
    {
        StartStage(1);
        // V6 moved right into a column match of 6s: column 5 goes, the columns left of 4 stay
        LayOnFiller(_, _, _, ". . . . . 6 . . .", ". . . . V6 1 . . .", ". . . . . 6 . . .");
        CJewelEntity[] before = Jewels();
        Run("swap 40 41");
        Settle();
        Assert.True(before[40] == null);
        // the 1 swapped onto 40 stays, and column 5's other eight go
        Assert.Same(before[41], Jewel(40));
        for (int r = 0; r < 9; r++)
        {
            if (r != 4) Assert.True(before[r * 9 + 5] == null, "tile " + (r * 9 + 5));
            for (int c = 0; c < 4; c++) Assert.Same(before[r * 9 + c], Jewel(r * 9 + c));
        }

        // a bomb in a match clears the 3x3 around it
        LayOnFiller(_, _, _, ". . . . . . . . .", ". 6 6 1 B6 . . . .");
        before = Jewels();
        Run("swap 39 40");
        Settle();
        // the bomb ends on 39, so rows 3-5 by columns 2-4 go, including the 1 swapped onto 40
        foreach (int nTile in new[] { 29, 30, 31, 38, 39, 40, 47, 48, 49 }) Assert.True(before[nTile] == null, "tile " + nTile);
        // 36 and 44, the ends of row 4, stay: the bomb does not clear the row
        Assert.Same(before[36], Jewel(36));
        Assert.Same(before[44], Jewel(44));
    }

    // two specials swapped together (on colours 2..6, so that stage 1's nb_1 quest is not met): the tiles that go
    // (rows R1-R2 and columns C1-C2 in full as a cross, or where they meet as a square, or every jewel of a colour)
    // and one that stays
    [Theory]
    [InlineData("SB 5", -1, -1, -1, -1, false, 80)]
    [InlineData("H2 V5", 4, 4, 5, 5, false, 80)]
    [InlineData("H2 B5", 3, 5, 4, 6, false, 80)]
    [InlineData("B2 B5", 2, 6, 3, 7, true, 72)]
    [InlineData("SB SB", 0, 8, 0, 8, false, -1)]
    public void SpecialCombinations(string strPair, int nRow1, int nRow2, int nCol1, int nCol2, bool bSquare, int nKept)
    {
        // B2 B5 reaches rows 2-6 by columns 3-7, 25 tiles around 40 and 41; H2 B5 takes rows 3-5
        // and columns 4-6 in full
        StartStage(1);
        // each digit goes up by one, so the colours run 2..6; row 0 below is the spare move in
        // those colours
        Lay(System.Array.ConvertAll(Filler, r => string.Concat(System.Array.ConvertAll(r.ToCharArray(), ch => char.IsDigit(ch) ? (char)(ch + 1) : ch))));
        Lay(". . . . . 3 3 6 3", _, _, _, ". . . . " + strPair + " . . .");
        CJewelEntity[] before = Jewels();
        // types are taken before the swap, while every jewel is still there
        E_EntityObjectType[] arrType = System.Array.ConvertAll(before, j => j.EntityObjectType);
        Run("swap 40 41");
        Settle();
        Assert.Equal("19", HudLabel("m_labelMoveCount"));
        Assert.True(before[40] == null && before[41] == null);
        for (int i = 0; i < 81; i++)
        {
            int r = i / 9, c = i % 9;
            bool bRow = r >= nRow1 && r <= nRow2, bCol = c >= nCol1 && c <= nCol2;
            // a negative R1 marks the colour case: every jewel that was a 5
            bool bInReach = nRow1 < 0 ? arrType[i] == E_EntityObjectType.eJewel_5 : (bSquare ? bRow && bCol : bRow || bCol);
            if (bInReach) Assert.True(before[i] == null, strPair + ": tile " + i);
        }
        if (nKept >= 0) Assert.Same(before[nKept], Jewel(nKept));
        Assert.Equal(81, CMapInfoManager.Get.GetJewelEntityList(0).Count);
        Assert.False(HasLineOfThree());
    }

    [Fact]
    public void ClearedColumnFallsAndRefillsWithNoHole()
    {
        StartStage(1);
        LayOnFiller(_, _, _, ". . . . 6 . . . .", ". . . 6 3 . . . .", ". . . . 6 . . . .");
        CJewelEntity[] before = Jewels();
        Run("swap 39 40");
        Settle();
        // the three above fell three rows; three new ones came from the creator at the top
        Assert.Same(before[4], Jewel(31));
        Assert.Same(before[13], Jewel(40));
        Assert.Same(before[22], Jewel(49));
        for (int r = 0; r < 9; r++)
        {
            int nTile = r * 9 + 4;
            CJewelEntity jewel = Jewel(nTile);
            Assert.NotNull(jewel);
            Assert.Equal(CMapInfoManager.Get.TileIndexToLocalPosition(nTile), jewel.transform.localPosition);
            Assert.Same(jewel, CMapInfoManager.Get.GetTileEntity(0, nTile).OwnerJewelEntity);
        }
        // the top three tiles of column 4 hold new jewels
        for (int r = 0; r < 3; r++) Assert.DoesNotContain(Jewel(r * 9 + 4), before);
    }

    [Fact]
    public void MatchBreaksObstacleLayers()
    {
        StartStage(3);
        // 29, 30, 31 on low floors of level 1 and 2 at 30 and 31: 30's goes and counts, 31's loses a layer
        LayOnFiller(_, _, ". . . . 6 . . . .", ". . 6 6 . . . . .");
        Run("swap 22 31");
        Settle();
        // only 30's floor counts toward the nine
        Assert.Equal("1/9", HudLabel("m_labelTargetCount"));
        Assert.Empty(CMapInfoManager.Get.GetAreaObstacleEntityList(0).FindAll(o => o.TileIndex == 30));
        CObstacleEntity low = CMapInfoManager.Get.GetAreaObstacleEntityList(0).Find(o => o.TileIndex == 31);
        Assert.Equal(1, low.GetImageIndex() % 100);

        // a match beside the blocking floor at 27 breaks it (level 1), and a jewel falls onto its tile
        LayOnFiller(_, _, ". . . 6 . . . . .", ". 6 6 . . . . . .");
        // the blocking floor is not one of the nine targets, so the count stays 1/9
        Run("swap 21 30");
        Settle();
        Assert.Empty(CMapInfoManager.Get.GetAreaObstacleEntityList(0).FindAll(o => o.TileIndex == 27));
        Assert.NotNull(Jewel(27));
        Assert.Equal("1/9", HudLabel("m_labelTargetCount"));
    }

    [Fact]
    public void QuestCountersCount()
    {
        // a square of four with a line through it counts each nb_1 once
        StartStage(1);
        LayOnFiller(_, _, ". . . . 4 . . . .", ". . . 1 1 . . . .", ". . 1 1 3 1 . . .");
        Run("swap 41 40");
        Settle();
        // the square (30, 31, 39, 40) and the line (38, 39, 40) share 39 and 40: five tiles, each
        // counted once
        Assert.Equal(5 + 1, CMapInfoManager.Get.m_pNowQuest.EntityDestroyListInfo[0].SuccessCount);

        // ice (an infection): a move that breaks none spreads one, and the count left goes up; breaking three takes it down
        StartStage(5);
        Assert.Equal("10", HudLabel("m_labelTargetCount"));
        LayOnFiller(_, _, _, _, _, _, _, ". . . 6 . . . . .", ". 6 6 3 . . . . .");
        Run("swap 66 75");
        Settle();
        // no ice broken, so 10 ice becomes 11
        Assert.Equal("11", HudLabel("m_labelTargetCount"));
        Assert.Equal(11, CMapInfoManager.Get.GetAreaObstacleEntityList(0).FindAll(o => o.CreateEntityObjectType == E_EntityObjectType.eInfectionIceFloor).Count);
        LayOnFiller(_, _, _, ". . . 6 . . . . .", ". 6 6 3 . . . . .");
        Run("swap 30 39");
        Settle();
        // the match at 37-39 breaks three: 11 - 3 = 8
        Assert.Equal("8", HudLabel("m_labelTargetCount"));

        // the score quest completes at its target score
        StartStage(2);
        LayOnFiller(_, _, _, _, ". . . . SB SB . . .");
        Run("swap 40 41");
        Run("wait 3");
        // two super bombs swapped together reach the 1500 target
        Assert.True(CGameDataManager.Get.m_pScoreInfo.TotalScore >= 1500);
        Assert.True(((CSceneInGame)CSceneManager.Get.CurrentScene).IsSuccessQuest());
        Assert.Equal("1500/1500", HudLabel("m_labelTargetCount"));
    }

    [Fact]
    public void NoMoveLeftShufflesTheBoard()
    {
        StartStage(1);
        // the filler without its spare move leaves no move
        Lay(Filler);
        CJewelEntity[] before = Jewels();
        Run("wait 0.5");
        Assert.Equal(E_GamePlayEvent.eShufflePlaying, CMapInfoManager.Get.GamePlayEvent);
        Assert.Contains("m_tweenScaleShuffle: Shuffle", Run("show"));
        Settle();
        int nChanged = 0;
        for (int i = 0; i < 81; i++)
        {
            // every jewel object stays on its tile; only the types change
            Assert.Same(before[i], Jewel(i));
            if (Type(i) != Code(Filler[i / 9].Split(' ')[i % 9])) nChanged++;
        }
        Assert.True(nChanged > 20);
        Assert.False(HasLineOfThree());
        // the shuffle costs no move
        Assert.Equal("20", HudLabel("m_labelMoveCount"));
    }

    [Fact]
    public void IdleBoardHintsAMove()
    {
        StartStage(1);
        LayOnFiller(_, _, _, _, ". . 6 6 3 6 . . .");
        Run("wait 6");
        // the hinted move is 40 with 41, giving 6 6 6 at 38-40; 38 is scaled and 0, outside it, is
        // not
        Assert.NotEqual(1f, Jewel(38).transform.Find("Sprite").localScale.x);
        Assert.Equal(1f, Jewel(0).transform.Find("Sprite").localScale.x);
    }

    [Fact]
    public void MovingItemOnTheGoalCountsAndTheBoardMovesOn()
    {
        StartStage(6);
        // clear under the moving item at 49 so that it falls onto the goal at 76
        LayOnFiller(_, _, _, _, _, _, ". . . . 6 . . . .", ". . . . 6 . . . .", ". . . 6 3 . . . .");
        // the item sits above 58, 67 and 76; clearing those drops it three rows onto the goal at
        // 76
        Assert.Equal(E_EntityObjectType.eMovingItem, Type(49));
        Run("swap 75 76");
        Settle();
        // Area counts from 0: 1 is the second area, shown as 2/2
        Assert.Equal(1, Area);
        Assert.Equal("1/2", HudLabel("m_labelTargetCount"));
        Assert.Equal(E_EntityObjectType.eMovingItem, Type(49));
        Assert.Contains("[board] area 2/2\n", Run("show"));
        // two tiles of the second area hold no jewel
        Assert.Equal(81 - 2, CMapInfoManager.Get.GetJewelEntityList(1).Count);
    }

    [Fact]
    public void FillFloorLineLeavesNoJewelOfItToMatchAgain()
    {
        // 37, 38 and 39 go; 6s fall onto 37 and 38 beside the fill floor at 36, and 38 heads a column of 6s that
        // stays, as it does on a plain floor: 38 is in the cleared line and takes part in no second one
        StartStage(8);
        LayOnFiller(_, _, _, ". 6 6 . . . . . .", "6 1 1 3 1 . . . .", ". . 6 . . . . . .", ". . 6 . . . . . .");
        CJewelEntity[] before = Jewels();
        Run("swap 39 40");
        Settle();
        Assert.Same(before[47], Jewel(47));
        Assert.Same(before[56], Jewel(56));
        Assert.Equal("5/81", HudLabel("m_labelTargetCount"));
    }

    [Fact]
    public void ClearingTheBoardKeepsItsJewelContainer()
    {
        StartStage(1);
        Transform mng = Jewel(0).transform.parent;
        Hud.Clear();
        // Unity's Destroy takes effect at the end of the frame, so the children are counted one
        // frame later
        Run("frames 1");
        Assert.True(mng != null);
        Assert.Equal(0, mng.childCount);
    }

    [Fact]
    public void TileOwnerResetWithACheckOnlyClearsThatOwner()
    {
        StartStage(1);
        // area 1 does not exist on stage 1, and the call must return without throwing
        CMapInfoManager.Get.ResetTileOwner(1, 40, null, Jewel(40));   // stage 1 has no second area
        // the check jewel is not 41's owner, so 41 keeps it
        CMapInfoManager.Get.ResetTileOwner(0, 41, null, Jewel(40));
        Assert.Same(Jewel(41), CMapInfoManager.Get.GetTileEntity(0, 41).OwnerJewelEntity);
        CMapInfoManager.Get.ResetTileOwner(0, 40, null, Jewel(40));
        Assert.Null(CMapInfoManager.Get.GetTileEntity(0, 40).OwnerJewelEntity);
    }

    [Fact]
    public void ReusedBreakEffectKeepsItsDirection()
    {
        StartStage(1);
        CEffectEntity effect = CMapInfoManager.Get.GetEffectEntity();
        // fifty resets of one effect must not push the direction outside ±0.15
        for (int i = 0; i < 50; i++) effect.Reset();
        foreach (CEffectParticle particle in effect.GetComponentsInChildren<CEffectParticle>())
            Assert.InRange(particle.m_vEndMoveDirection.x, -0.15f, 0.15f);
    }
}
