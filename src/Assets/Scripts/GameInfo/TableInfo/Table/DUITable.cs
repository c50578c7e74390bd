/*
 * Holds UI rows keyed by string and filled by CTextParseMng; GetData returns null instead of
 * throwing for an unknown key.
 */
using System.Collections.Generic;
using UnityEngine;

public class DUITable
{
    Dictionary<string, DUI> m_dicTable = new Dictionary<string, DUI>();

    // 기본 생성자 - 초기화가 함수 밖에서 일어남
    public DUITable()
    {
    }

    public void LoadData(CTextParseMng pMng, string strFilePathName)
    {
        pMng.Read_String_OnlyKey_Table(strFilePathName, m_dicTable);
    }
    public DUI GetData(string Key)
    {
        if (!m_dicTable.ContainsKey(Key))
        {
            return null;
        }

        return m_dicTable[Key];
    }

    /// <summary>
    /// This returns the dictionary itself, not a copy.
    /// </summary>
    public Dictionary<string, DUI> GetDictionaryAllData()
    {
        return m_dicTable;
    }
}
