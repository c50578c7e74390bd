/*
 * Holds tutorial manager rows keyed by int and loaded through CTextParseMng. GetData returns null
 * for an unknown key.
 */
using System.Collections.Generic;
using UnityEngine;

public class DTutorialManagerDataTable
{
	Dictionary<int, DTutorialManagerData> m_dicTable = new Dictionary<int, DTutorialManagerData>();

	// 기본 생성자 - 초기화가 함수 밖에서 일어남
	public DTutorialManagerDataTable()
	{
	}

	public void LoadData(CTextParseMng pMng, string strFilePathName)
	{
		pMng.Read_Int_OnlyKey_Table(strFilePathName, m_dicTable);
	}
	public DTutorialManagerData GetData(int Key)
	{
		if (!m_dicTable.ContainsKey(Key))
		{
			return null;
		}

		return m_dicTable[Key];
	}

	public Dictionary<int, DTutorialManagerData> GetDictionaryAllData()
	{
		return m_dicTable;
	}
}
