/*
 * Drives the game from the intro through the main menu, the settings panel and hosting a
 * multiplayer room into the hub, and checks each screen by which named objects are active and by
 * the scene name. Each test starts the game with Play.Start, directly or through ToMenu and ToHub,
 * and feeds input as Play.Run scripts; private fields are read through Inspector. Hub tests add a
 * second room member by writing into PhotonNetwork.CurrentRoom.Players and calling HubManager for
 * that player. Dispose puts back the static choices a hub test can leave set.
 */
using System.IO;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 1 to 4: intro, main menu, settings, connect and lobby; and the lobby and settings-switch rules.
/// </summary>
public class MenuTests : System.IDisposable
{
    // Leaves no lobby choices or static switch listeners (Engine.Reset runs no OnDisable) to later tests.
    public void Dispose()
    {
        // xUnit makes a new instance per test and calls Dispose after each one, so every test
        // starts from Casual (0) and no co-op movement, the values the hub test expects after its
        // second game.
        GameManager.SetDifficulty(0);
        GameManager.CoopMovement = false;
        foreach (SettingsMenu menu in Object.FindObjectsOfType<SettingsMenu>()) menu.gameObject.SetActive(false);
    }

    static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// GameObject.Find returns only active objects, so a panel that is hidden but still in the
    /// scene counts as not shown.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;
    static object Field(object target, string name) => Inspector.Get(target, name);
    /// <summary>
    /// For "Music" this loads the resource at "Audio/MusicBus".
    /// </summary>
    static SECTR_AudioBus Bus(string name) => Resources.Load<SECTR_AudioBus>("Audio/" + name + "Bus");

    /// <summary>
    /// A null folder leaves the settings location to Play.Start; the settings test passes its own
    /// folder so it can read saved values back. The 3.1-second hold on Cancel skips the intro, and
    /// the 3.2-second wait lets the main menu load, as the intro test times it.
    /// </summary>
    static void ToMenu(string folder = null)
    {
        Play.Start(folder);
        Play.Run("hold Cancel 3.1\nwait 3.2");
    }

    /// <summary>
    /// Hosts room "squad" as Alice from the main menu and returns the local HubPlayer after a
    /// second in the hub; the tests that add Bob give him slot 2, which leaves Alice as player 1.
    /// </summary>
    static HubPlayer ToHub()
    {
        ToMenu();
        Play.Run("ui Play\nui Multiplayer\nset PlayerName Alice\nset RoomName squad\nui Host\nwait 1");
        return Play.Find<HubPlayer>();
    }

    [Fact]
    public void IntroHoldFillsTheIndicatorAndSkipsAndTheVideoEndLoadsTheMenu()
    {
        Play.Start();
        // The Intro's private image is fetched once, and the same Image is checked at every step.
        Image progress = (Image)Field(Play.Find<Intro>(), "skipIndicatorProgress");
        // The first hold is sampled partway through and again a second later, when it reads full;
        // the 3.1-second TriggerAction hold is long enough to skip, and the menu is loaded within
        // 3.3 seconds of its start.
        Play.Run("hold Cancel 1\nwait 0.5");
        Assert.InRange(progress.fillAmount, 0.8f, 0.86f);
        Play.Run("wait 1");
        Assert.Equal(1f, progress.fillAmount);
        Play.Run("hold TriggerAction 3.1\nwait 1.5");
        Assert.InRange(progress.fillAmount, 0.47f, 0.53f);
        Play.Run("wait 1.8");
        Assert.Equal("Mainmenu", Scene);

        // On a second start with no input the intro is still playing at 9.5 seconds and the menu
        // is loaded by 10.5, so the end of the video alone triggers the load.
        Play.Start();
        Play.Run("wait 9.5");
        Assert.Equal("Intro", Scene);
        Play.Run("wait 1");
        Assert.Equal("Mainmenu", Scene);
    }

