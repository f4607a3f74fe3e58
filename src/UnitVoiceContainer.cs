/*
 * An asset holding one unit's voice lines as private serialized audio cues. GetCue is the only way
 * to reach them, and it maps each vocal cue type to its field.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitVoiceContainer", menuName = "Resolve/Containers/Unit Voice Container")]
public class UnitVoiceContainer : ScriptableObject
{
    [SerializeField] private SECTR_AudioCue selection = default;
    [SerializeField] private SECTR_AudioCue movement = default;
    [SerializeField] private SECTR_AudioCue jump = default;
    [SerializeField] private SECTR_AudioCue detection = default;
    [SerializeField] private SECTR_AudioCue gating = default;
    [SerializeField] private SECTR_AudioCue attacking = default;
    [SerializeField] private SECTR_AudioCue defend = default;
    [SerializeField] private SECTR_AudioCue aid = default;
    [SerializeField] private SECTR_AudioCue victory = default;
    [SerializeField] private SECTR_AudioCue hurt = default;
    [SerializeField] private SECTR_AudioCue lostResolve = default;
    [SerializeField] private SECTR_AudioCue thanks = default;
    [SerializeField] private SECTR_AudioCue ability01 = default;
    [SerializeField] private SECTR_AudioCue ability02 = default;

    /// <summary>
    /// Each enum value has exactly one matching field. Adding a new cue type needs both a field and
    /// a case here, or the new type falls through to the default.
    /// </summary>
    public SECTR_AudioCue GetCue(VOCAL_CUE type)
    {
        switch (type)
        {
            case VOCAL_CUE.SELECT:
                return selection;
            case VOCAL_CUE.MOVE:
                return movement;
            case VOCAL_CUE.JUMP:
                return jump;
            case VOCAL_CUE.DETECT:
                return detection;
            case VOCAL_CUE.GATING:
                return gating;
            case VOCAL_CUE.ATTACK:
                return attacking;
            case VOCAL_CUE.DEFEND:
                return defend;
            case VOCAL_CUE.AID:
                return aid;
            case VOCAL_CUE.VICTORY:
                return victory;
            case VOCAL_CUE.HURT:
                return hurt;
            // The DOWN cue plays the line stored in lostResolve.
            case VOCAL_CUE.DOWN:
                return lostResolve;
            case VOCAL_CUE.THANKS:
                return thanks;
            case VOCAL_CUE.ABILITY_01:
                return ability01;
            case VOCAL_CUE.ABILITY_02:
                return ability02;
            // An unlisted type falls back to the selection line.
            default:
                return selection;
        }
    }
}
