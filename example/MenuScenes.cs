/*
 * Builds the intro and main menu scenes entirely from code, and registers the shared audio buses,
 * cue containers and skip indicator as loadable resources. RegisterResources must run before any
 * scene build, because BuildAudioManager, Cue and BuildSettingsMenu fetch those assets through
 * Resources.Load by path. The small helpers each create a named GameObject with one UI component
 * and parent it without keeping world position. The scene builders chain these helpers into
 * hierarchies, then push references into components' serialized fields through Inspector.Set.
 * HubScene and MissionHud reuse the same helpers and the settings window.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>Scenes 0 "Intro" and 1 "Mainmenu", the shared settings window, audio assets and small UI shapes.</summary>
public static class MenuScenes
{
    /// <summary>Registers the skip indicator prefab and the audio assets (buses, cue containers).</summary>
    public static void RegisterResources()
    {
        // Registers a factory for the skip indicator under this path; BuildIntro builds its own
        // copy directly with SkipIndicator rather than loading it.
        Engine.RegisterResource("Utillitys/MouseSkipIndicator", () => SkipIndicator("MouseSkipIndicator"));
        // MasterBus is registered first because each child bus factory below loads it as its
        // parent.
        Engine.RegisterResource("Audio/MasterBus", () => Asset<SECTR_AudioBus>("MasterBus"));
        // The foreach variable is fresh on each pass, so every factory keeps its own bus name:
        // "Music" registers "Audio/MusicBus", built from an asset named "MusicBus".
        foreach (string bus in new[] { "Music", "Sfx", "Voice" })
            Engine.RegisterResource("Audio/" + bus + "Bus", () =>
            {
                SECTR_AudioBus asset = Asset<SECTR_AudioBus>(bus + "Bus");
                // The parent is looked up only when this factory runs, so it resolves through the
                // MasterBus registration above.
                asset.Parent = Resources.Load<SECTR_AudioBus>("Audio/MasterBus");
                return asset;
            });
        // Every cue is routed to a bus through Cue, which loads that bus by path; these containers
        // therefore rely on the bus registrations above them.
        Engine.RegisterResource("Audio/MusicContainer", () =>
        {
            MusicContainer music = Asset<MusicContainer>("MusicContainer");
            Inspector.Set(music, "explore", Cue("music_explore", "Music"));
            Inspector.Set(music, "battle", Cue("music_battle", "Music"));
            return Inspector.Set(music, "menu", Cue("music_menu", "Music"));
        });
        Engine.RegisterResource("Audio/UIAudioContainer", () =>
        {
            UIAudioContainer ui = Asset<UIAudioContainer>("UIAudioContainer");
            // All UI sounds go to the Sfx bus, the same bus as the ping cue below.
            ui.buttonHover = Cue("ui_hover", "Sfx");
            ui.buttonClick = Cue("ui_click", "Sfx");
            ui.heroClick = Cue("ui_hero_click", "Sfx");
            ui.appear = Cue("ui_appear", "Sfx");
            ui.disappear = Cue("ui_disappear", "Sfx");
            ui.error = Cue("ui_error", "Sfx");
            return ui;
        });
        Engine.RegisterResource("Audio/SFXContainer", () =>
        {
            SFXContainer sfx = Asset<SFXContainer>("SFXContainer");
            sfx.ping = Cue("sfx_ping", "Sfx");
            return sfx;
        });
    }

    /// <summary>Scene 0: the intro video with its hold-to-skip indicator.</summary>
    public static void BuildIntro()
    {
        GameObject go = new GameObject("Intro");
        VideoPlayer video = go.AddComponent<VideoPlayer>();
        video.length = 10;
        GameObject indicator = SkipIndicator("SkipIndicator");
        Intro intro = go.AddComponent<Intro>();
        Inspector.Set(intro, "videoPlayer", video);
        Inspector.Set(intro, "skipIndicator", indicator);
        // GetComponentsInChildren lists the root's Image before its child's, so index 1 is the
        // "Progress" fill that SkipIndicator adds; changing the image order there changes which
        // image the intro fills.
        Inspector.Set(intro, "skipIndicatorProgress", indicator.GetComponentsInChildren<Image>()[1]);
    }

    /// <summary>Scene 1: main screen, play, multiplayer, settings and credits windows, quit confirmation.</summary>
    public static void BuildMainmenu()
    {
        GameObject canvas = Ui("MainMenu", null);
        MainMenu menu = canvas.AddComponent<MainMenu>();
        // With a null parent the AudioManager sits at the scene root, apart from the canvas.
        BuildAudioManager(null);

        GameObject main = Ui("MainScreen", canvas.transform);
        // Every window except the main screen starts inactive; the Nav buttons below switch
        // between them.
        GameObject play = Ui("PlayWindow", canvas.transform, false);
        GameObject multi = Ui("MultiplayerWindow", canvas.transform, false);
        SettingsMenu settings = BuildSettingsMenu(canvas.transform);
        Inspector.Set(settings, "isSettingUp", true);
        // The settings component stays awake from the start (it applies the saved settings); the
        // window shows and hides its panel.
        GameObject settingsPanel = settings.transform.GetChild(0).gameObject;
        settingsPanel.SetActive(false);
        GameObject credits = Ui("CreditsWindow", canvas.transform, false);
        GameObject confirm = Ui("QuitConfirmation", canvas.transform, false);

        // Nav hides the source window, shows the target, and reports the window id to the menu.
        // The ids used here are 0 main screen, 1 play, 2 multiplayer, 3 settings and 4 credits.
        void Nav(Button button, GameObject from, GameObject to, int id) =>
            button.onClick.AddListener(() => { from.SetActive(false); to.SetActive(true); menu.SetCurrentWindow(id); });

        Nav(Btn("Play", main.transform), main, play, 1);
        // Settings navigates to the panel, not the SettingsWindow, so the SettingsMenu component
        // on the window is never deactivated by the menu.
        Nav(Btn("Settings", main.transform), main, settingsPanel, 3);
        Nav(Btn("Credits", main.transform), main, credits, 4);
        // Quit only overlays the confirmation: the main screen stays visible, and the menu's
        // current window id is left unchanged.
        Btn("Quit", main.transform).onClick.AddListener(() => confirm.SetActive(true));
        Btn("Discord", main.transform).onClick.AddListener(menu.OpenDiscordLink);
        Btn("Twitter", main.transform).onClick.AddListener(menu.OpenTwitterLink);
        Btn("Facebook", main.transform).onClick.AddListener(menu.OpenFacebookLink);
        Label("QuitQuestion", confirm.transform, "Quit the game?");
        // Application.Quit does nothing when run inside the editor.
        Btn("QuitYes", confirm.transform).onClick.AddListener(Application.Quit);
        Btn("QuitNo", confirm.transform).onClick.AddListener(() => confirm.SetActive(false));

        Nav(Btn("Multiplayer", play.transform), play, multi, 2);
        Button backMain = Btn("BackPlay", play.transform);
        Nav(backMain, play, main, 0);

        // The name and room fields are handed to MultiplayerMenu before the Host and Join buttons
        // that call it are wired.
        MultiplayerMenu connection = multi.AddComponent<MultiplayerMenu>();
        Inspector.Set(connection, "playerNameInput", Field("PlayerName", multi.transform));
        Inspector.Set(connection, "roomNameInput", Field("RoomName", multi.transform));
        Btn("Host", multi.transform).onClick.AddListener(connection.Host);
        Btn("Join", multi.transform).onClick.AddListener(connection.Join);
        Button backMulti = Btn("BackMultiplayer", multi.transform);
        Nav(backMulti, multi, play, 1);

        // This back button sits on the panel, so it hides together with the panel.
        Button backSettings = Btn("BackSettings", settingsPanel.transform);
        Nav(backSettings, settingsPanel, main, 0);

        Label("CreditsText", credits.transform, "Credits");
        Button backCredits = Btn("BackCredits", credits.transform);
        Nav(backCredits, credits, main, 0);

        // Besides their click listeners, the confirmation window and the four back buttons are
        // given to MainMenu as references.
        Inspector.Set(menu, "confirmationWindow", confirm);
        Inspector.Set(menu, "backButtonMain", backMain);
        Inspector.Set(menu, "backButtonSettings", backSettings);
        Inspector.Set(menu, "backButtonMultiplayer", backMulti);
        Inspector.Set(menu, "backButtonCredits", backCredits);
    }

    /// <summary>The settings window under parent; its child 0 "SettingsPanel" holds the controls, the caller adds a back button.</summary>
    public static SettingsMenu BuildSettingsMenu(Transform parent)
    {
        GameObject window = Ui("SettingsWindow", parent);
        SettingsMenu menu = window.AddComponent<SettingsMenu>();
        menu.type = WINDOW_TYPE.SETTINGS;
        // The panel is the first child created under the window, so callers find it with
        // GetChild(0); inserting another child before it would break those lookups.
        Transform panel = Ui("SettingsPanel", window.transform).transform;
        GameObject graphics = Ui("Graphics", panel);
        Transform g = graphics.transform;
        Inspector.Set(menu, "graphicsSettings", graphics);
        // Quality and resolution options are filled in by the menu itself.
        Inspector.Set(menu, "graphicsQuality", Drop("Quality", g, menu.ChangeQualitySetting));
        Inspector.Set(menu, "resolution", Drop("Resolution", g, menu.ChangeResolution));
        // The option order sets the index each handler receives; for example, choosing "Windowed"
        // passes 2 to ChangeScreenSize.
        Inspector.Set(menu, "screenSize", Drop("ScreenMode", g, menu.ChangeScreenSize, "Fullscreen", "Borderless window", "Windowed"));
        Inspector.Set(menu, "textureQuality", Drop("TextureQuality", g, menu.SetTextureQuality, "Full", "Half", "Quarter", "Eighth"));
        Inspector.Set(menu, "antialiasing", Drop("Antialiasing", g, menu.SetAntialiasing, "Off", "2x", "4x", "8x"));
        Inspector.Set(menu, "shadows", Drop("Shadows", g, menu.SetShadows, "Off", "Hard only", "All"));
        Inspector.Set(menu, "vSync", Switch("VSync", g, ToggleController.TOGGLE_TYPE.VSYNC));
        Inspector.Set(menu, "anisotropicFiltering", Switch("AnisotropicFiltering", g, ToggleController.TOGGLE_TYPE.ANISOFILTER));

        Transform a = Ui("Audio", panel).transform;
        // Field names are built from the bus names, giving audioBusMaster, audioBusMusic,
        // audioBusSfx and audioBusVoice; each bus must already be registered for Resources.Load to
        // find it.
        foreach (string bus in new[] { "Master", "Music", "Sfx", "Voice" })
            Inspector.Set(menu, "audioBus" + bus, Resources.Load<SECTR_AudioBus>("Audio/" + bus + "Bus"));
        // Music, Sfx and Voice each get an on/off switch and a volume slider wired to the matching
        // setter; Master gets neither.
        Inspector.Set(menu, "musicToggle", Switch("Music", a, ToggleController.TOGGLE_TYPE.MUSIC));
        Inspector.Set(menu, "musicSlider", Slide("MusicVolume", a, menu.SetMusicVolume));
        Inspector.Set(menu, "sfxToggle", Switch("Sfx", a, ToggleController.TOGGLE_TYPE.SFX));
        Inspector.Set(menu, "sfxSlider", Slide("SfxVolume", a, menu.SetSfxVolume));
        Inspector.Set(menu, "voiceToggle", Switch("Voice", a, ToggleController.TOGGLE_TYPE.VOICE));
        Inspector.Set(menu, "voiceSlider", Slide("VoiceVolume", a, menu.SetVoiceVolume));
        return menu;
    }

    /// <summary>AudioManager with its players and containers (ButtonHandler plays through it).</summary>
    public static AudioManager BuildAudioManager(Transform parent)
    {
        GameObject go = new GameObject("AudioManager");
        // A null parent leaves the manager at the scene root.
        go.transform.SetParent(parent, false);
        AudioManager audio = go.AddComponent<AudioManager>();
        Inspector.Set(audio, "masterBus", Resources.Load<SECTR_AudioBus>("Audio/MasterBus"));
        Inspector.Set(audio, "music", Resources.Load<MusicContainer>("Audio/MusicContainer"));
        audio.UIAudio = Resources.Load<UIAudioContainer>("Audio/UIAudioContainer");
        audio.sfx = Resources.Load<SFXContainer>("Audio/SFXContainer");
        // Dialogue and UI sounds each get their own child object with its own point source.
        audio.dialoguePlayer = Child("DialoguePlayer", go.transform).AddComponent<SECTR_PointSource>();
        audio.UIPlayer = Child("UIPlayer", go.transform).AddComponent<SECTR_PointSource>();
        return audio;
    }

    // ---------------- small shapes ----------------

    static GameObject SkipIndicator(string name)
    {
        // The root ring image carries the Animator, and its single child "Progress" is the second
        // Image in the hierarchy; BuildIntro depends on that order.
        GameObject root = Img(name, null, "skip_ring");
        root.AddComponent<Animator>();
        Img("Progress", root.transform, "skip_fill");
        return root;
    }

    static T Asset<T>(string name) where T : ScriptableObject
    {
        // The instance exists only in memory and is named so it can be told apart; it is not an
        // asset on disk.
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    /// <summary>A cue played on the named bus ("Music", "Sfx" or "Voice").</summary>
    public static SECTR_AudioCue Cue(string name, string bus)
    {
        SECTR_AudioCue cue = Asset<SECTR_AudioCue>(name);
        // The path follows the registrations in RegisterResources, so "Sfx" loads "Audio/SfxBus";
        // any other bus name has no registration there.
        cue.Bus = Resources.Load<SECTR_AudioBus>("Audio/" + bus + "Bus");
        return cue;
    }

    public static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Ui(string name, Transform parent, bool active = true)
    {
        // The RectTransform makes this an empty UI node; passing active false creates a window
        // hidden from the start.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static GameObject Img(string name, Transform parent, string sprite)
    {
        GameObject go = new GameObject(name, typeof(Image));
        // Unlike MissionHud's Img, this always sets a sprite and always calls SetParent, so a null
        // parent puts the object at the scene root.
        go.GetComponent<Image>().sprite = new Sprite(sprite);
        go.transform.SetParent(parent, false);
        return go;
    }

    public static Text Label(string name, Transform parent, string text)
    {
        GameObject go = new GameObject(name, typeof(Text));
        go.transform.SetParent(parent, false);
        Text label = go.GetComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A button with hover and click sounds.</summary>
    public static Button Btn(string name, Transform parent)
    {
        // Buttons are built on Img, so every button's background uses the "button" sprite.
        GameObject go = Img(name, parent, "button");
        Button button = go.AddComponent<Button>();
        go.AddComponent<ButtonHandler>();
        return button;
    }

    public static Dropdown Drop(string name, Transform parent, UnityAction<int> onChange, params string[] options)
    {
        GameObject go = new GameObject(name, typeof(Dropdown));
        go.transform.SetParent(parent, false);
        Dropdown drop = go.GetComponent<Dropdown>();
        // Options are added in the order given, so the index passed to onChange is the option's
        // position; with no options the dropdown is left empty for its owner to fill.
        foreach (string option in options) drop.options.Add(new Dropdown.OptionData(option));
        drop.onValueChanged.AddListener(onChange);
        return drop;
    }

    static Slider Slide(string name, Transform parent, UnityAction<float> onChange)
    {
        GameObject go = new GameObject(name, typeof(Slider));
        go.transform.SetParent(parent, false);
        Slider slider = go.GetComponent<Slider>();
        slider.onValueChanged.AddListener(onChange);
        return slider;
    }

    static ToggleController Switch(string name, Transform parent, ToggleController.TOGGLE_TYPE type)
    {
        GameObject go = Ui(name, parent);
        ToggleController toggle = go.AddComponent<ToggleController>();
        // The type tells the ToggleController which setting it stands for, and its "On" graphic is
        // a child image.
        Inspector.Set(toggle, "type", type);
        Inspector.Set(toggle, "onGraphic", Img(name + "On", go.transform, "toggle_on"));
        // Every switch starts on, as the settings' defaults are.
        toggle.isOn = true;
        return toggle;
    }

    public static InputField Field(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(InputField));
        go.transform.SetParent(parent, false);
        return go.GetComponent<InputField>();
    }
}