    [Fact]
    public void MainMenuCancelTogglesQuitGoesBackAndSocialButtonsOpenLinks()
    {
        ToMenu();
        // Cancel on the main screen opens the quit confirmation, and a second Cancel closes it.
        Play.Run("button Cancel");
        Assert.True(Shown("QuitConfirmation"));
        Play.Run("button Cancel");
        Assert.False(Shown("QuitConfirmation"));

        // Cancel steps back one level at a time: Settings to the main screen, Multiplayer to the
        // Play window, and Credits and Play each to the main screen.
        Play.Run("ui Settings\nbutton Cancel");
        Assert.True(Shown("MainScreen"));
        Assert.False(Shown("SettingsPanel") || Shown("QuitConfirmation"));
        Play.Run("ui Play\nui Multiplayer\nbutton Cancel");
        Assert.True(Shown("PlayWindow"));
        Assert.False(Shown("MultiplayerWindow"));
        Play.Run("ui Credits\nbutton Cancel\nui Play\nbutton Cancel");
        Assert.True(Shown("MainScreen"));
        Assert.False(Shown("PlayWindow") || Shown("CreditsWindow"));

        Play.Run("ui Discord\nui Twitter\nui Facebook");
        // The URL lines are taken from the log in click order, so the asserts below pair each
        // button with its own link.
        string[] urls = Play.Log.ToString().Split('\n').Where(l => l.Contains("OpenURL")).ToArray();
        Assert.Equal(3, urls.Length);
        Assert.Contains("discord", urls[0]);
        Assert.Contains("twitter", urls[1]);
        Assert.Contains("facebook", urls[2]);
    }

    [Fact]
    public void SettingsStartAtDefaultsSaveOnChangeAndAreReadBackAfterARestart()
    {
        // A fresh temporary folder keeps saved settings from other runs out, and it is reused
        // below so the second start reads what the first one wrote.
        string folder = Directory.CreateTempSubdirectory("settings").FullName;
        ToMenu(folder);
        SettingsMenu menu = Play.Find<SettingsMenu>();
        // Defaults on a fresh folder: music and sfx at 0.8, voice at 1, music unmuted,
        // antialiasing index 3, shadows 2, screen size 0.
        Assert.Equal((0.8f, 0.8f, 1f, false), (Bus("Music").UserVolume, Bus("Sfx").UserVolume, Bus("Voice").UserVolume, Bus("Music").Muted));
        Assert.Equal((3, 2, 0), (((Dropdown)Field(menu, "antialiasing")).value, ((Dropdown)Field(menu, "shadows")).value, ((Dropdown)Field(menu, "screenSize")).value));

        // One click flips the switch and fires its event once: mute, then unmute.
        Play.Run("ui Settings\nui Music");
        Assert.True(Bus("Music").Muted);
        // A switch shows on while its bus is audible, so a muted bus leaves it off.
        Assert.False(((ToggleController)Field(menu, "musicToggle")).isOn);
        Play.Run("ui Music");
        Assert.False(Bus("Music").Muted);
        // Screen mode index 1 maps to FullScreenWindow.
        Play.Run("set ScreenMode 1");
        Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
        // Every later setting changes before the restart so each one is checked from the saved
        // file: voice muted, VSync off, sfx 0.3, shadows 1, screen mode 2, antialiasing 1.
        Play.Run("ui Voice\nui VSync\nset SfxVolume 0.3\nset Shadows 1\nset ScreenMode 2\nset Antialiasing 1");

        QualitySettings.vSyncCount = 1;         // a new start begins with the engine's own value
        ToMenu(folder);
        // Reading 0 after the restart shows the saved VSync-off was applied over the 1 set above.
        Assert.Equal(0, QualitySettings.vSyncCount);
        menu = Play.Find<SettingsMenu>();
        Assert.Equal((true, false, 0.3f), (Bus("Voice").Muted, Bus("Music").Muted, Bus("Sfx").UserVolume));
        // Switches turned off before the restart come back off, and the music switch, unmuted
        // again, comes back on.
        Assert.False(((ToggleController)Field(menu, "voiceToggle")).isOn || ((ToggleController)Field(menu, "vSync")).isOn);
        Assert.True(((ToggleController)Field(menu, "musicToggle")).isOn);
        Assert.Equal(0.3f, ((Slider)Field(menu, "sfxSlider")).value);
        Assert.Equal((1, 2, 1), (((Dropdown)Field(menu, "shadows")).value, ((Dropdown)Field(menu, "screenSize")).value, ((Dropdown)Field(menu, "antialiasing")).value));
    }

