/*
 * Keeps the ad count reward rows in a dictionary keyed by int. CTextParseMng fills it through
 * LoadData, which must be called first.
 */
using System.Collections.Generic;
using UnityEngine;

public class DAdsCountRewardTable
{
	Dictionary<int, DAdsCountReward> m_dicTable = new Dictionary<int, DAdsCountReward>();

	// Default constructor - the rows are loaded later by LoadData
	public DAdsCountRewardTable()
	{
	}

	public void LoadData(CTextParseMng pMng, string strFilePathName)
	{
		pMng.Read_Int_OnlyKey_Table(strFilePathName, m_dicTable);
	}
	public Dictionary<int, DAdsCountReward> GetDictionaryAllData()
	{
		// Returns the table's own dictionary, so any change by a caller alters the table itself.
		return m_dicTable;
	}
}
