/*
 * Holds text rows keyed by int and filled through CTextParseMng.Read_Int_OnlyKey_Table; GetData
 * returns null for a missing key.
 */
using System.Collections.Generic;
using UnityEngine;

public class DTextDataTable
{
	Dictionary<int, DTextData> m_dicTable = new Dictionary<int, DTextData>();

	// 기본 생성자 - 초기화가 함수 밖에서 일어남
	public DTextDataTable()
	{
	}

	public void LoadData(CTextParseMng pMng, string strFilePathName)
	{
		pMng.Read_Int_OnlyKey_Table(strFilePathName, m_dicTable);
	}
	public DTextData GetData(int Key)
	{
		if (!m_dicTable.ContainsKey(Key))
		{
			return null;
		}

		return m_dicTable[Key];
	}

	public Dictionary<int, DTextData> GetDictionaryAllData()
	{
		return m_dicTable;
	}
}