    [Fact]
    public void HostEntersTheHubPicksAndChoicesCarryIntoTheMissionAndNotTheNextGame()
    {
        HubPlayer player = ToHub();
        Assert.Equal("Hub", Scene);
        // The room was hosted with PlayerName Alice, so the first slot's label begins with that
        // name.
        Assert.StartsWith("Alice", GameObject.Find("Player1Name").GetComponent<Text>().text);

        // Clicking a picked hero again drops it, so two Gideon clicks leave only Tyrone.
        Play.Run("ui Tyrone\nui Gideon\nui Gideon");
        Assert.Equal(new[] { UNIT_TYPE.TYRONE }, player.Characters);
        // Veteran reads as difficulty 2 below, and the CoopMovement switch turns co-op movement
        // on.
        Play.Run("ui Lilith\nui Nathan\nui Gideon\nset Mission 0\nset Difficulty Veteran\nui CoopMovement\nui Ready\nwait 1");

        Assert.Equal("Mission", Scene);
        Assert.Equal((2, true), (GameManager.GetDifficulty(), GameManager.CoopMovement));
        // All four picks of a lone host carry into the mission's local player.
        Assert.Equal(4, GameManager.GetLocalPlayerInstance().Characters.Count);

        // Quit and host again leaving the controls as shown: Casual and no co-op movement.
        Play.Run("wait 3\nbutton Cancel\nui EscapeQuitButton\nwait 1\nhold Cancel 3.1\nwait 3.2\nui Play\nui Multiplayer\nset PlayerName Alice\nset RoomName squad\nui Host\nwait 1\nui Tyrone\nui Ready\nwait 1");
        Assert.Equal("Mission", Scene);
        Assert.Equal((0, false), (GameManager.GetDifficulty(), GameManager.CoopMovement));
    }

    [Fact]
    public void TakenHeroesAreRefusedAndTwoPlayersHoldTwoHeroesEach()
    {
        HubPlayer alice = ToHub();
        HubManager hub = HubManager.Instance;
        // Bob is written straight into the room's player table as number 2, with no hub player
        // object.
        PhotonNetwork.CurrentRoom.Players[2] = new Player(2, "Bob");
        // Marks Lilith as player 2's pick, so Alice's click on Lilith is refused.
        hub.SetFeedbackForPick((int)UNIT_TYPE.LILITH, 2);

        // With two people in the room Alice stops at two heroes: Lilith is taken and Nathan would
        // be a third.
        Play.Run("ui Lilith\nui Tyrone\nui Gideon\nui Nathan");
        Assert.Equal(new[] { UNIT_TYPE.TYRONE, UNIT_TYPE.GIDEON }, alice.Characters);
        // Lilith, already marked for player 2, is refused even to player 2; Nathan, whom Alice did
        // not get, is granted.
        Assert.False(hub.RequestCharacter((int)UNIT_TYPE.LILITH, 2));
        Assert.True(hub.RequestCharacter((int)UNIT_TYPE.NATHAN, 2));

        // Alice drops Gideon, and Bob may then request him; Alice's own check still allows Gideon
        // and refuses Tyrone, whom she holds.
        Play.Run("ui Gideon");
        Assert.True(hub.RequestCharacter((int)UNIT_TYPE.GIDEON, 2));
        Assert.True(alice.CanPickCharacter(UNIT_TYPE.GIDEON));
        Assert.False(alice.CanPickCharacter(UNIT_TYPE.TYRONE));
    }

    // The start is held back in turn by Bob's absence, Bob not ready, and Alice holding one hero.
    [Fact]
    public void ReadyTogglesAndTheMissionWaitsForEveryPlayerReadyWithTwoHeroes()
    {
        HubPlayer alice = ToHub();
        PhotonNetwork.CurrentRoom.Players[2] = new Player(2, "Bob");
        // Bob is in the room but has no hub player yet, so Alice being ready with two heroes does
        // not start the mission.
        Play.Run("ui Tyrone\nui Gideon\nui Ready");
        Assert.True(alice.isReady);
        Play.Run("ui Ready");
        Assert.False(alice.isReady);
        Play.Run("ui Ready\nwait 1");
        Assert.True(alice.isReady);
        Assert.Equal("Hub", Scene);

        // Bob's hub player is spawned and set up by hand, so CheckToStart is called after each
        // change to re-run the start check.
        HubPlayer bob = PhotonNetwork.Instantiate("NetworkPlayer", Vector3.zero, Quaternion.identity).GetComponent<HubPlayer>();
        bob.playerNumber = 2;
        bob.PickCharacter(UNIT_TYPE.LILITH);
        bob.PickCharacter(UNIT_TYPE.NATHAN);
        HubManager.Instance.CheckToStart();
        // Clicking Gideon drops him, leaving Alice with one hero.
        Play.Run("wait 1\nui Gideon");
        Assert.Equal("Hub", Scene);

        bob.isReady = true;
        HubManager.Instance.CheckToStart();
        Play.Run("wait 1");
        Assert.Equal("Hub", Scene);
        // Picking Gideon again gives her two, and with both players ready the check loads the
        // mission.
        Play.Run("ui Gideon");
        HubManager.Instance.CheckToStart();
        Play.Run("wait 1");
        Assert.Equal("Mission", Scene);
    }
}
