// TutorialManagerData row: Key;TutorialStage;GroupIndex (key of TutorialGroupData)
public class DTutorialManagerData : CParse
{
    public int TutorialStage { get; private set; }
    public int GroupIndex { get; private set; }

    public override void LoadValue(string strData)
    {
        // Column 0, the key, is not stored; GroupIndex ties this stage to the tutorial group's
        // step rows.
        string[] arrValue = strData.Split(';');
        TutorialStage = int.Parse(arrValue[1]);
        GroupIndex = int.Parse(arrValue[2]);
    }
}
