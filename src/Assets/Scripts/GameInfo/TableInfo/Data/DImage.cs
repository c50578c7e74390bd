// Image row: Code;AtlasName;FileName (sprite name in the atlas)
public class DImage : CParse
{
    public string AtlasName { get; private set; }
    public string FileName { get; private set; }

    /// <summary>
    /// Both names pass through GetCheckNoneString; the code in column 0 is not stored on the row.
    /// </summary>
    public override void LoadValue(string strData)
    {
        string[] arrValue = strData.Split(';');
        AtlasName = GetCheckNoneString(arrValue[1]);
        FileName = GetCheckNoneString(arrValue[2]);
    }
}
