// ConsumeItem row (shop): Key;ItemNumber (HUD slot 0..2);Rewardvalue (gold price);RewardCount
public class DConsumeItem : CParse
{
    public int ItemNumber { get; private set; }
    public int Rewardvalue { get; private set; }
    public int RewardCount { get; private set; }

    public override void LoadValue(string strData)
    {
        // Columns are read by position; a missing field throws IndexOutOfRangeException and a
        // non-number throws FormatException.
        string[] arrValue = strData.Split(';');
        ItemNumber = int.Parse(arrValue[1]);
        Rewardvalue = int.Parse(arrValue[2]);
        RewardCount = int.Parse(arrValue[3]);
    }
}
