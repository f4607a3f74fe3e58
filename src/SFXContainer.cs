/*
 * An asset holding the single audio cue played for a ping.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SFXContainer", menuName = "Resolve/Containers/SFXContainer")]
public class SFXContainer : ScriptableObject
{
    public SECTR_AudioCue ping;
}
