using System.Collections.Generic;
using UnityEngine;

public class DRandomRewardTable
{
	Dictionary<int, DRandomReward> m_dicTable = new Dictionary<int, DRandomReward>();

	// Default constructor - the rows are loaded later by LoadData
	public DRandomRewardTable()
	{
	}

	public void LoadData(CTextParseMng pMng, string strFilePathName)
	{
		pMng.Read_Int_OnlyKey_Table(strFilePathName, m_dicTable);
	}
	/// <summary>
	/// Hands out the stored dictionary itself; modifying it alters the loaded table.
	/// </summary>
	public Dictionary<int, DRandomReward> GetDictionaryAllData()
	{
		return m_dicTable;
	}
}
