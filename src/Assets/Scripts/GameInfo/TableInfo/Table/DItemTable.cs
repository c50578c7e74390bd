using System.Collections.Generic;
using UnityEngine;

public class DItemTable
{
	Dictionary<int, DItem> m_dicTable = new Dictionary<int, DItem>();

	// Default constructor - the rows are loaded later by LoadData
	public DItemTable()
	{
	}

	public void LoadData(CTextParseMng pMng, string strFilePathName)
	{
		pMng.Read_Int_OnlyKey_Table(strFilePathName, m_dicTable);
	}
	/// <summary>
	/// The caller receives the table's own dictionary; changes made through it persist.
	/// </summary>
	public Dictionary<int, DItem> GetDictionaryAllData()
	{
		return m_dicTable;
	}
}
