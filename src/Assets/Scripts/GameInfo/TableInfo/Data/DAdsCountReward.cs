// AdsCountReward row: Key;ShowAdsCount;AdsCountGrade;Rewardvalue;AddRewardvalue
public class DAdsCountReward : CParse
{
    public int ShowAdsCount { get; private set; }
    public int AdsCountGrade { get; private set; }
    public int Rewardvalue { get; private set; }
    public int AddRewardvalue { get; private set; }

    public override void LoadValue(string strData)
    {
        // Column 0, the key, is not read here; a row with fewer than five fields throws
        // IndexOutOfRangeException.
        string[] arrValue = strData.Split(';');
        ShowAdsCount = int.Parse(arrValue[1]);
        AdsCountGrade = int.Parse(arrValue[2]);
        Rewardvalue = int.Parse(arrValue[3]);
        AddRewardvalue = int.Parse(arrValue[4]);
    }
}
