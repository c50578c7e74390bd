/*
 * Holds a list of tutorial group rows for each int key, filled by
 * CTextParseMng.Read_Int_OverlapKey_ListTable; each lookup returns null when the key is absent.
 */
using System.Collections.Generic;
using UnityEngine;

public class DTutorialGroupDataTable
{
	Dictionary<int, List<DTutorialGroupData>> m_dicTable = new Dictionary<int, List<DTutorialGroupData>>();

	// 기본 생성자 - 초기화가 함수 밖에서 일어남
	public DTutorialGroupDataTable()
	{
	}

	public void LoadData(CTextParseMng pMng, string strFilePathName)
	{
		pMng.Read_Int_OverlapKey_ListTable(strFilePathName, m_dicTable);
	}

	public List<DTutorialGroupData> GetListData(int Key)
	{
		if (!m_dicTable.ContainsKey(Key))
			return null;

		return m_dicTable[Key];
	}

	public DTutorialGroupData GetData(int Key, int SubKey)
	{
		if (!m_dicTable.ContainsKey(Key))
			return null;

		// The scan goes in list order and returns the first row whose GeneralTypeCode equals
		// SubKey, or null if none matches.
		foreach (DTutorialGroupData aData in m_dicTable[Key])
			if (aData.GeneralTypeCode == SubKey)
				return aData;

		return null;
	}

	public DTutorialGroupData GetRandomData(int Key)
	{
		if (!m_dicTable.ContainsKey(Key))
			return null;

		int Count = m_dicTable[Key].Count;
		// The int overload of Random.Range excludes its upper bound, so Count 3 yields index 0, 1
		// or 2.
		int randomValue = UnityEngine.Random.Range(0, Count);

		return m_dicTable[Key][randomValue];
	}

	public Dictionary<int, List<DTutorialGroupData>> GetDictionaryAllData()
	{
		return m_dicTable;
	}
}
