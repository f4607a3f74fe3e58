/*
 * Asset for one dialogue line with speaker type, voice cue, text, display seconds and an
 * overridable CustomCode hook.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Dialogue", menuName = "Resolve/Dialogue")]
public class Dialogue : ScriptableObject
{
    public UNIT_TYPE type;
    public SECTR_AudioCue vocal;
    [TextArea]
    public string text;
    public float secondsDuration;

    public virtual void CustomCode()
    {

    }
}
