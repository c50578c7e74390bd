/*
 * Parses one random reward row by column position into read-only properties. The reward type
 * column is turned into an enum by its name. Every other value column is an int.
 */
using System;

// RandomReward row: Key;RandomRewardType (by name);ItemNumber (1-based icon);ItemGeneralTypeCode;Rewardvalue;ItemRate (0..100)
public class DRandomReward : CParse
{
    public eRandomRewardType RandomRewardType { get; private set; }
    public int ItemNumber { get; private set; }
    public int ItemGeneralTypeCode { get; private set; }
    public int Rewardvalue { get; private set; }
    public int ItemRate { get; private set; }

    public override void LoadValue(string strData)
    {
        string[] arrValue = strData.Split(';');
        // Enum.Parse needs the exact case-sensitive name such as eGold; any other text throws
        // ArgumentException.
        RandomRewardType = (eRandomRewardType)Enum.Parse(typeof(eRandomRewardType), arrValue[1]);
        ItemNumber = int.Parse(arrValue[2]);
        ItemGeneralTypeCode = int.Parse(arrValue[3]);
        Rewardvalue = int.Parse(arrValue[4]);
        ItemRate = int.Parse(arrValue[5]);
    }
}
