using System.Collections.Generic;
using UnityEngine;

public class DConsumeItemTable
{
	Dictionary<int, DConsumeItem> m_dicTable = new Dictionary<int, DConsumeItem>();

	// Default constructor - the rows are loaded later by LoadData
	public DConsumeItemTable()
	{
	}

	public void LoadData(CTextParseMng pMng, string strFilePathName)
	{
		pMng.Read_Int_OnlyKey_Table(strFilePathName, m_dicTable);
	}
	/// <summary>
	/// Returns the table's own dictionary, not a copy; edits by callers persist.
	/// </summary>
	public Dictionary<int, DConsumeItem> GetDictionaryAllData()
	{
		return m_dicTable;
	}
}
