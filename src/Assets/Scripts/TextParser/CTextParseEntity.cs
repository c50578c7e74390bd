using UnityEngine;

// Holds the data table loader (CTextParseMng) of the DataScriptManager object.
public class CTextParseEntity : MonoBehaviour
{
    private CTextParseMng m_pTextParseMng = null;

    public CTextParseMng TextParseMng
    {
        get
        {
            // The manager is created on first access, and this component reuses the same instance
            // after that.
            if (m_pTextParseMng == null)
            {
                m_pTextParseMng = new CTextParseMng();
            }
            return m_pTextParseMng;
        }
    }
}
