// Map row: MapCode;FileName (Unity scene to load, none_data = none);BgmIndex
public class DMap : CParse
{
    public string FileName { get; private set; }
    public int BgmIndex { get; private set; }

    /// <summary>
    /// FileName goes through GetCheckNoneString; BgmIndex must be an integer or the row throws.
    /// </summary>
    public override void LoadValue(string strData)
    {
        string[] arrValue = strData.Split(';');
        FileName = GetCheckNoneString(arrValue[1]);
        BgmIndex = int.Parse(arrValue[2]);
    }
}
