/*
 * StartTests checks the lobby after a boot, and StartRuleTests checks the pieces under it one at a
 * time: table readers, the account save, error reports for missing data, the parsers, the
 * sequential loading task runner, the prefs store and the project manager's lookup. Error output
 * is captured by swapping Console.Error for a StringWriter and restoring it in finally, so a
 * failed assertion inside cannot leave output redirected for later tests.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GameAccount.Data;
using UnityEngine;
using Xunit;

// Boot through the logo into the lobby and its stage map, with the account save.
public class StartTests : GameTest
{
    /// <summary>
    /// A first boot must show 500 gold, one lobby slot per stage file, stage 1 open and stage 2
    /// grey, and must write the save file under DataPath.
    /// </summary>
    [Fact]
    public void BootReachesLobbyWithSlotsAndGold()
    {
        BootToLobby();
        CUILobby lobby = UI<CUILobby>("UILobby");
        Assert.NotNull(lobby);
        Assert.True(lobby.Visible);
        Assert.Equal("500 G", Label(lobby.gameObject, "m_labelGold"));
        // Passing true includes inactive slots, so the count matches StageFileCount even for slots
        // not shown.
        CUILobbyStageSlot[] slots = lobby.GetComponentsInChildren<CUILobbyStageSlot>(true);
        Assert.Equal(CMapInfoManager.Get.StageFileCount, slots.Length);
        Assert.Equal("1", Label(slots[0].gameObject, "m_labelStageNumber"));
        // stage 1 open, the next locked (grey number) until stage 1 is cleared
        string shown = Run("show");
        Assert.Contains("m_labelStageNumber: 1\n", shown);
        Assert.Contains("m_labelStageNumber: 2 (grey)", shown);
        Assert.True(File.Exists(Path.Combine(DataPath, "TurtlePuzzleSaveData.dat")));
    }
}

// The rules the start rests on: table rows read by their readers, the account save, missing data reported,
// the parsers, the loading tasks, a class kept in the prefs, the manager found by an object that wakes first.
public class StartRuleTests : GameTest
{
    /// <summary>
    /// Reads one row of each table by key and checks its columns. An empty column comes back as an
    /// empty string, as row 101002's FileName shows.
    /// </summary>
    [Fact]
    public void TableRowsAreParsedIntoTheirColumns()
    {
        BootToLobby();
        CDataScriptManager data = CDataScriptManager.Get;
        Assert.Equal("Stage {0}", data.GetText(2001));
        Assert.Equal("ProjectData/Atlas/GameAtlas", data.ImageTable.GetData(10200101).AtlasName);
        Assert.Equal("quest_score", data.ImageTable.GetData(10200101).FileName);
        Assert.Equal(1, data.MapTable.GetData(201001).BgmIndex);
        Assert.Equal("", data.MapTable.GetData(101002).FileName);
        DSoundClip clip = data.SoundClipTable.GetData("BonusItemCreate");
        Assert.Equal("Effect/", clip.Path);
        Assert.Equal(2, clip.MaxLimitCount);
        // rows sharing a key stay in file order
        var steps = data.TutorialGroupDataTable.GetListData(1);
        Assert.Equal(new[] { E_TutorialType.eImage, E_TutorialType.eMove, E_TutorialType.eButtonClick, E_TutorialType.eComplete }, steps.ConvertAll(s => s.TutorialType).ToArray());
        // MoveIndex 40 belongs to the second step, the eMove one.
        Assert.Equal(40, steps[1].MoveIndex);
    }

    /// <summary>
    /// 500 + 250 = 750 gold and stage 1's clear are saved. A second boot must read both back and
    /// show 750 G.
    /// </summary>
    [Fact]
    public void SaveIsWrittenThenReadBackAtTheNextStart()
    {
        BootToLobby();
        Assert.Equal(500, CGameDataManager.Get.PlayerInfo.Gold);
        // The save holds one stage record per stage file.
        Assert.Equal(CMapInfoManager.Get.StageFileCount, CGameDataManager.Get.PlayerInfo.GameStageInfo.Count);
        CGameDataManager.Get.PlayerInfo.AddGold(250);
        CGameDataManager.Get.PlayerInfo.FindStage(1).CompletionState = true;
        CGameDataManager.Get.SaveAccountData();

        BootToLobby();
        Assert.Equal(750, CGameDataManager.Get.PlayerInfo.Gold);
        Assert.True(CGameDataManager.Get.PlayerInfo.FindStage(1).CompletionState);
        Assert.Equal("750 G", Label(UI<CUILobby>("UILobby").gameObject, "m_labelGold"));
    }

    /// <summary>
    /// A table with no file leaves the dictionary empty and writes its name to the error output.
    /// Quest data for the stage past the last file is null, and the error names that stage index.
    /// </summary>
    [Fact]
    public void MissingTableOrStageIsReported()
    {
        BootToLobby();
        StringWriter log = new StringWriter();
        TextWriter stderr = System.Console.Error;
        System.Console.SetError(log);
        try
        {
            var rows = new System.Collections.Generic.Dictionary<int, DItem>();
            new CTextParseMng().Read_Int_OnlyKey_Table("NoSuchTable", rows);
            Assert.Empty(rows);
            Assert.Null(CMapInfoManager.Get.GetQuestData(CMapInfoManager.Get.StageFileCount + 1));
        }
        finally { System.Console.SetError(stderr); }
        Assert.Contains("NoSuchTable", log.ToString());
        Assert.Contains("nStageIndex = " + (CMapInfoManager.Get.StageFileCount + 1), log.ToString());
    }

    /// <summary>
    /// 3000000000 is above int range, so it must survive as a long. Spaces after the commas must
    /// not break the Vector3 reader.
    /// </summary>
    [Fact]
    public void ParserReadsLongListsAndVectorsWithSpaces()
    {
        CParse parse = new CParse();
        Assert.Equal(new List<long> { 1, 3000000000 }, parse.GetList_Int64("1,3000000000"));
        Assert.Equal(new Vector3(1f, 2f, 3f), parse.GetVector3("1, 2, 3"));
    }

    // a loading task as a scene builds it, with a nested coroutine that waits, then a plain value
    static IEnumerator LoadingTask(List<string> steps)
    {
        // The nested IEnumerator itself is yielded, not a started coroutine, so the task runner
        // must step into it and honour its wait.
        yield return NestedStep(steps);
        yield return true;
        steps.Add("end");
    }

    static IEnumerator NestedStep(List<string> steps)
    {
        steps.Add("nested");
        yield return new WaitForSeconds(1f);
        steps.Add("waited");
    }

    /// <summary>
    /// At 0.5 seconds only nested is recorded while the one-second wait still runs. By 1.5 seconds
    /// the wait is over, the plain true has not held the task back, end is recorded and IsDone is
    /// true.
    /// </summary>
    [Fact]
    public void LoadingTasksRunNestedCoroutinesAndTheirWaits()
    {
        BootToLobby();
        List<string> steps = new List<string>();
        CSequencialTaskManager tasks = new CSequencialTaskManager();
        tasks.Add(LoadingTask(steps));
        // The runner is started as a coroutine on CUIManager's object, which steps it with the
        // engine's frames.
        CUIManager.Get.StartCoroutine(tasks.Run());
        Run("wait 0.5");
        Assert.Equal(new[] { "nested" }, steps);
        Run("wait 1");
        Assert.Equal(new[] { "nested", "waited", "end" }, steps);
        Assert.True(tasks.IsDone);
    }

    /// <summary>
    /// The 0 between nonzero values checks that zero elements are saved and loaded like any other.
    /// </summary>
    class CSavedSlots { public int[] m_nSlots = { 3, 0, 5 }; }

    [Fact]
    public void ClassSavedInPrefsKeepsTheZerosOfItsArray()
    {
        BootToLobby();
        CRegistManager.Get.SaveReg_Class(CRegistManager.E_RegID.eNone, new CSavedSlots());
        // m_nSlots is nulled first so that 3, 0, 5 can only come from the loaded prefs.
        CSavedSlots loaded = new CSavedSlots { m_nSlots = null };
        Assert.True(CRegistManager.Get.LoadReg_Class(CRegistManager.E_RegID.eNone, loaded));
        Assert.Equal(new[] { 3, 0, 5 }, loaded.m_nSlots);
    }

    // a scene object whose Awake comes before the manager's
    class CEarlyCaller : MonoBehaviour
    {
        internal CProjectManager m_pFound;
        void Awake() { m_pFound = CProjectManager.Get; }
    }

    /// <summary>
    /// Both templates are set inactive so their copies start inactive. The manager copy is parented
    /// under the slot copy and activated, but Awake runs only once the parent goes active, so the
    /// caller's Get runs at that point and must return the copy's component.
    /// </summary>
    [Fact]
    public void ManagerIsFoundByAnObjectThatWakesBeforeIt()
    {
        GameObject template = Resources.Load("ProjcetManager") as GameObject;
        GameObject slot = Resources.Load("ProjectData/UI/Sub/UITilelEntitySlot") as GameObject;
        template.SetActive(false);   // copies that wake only when their scene comes up
        slot.SetActive(false);
        GameObject scene = Object.Instantiate(slot);
        GameObject manager = Object.Instantiate(template);
        // Instantiate adds a (Clone) suffix, so the copy is given back the template's name.
        manager.name = "ProjcetManager";
        manager.transform.parent = scene.transform;
        manager.SetActive(true);
        CEarlyCaller caller = scene.AddComponent<CEarlyCaller>();
        scene.SetActive(true);
        Assert.True(caller.m_pFound == manager.GetComponent<CProjectManager>());
    }
}
