/*
 * Serves as the base for one parsed table row. A subclass overrides LoadValue to read its fields
 * from a ';'-joined row, and SetKey takes the key from the row's first field. CTextParseMng
 * creates each row with new T(), calls LoadValue and then SetKey, and files the row under GetKeyI
 * or GetKeyS. The list, vector and marker helpers are for those LoadValue overrides.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable()]
public class CParse
{
    private bool _Log;
    /// <summary>
    /// Stays "-1" until SetKey or SetDirectKey runs, so GetKeyI on a fresh object returns -1.
    /// </summary>
    public string strKey = "-1";

    public void SetLog(bool bLog)
    {
        _Log = bLog;
    }

    public virtual void LoadValue(string strData)
    {
    }

    /// <summary>
    /// 키값 분리
    /// </summary>
    /// <param name="pKeyData"></param>
    public void SetKey(string pKeyData)
    {
        // For example, "12;Sword;3" gives the key "12". Split never returns an empty array, so
        // index 0 always exists, and a row with no ';' becomes the whole key.
        string[] tempArray = pKeyData.Split(';');

        strKey = tempArray[ 0 ];
    }

    public void SetDirectKey(int nKey)
    {
        strKey = nKey.ToString();
    }

    #region -데이터 이외 참조 함수-
    /// <summary>
    /// Key값 INT형으로 반환 
    /// </summary>
    public int GetKeyI()
    {
        // Throws FormatException when the key text is not an integer.
        return int.Parse( strKey );
    }

    /// <summary>
    /// Key값 string형으로 반환
    /// </summary>
    public string GetKeyS()
    {
        return strKey;
    }

    /// <summary>
    /// Returns the same value as GetKeyI.
    /// </summary>
    public int GetI32()
    {
        return int.Parse( strKey );
    }
    #endregion

    #region -분류 파서-
    #region -읽기-
    #region -데이터 형식 파서-
    public List<int> GetList_Int( string strData )
    {
        List<int> m_Return = new List<int>();

        string[] pParse = strData.Split( ',' );

        if( pParse.Length == 0 )
        {
            Debug.LogError("GetList_String()::Parselist.Length = 0");
            return m_Return;
        }

        // Empty entries are skipped, so "1,,2," gives [1, 2]. int.Parse accepts surrounding
        // whitespace by default, so "1, 2" also works.
        foreach( string m_Data in pParse )
        {
            if( m_Data.Length == 0 )
                continue;

            m_Return.Add( int.Parse( m_Data ));
        }

        return m_Return;
    }

    public List<long> GetList_Int64( string strData )
    {
        List<long> m_Return = new List<long>();

        string[] pParse = strData.Split( ',' );

        if( pParse.Length == 0 )
        {
            Debug.LogError("GetList_Int64()::Parselist.Length = 0");
            return m_Return;
        }

        foreach( string m_Data in pParse )
        {
            if( m_Data.Length == 0 )
                continue;

            m_Return.Add( long.Parse( m_Data ) );
        }

        return m_Return;
    }

    public List<float> GetList_Float( string strData )
    {
        List<float> m_Return = new List<float>();

        string[] pParse = strData.Split( ',' );

        if( pParse.Length == 0 )
        {
            Debug.LogError("GetList_Float()::Parselist.Length = 0");
            return m_Return;
        }

        foreach( string m_Data in pParse )
        {
            if( m_Data.Length == 0 )
                continue;

            m_Return.Add( float.Parse( m_Data ) );
        }

        return m_Return;
    }

    public List<string> GetList_String( string strData )
    {
        List<string> m_Return = new List<string>();

        string[] pParse = strData.Split( ',' );
        if( pParse.Length == 0 )
        {
            Debug.LogError("GetList_String()::Parselist.Length = 0");
            return m_Return;
        }

        foreach( string m_Data in pParse )
        {
            if( m_Data.Length == 0 )
                continue;

            m_Return.Add( m_Data );
        }

        return m_Return;
    }

    public Vector3 GetVector3( string strData )
    {
        // Splits on both commas and spaces and drops empty entries, so "1, 2, 3" gives three
        // parts. Parts after the third are ignored, and fewer than three return Vector3.zero.
        string[] pParse = strData.Split( new char[] { ',', ' ' }, System.StringSplitOptions.RemoveEmptyEntries );

        if( pParse.Length < 3 )
        {
            Debug.LogError("GetVector3()::Parselist.Length = 0");
            return Vector3.zero;
        }

        return new Vector3(float.Parse( pParse[0]) , float.Parse(pParse[1]) , float.Parse(pParse[2]));
    }
    #endregion

    #region -클레스 파서-                                                      
    /// <summary>
    /// Matching ignores case, so "NoData" returns an empty string and "TRUE" becomes "1". Finally,
    /// each literal '/n' sequence, quotes included, is replaced with a newline.
    /// </summary>
    public string GetCheckNoneString( string strData )
    {
        string strLower = strData.ToLower();

        if( "none_data" == strLower || "nonedata" == strLower || "nodata" == strLower || "no_data" == strLower )
        {
            return string.Empty;
        }

        if (strLower == "true")
        {
            strData = "1";
        }
        else if (strLower == "false")
        {
            strData = "0";
        }

        //구글에서 받아오는 형식은 //n을 \n으로 바꺼줘야함
        return strData.Replace("'/n'", "\n");
    }

    public string GetTmpString(string strData)
    {
        // Returns "1" whatever the input is.
        return "1";
    }
    #endregion
    #endregion
    #endregion
}
