/*
 * Parses one sound clip row: two path strings, a play count limit and a float base volume.
 */
using System.Globalization;

// SoundClip row: Name;Path;FileName;MaxLimitCount;BaseVolume (clip = ProjectData/Sound/ + Path + FileName)
public class DSoundClip : CParse
{
    public string Path { get; private set; }
    public string FileName { get; private set; }
    public int MaxLimitCount { get; private set; }
    public float BaseVolume { get; private set; }

    public override void LoadValue(string strData)
    {
        string[] arrValue = strData.Split(';');
        Path = GetCheckNoneString(arrValue[1]);
        FileName = GetCheckNoneString(arrValue[2]);
        MaxLimitCount = int.Parse(arrValue[3]);
        // InvariantCulture makes "0.5" parse with a dot whatever the device locale.
        BaseVolume = float.Parse(arrValue[4], CultureInfo.InvariantCulture);
    }
}
