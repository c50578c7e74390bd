/*
 * Two xUnit test classes drive the running game through command strings passed to Run, such as a
 * click naming a UI object and its handler, or a wait in seconds. They then read the state
 * manager, the sound manager's audio sources and the player data to check the outcome. OptionTests
 * follows the pause menu and option screen as a player uses them. SoundRuleTests calls PlaySound
 * and PlayBGM directly and counts playing sources. Several tests call BootToLobby a second time to
 * show that a value set earlier was saved and read back, and SoundRuleTests reuses the Now and Bgm
 * helpers of OptionTests.
 */
using UnityEngine;
using Xunit;

// The pause menu, the option screen's sound switches, the customer-centre popup and the option test buttons.
public class OptionTests : GameTest
{
    /// <summary>
    /// The position state the state manager holds as current, read fresh on each use so it reflects
    /// the last command run.
    /// </summary>
    internal static E_PositionState Now { get { return CStateManager.Get.m_pPositionState.m_eNowState; } }
    /// <summary>
    /// The AudioSource on the sound manager's own object, used as the music channel: its clip name
    /// and volume show what music plays and whether the switch silenced it.
    /// </summary>
    internal static AudioSource Bgm { get { return CSoundManager.Get.GetComponent<AudioSource>(); } }

    /// <summary>
    /// Enters stage 1 and turns music off from the pause menu; the saved flag, the source's volume
    /// and the button sprite must change together. Resuming must keep the volume at 0, and quitting
    /// must return to the lobby scene and state.
    /// </summary>
    [Fact]
    public void PauseMenuSilencesMusicResumesAndQuitsToLobby()
    {
        BootToLobby();
        PlayFromLobby(1);
        Assert.Equal(E_PositionState.eInGame, Now);

        Run("click UIInGameManager OnClickInGameOption");
        Assert.Equal(E_PositionState.ePause, Now);
        Assert.True(UI<CUIPauseManager>("UIPauseManager").Visible);
        Run("click UIPauseManager OnClickBGMSound");
        Assert.False(CGameDataManager.Get.BGMSoundState);
        Assert.Equal(0f, Bgm.volume);
        Assert.Equal("option_bgm_off", GameObject.Find("m_btnBGMSound").GetComponent<UISprite>().spriteName);

        Run("click UIPauseManager OnClickSuccession");
        Assert.False(UI<CUIPauseManager>("UIPauseManager").Visible);
        Assert.Equal(E_PositionState.eInGame, Now);
        Assert.True(UI<CUIInGameManager>("UIInGameManager").Visible);
        // Resuming must not bring the music back: the switch, not the pause, decides the volume.
        Assert.Equal(0f, Bgm.volume);

        Run("click UIInGameManager OnClickInGameOption");
        Run("click UIPauseManager OnClickGameQuit");
        // Six seconds gives the scene change to the lobby time to finish before the scene type is
        // read.
        Run("wait 6");
        Assert.Equal(E_SceneType.eLobby, CSceneManager.Get.CurrentScene.SceneType);
        Assert.Equal(E_PositionState.eLobby, Now);
        Assert.True(UI<CUILobby>("UILobby").Visible);
    }

    /// <summary>
    /// Switches music off in the option screen, then boots again. The second boot must read
    /// BGMSoundState as false from the save and apply it to the source and to the option sprites,
    /// while the untouched effect switch stays on.
    /// </summary>
    [Fact]
    public void MusicSwitchedOffInOptionsStaysOffAfterRestart()
    {
        BootToLobby();
        // A fresh boot starts at full volume, so the later 0 can only come from the switch.
        Assert.Equal(1f, Bgm.volume);
        Run("click UILobby/m_btnOption OnClick");
        Assert.Equal(E_PositionState.eOption, Now);
        Run("click UIOptionManager OnClickBtnBackgroundSound");
        Assert.Equal(0f, Bgm.volume);
        Run("click UIOptionManager OnClickBtnBack");
        Assert.False(UI<CUIOptionManager>("UIOptionManager").Visible);
        Assert.Equal(E_PositionState.eLobby, Now);

        // The second boot shows that the switch was written to the save during the first run.
        BootToLobby();
        Assert.False(CGameDataManager.Get.BGMSoundState);
        Assert.True(CGameDataManager.Get.EffectSoundState);
        Assert.Equal(0f, Bgm.volume);
        Run("click UILobby/m_btnOption OnClick");
        Assert.Equal("option_bgm_off", GameObject.Find("m_btnBackgroundSound").GetComponent<UISprite>().spriteName);
        Assert.Equal("option_effect_on", GameObject.Find("m_btnEffectSound").GetComponent<UISprite>().spriteName);
    }

