/*
 * Holds tutorial text rows keyed by int and filled by CTextParseMng; GetData returns null when the
 * key is absent.
 */
using System.Collections.Generic;
using UnityEngine;

public class DTextTutorialTable
{
	Dictionary<int, DTextTutorial> m_dicTable = new Dictionary<int, DTextTutorial>();

	public DTextTutorialTable()
	{
	}

	public void LoadData(CTextParseMng pMng, string strFilePathName)
	{
		pMng.Read_Int_OnlyKey_Table(strFilePathName, m_dicTable);
	}
	public DTextTutorial GetData(int Key)
	{
		if (!m_dicTable.ContainsKey(Key))
		{
			return null;
		}

		return m_dicTable[Key];
	}

	public Dictionary<int, DTextTutorial> GetDictionaryAllData()
	{
		return m_dicTable;
	}
}
