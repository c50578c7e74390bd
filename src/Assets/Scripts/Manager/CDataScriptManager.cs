/*
 * Loads the game's converted data tables and serves localized text from them. Initialize takes the
 * text parser from a CTextParseEntity on the same GameObject, creates one empty instance of each
 * table, then fills each from its named sheet through that parser, so the tables are usable only
 * after Initialize has run. GetText and GetTextRangeList read the text table, and GetText picks
 * the string column by the language set on CProjectManager. On application quit every table and
 * the parser reference are set back to null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Data 스크립트(엑셀 원본 파일의 컨버팅 파일) 불러오기 관련 관리 매니저
/// </summary>
public class CDataScriptManager : MonoBehaviour
{
    /// <summary> Data Table Exel 파일 로드 매니저 </summary>
    CTextParseMng       m_pLoader   = null;

    [HideInInspector]
    public DTextDataTable           TextDataTable;

    [HideInInspector]
    public DUITable                 UITable;

    [HideInInspector]
    public DImageTable              ImageTable;

    [HideInInspector]
    public DItemTable               ItemTable;            

    [HideInInspector]
    public DSoundClipTable          SoundClipTable;      

    [HideInInspector]
    public DMapTable   MapTable;

    [HideInInspector]
    public DRandomRewardTable       RandomRewardTable;

    [HideInInspector]
    public DAdsCountRewardTable     AdsCountRewardTable;

    [HideInInspector]
    public DTutorialManagerDataTable     TutorialManagerDataTable;

    [HideInInspector]
    public DTutorialGroupDataTable     TutorialGroupDataTable;

    [HideInInspector]
    public DConsumeItemTable     ConsumeItemTable;

    public static class ObjectName
    {
        public const string Owner   = "DataScriptManager";
    }

    //---------------------------------------------------------------------------------------------------
    /// <summary> 게임 데이터 스크립트 매니저 최초 접근 포인터 </summary>
    //---------------------------------------------------------------------------------------------------
    public static CDataScriptManager Get { get { return CProjectManager.Get.DataScriptManager; } }

    /// <summary>
    /// Returns the parser taken in Initialize; it is null before that, after Clear, or when the
    /// entity component was missing.
    /// </summary>
    public CTextParseMng   TextParseMng { get { return m_pLoader; } }

    private void OnApplicationQuit()
    {
        // After this, access through Get finds only null tables.
        Clear();
    }

    //---------------------------------------------------------------------------------------------------
    /// <summary> 데이터 초기화 </summary>
    //---------------------------------------------------------------------------------------------------
    void Clear()
    {
        m_pLoader   = null;

        TextDataTable = null;
        UITable = null;
        ImageTable = null;
        ItemTable = null;
        SoundClipTable = null;
        MapTable = null;
        RandomRewardTable = null;
        AdsCountRewardTable = null;
        TutorialManagerDataTable = null;
        TutorialGroupDataTable = null;
        ConsumeItemTable = null;
    }


    void Start()
    {

    }

    //---------------------------------------------------------------------------------------------------
    /// <summary> 사용 객체 최초 초기화 </summary>
    //---------------------------------------------------------------------------------------------------
    public void Initialize()
    {
        Debug.Log("CDataScriptManager::Initialize()");
        CTextParseEntity textParseEntity   = this.gameObject.GetComponent<CTextParseEntity>();
        // Without the component the method returns before creating any table, so every table field
        // stays null, and lookups such as GetText then throw on a null table.
        if( textParseEntity == null )
        {
            Debug.LogError("CDataScriptManager::Initialize()::m_pLoader == null");
            return;
        }
            
        m_pLoader   = textParseEntity.TextParseMng;


        // Tables must exist before LoadDataScript calls LoadData on each; calling InitializeTable
        // again replaces them with new empty instances.
        InitializeTable();

        LoadDataScript();
    }

    public void InitializeTable()
    {
        TextDataTable = new DTextDataTable();
        UITable = new DUITable();
        ImageTable = new DImageTable();
        ItemTable = new DItemTable();
        SoundClipTable = new DSoundClipTable();
        MapTable = new DMapTable();
        RandomRewardTable = new DRandomRewardTable();
        AdsCountRewardTable = new DAdsCountRewardTable();
        TutorialManagerDataTable = new DTutorialManagerDataTable();
        TutorialGroupDataTable = new DTutorialGroupDataTable();
        ConsumeItemTable = new DConsumeItemTable();
    }

    void LoadDataScript()
    {
        // Text 데이터 불러오기
        TextDataTable.LoadData(m_pLoader, "TextPopup");
        // TextDesc, TextCommon and TextTutorial, like TextPopup, go into the one TextDataTable
        // instance that GetText and GetTextRangeList query.
        TextDataTable.LoadData(m_pLoader, "TextDesc");
        TextDataTable.LoadData(m_pLoader, "TextCommon");
        TextDataTable.LoadData(m_pLoader, "TextTutorial");
        // Each remaining table reads the sheet whose name is passed here, so renaming a sheet
        // needs the matching string changed.
        UITable.LoadData(m_pLoader, "UI");
        ImageTable.LoadData(m_pLoader, "Image");
        ItemTable.LoadData(m_pLoader, "Item");
        SoundClipTable.LoadData(m_pLoader, "SoundClip");
        MapTable.LoadData(m_pLoader, "Map");
        RandomRewardTable.LoadData(m_pLoader, "RandomReward");
        AdsCountRewardTable.LoadData(m_pLoader, "AdsCountReward");
        TutorialManagerDataTable.LoadData(m_pLoader, "TutorialManagerData");
        TutorialGroupDataTable.LoadData(m_pLoader, "TutorialGroupData");
        ConsumeItemTable.LoadData(m_pLoader, "ConsumeItem");
    }

    //---------------------------------------------------------------------------------------------------
    /// <summary> 해당 Text 키의 리소스 텍스트 반환 </summary>
    //---------------------------------------------------------------------------------------------------
    public string GetText(int nTextKey)
    {
        // A key with no entry yields an empty string rather than null.
        DTextData textData = TextDataTable.GetData(nTextKey);
        if (textData == null)
        {
            return string.Empty;
        }

        string strResult = string.Empty;

        // eOther maps to the Chinese column; a language value outside the three cases leaves the
        // result empty.
        switch (CProjectManager.Get.m_eLanguage)
        {
            case E_Language.eKor:
                strResult = textData.TextKorean;
                break;

            case E_Language.eEng:
                strResult = textData.TextEnglish;
                break;

            case E_Language.eOther:
                strResult = textData.TextChinese;
                break;
        }

        return strResult;
    }

    //---------------------------------------------------------------------------------------------------
    /// <summary> 해당 범위 Text 키의 텍스트 데이터 목록 반환 </summary>
    //---------------------------------------------------------------------------------------------------
    public List<DTextData> GetTextRangeList(int nCheckKeyStart, int CheckKeyEnd)
    {
        var table = TextDataTable.GetDictionaryAllData();
        // An empty table returns null, while a non-empty table with no key in range returns an
        // empty list, so callers must handle both.
        if (table.Count == 0) return null;

        // Both bounds are inclusive: start 100 and end 102 pick keys 100, 101 and 102 when
        // present, and a start greater than the end picks none. Results keep the dictionary's
        // enumeration order, which is not sorted by key.
        var data = from item in table.Values
                   where item.TextKey >= nCheckKeyStart && item.TextKey <= CheckKeyEnd
                   select item;
        return data.ToList<DTextData>();
    }




    void Update()
    {

    }
}