    /// <summary>
    /// The customer-centre button moves the state to eEmailPopup; OK must remove the popup from the
    /// shown UI and return to eOption with the option screen still visible.
    /// </summary>
    [Fact]
    public void CustomerCentrePopupOpensAndCloses()
    {
        BootToLobby();
        Run("click UILobby/m_btnOption OnClick");
        Run("click UIOptionManager OnClickBtnCustomerCenter");
        Assert.Equal(E_PositionState.eEmailPopup, Now);
        // Run("show") returns a text dump of the screen, so the popup's presence and absence are
        // checked by its bracketed name.
        Assert.Contains("[UIEmailPopup]", Run("show"));
        Run("click UIEmailPopup OnClickBtnOK");
        Assert.DoesNotContain("[UIEmailPopup]", Run("show"));
        Assert.Equal(E_PositionState.eOption, Now);
        Assert.True(UI<CUIOptionManager>("UIOptionManager").Visible);
    }

    /// <summary>
    /// The test buttons set every consumable item to 100 and add 10000 gold to the starting 500,
    /// giving 10500. Later boots check that these values were saved, then set the items to 0 and
    /// clear stages 1 to 10.
    /// </summary>
    [Fact]
    public void OptionTestButtonsChangeAndSaveThePlayerData()
    {
        BootToLobby();
        Run("click UILobby/m_btnOption OnClick");
        Run("click UIOptionManager OnClickTestConsumeItem100");
        Run("click UIOptionManager OnClickTestConsumeGold10000");
        Assert.Equal("10500 G", Label(UI<CUILobby>("UILobby").gameObject, "m_labelGold"));

        BootToLobby();
        Assert.Equal(10500, CGameDataManager.Get.PlayerInfo.Gold);
        // Assert.All also passes on an empty list, so this checks each listed item, not how many
        // there are.
        Assert.All(CGameDataManager.Get.PlayerInfo.ConsumeItemInfo, item => Assert.Equal(100, item.ItemCount));
        Run("click UILobby/m_btnOption OnClick");
        Run("click UIOptionManager OnClickTestConsumeItem0");
        Run("click UIOptionManager OnClickBtnBack");
        // the lobby's test button: stages 1 to 10 cleared
        Run("click UILobby OnClickBtnTest");
        // The trailing newline keeps the match off a line such as "10 (grey)", so stage 10 must
        // show as open.
        Assert.Contains("m_labelStageNumber: 10\n", Run("show"));

        BootToLobby();
        Assert.All(CGameDataManager.Get.PlayerInfo.ConsumeItemInfo, item => Assert.Equal(0, item.ItemCount));
        // FindStage takes stage numbers counted from 1.
        for (int n = 1; n <= 10; n++) Assert.True(CGameDataManager.Get.PlayerInfo.FindStage(n).CompletionState);
    }
}

// The rules under the jobs: the music of each scene and the music asked for, unused clips released, a switched-off channel, the effect limit, the pause menu's replay and click sound.
public class SoundRuleTests : GameTest
{
    /// <summary>
    /// Every AudioSource under the sound manager's child named Effect, the pool the effect tests
    /// count.
    /// </summary>
    static AudioSource[] Effects { get { return CSoundManager.Get.transform.Find("Effect").GetComponentsInChildren<AudioSource>(); } }

    /// <summary>
    /// Counts effect sources now playing the named clip; a source with no clip is skipped before
    /// its name is read.
    /// </summary>
    static int Playing(string clip)
    {
        int n = 0;
        foreach (AudioSource s in Effects) if (s.isPlaying && s.clip != null && s.clip.name == clip) n++;
        return n;
    }

    /// <summary>
    /// The lobby must play its Lobby clip. Loading stage 1 must switch the music to InGame at full
    /// volume and stop the GetStar effect started in the lobby.
    /// </summary>
    [Fact]
    public void EachSceneGetsTheClipOfItsMapRowAndEffectsStopOnStageLoad()
    {
        BootToLobby();
        Assert.Equal("Lobby", OptionTests.Bgm.clip.name);
        Assert.True(OptionTests.Bgm.isPlaying);
        CSoundManager.Get.PlaySound(Vector3.zero, "GetStar");
        Assert.Equal(1, Playing("GetStar"));

        PlayFromLobby(1);
        Assert.Equal("InGame", OptionTests.Bgm.clip.name);
        Assert.Equal(1f, OptionTests.Bgm.volume);
        Assert.Equal(0, Playing("GetStar"));
    }

    /// <summary>
    /// With both switches off before the stage, the music stays at volume 0 and any effect that
    /// starts plays at 0. Turning music on from the pause menu must bring back the InGame clip at
    /// volume 1, playing.
    /// </summary>
    [Fact]
    public void SwitchedOffChannelsStaySilentUntilSwitchedOn()
    {
        BootToLobby();
        Run("click UILobby/m_btnOption OnClick");
        Run("click UIOptionManager OnClickBtnBackgroundSound");
        Run("wait 0.3");
        Run("click UIOptionManager OnClickBtnEffectSound");
        Run("click UIOptionManager OnClickBtnBack");

        PlayFromLobby(1);
        Assert.Equal(0f, OptionTests.Bgm.volume);
        CSoundManager.Get.PlaySound(Vector3.zero, "Changing");
        // The loop also passes when nothing plays, so it only proves that no playing effect has a
        // volume above 0.
        foreach (AudioSource s in Effects) if (s.isPlaying) Assert.Equal(0f, s.volume);

        Run("click UIInGameManager OnClickInGameOption");
        Run("click UIPauseManager OnClickBGMSound");
        Assert.Equal("InGame", OptionTests.Bgm.clip.name);
        Assert.Equal(1f, OptionTests.Bgm.volume);
        Assert.True(OptionTests.Bgm.isPlaying);
    }

