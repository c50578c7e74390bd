/*
 * Checks the three consumable items (slot 0 hammer, 1 cross line, 2 colour bomb), the item shop,
 * the start-of-stage random box and the stage treasure chest by driving the game host. ItemTest
 * supplies shared helpers: it seeds item counts and refreshes the HUD, presses slots through host
 * commands, taps a tile by projecting its pick collider through the UI camera, and counts jewels
 * over the 81 tiles of the 9 by 9 board. Tile index is row times 9 plus column, so tile 40 is the
 * centre and tile 36 is the left end of that row. ItemTests follows whole flows, including
 * persistence across BootToLobby. ItemRuleTests pins the edge rules, and reads private popup
 * fields by reflection to check the random rolls.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

// Shared by the item tests: stage 12 (no tutorial; a blocking floor on tile 36, a low floor under tile 40), the slots, a tap on a tile.
public abstract class ItemTest : InGameTest
{
    /// <summary>
    /// Looked up on each access, so after BootToLobby it returns the reloaded PlayerInfo rather
    /// than the one held before the restart.
    /// </summary>
    protected static PlayerInfo Player { get { return CGameDataManager.Get.PlayerInfo; } }

    /// <summary>
    /// Item indexes run 0 to 2, the same order as the slots.
    /// </summary>
    protected static int Count(int nItem) { return Player.GetConsumeItemInfoByIndex(nItem).ItemCount; }

    /// <summary>
    /// The HUD count label for an item is named ItemCount followed by the 0-based item index.
    /// </summary>
    protected string SlotLabel(int nItem) { return Label(Hud.gameObject, "ItemCount" + nItem); }

    // a stage with nCount of each item (the slots refreshed as the game does)
    protected CSceneInGame StartWithItems(int nStage, int nCount)
    {
        CSceneInGame scene = StartStage(nStage);
        // Counts are written straight into PlayerInfo, so the HUD refresh on the next line is
        // needed before SlotLabel can show them.
        for (int i = 0; i < 3; i++) Player.GetConsumeItemInfoByIndex(i).ItemCount = nCount;
        Hud.SetConsumeItemCountInfo();
        return scene;
    }

    // the item slot's button (1-based as the host counts)
    protected void ClickSlot(int nItem) { Run("click m_listConsumeItemSlot#" + (nItem + 1) + " OnClickConsumeItem"); }

    // a touch at the tile's pick collider, through the UI camera
    protected void Tap(int nTile)
    {
        // If no pick collider carries this tile index, no touch is sent and the tap silently does
        // nothing.
        foreach (CPickTile pick in Hud.GetComponentsInChildren<CPickTile>())
        {
            if (pick.m_nTileIndex != nTile) continue;
            Vector3 p = CUIManager.Get.m_pUiCamera.WorldToScreenPoint(pick.transform.position);
            // InvariantCulture keeps the coordinates written with a dot as the decimal separator
            // under any locale.
            Run(string.Format(CultureInfo.InvariantCulture, "touch {0} {1}", p.x, p.y));
            return;
        }
    }

    protected static List<CObstacleEntity> Obstacles(int nTile) { return CMapInfoManager.Get.GetTileInObstacleList(Area, nTile); }

    protected static int CountJewels(System.Predicate<E_EntityObjectType> match)
    {
        int n = 0;
        // Scans tiles 0 to 80 and skips empty tiles before the predicate sees a type.
        for (int t = 0; t < 81; t++) if (Jewel(t) != null && match(Type(t))) n++;
        return n;
    }
}

// Use an item, buy one, the start-of-stage box, the treasure chest.
public class ItemTests : ItemTest
{
    [Fact]
    public void HammerRemovesTheTappedJewelAndItsCountDropsAndIsSaved()
    {
        StartWithItems(12, 2);
        ClickSlot(0);
        // Holds the jewel so its destruction can be checked after the tap, even though a new jewel
        // falls into tile 40.
        CJewelEntity jewel = Jewel(40);
        Tap(40);
        Run("wait 3");
        // Two minus one use leaves 1, in the data and on the slot label.
        Assert.Equal(1, Count(0));
        Assert.Equal("1", SlotLabel(0));
        Assert.Empty(Obstacles(40));                                   // the low floor under it broke too
        Assert.True(jewel == null);                                    // destroyed; the column fell into its place
        Assert.NotNull(Jewel(40));
        Assert.Equal("20", Label(Hud.gameObject, "m_labelMoveCount"));  // no move spent
        Assert.True(Idle);                                             // and the game goes on

        BootToLobby();
        // The spent count was saved, since it survives the restart.
        Assert.Equal(1, Count(0));
    }

    [Fact]
    public void EmptySlotOpensTheShopAndBuyingTakesGoldForItems()
    {
        StartStage(12);
        // With a count of zero, the slot opens the shop instead of arming the item.
        ClickSlot(0);
        Assert.True(Hud.AdsPopupOpen);
        Assert.Equal("300 G", Label(Hud.gameObject, "m_labelItemPrice"));
        Assert.Equal("X3", Label(Hud.gameObject, "m_labelItemCount"));
        Run("click m_uiShowAdsPopup OnClickBuyItem");
        Assert.False(Hud.AdsPopupOpen);
        // Buying three for 300 takes the starting 500 gold down to 200.
        Assert.Equal(200, Player.Gold);
        Assert.Equal(3, Count(0));
        Assert.Equal("3", SlotLabel(0));

        BootToLobby();
        Assert.Equal(200, Player.Gold);
        Assert.Equal(3, Count(0));
    }

    [Fact]
    public void ItemStartOpensTheBoxAndOpeningMakesSpecials()
    {
        BootToLobby();
        Run("click UILobbyStageSlot#12 OnClickStageStart");
        // Play with item shows the random box before play begins.
        Run("click UIStageStartPopup OnClickPlayWithItem");
        Run("wait 6");
        CUIRandomBoxPopup box = UI<CUIRandomBoxPopup>("UIRandomBoxPopup");
        Assert.True(box.Visible);
        Assert.Equal(E_PositionState.eRandomBoxPopup, CStateManager.Get.m_pPositionState.m_eNowState);
        // No special jewel is on the board until the box is opened.
        Assert.Equal(0, CountJewels(e => !CMapInfoManager.Get.IsNormalJewel(e)));

        E_InGameRewardItemType roll = (E_InGameRewardItemType)typeof(CUIRandomBoxPopup).GetField("m_eInGameRewardItemType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        Run("click UIRandomBoxPopup OnClickRandomBox");
        // The click starts the box's opening animation.
        Assert.Equal("ing", box.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().AnimationName);
        // A wait of 2.1 seconds outlasts the animation, after which the box closes and the rolled
        // specials are placed.
        Run("wait 2.1");
        Assert.False(box.Visible);
        Assert.False(CGameDataManager.Get.InGameRewardItem);
        Assert.Equal(E_PositionState.eInGame, CStateManager.Get.m_pPositionState.m_eNowState);
        int nSpecial = CountJewels(e => CMapInfoManager.Get.IsLine4_HorV(e) || CMapInfoManager.Get.IsBomb(e));
        // The roll produces one or two line or bomb jewels.
        Assert.InRange(nSpecial, 1, 2);
    }

    [Fact]
    public void ClearedFifthStageChestGivesItsRewardThroughAnAd()
    {
        BootToLobby();
        Run("click UILobby OnClickBtnTest");            // stages 1..10 cleared, chests not taken
        Run("click UILobbyStageSlot#5 OnClickStageStart");
        CUIRewardRandomItemPopup chest = UI<CUIRewardRandomItemPopup>("UIRewardRandomItemPopup");
        Assert.True(chest.Visible);
        Assert.Equal("Open", Label(chest.gameObject, "m_labelBtnOpen"));
        // Totals before opening, to compare against whichever reward the chest gives.
        int nGold = Player.Gold, nItems = Count(0) + Count(1) + Count(2);

        Run("click UIRewardRandomItemPopup OnClickOpen");
        Run("wait 1");
        // The stage records its chest as taken.
        Assert.True(Player.FindStage(5).RandonRewardItemState);
        string strValue = Label(chest.gameObject, "m_labelGoldValue");
        // The receipt label decides the branch: a gold reward adds the shown number to the gold,
        // and otherwise the label's number after its first two characters is added across the
        // three item counts.
        if (Label(chest.gameObject, "m_labelReceipt") == "Get Gold")
            Assert.Equal(nGold + int.Parse(strValue), Player.Gold);
        else
            Assert.Equal(nItems + int.Parse(strValue.Substring(2)), Count(0) + Count(1) + Count(2));

        Run("click m_pReceiptItemPopup OnClickReceiptItem");
        // Closing the receipt moves on to the stage start popup, and the lobby's gold label
        // already shows the new total.
        Assert.Equal(E_PositionState.eStageStartPopup, CStateManager.Get.m_pPositionState.m_eNowState);
        Assert.Equal(Player.Gold + " G", Label(UI<CUILobby>("UILobby").gameObject, "m_labelGold"));
        BootToLobby();
        Assert.True(Player.FindStage(5).RandonRewardItemState);
    }
}

// The rules the items rest on: each item's work on the board, the shop's price and count, the chest's pick and its once-only reward.
public class ItemRuleTests : ItemTest
{
    [Fact]
    public void HammerBreaksAnObstacleWithoutAJewelAndASecondTapOnTheSlotCancels()
    {
        StartWithItems(12, 2);
        ClickSlot(0);
        // A second click on the armed slot disarms it, setting ItemUseState back to -1.
        ClickSlot(0);
        Assert.Equal(-1, (CSceneManager.Get.CurrentScene as CSceneInGame).ItemUseState);
        CJewelEntity jewel = Jewel(40);
        Tap(40);
        Run("wait 1");
        // With the item disarmed, the tap leaves the jewel in place and spends nothing.
        Assert.True(jewel != null && Jewel(40) == jewel);
        Assert.Equal(2, Count(0));

        ClickSlot(0);
        Tap(36);                                                       // a blocking floor, no jewel on it
        Run("wait 1");
        Assert.Empty(Obstacles(36));
        // A hammer on a tile with an obstacle but no jewel clears the obstacle and is still spent.
        Assert.Equal(1, Count(0));
    }

    [Fact]
    public void CrossLineClearsTheTappedRowAndColumn()
    {
        StartWithItems(12, 1);
        List<CJewelEntity> cross = new List<CJewelEntity>();
        // Gathers row 4 (tiles 36 to 44) and column 4 (tiles 4, 13 and on to 76); tile 40 is added
        // twice, which does no harm.
        for (int i = 0; i < 9; i++) { cross.Add(Jewel(4 * 9 + i)); cross.Add(Jewel(i * 9 + 4)); }
        // Empty tiles give null and are dropped, so the later check covers only jewels that
        // existed.
        cross.RemoveAll(j => j == null);
        ClickSlot(1);
        Tap(40);
        Run("wait 2");
        Assert.All(cross, j => Assert.True(j == null));
        Assert.Empty(Obstacles(36));                                   // the line reached the blocking floor
        Assert.Equal(0, Count(1));
    }

    [Fact]
    public void ColourBombClearsEveryJewelOfTheTappedColourAndNeedsAJewel()
    {
        StartWithItems(12, 1);
        ClickSlot(2);
        Tap(36);                                                       // no jewel: not used
        Run("wait 1");
        // Tapping a tile without a jewel neither spends the bomb nor touches the obstacle.
        Assert.Equal(1, Count(2));
        Assert.NotEmpty(Obstacles(36));

        E_EntityObjectType colour = Type(40);
        List<CJewelEntity> same = new List<CJewelEntity>(), other = new List<CJewelEntity>();
        // Splits the board's jewels by whether they match the colour of tile 40.
        for (int t = 0; t < 81; t++) if (Jewel(t) != null) (Type(t) == colour ? same : other).Add(Jewel(t));
        ClickSlot(2);
        Tap(40);
        Run("wait 3");
        Assert.All(same, j => Assert.True(j == null));
        // At least one jewel of another colour survives, so the bomb is limited to its colour.
        Assert.Contains(other, j => j != null);
        Assert.Equal(0, Count(2));
    }

    [Fact]
    public void TooLittleGoldOffersTheAdWhichGivesThreeAndCloseChangesNothing()
    {
        StartStage(12);
        // 100 gold is below the 300 price.
        Player.Gold = 100;
        ClickSlot(1);
        Run("click m_uiShowAdsPopup OnClickBuyItem");
        CUIShowAdsPopup shop = Hud.GetComponentInChildren<CUIShowAdsPopup>(true);
        // Pressing buy with too little gold swaps the buy button for the ad button and charges
        // nothing.
        Assert.True(shop.transform.Find("m_btnShowAds").gameObject.activeSelf);
        Assert.False(shop.transform.Find("m_btnBuyItem").gameObject.activeSelf);
        Assert.Equal(100, Player.Gold);
        Assert.Equal(0, Count(1));

        Run("click m_uiShowAdsPopup OnClickAdsShow");
        Run("wait 1");
        Assert.False(Hud.AdsPopupOpen);
        // The ad gives three items for free, so the gold stays at 100.
        Assert.Equal(3, Count(1));
        Assert.Equal("3", SlotLabel(1));
        Assert.Equal(100, Player.Gold);

        ClickSlot(2);
        Assert.True(Hud.AdsPopupOpen);
        // Closing the shop opened from the empty slot 2 changes neither its count nor the gold.
        Run("click m_uiShowAdsPopup OnClickClose");
        Assert.False(Hud.AdsPopupOpen);
        Assert.Equal(0, Count(2));
        Assert.Equal(100, Player.Gold);
        BootToLobby();
        // The items from the ad are saved.
        Assert.Equal(3, Count(1));
    }

    [Fact]
    public void ChestPickFollowsTheRewardRates()
    {
        BootToLobby();
        Run("click UILobby OnClickBtnTest");
        Run("click UILobbyStageSlot#5 OnClickStageStart");
        CUIReceiptItemPopup receipt = UI<CUIRewardRandomItemPopup>("UIRewardRandomItemPopup").m_pReceiptItemPopup;
        // The rolled row is private, so it is read by reflection after each roll.
        FieldInfo result = typeof(CUIReceiptItemPopup).GetField("m_resultRewardData", BindingFlags.NonPublic | BindingFlags.Instance);
        Dictionary<int, DRandomReward> table = CDataScriptManager.Get.RandomRewardTable.GetDictionaryAllData();
        Dictionary<DRandomReward, int> picks = new Dictionary<DRandomReward, int>();
        const int nDraws = 3000;
        for (int i = 0; i < nDraws; i++)
        {
            // Initialize before every roll so each draw starts from the same state.
            receipt.Initialize();
            receipt.SetRandomItemRate();
            DRandomReward row = (DRandomReward)result.GetValue(receipt);
            picks[row] = picks.TryGetValue(row, out int n) ? n + 1 : 1;
        }
        int nRateSum = 0;
        foreach (DRandomReward row in table.Values) nRateSum += row.ItemRate;
        // Each row's share of 3000 draws must lie within 0.03 of its rate divided by the sum of
        // all rates; a row with rate 20 out of a sum of 100 must land between 0.17 and 0.23, and a
        // row never drawn counts as 0.
        foreach (DRandomReward row in table.Values)
            Assert.InRange(picks.TryGetValue(row, out int n) ? n / (double)nDraws : 0, row.ItemRate / (double)nRateSum - 0.03, row.ItemRate / (double)nRateSum + 0.03);
    }

    [Fact]
    public void ChestRewardIsTakenOncePerChest()
    {
        BootToLobby();
        Run("click UILobby OnClickBtnTest");
        Run("click UILobbyStageSlot#5 OnClickStageStart");
        Run("click UIRewardRandomItemPopup OnClickSkip");                 // skipped: on to the stage, the chest stays
        Assert.Equal(E_PositionState.eStageStartPopup, CStateManager.Get.m_pPositionState.m_eNowState);
        Assert.False(Player.FindStage(5).RandonRewardItemState);
        Run("click UIStageStartPopup OnClickBack");
        Run("click UILobbyStageSlot#5 OnClickStageStart");
        // Close returns to the lobby, also without taking the chest.
        Run("click UIRewardRandomItemPopup OnClickClose");
        Assert.Equal(E_PositionState.eLobby, CStateManager.Get.m_pPositionState.m_eNowState);

        Run("click UILobbyStageSlot#5 OnClickStageStart");
        Run("click UIRewardRandomItemPopup OnClickOpen");
        Run("wait 1");
        Run("click m_pReceiptItemPopup OnClickReceiptItem");
        // Totals after the one reward, to show that the next visit to the stage adds nothing.
        int nGold = Player.Gold, nItems = Count(0) + Count(1) + Count(2);
        Run("click UIStageStartPopup OnClickBack");
        Run("click UILobbyStageSlot#5 OnClickStageStart");                // now the stage itself
        Assert.Equal(E_PositionState.eStageStartPopup, CStateManager.Get.m_pPositionState.m_eNowState);
        Assert.False(UI<CUIRewardRandomItemPopup>("UIRewardRandomItemPopup").Visible);
        Assert.Equal(nGold, Player.Gold);
        Assert.Equal(nItems, Count(0) + Count(1) + Count(2));
    }

    [Fact]
    public void ChestWithoutRewardRowsGivesNothingAndStays()
    {
        BootToLobby();
        Run("click UILobby OnClickBtnTest");
        CDataScriptManager.Get.RandomRewardTable.GetDictionaryAllData().Clear();   // as with no RandomReward file
        int nGold = Player.Gold;
        Run("click UILobbyStageSlot#5 OnClickStageStart");
        Run("click UIRewardRandomItemPopup OnClickOpen");
        Run("wait 1");
        // With no reward rows, the receipt shows an empty label and gives nothing.
        Assert.Equal("", Label(UI<CUIRewardRandomItemPopup>("UIRewardRandomItemPopup").gameObject, "m_labelReceipt"));
        Run("click m_pReceiptItemPopup OnClickReceiptItem");
        Assert.Equal(E_PositionState.eStageStartPopup, CStateManager.Get.m_pPositionState.m_eNowState);
        Assert.Equal(nGold, Player.Gold);
        BootToLobby();
        // The chest is not marked taken, so it remains for a later visit.
        Assert.False(Player.FindStage(5).RandonRewardItemState);
    }

    [Fact]
    public void BoxMakesTheSpecialsItRolled()
    {
        BootToLobby();
        Run("click UILobbyStageSlot#12 OnClickStageStart");
        Random.InitState(4);                                           // a start whose box rolls one line jewel
        Run("click UIStageStartPopup OnClickPlayWithItem");
        Run("wait 6");
        CUIRandomBoxPopup box = UI<CUIRandomBoxPopup>("UIRandomBoxPopup");
        // The rolled type is read from the private field before the box is opened.
        E_InGameRewardItemType roll = (E_InGameRewardItemType)typeof(CUIRandomBoxPopup).GetField("m_eInGameRewardItemType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        Assert.Equal(E_InGameRewardItemType.eOneLineBomb_x1, roll);
        Run("click UIRandomBoxPopup OnClickRandomBox");
        Run("wait 2.1");
        Assert.Equal(1, CountJewels(e => CMapInfoManager.Get.IsLine4_HorV(e)));
        // Exactly one line jewel is made and no bomb, matching the roll.
        Assert.Equal(0, CountJewels(e => CMapInfoManager.Get.IsBomb(e)));
    }
}
