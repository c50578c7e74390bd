/*
 * Loads a ';'-separated text table from a TextAsset or a disk file and splits it into rows held in
 * m_Key. Each row is then turned into a CParse subclass stored in a caller's dictionary. Every
 * Read_* method calls TextAssetDataLoad, walks m_Key, lets each row parse itself and take its key,
 * then calls DestroyKey, so m_Key is null between reads. The OnlyKey variants overwrite on a
 * duplicate key, while the OverlapKey variants collect duplicates into lists. m_Key is
 * per-instance state, so reads on one instance must not interleave.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CTextParseMng
{
    /// <summary>
    /// eLoacal loads through CResourceManager. Any other value uses Resources.Load.
    /// </summary>
    public enum E_TextParseFolderType
    {
        eResoures,
        eLoacal,
    }

    /// <summary>
    /// Prepended to the file name by every Read_* method.
    /// </summary>
    public string m_strTextDataFolder = "ProjectData\\DataScript\\";
    public E_TextParseFolderType m_eParseFolderType = E_TextParseFolderType.eLoacal;

    /// <summary>
    /// Maps the index of each kept row to its text, with '\r' removed.
    /// </summary>
    private Dictionary<int, string> m_Key;          // 분류

    private int m_ReadIndex;

    /// <summary>
    /// Leaves m_Key null, so GetKey returns null until the next TextAssetDataLoad.
    /// </summary>
    public void DestroyKey()
    {
        m_ReadIndex = 0;

        if( m_Key != null )
        {
            m_Key.Clear();
            m_Key = null;
        }
    }

    public Dictionary<int, string> GetKey()
    {
        return m_Key;
    }

    // Key 중복 불가
    public void Read_Int_OnlyKey_Table<T>(string szFileName, Dictionary<int, T> dicData) where T : CParse, new()
    {
        TextAssetDataLoad(m_strTextDataFolder + szFileName , true , false);

        foreach( string m_Value in m_Key.Values )
        {
            T Data = new T();
            Data.LoadValue(m_Value);
            Data.SetKey(m_Value);

            // Indexer assignment means a duplicate key replaces the earlier row. With two rows
            // keyed 5, the later one stays.
            dicData[Data.GetKeyI()] = Data;
        }

        DestroyKey();
    }

    // Key 중복 가능
    public void Read_Int_OverlapKey_ListTable<T>(string szFileName, Dictionary<int, List<T>> dicData) where T : CParse, new()
    {
        TextAssetDataLoad(m_strTextDataFolder + szFileName, true, false);

        foreach (string m_Value in m_Key.Values)
        {
            T m_Data = new T();
            m_Data.LoadValue(m_Value);
            m_Data.SetKey(m_Value);

            List<T> m_ListData = null;
            // For example, keys 5, 7, 5 in row order give {5: [row0, row2], 7: [row1]}.
            if (!dicData.ContainsKey(m_Data.GetKeyI()))
            {
                m_ListData = new List<T>();
                m_ListData.Add(m_Data);

                dicData.Add(m_Data.GetKeyI(), m_ListData);
            }
            else
            {
                dicData[m_Data.GetKeyI()].Add(m_Data);
            }
        }

        DestroyKey();
    }

    public void Read_Long_OnlyKey_Table<T>(string szFileName, Dictionary<long, T> dicData) where T : CParse, new()
    {
        TextAssetDataLoad(m_strTextDataFolder + szFileName, true, false);

        foreach (string m_Value in m_Key.Values)
        {
            T Data = new T();
            Data.LoadValue(m_Value);
            Data.SetKey(m_Value);

            // The int key from GetKeyI is widened to long for the dictionary.
            dicData[Data.GetKeyI()] = Data;
        }

        DestroyKey();
    }

    public void Read_Long_OverlapKey_ListTable<T>(string szFileName, Dictionary<long, List<T>> dicData) where T : CParse, new()
    {
        TextAssetDataLoad(m_strTextDataFolder + szFileName, true, false);

        foreach (string m_Value in m_Key.Values)
        {
            T m_Data = new T();
            m_Data.LoadValue(m_Value);
            m_Data.SetKey(m_Value);

            List<T> m_ListData = null;
            if (!dicData.ContainsKey(m_Data.GetKeyI()))
            {
                m_ListData = new List<T>();
                m_ListData.Add(m_Data);

                dicData.Add(m_Data.GetKeyI(), m_ListData);
            }
            else
            {
                dicData[(long)m_Data.GetKeyI()].Add(m_Data);
            }
        }

        DestroyKey();
    }

    public void Read_String_OnlyKey_Table<T>(string szFileName, Dictionary<string, T> dicData) where T : CParse, new()
    {
        TextAssetDataLoad(m_strTextDataFolder + szFileName, true, false);

        foreach( string m_Value in m_Key.Values )
        {
            T Data = new T();
            Data.LoadValue(m_Value);
            Data.SetKey(m_Value);

            // The key string is used as is, with no numeric parse.
            dicData[Data.GetKeyS()] = Data;
        }

        DestroyKey();
    }

    public void Read_String_OverlapKey_ListTable<T>(string szFileName, Dictionary<string, List<T>> dicData) where T : CParse, new()
    {
        TextAssetDataLoad(m_strTextDataFolder + szFileName, true, false);

        foreach (string m_Value in m_Key.Values)
        {
            T m_Data = new T();
            m_Data.LoadValue(m_Value);
            m_Data.SetKey(m_Value);

            List<T> m_ListData = null;
            if (!dicData.ContainsKey(m_Data.GetKeyS()))
            {
                m_ListData = new List<T>();
                m_ListData.Add(m_Data);

                dicData.Add(m_Data.GetKeyS(), m_ListData);
            }
            else
            {
                dicData[m_Data.GetKeyS()].Add(m_Data);
            }
        }

        DestroyKey();
    }

    /// <summary>
    /// Returns false with an empty string when the asset is not found; otherwise it returns the
    /// asset's full text.
    /// </summary>
    bool GetTextAssetString(string strTextData, out string strResultLoad)
    {
        bool bResult = true;
        TextAsset temptext = null;

        strResultLoad = string.Empty;

        if (m_eParseFolderType == E_TextParseFolderType.eLoacal)
        {
            temptext = (TextAsset)CResourceManager.Get.GetResData(strTextData, eResFileType.Text);
        }
        else
        {
            temptext = (TextAsset)Resources.Load(strTextData, typeof(TextAsset));
        }

        if (temptext == null)
        {
            Debug.LogError("Error : 1.strTextData = null " + strTextData);
            return false;
        }

        strResultLoad = temptext.text;
        temptext = null;

        return bResult;
    }

    /// <summary>
    /// Tries the path as given first, which resolves against the working directory, and then under
    /// Application.dataPath. On failure the out value holds the second path, for the error log.
    /// </summary>
    bool IsExistsFile(string strTextData,  out string strPathResult)
    {
        string strFilePath = strTextData;

        if (System.IO.File.Exists(strFilePath))
        {
            strPathResult = strFilePath;
            return true;
        }

        strFilePath = Application.dataPath + System.IO.Path.DirectorySeparatorChar+ strTextData;

        if (System.IO.File.Exists(strFilePath))
        {
            strPathResult = strFilePath;
            return true;
        }

        strPathResult = strFilePath;
        return false;
    }

    /// <summary>
    /// Returns an empty string when no file is found. An existing empty file also gives an empty
    /// string, and callers treat both cases as a failed load.
    /// </summary>
    string GetFileLoadString(string strTextData)
    {
        string strResultLoad = string.Empty;

        string strFilePath;

        if (IsExistsFile(strTextData, out strFilePath) == true)
        {
            var file = new System.IO.StreamReader(strFilePath);

            strResultLoad = file.ReadToEnd();

            file.Close();
        }
        else
        {
            Debug.LogError("파일을 찾을수 없다 strPathResult = " + strFilePath);
        }

        return strResultLoad;
    }

    /// <summary>
    /// bResourceFolder matters only when bSaveFileLoad is true. When both are true, a Windows
    /// player reads a .txt file from disk while other platforms read a TextAsset. When
    /// bSaveFileLoad is true and bResourceFolder is false, the method always reads from disk.
    /// </summary>
    public void TextAssetDataLoad(string strTextData, bool bResourceFolder = true, bool bSaveFileLoad = false)
    {
        // Clearing first means a failed load leaves an empty m_Key rather than the previous table.
        DestroyKey();
        m_Key = new Dictionary<int, string>();

        TextAsset temptext = null;

        string strResultLoad = string.Empty;

        if (!bSaveFileLoad)
        {
            if (!GetTextAssetString(strTextData, out strResultLoad))
                return;

            if (m_eParseFolderType == E_TextParseFolderType.eLoacal)
            {
                temptext = (TextAsset)CResourceManager.Get.GetResData(strTextData, eResFileType.Text);
            }
            else
            {
                temptext = (TextAsset)Resources.Load(strTextData, typeof(TextAsset));
            }

            if (temptext == null)
            {
                Debug.LogError("Error : 1.strTextData = null " + strTextData);
                return;
            }

            strResultLoad = temptext.text;
            temptext = null;
        }
        else
        {
            if (bResourceFolder)
            {
                // ".txt" is appended when the name has none: "Item" becomes "Item.txt", and
                // "Item.txt" is unchanged. Any ".txt" anywhere in the name counts as present.
                if (Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    //파일명 뒤에 .txt가 없으면 붙여준다.
                    string strTrimText = strTextData.Replace(".txt", string.Empty);
                    if (strTextData.Length == strTrimText.Length)
                    {
                        strTextData = strTextData + ".txt";
                    }
                    strResultLoad = GetFileLoadString(strTextData);

                    Debug.LogError("strResultLoad = " + strResultLoad);

                    if (strResultLoad == string.Empty)
                        return;
                }
                else
                {
                    if (!GetTextAssetString(strTextData, out strResultLoad))
                        return;
                }
            }
            else
            {
                strResultLoad = GetFileLoadString(strTextData);

                Debug.LogError("strResultLoad = " + strResultLoad);

                if (strResultLoad == string.Empty)
                    return;
            }
        }

        // 줄 단위로 구분자를 통해 분리한다.
        string[] Line = strResultLoad.Split(new char[] { '\n' });

        // 라인이 하나도 없다는것은 테이블에 아무 정보도 없다는 이야기
        if( Line.Length < 1 )
        {
            Debug.LogError("읽어들인 데이터 라인이 1보다 작습니다");
            return;
        }

        // Gives the header field count. For example, "ID;Name;Count\r" gives 3, because the
        // trailing '\r' stays inside the last field and does not change the count.
        string[] ItemIDDataField = Line[0].Split(new char[] { ';', '\n' });

        if( ItemIDDataField.Length < 1 )
        {
            Debug.LogError("읽어들인 정보의 길이가 1보다 작다 : ItemIDDataField = " + ItemIDDataField);
            return;
        }

        int LoadIndex = 0;
        for( int LineIndex = 0; LineIndex < Line.Length; LineIndex++ )
        {
            string[] ReadValue = Line[LineIndex].Split(new char[] { ';' });

            string LoadData = string.Empty;

            bool bOk = false;

            if( !bSaveFileLoad )
            {
                // With a 3-field header, "5;Sword" has 2 fields and is dropped. A trailing empty
                // line has 1 field and is dropped unless the header also has only 1.
                if( ItemIDDataField.Length == ReadValue.Length )
                    bOk = true;
            }
            else
            {
                // Save-file mode keeps every line, empty ones included.
                bOk = true;
            }

            if ( bOk )
            {
                for( int DataIndex = 0; DataIndex < ReadValue.Length; DataIndex++ )
                {
                    // Rejoins the fields with ';' and strips '\r' from each, so "5;Sword;3\r" is
                    // stored as "5;Sword;3".
                    LoadData += ReadValue[DataIndex].Replace("\r", string.Empty);

                    if( DataIndex + 1 < ReadValue.Length )
                        LoadData += ";";
                    else
                    {
                        // LoadIndex counts only kept rows, so the keys run 0 to n-1 with no gaps
                        // even when lines are dropped.
                        m_Key[LoadIndex++] = LoadData;
                    }
                }
            }
        }
    }
}
