using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On/off switch of the settings menu; a click flips it and raises the event of its kind.
/// </summary>
public class ToggleController : MonoBehaviour, IPointerClickHandler
{
    public enum TOGGLE_TYPE
    {
        VSYNC,
        ANISOFILTER,
        MUSIC,
        SFX,
        VOICE
    }

    public static event Action VSyncOn;
    public static event Action AnisoFilterTrigger;
    public static event Action MusicTrigger;
    public static event Action SFXTrigger;
    public static event Action VoiceTrigger;

    [SerializeField]
    private TOGGLE_TYPE type = TOGGLE_TYPE.VSYNC;
    [SerializeField]
    private bool on = false;
    /// <summary>
    /// Shown while the switch is on.
    /// </summary>
    [SerializeField]
    private GameObject onGraphic = null;

    /// <summary>
    /// Setting it only shows the state; it raises no event.
    /// </summary>
    public bool isOn
    {
        get { return on; }
        set
        {
            on = value;
            if (onGraphic != null)
            {
                onGraphic.SetActive(on);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        isOn = !isOn;

        switch (type)
        {
            case TOGGLE_TYPE.VSYNC:
                VSyncOn?.Invoke();
                break;
            case TOGGLE_TYPE.ANISOFILTER:
                AnisoFilterTrigger?.Invoke();
                break;
            case TOGGLE_TYPE.MUSIC:
                MusicTrigger?.Invoke();
                break;
            case TOGGLE_TYPE.SFX:
                SFXTrigger?.Invoke();
                break;
            case TOGGLE_TYPE.VOICE:
                VoiceTrigger?.Invoke();
                break;
        }
    }
}
