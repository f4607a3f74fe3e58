/*
 * Drives the mission HUD through Play scripts and checks what the player sees and hears: tutorial
 * pages, chat, the ping wheel, the escape and settings windows, effect tooltips, music and sound
 * volume, and resolve text on flags and panels. Each test starts with Play.ToMission. UI state is
 * read from private fields through Inspector or the Text helper, and sound is checked in the lines
 * Play.Log collects, tagged [audio] or [music].
 */
using System.Linq;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Play;

public class HudTests
{
    /// <summary>
    /// Reads the text of a private TextMeshProUGUI field on owner. The cast throws if the field
    /// holds another type.
    /// </summary>
    static string Text(Object owner, string field) => ((TextMeshProUGUI)Inspector.Get(owner, field)).text;

    [Fact]
    public void TutorialPagesFlipWithButtonsKeysAndClicksAndClose()
    {
        Play.ToMission();
        Play.Run("wait 0.5\nmouse 4 3\nclick\nwait 9");
        Tutorial tutorial = Play.Find<Tutorial>();
        GameObject[] pages = (GameObject[])Inspector.Get(tutorial, "pages");
        Assert.True(pages[0].activeSelf);
        // The Next button and two right arrows reach index 3. A and the right click each step back
        // one, leaving index 1.
        Play.Run("ui TutorialNextButton\nkey RightArrow\nkey RightArrow\nkey A\nclick 1");
        Assert.Equal(new[] { 1 }, Enumerable.Range(0, pages.Length).Where(i => pages[i].activeSelf));
        // Solo, page 8 of 9 is the last one keys and clicks reach
        Play.Run("key RightArrow\nkey RightArrow\nkey RightArrow\nkey RightArrow\nkey RightArrow\nkey RightArrow\nclick\nkey RightArrow");
        // From index 1, six right arrows, a click and one more right arrow would go 8 steps to
        // index 9, but the active page stops at index 7.
        Assert.Equal(new[] { 7 }, Enumerable.Range(0, pages.Length).Where(i => pages[i].activeSelf));
        Play.Run("ui TutorialCloseButton");
        // Closing hides every page and the control panel, and turns on the lift tutorial.
        Assert.DoesNotContain(pages, p => p.activeSelf);
        Assert.False(((GameObject)Inspector.Get(tutorial, "controlPanel")).activeSelf);
        Assert.True(((GameObject)Inspector.Get(tutorial, "liftTutorial")).activeSelf);
    }

    [Fact]
    public void ChatSendsTypedLinesWithTheSendersNameDropsBlanksAndOldLines()
    {
        Play.ToMission();
        // At most two messages are kept, so a third sent line pushes the oldest out.
        Inspector.Set(Chat.instance, "maxMessages", 2);
        Transform content = ((GameObject)Inspector.Get(Chat.instance, "content")).transform;
        string[] Lines() => content.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        Play.Run("wait 0.5\nbutton Submit");
        Assert.True(IngameHUD.instance.IsChatFocused);
        // hello is sent with Return. Setting the input to spaces sends nothing, so one line shows.
        Play.Run("type hello\nkey Return\nset ChatInput   ");
        Assert.Equal(new[] { "Alice: hello" }, Lines());
        Play.Run("set ChatInput two\nset ChatInput three");
        // two and three fill both slots, and the hello line is dropped.
        Assert.Equal(new[] { "Alice: two", "Alice: three" }, Lines());
    }

    [Fact]
    public void PingWheelSlotPingsTheFocusedTileWithItsSound()
    {
        Play.ToMission();
        GameObject wheel = (GameObject)Inspector.Get(IngameHUD.instance, "pingWheel");
        // Holding Ping for 0.5 seconds over (3,3) opens the wheel. Hovering the go slot closes it
        // and places a PingGo at x 3, z 3 with the sfx_ping sound.
        Play.Run("wait 0.5\nmouse 3 3\nhold Ping 0.5");
        Assert.True(wheel.activeSelf);
        Play.Run("hover PingGoSlot\nwait 1");
        Assert.False(wheel.activeSelf);
        Transform ping = GameObject.Find("PingGo(Clone)").transform;
        Assert.Equal((3f, 3f), (ping.position.x, ping.position.z));
        Assert.Contains("[audio] sfx_ping", Play.Log.ToString());
    }

