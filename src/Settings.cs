/*
 * Holds display, quality and audio preferences that SettingsMenu loads and saves as one object;
 * the field defaults are used when nothing is saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings
{
    public enum TextureQuality { FULL, HALF, QUARTER, EIGTH }
    public enum AntiAlias { OFF, TWOX, FOURX, EIGHTX }

    public bool borderlessWindow = false;

    /// <summary>
    /// The enum value doubles as QualitySettings.masterTextureLimit, so 0 is full resolution.
    /// </summary>
    public TextureQuality textureQuality = 0;
    public AntiAlias antiAlias = AntiAlias.EIGHTX;

    public int quality = 2;
    public int resolutionX = 1920;
    public int resolutionY = 1080;
    public bool fullScreen = true;
    public bool vSync = true;
    /// <summary>
    /// Holds a ShadowQuality value: 0 Disable, 1 HardOnly, 2 All.
    /// </summary>
    public int shadows = 2; // all
    public bool antiAliasing = true;
    public bool anisotropicFiltering = true;

    public bool music = true;
    public bool sfx = true;
    public bool voices = true;

    public float musicVolume = .8f;
    public float sfxVolume = .8f;
    public float voiceVolume = 1f;
}