    /// <summary>
    /// Music index 1 asked for from the lobby must, within 3 seconds, be the InGame clip, playing.
    /// </summary>
    [Fact]
    public void MusicAskedForIsTheMusicPlayed()
    {
        BootToLobby();
        CSoundManager.Get.PlayBGM(1);
        Run("wait 3");
        Assert.Equal("InGame", OptionTests.Bgm.clip.name);
        Assert.True(OptionTests.Bgm.isPlaying);
    }

    /// <summary>
    /// PlaySound puts the effect's clip in the manager's private clip table. After 45 seconds
    /// without another play, it must be gone from that table.
    /// </summary>
    [Fact]
    public void UnusedEffectClipsAreReleasedAfterTheMusicChanged()
    {
        BootToLobby();
        CSoundManager.Get.PlaySound(Vector3.zero, "GetStar");
        Assert.True(Clips.Contains("GetStar"));
        Run("wait 45");
        Assert.False(Clips.Contains("GetStar"));
    }

    /// <summary>
    /// Reads the private instance field m_DicClipTable by reflection, so renaming it or changing it
    /// away from an IDictionary breaks this property at run time, not at compile time.
    /// </summary>
    static System.Collections.IDictionary Clips
    {
        get { return (System.Collections.IDictionary)typeof(CSoundManager).GetField("m_DicClipTable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(CSoundManager.Get); }
    }

    [Fact]
    public void AnEffectPlaysAtMostItsRowLimitAtOnce()
    {
        BootToLobby();
        // Five requests for a clip with a limit of 3 must leave exactly 3 playing at once.
        for (int i = 0; i < 5; i++) CSoundManager.Get.PlaySound(Vector3.zero, "CoinIncrease");    // limit 3
        CSoundManager.Get.PlaySound(Vector3.zero, "Changing");                                   // limit 1
        CSoundManager.Get.PlaySound(Vector3.zero, "Changing");
        Assert.Equal(3, Playing("CoinIncrease"));
        Assert.Equal(1, Playing("Changing"));

        // After 1.1 seconds both clips have ended, so the single Changing counted next is the new
        // play, and no CoinIncrease remains.
        Run("wait 1.1");
        CSoundManager.Get.PlaySound(Vector3.zero, "Changing");
        Assert.Equal(1, Playing("Changing"));
        Assert.Equal(0, Playing("CoinIncrease"));
    }

    /// <summary>
    /// From the pause menu, music and then effects are switched off. Replay must then reload stage
    /// 1 as a new scene object, while the position history keeps only one entry per state reached.
    /// </summary>
    [Fact]
    public void PauseReplayReloadsTheStageAndItsClickSoundFollowsItsOwnSwitch()
    {
        BootToLobby();
        PlayFromLobby(1);
        CSceneBase first = CSceneManager.Get.CurrentScene;
        Run("click UIInGameManager OnClickInGameOption");
        Run("click UIPauseManager OnClickBGMSound");
        Run("wait 0.3");
        // the effect switch is on: its click is heard although the music is off
        Run("click UIPauseManager OnClickEffectSound");
        Assert.Equal(1f, CSoundManager.Get.transform.Find("UiButton").GetComponent<AudioSource>().volume);
        Assert.False(CGameDataManager.Get.EffectSoundState);

        Run("click UIPauseManager OnClickRePlay");
        Run("wait 6");
        // The reloaded stage opens a tutorial popup, which is skipped before the HUD is read.
        Run("click UITutorialPopup OnClickSkip");
        // NotSame proves that a new scene object was built, not the old one resumed.
        Assert.NotSame(first, CSceneManager.Get.CurrentScene);
        Assert.Equal(E_SceneType.eInGame, CSceneManager.Get.CurrentScene.SceneType);
        Assert.Equal(1, CGameDataManager.Get.LastSelectStage);
        // Exactly logo, lobby and in-game: neither the pause nor the replay may leave another
        // entry in the history.
        Assert.Equal(new[] { E_PositionState.eLogo, E_PositionState.eLobby, E_PositionState.eInGame }, CStateManager.Get.m_pPositionState.m_lstAllState.ToArray());
        Assert.Equal("1", Label(UI<CUIInGameManager>("UIInGameManager").gameObject, "m_labelStageNo"));
    }
}
