/*
 * Keeps image rows by int code, filled through CTextParseMng by LoadData, and looks single codes
 * up by GetData.
 */
using System.Collections.Generic;
using UnityEngine;

public class DImageTable
{
	Dictionary<int, DImage> m_dicTable = new Dictionary<int, DImage>();

	// Default constructor - the rows are loaded later by LoadData
	public DImageTable()
	{
	}

	public void LoadData(CTextParseMng pMng, string strFilePathName)
	{
		pMng.Read_Int_OnlyKey_Table(strFilePathName, m_dicTable);
	}
	public DImage GetData(int Key)
	{
		// An unknown code returns null instead of throwing, so callers must check the result.
		if (!m_dicTable.ContainsKey(Key))
		{
			return null;
		}

		return m_dicTable[Key];
	}
}