    [Fact]
    public void EscapeMenuClosesOpensSettingsGoesBackAndQuitsToSceneZero()
    {
        Play.ToMission();
        Play.Run("wait 0.5\nbutton Cancel");
        // Uses the Object == operator rather than Assert.Null or NotNull, which check only the
        // reference.
        Assert.True(Play.Find<WindowEscape>() != null);
        Play.Run("ui EscapeCloseButton");
        Assert.True(Play.Find<WindowEscape>() == null);
        // The settings button replaces the escape window with the settings menu. Cancel from
        // settings brings the escape window back.
        Play.Run("button Cancel\nui EscapeSettingsButton");
        Assert.True(Play.Find<SettingsMenu>() != null && Play.Find<WindowEscape>() == null);
        Play.Run("button Cancel");
        Assert.True(Play.Find<SettingsMenu>() == null && Play.Find<WindowEscape>() != null);
        // Quitting disconnects from Photon and loads build index 0.
        Play.Run("ui EscapeQuitButton\nwait 1");
        Assert.False(PhotonNetwork.IsConnected);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void HoveringAnEffectIconShowsItsTooltipAfterTheDelayAndLeavingHidesIt()
    {
        Play.ToMission();
        Play.Run("wait 0.5\nbutton Action3\nbutton Action3\nwait 0.5\nhover StatusEffectIcon(Clone)\nwait 0.3");
        // At 0.3 seconds of hovering no tooltip exists yet, and by 0.7 it shows, so the delay lies
        // between the two.
        Assert.True((GameObject)Inspector.Get(IngameHUD.instance, "toolTip") == null);
        Play.Run("wait 0.4");
        GameObject tip = (GameObject)Inspector.Get(IngameHUD.instance, "toolTip");
        Assert.Equal("Defending\n+20 dodge.", tip.GetComponentInChildren<TextMeshProUGUI>().text);
        // Leaving the icon for 1.2 seconds destroys the tooltip, which tip == null checks through
        // the Object == operator.
        Play.Run("unhover StatusEffectIcon(Clone)\nwait 1.2");
        Assert.True(tip == null);
    }

    [Fact]
    public void MusicFollowsTheBattleAndTheMixerUnitsSpeakAndButtonsSound()
    {
        // Settings opens the settings window from the escape menu and presses Music, and Close
        // shuts it. The first pass sets sfx volume to 0.5; the second changes nothing.
        const string Settings = "button Cancel\nui EscapeSettingsButton\nui Music\n";
        const string Close = "\nbutton Cancel\nui EscapeCloseButton\n";
        Play.ToMission();
        // The briefing has ended, so the first selection speaks; then music goes off and sfx to half.
        Play.Run("wait 0.5\nmouse 2 1\nclick\n" + Settings + "set SfxVolume 0.5" + Close);
        Assert.Contains("[audio] Gideon_selection 1", Play.Log.ToString());
        Play.Run(@"mouse 7 7
            click
            wait 8
            ui TutorialCloseButton
            " + Settings + Close + @"
            mouse 1 1
            click
            hover EndTurnButton");
        // ToList loops over a copy, because downing an enemy takes it out of this sight list.
        foreach (Unit enemy in UnitManager.instance.GetEnemiesInSight().ToList())
            enemy.GetHit(99, false);
        string log = Play.Log.ToString();
        string[] music = log.Split('\n').Where(l => l.Contains("[music]")).Select(l => l.Trim()).ToArray();
        // Exactly two music lines are logged, and both play music_explore at 0.8.
        Assert.True(music.Length == 2 && music.All(l => l.EndsWith("[music] music_explore 0.8")));
        // Sounds after the change carry the 0.5 sfx volume: the click, and last among ui sounds
        // the hover over EndTurnButton.
        Assert.Contains("[audio] ui_click 0.5", log);
        Assert.Contains("[audio] Tyrone_selection", log);
        Assert.Contains("[audio] Enemy_Guard_hurt", log);
        Assert.EndsWith("[audio] ui_hover 0.5", log.Split('\n').Last(l => l.Contains("[audio] ui_")).Trim());
    }

    [Fact]
    public void FlagAndPanelFollowDamageMissesAndHealing()
    {
        Play.ToMission();
        Unit lilith = Hero(UNIT_TYPE.LILITH);
        UnitFlag flag = lilith.GetUnitFlag();
        HUDUnitElement panel = Object.FindObjectsOfType<HUDUnitElement>().First(e => e.Unit == lilith && e.name.StartsWith("UnitPanelOwn"));
        (string, string) Shown() => (Text(flag, "resolveText"), Text(panel, "resolveText"));
        // A crit of 3 takes her from 10 to 7 on both flag and panel, and shows 3 with a ! mark.
        lilith.GetHit(3, true);
        Assert.Equal(("7/10", "7/10", "3!"), (Text(flag, "resolveText"), Text(panel, "resolveText"), Text(flag, "damageFeedbackText")));
        lilith.GetMissed();
        Assert.Equal("Missed!", Text(flag, "damageFeedbackText"));
        // AddResolve stops at the maximum, so 7 + 5 gives 10/10. Then 15 damage stops at 0 with an
        // empty bar.
        lilith.AddResolve(5);
        Assert.Equal(("10/10", "10/10"), Shown());
        lilith.GetHit(15, false);
        Assert.Equal(("0/10", "0/10", 0f), (Text(flag, "resolveText"), Text(panel, "resolveText"), ((Image)Inspector.Get(flag, "resolveBar")).fillAmount));
        // A downed unit can be raised again, to 4/10 after AddResolve(4).
        lilith.AddResolve(4);
        Assert.Equal(("4/10", "4/10"), Shown());

        // A flag without the optional damage and down icons still shows hits, misses and a revive
        UnitFlag bare = Hero(UNIT_TYPE.TYRONE).GetUnitFlag();
        // With both icons removed, a non-crit of 12 shows 12 without the mark and 0/12, and a miss
        // and a revive still update the text.
        Inspector.Set(bare, "damageFeedbackIcon", null);
        Inspector.Set(bare, "downIcon", null);
        Hero(UNIT_TYPE.TYRONE).GetHit(12, false);
        Assert.Equal(("0/12", "12"), (Text(bare, "resolveText"), Text(bare, "damageFeedbackText")));
        Hero(UNIT_TYPE.TYRONE).GetMissed();
        Hero(UNIT_TYPE.TYRONE).AddResolve(2);
        Assert.Equal(("2/12", "Missed!"), (Text(bare, "resolveText"), Text(bare, "damageFeedbackText")));
    }
}
