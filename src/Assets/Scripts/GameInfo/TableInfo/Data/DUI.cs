// UI row: Key;ResourcePath (prefab path under Resources/ProjectData/UI/)
public class DUI : CParse
{
    public string ResourcePath { get; private set; }

    /// <summary>
    /// Only column 1 is read; any extra cells in the row are ignored.
    /// </summary>
    public override void LoadValue(string strData)
    {
        string[] arrValue = strData.Split(';');
        ResourcePath = GetCheckNoneString(arrValue[1]);
    }
}
