/*
 * Loads the saved Settings from an AES-encrypted ES3 entry under the "settings" key, applies them
 * to Unity's QualitySettings, Screen and the audio buses, and mirrors them on the menu's
 * dropdowns, toggles and sliders. After that, UI callbacks and static ToggleController events
 * change one value at a time, apply it and write the whole Settings object back to disk. Awake
 * must run LoadSettings before SetupResolutions and the quality dropdown, because both read the
 * loaded values. The stored resolution and quality level are reapplied only when isSettingUp is
 * set.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : Window
{
    /// <summary>
    /// When false, Awake only fills the menu and leaves the saved resolution and quality level
    /// unapplied.
    /// </summary>
    [SerializeField]
    private bool isSettingUp = false;

    [SerializeField]
    private GameObject graphicsSettings = null;

    [SerializeField]
    //videosettings
    private Dropdown graphicsQuality = null;
    [SerializeField]
    private Dropdown resolution = null;
    [SerializeField]
    private Dropdown screenSize = null;
    [SerializeField]
    private Dropdown textureQuality = null;
    [SerializeField]
    private Dropdown antialiasing = null;
    [SerializeField]
    private Dropdown shadows = null;
    [SerializeField]
    private ToggleController vSync = null;
    [SerializeField]
    private ToggleController anisotropicFiltering = null;

    //audio
    [SerializeField]
    private SECTR_AudioBus audioBusMaster = null;
    [SerializeField]
    private SECTR_AudioBus audioBusMusic = null;
    [SerializeField]
    private SECTR_AudioBus audioBusSfx = null;
    [SerializeField]
    private SECTR_AudioBus audioBusVoice = null;

    [SerializeField]
    private Slider musicSlider = null;
    [SerializeField]
    private Slider sfxSlider = null;
    [SerializeField]
    private Slider voiceSlider = null;

    [SerializeField]
    private ToggleController musicToggle = null;
    [SerializeField]
    private ToggleController sfxToggle = null;
    [SerializeField]
    private ToggleController voiceToggle = null;

    /// <summary>
    /// The single in-memory copy that every setter changes and SaveSettingsToDisk writes whole; it
    /// stays null until LoadSettings runs in Awake.
    /// </summary>
    Settings settings;

    /// <summary>
    /// ES3 options shared by every load and save, so reads and writes use the same encryption.
    /// </summary>
    ES3Settings saveSettings;


    public void Awake()
    {
        saveSettings = new ES3Settings(ES3.EncryptionType.AES, "ENCRYPTION_PASSWORD_PLACEHOLDER");

        // LoadSettings must come first: SetupResolutions matches against settings.resolutionX and
        // resolutionY, and the quality dropdown reads settings.quality.
        LoadSettings();

        SetupResolutions();
        SetupQualitySettings();

        // The menu shows the saved quality even when it is not applied.
        graphicsQuality.value = settings.quality;

        if (!isSettingUp)
        {
            return;
        }
        // The restored size goes through ChangeResolution(int, int), which uses
        // settings.fullScreen for the window mode and does not save.
        ChangeQualitySetting(settings.quality);
        ChangeResolution(settings.resolutionX, settings.resolutionY);

    }

    /// <summary>
    /// Handlers are added on enable and all five are removed in OnDisable, so a disabled menu
    /// ignores the static toggle events and re-enabling doesn't attach them twice.
    /// </summary>
    private void OnEnable()
    {
        ToggleController.VSyncOn += SetVerticalSync;
        ToggleController.AnisoFilterTrigger += SetAnisotropicFiltering;
        ToggleController.MusicTrigger += SetMusicActive;
        ToggleController.SFXTrigger += SetSfxActive;
        ToggleController.VoiceTrigger += SetVoiceActive;
    }

    /// <summary>
    /// Flips the stored flag rather than reading the toggle, so it depends on LoadSettings having
    /// set the toggle to match settings.voices; the flag is saved before the bus and slider follow.
    /// </summary>
    private void SetVoiceActive()
    {
        settings.voices = !settings.voices;
        SaveSettingsToDisk();
        UpdateVoiceActive();
    }

    /// <summary>
    /// Muting the bus also locks the slider, so the volume can't be changed while the channel is
    /// off; LoadSettings calls this to restore the saved state without toggling.
    /// </summary>
    private void UpdateVoiceActive()
    {
        audioBusVoice.Muted = !settings.voices;
        voiceSlider.interactable = settings.voices;
    }

    /// <summary>
    /// Same flip, save and update sequence as SetVoiceActive, for sound effects.
    /// </summary>
    private void SetSfxActive()
    {
        settings.sfx = !settings.sfx;
        SaveSettingsToDisk();
        UpdateSfxActive();
    }
    private void UpdateSfxActive()
    {
        audioBusSfx.Muted = !settings.sfx;
        sfxSlider.interactable = settings.sfx;
    }

    /// <summary>
    /// Same flip, save and update sequence as SetVoiceActive, for music.
    /// </summary>
    private void SetMusicActive()
    {
        settings.music = !settings.music;
        SaveSettingsToDisk();
        UpdateMusicActive();
    }
    private void UpdateMusicActive()
    {
        audioBusMusic.Muted = !settings.music;

        musicSlider.interactable = settings.music;
    }

    /// <summary>
    /// Slider callback: sets the bus's user volume and stores the value, and each call writes the
    /// whole settings file.
    /// </summary>
    public void SetMusicVolume(float volume)
    {
        audioBusMusic.UserVolume = volume;
        settings.musicVolume = volume;
        SaveSettingsToDisk();

    }

    public void SetSfxVolume(float volume)
    {
        audioBusSfx.UserVolume = volume;
        settings.sfxVolume = volume;

        SaveSettingsToDisk();

    }

    public void SetVoiceVolume(float volume)
    {
        audioBusVoice.UserVolume = volume;
        settings.voiceVolume = volume;
        SaveSettingsToDisk();

    }


    private void OnDisable()
    {
        ToggleController.VSyncOn -= SetVerticalSync;
        ToggleController.AnisoFilterTrigger -= SetAnisotropicFiltering;
        ToggleController.MusicTrigger -= SetMusicActive;
        ToggleController.SFXTrigger -= SetSfxActive;
        ToggleController.VoiceTrigger -= SetVoiceActive;
    }

    /// <summary>
    /// With no saved key, a new Settings supplies the defaults: full textures, 8x antialiasing, all
    /// shadows, vsync on and volumes of 0.8 or 1.
    /// </summary>
    private void LoadSettings()
    {
        if (ES3.KeyExists("settings", saveSettings))
            settings = ES3.Load<Settings>("settings", saveSettings);
        else settings = new Settings();

        antialiasing.value = GetAliasing();
        textureQuality.value = (int)settings.textureQuality;
        shadows.value = settings.shadows;
        // The int casts straight to ShadowQuality, whose order Disable, HardOnly, All matches
        // dropdown indices 0 to 2.
        QualitySettings.shadows = (ShadowQuality)settings.shadows;
        vSync.isOn = settings.vSync;
        // A vSyncCount of 1 waits for every vertical blank, and 0 turns sync off.
        QualitySettings.vSyncCount = settings.vSync ? 1 : 0;
        anisotropicFiltering.isOn = settings.anisotropicFiltering;
        QualitySettings.anisotropicFiltering = settings.anisotropicFiltering ? AnisotropicFiltering.Enable : AnisotropicFiltering.Disable;
        // Maps the two flags to ChangeScreenSize's indices: borderless gives 1, otherwise
        // fullscreen gives 0; e.g. borderless false and fullScreen false gives 2, windowed.
        screenSize.value = settings.borderlessWindow ? 1 : settings.fullScreen ? 0 : 2;
        // Goes through the setter so the stored enum reaches QualitySettings.antiAliasing; the
        // setter also saves.
        SetAntialiasing(GetAliasing());

        UpdateSfxActive();
        UpdateMusicActive();
        UpdateVoiceActive();

        musicToggle.isOn = settings.music;
        sfxToggle.isOn = settings.sfx;
        voiceToggle.isOn = settings.voices;

        // The volume setters apply the values to the buses but also save, so loading writes the
        // settings back several times; the sliders are set afterwards to show the same values.
        SetMusicVolume(settings.musicVolume);
        musicSlider.value = settings.musicVolume;
        SetVoiceVolume(settings.voiceVolume);
        voiceSlider.value = settings.voiceVolume;
        SetSfxVolume(settings.sfxVolume);
        sfxSlider.value = settings.sfxVolume;


    }
    private void SaveSettingsToDisk()
    {
        ES3.Save("settings", settings, saveSettings);
    }

    /// <summary>
    /// Each name is appended in order, so a dropdown index equals a position in
    /// QualitySettings.names only when the dropdown starts with no options; ChangeQualitySetting
    /// passes that index to SetQualityLevel.
    /// </summary>
    public void SetupQualitySettings()
    {
        List<Dropdown.OptionData> optionDatas = new List<Dropdown.OptionData>();
        foreach (var item in QualitySettings.names)
        {
            optionDatas.Add(new Dropdown.OptionData(item));
        }

        graphicsQuality.AddOptions(optionDatas);
        graphicsQuality.RefreshShownValue();
    }

    /// <summary>
    /// The saved resolution is selected (its change event applies it); with no match the dropdown
    /// keeps its previous index.
    /// </summary>
    private void SetupResolutions()
    {
        // Each Resolution's text becomes one option, so option i describes Screen.resolutions[i]
        // and ChangeResolution(int) can index the array directly.
        List<Dropdown.OptionData> optionDatas = new List<Dropdown.OptionData>();
        foreach (var item in Screen.resolutions)
        {
            optionDatas.Add(new Dropdown.OptionData(item.ToString()));
        }

        resolution.AddOptions(optionDatas);
        resolution.RefreshShownValue();
        for (int i = 0; i < resolution.options.Count; i++)
        {
            // Only width and height are compared, so when a size is listed at several refresh
            // rates, e.g. 1920x1080 at 60 Hz and 144 Hz, the first listed entry is selected.
            if (Screen.resolutions[i].width == settings.resolutionX && Screen.resolutions[i].height == settings.resolutionY)
            {
                resolution.value = i;
                break;
            }
        }
        resolution.RefreshShownValue();
    }

    /// <summary>
    /// index is a position in QualitySettings.names; it is stored so that Awake can restore it.
    /// </summary>
    public void ChangeQualitySetting(int index)
    {
        QualitySettings.SetQualityLevel(index);
        settings.quality = index;
        SaveSettingsToDisk();
    }

    /// <summary>
    /// The exclusive and borderless-window modes count as fullscreen; the windowed mode stores
    /// false, and an index outside 0 to 2 still sets fullscreen true.
    /// </summary>
    public void ChangeScreenSize(int index)
    {
        bool fullscreen = true;
        switch (index)
        {
            case 0: Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen; fullscreen = true;
                break;
            case 1: Screen.fullScreenMode = FullScreenMode.FullScreenWindow; fullscreen = true;
                break;
            case 2: Screen.fullScreenMode = FullScreenMode.Windowed; fullscreen = false;
                break;
        }
        Screen.fullScreen = fullscreen;
        settings.fullScreen = fullscreen;
        // Only index 1 marks borderless, which LoadSettings maps back to dropdown index 1.
        settings.borderlessWindow = index == 1;
        SaveSettingsToDisk();
    }



    /// <summary>
    /// id is a dropdown index into Screen.resolutions, as built in SetupResolutions; the window
    /// mode comes from settings.fullScreen, so a screen size chosen earlier is kept.
    /// </summary>
    public void ChangeResolution(int id)
    {
        Screen.SetResolution(Screen.resolutions[id].width, Screen.resolutions[id].height, settings.fullScreen);
        settings.resolutionX = Screen.resolutions[id].width;
        settings.resolutionY = Screen.resolutions[id].height;
        SaveSettingsToDisk();
    }

    /// <summary>
    /// Applies a size without saving it or checking it against Screen.resolutions.
    /// </summary>
    public void ChangeResolution(int x, int y)
    {
        Screen.SetResolution(x, y, settings.fullScreen);
    }

    /// <summary>
    /// Maps the dropdown index to an MSAA sample count: 0 is off, 1 is 2x, 2 is 4x and 3 is 8x,
    /// keeping the bool and enum in step. Any other index changes nothing but still saves.
    /// </summary>
    public void SetAntialiasing(int option)
    {
        switch (option)
        {
            case 0:
                settings.antiAliasing = false;
                settings.antiAlias = Settings.AntiAlias.OFF;
                QualitySettings.antiAliasing = 0;
                break;
            case 1:
                settings.antiAliasing = true;
                settings.antiAlias = Settings.AntiAlias.TWOX;
                QualitySettings.antiAliasing = 2;
                break;
            case 2:
                settings.antiAliasing = true;
                settings.antiAlias = Settings.AntiAlias.FOURX;
                QualitySettings.antiAliasing = 4;
                break;
            case 3:
                settings.antiAliasing = true;
                settings.antiAlias = Settings.AntiAlias.EIGHTX;
                QualitySettings.antiAliasing = 8;
                break;
        }
        SaveSettingsToDisk();
    }
    /// <summary>
    /// option is both the enum value and masterTextureLimit, which drops that many mip levels: 0 is
    /// full, 1 half, 2 quarter and 3 eighth resolution.
    /// </summary>
    public void SetTextureQuality(int option)
    {
        settings.textureQuality = (Settings.TextureQuality)option;
        QualitySettings.masterTextureLimit = option;
        SaveSettingsToDisk();
    }
    /// <summary>
    /// This overload sets anisotropic filtering on or off from the flag and saves.
    /// </summary>
    public void SetTextureQuality(bool option)
    {
        if (option == false)
        {
            settings.anisotropicFiltering = false;
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
        }
        else if (option)
        {
            settings.anisotropicFiltering = true;
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        }
        SaveSettingsToDisk();
    }

    /// <summary>
    /// Toggles the stored vsync by switching on the negated flag: a stored true lands in case false
    /// and becomes vSyncCount 0, and a stored false becomes 1.
    /// </summary>
    private void SetVerticalSync()
    {
        switch (!settings.vSync)
        {
            case false:
                settings.vSync = false;
                QualitySettings.vSyncCount = 0;
                print("vsync off");

                break;
            case true:
                settings.vSync = true;
                QualitySettings.vSyncCount = 1;
                print("vsync on");
                break;
        }
        SaveSettingsToDisk();
    }

    /// <summary>
    /// Uses the same toggle pattern as SetVerticalSync, for anisotropic filtering.
    /// </summary>
    private void SetAnisotropicFiltering()
    {
        switch (!settings.anisotropicFiltering)
        {
            case false:
                settings.anisotropicFiltering = false;
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;

                break;
            case true:
                settings.anisotropicFiltering = true;
                QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
                break;
        }
        SaveSettingsToDisk();
    }

    /// <summary>
    /// The stored int equals the dropdown index and the ShadowQuality value; an index outside 0 to
    /// 2 leaves shadows unchanged but still saves.
    /// </summary>
    public void SetShadows(int option)
    {
        switch (option)
        {
            case 0:
                settings.shadows = (int)ShadowQuality.Disable;
                QualitySettings.shadows = ShadowQuality.Disable;
                break;
            case 1:
                settings.shadows = (int)ShadowQuality.HardOnly;
                QualitySettings.shadows = ShadowQuality.HardOnly;
                break;
            case 2:
                settings.shadows = (int)ShadowQuality.All;
                QualitySettings.shadows = ShadowQuality.All;
                break;
        }
        SaveSettingsToDisk();
    }

    /// <summary>
    /// Reverses SetAntialiasing's mapping to give the dropdown index for the stored enum; a value
    /// outside the four defined ones, e.g. read from a file, gives 2, which is 4x.
    /// </summary>
    private int GetAliasing()
    {
        switch (settings.antiAlias)
        {
            case Settings.AntiAlias.OFF:
                return 0;
            case Settings.AntiAlias.TWOX:
                return 1;
            case Settings.AntiAlias.FOURX:
                return 2;
            case Settings.AntiAlias.EIGHTX:
                return 3;
            default:
                return 2;
        }
    }

    public void CloseMenu()
    {
        IngameHUD.instance.CloseMenu();
    }

}
