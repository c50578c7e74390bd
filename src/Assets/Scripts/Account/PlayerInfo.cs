/*
 * Holds one player's saved progress: gold, per-stage results, consumable item counts, ad reward
 * counters and the last save date. Every method changes or reads these fields in place, and the
 * lists start empty for a new player. Stage lookups search GameStageInfo in list order, and item
 * use goes by list position. Item adding goes by GeneralTypeCode.
 */
using System;
using System.Collections.Generic;

// The player's saved data (Account.PlayerInfoData). Public fields: saved by BinaryFormatter,
// XmlSerializer (Account.cs) and JsonUtility (cloud save).
[Serializable]
public class PlayerInfo
{
    public int Gold;
    public int CompletionStage;
    public int LastPlayStage;
    public int LastSaveYears;
    public int LastSaveMons;
    public int LastSaveDays;
    /// <summary>
    /// List order matters: SetLastPlayStage takes the first uncleared entry, or the last entry when
    /// all are cleared.
    /// </summary>
    public List<StageInfo> GameStageInfo = new List<StageInfo>();
    public List<ItemInfo> ConsumeItemInfo = new List<ItemInfo>();
    public AdsRewardCountInfo AdsRewardCountInfo = new AdsRewardCountInfo();

    public PlayerInfo()
    {
    }

    /// <summary>
    /// A negative nGold subtracts from the balance.
    /// </summary>
    public void AddGold(int nGold)
    {
        Gold += nGold;
    }

    #region Consume item
    public void AddConsumeItem(int nCount, int nGeneralTypeCode)
    {
        // Only an entry already in the list gains count; an unknown GeneralTypeCode adds no new
        // ItemInfo and changes nothing.
        ItemInfo pItem = ConsumeItemInfo.Find(item => item.GeneralTypeCode == nGeneralTypeCode);
        if (pItem != null)
        {
            pItem.ItemCount += nCount;
        }
    }

    /// <summary>
    /// nIndex is a list position, not a GeneralTypeCode; the count stops at 0 and an out-of-range
    /// index does nothing.
    /// </summary>
    public void UseConsumeItem(int nIndex)
    {
        ItemInfo pItem = GetConsumeItemInfoByIndex(nIndex);
        if (pItem != null && pItem.ItemCount > 0)
        {
            pItem.ItemCount--;
        }
    }

    public ItemInfo GetConsumeItemInfoByIndex(int nIndex)
    {
        if (nIndex < 0 || nIndex >= ConsumeItemInfo.Count)
        {
            return null;
        }
        return ConsumeItemInfo[nIndex];
    }
    #endregion

    #region Stage
    public StageInfo FindStage(int nStageNo)
    {
        // Returns the first entry with that number, or null if the stage has no entry yet.
        return GameStageInfo.Find(stage => stage.StageNo == nStageNo);
    }

    // The stage the lobby scrolls to (stages are 1-based).
    public int GetLastPlayStage()
    {
        // A LastPlayStage of 0, as on a new player, gives stage 1.
        return Math.Max(LastPlayStage, 1);
    }

    // Last play stage = the first stage not cleared yet (the last one if all are cleared).
    public void SetLastPlayStage()
    {
        // Example: stages 1 and 2 cleared and 3 not gives 3; all of 1..3 cleared gives 3; an empty
        // list leaves LastPlayStage unchanged.
        StageInfo pStage = GameStageInfo.Find(stage => stage.CompletionState == false);
        if (pStage != null)
        {
            LastPlayStage = pStage.StageNo;
        }
        else if (GameStageInfo.Count > 0)
        {
            LastPlayStage = GameStageInfo[GameStageInfo.Count - 1].StageNo;
        }
    }

    public void SetRandomItemReceiptState(int nStageNo, bool bReceipt)
    {
        StageInfo pStage = FindStage(nStageNo);
        if (pStage != null)
        {
            pStage.RandonRewardItemState = bReceipt;
        }
    }
    #endregion

    public void SetDataSaveData()
    {
        // The local date is stored as three separate ints.
        DateTime today = DateTime.Now;
        LastSaveYears = today.Year;
        LastSaveMons = today.Month;
        LastSaveDays = today.Day;
    }
}

[Serializable]
public class StageInfo
{
    public int StageNo;
    public int StageGrid;                   // stars 0..3
    public bool CompletionState;
    public bool RandonRewardItemState;      // treasure reward taken

    public StageInfo()
    {
    }
}

[Serializable]
public class ItemInfo
{
    public int GeneralTypeCode;
    public int ItemCount;
    public int ItemGroup;
    public int IconImageCode;

    public ItemInfo()
    {
    }
}

[Serializable]
public class AdsRewardCountInfo
{
    public int NowAdsRewardCount;
    /// <summary>
    /// A new record starts at grade 1 with the gold reward not receivable.
    /// </summary>
    public int NowAdsRewardGrade = 1;
    public eAdsGoldReceiptState eAdsGoldReceiptState = eAdsGoldReceiptState.eReceiptImpossible;

    public AdsRewardCountInfo()
    {
    }
}
