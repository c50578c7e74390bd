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
	public DRandomReward GetData(int Key)
	{
		if (!m_dicTable.ContainsKey(Key))
		{
			return null;
		}

		return m_dicTable[Key];
	}

	public Dictionary<int, DRandomReward> GetDictionaryAllData()
	{
		return m_dicTable;
	}
}
