// Tutorial text row (TextTutorial): the same columns as every text row.
public class DTextTutorial : DTextData
{
}
