/*
 * Editor-created asset that groups three weapon audio cues: charge, fire and hit.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CombatAudioContainer", menuName = "Resolve/Containers/Combat Audio Container")]
public class CombatAudioContainer : ScriptableObject
{
    public SECTR_AudioCue weaponCharge;
    public SECTR_AudioCue weaponFire;
    public SECTR_AudioCue weaponHit;
}
