// Text row (TextPopup/TextDesc/TextCommon/TextTutorial): TextKey;Korean;English;Chinese
public class DTextData : CParse
{
    public int TextKey { get; private set; }
    public string TextKorean { get; private set; }
    public string TextEnglish { get; private set; }
    public string TextChinese { get; private set; }

    public override void LoadValue(string strData)
    {
        // A text cell cannot hold ';', since it would split into an extra column and shift the
        // languages after it.
        string[] arrValue = strData.Split(';');
        // Column 0 must be an integer key, or int.Parse throws FormatException.
        TextKey = int.Parse(arrValue[0]);
        TextKorean = GetCheckNoneString(arrValue[1]);
        TextEnglish = GetCheckNoneString(arrValue[2]);
        TextChinese = GetCheckNoneString(arrValue[3]);
    }
}
