// Item row: GeneralTypeCode;ItemGroup;IconImageCode
public class DItem : CParse
{
    public int GeneralTypeCode { get; private set; }
    public int ItemGroup { get; private set; }
    public int IconImageCode { get; private set; }

    public override void LoadValue(string strData)
    {
        string[] arrValue = strData.Split(';');
        // Unlike the other rows, column 0 is a value here: the GeneralTypeCode that PlayerInfo
        // matches items by.
        GeneralTypeCode = int.Parse(arrValue[0]);
        ItemGroup = int.Parse(arrValue[1]);
        IconImageCode = int.Parse(arrValue[2]);
    }
}
