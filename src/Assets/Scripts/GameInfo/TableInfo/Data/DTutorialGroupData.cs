/*
 * Parses one tutorial step row. The three enum columns are read by name with Enum.Parse. The
 * numbers are read with int.Parse. Column 0, the group index, is not stored on the row. Every row
 * must carry all eight columns, including match and move columns for steps that do not use them.
 */
using System;

// TutorialGroupData row, one step (rows of a group in step order):
// GroupIndex;GeneralTypeCode;TutorialType;TutorialDialogueTextCode;MatchType;MoveDirectType;MoveIndex;TargetIndex
// (enum columns by name, e.g. eMove;...;eThreeLine;eRight)
public class DTutorialGroupData : CParse
{
    public int GeneralTypeCode { get; private set; }
    public E_TutorialType TutorialType { get; private set; }
    public int TutorialDialogueTextCode { get; private set; }
    public E_MatchType MatchType { get; private set; }
    public E_MoveDirectType MoveDirectType { get; private set; }
    public int MoveIndex { get; private set; }
    public int TargetIndex { get; private set; }

    public override void LoadValue(string strData)
    {
        string[] arrValue = strData.Split(';');
        GeneralTypeCode = int.Parse(arrValue[1]);
        // Enum.Parse is case-sensitive; a name not in the enum throws ArgumentException and stops
        // the load.
        TutorialType = (E_TutorialType)Enum.Parse(typeof(E_TutorialType), arrValue[2]);
        TutorialDialogueTextCode = int.Parse(arrValue[3]);
        MatchType = (E_MatchType)Enum.Parse(typeof(E_MatchType), arrValue[4]);
        MoveDirectType = (E_MoveDirectType)Enum.Parse(typeof(E_MoveDirectType), arrValue[5]);
        MoveIndex = int.Parse(arrValue[6]);
        TargetIndex = int.Parse(arrValue[7]);
    }
}
