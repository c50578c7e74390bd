using System.Collections.Generic;
using UnityEngine;

public class DMapTable
{
	Dictionary<int, DMap> m_dicTable = new Dictionary<int, DMap>();

	// Default constructor - the rows are loaded later by LoadData
	public DMapTable()
	{
	}

	public void LoadData(CTextParseMng pMng, string strFilePathName)
	{
		pMng.Read_Int_OnlyKey_Table(strFilePathName, m_dicTable);
	}
	/// <summary>
	/// An unknown map code yields null rather than throwing, so callers must check.
	/// </summary>
	public DMap GetData(int Key)
	{
		if (!m_dicTable.ContainsKey(Key))
		{
			return null;
		}

		return m_dicTable[Key];
	}
}
