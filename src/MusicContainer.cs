/*
 * An asset that maps a music cue type to one of three serialized audio cues through GetCue.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MusicContainer", menuName = "Resolve/Containers/Music Container")]
public class MusicContainer : ScriptableObject
{
    [SerializeField] private SECTR_AudioCue explore = default;
    [SerializeField] private SECTR_AudioCue battle = default;
    [SerializeField] private SECTR_AudioCue menu = default;

    public SECTR_AudioCue GetCue(MUSIC_CUE type)
    {
        switch (type)
        {
            case MUSIC_CUE.EXPLORE:
                return explore;
            case MUSIC_CUE.BATTLE:
                return battle;
            case MUSIC_CUE.MENU:
                return menu;
            // Any value not listed falls back to the explore cue, so callers never get the menu or
            // battle cue by accident.
            default:
                return explore;
        }
    }
}
