/*
 * An asset of public audio cues for UI hover, click, hero click, appear, disappear and error
 * sounds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UIAudioContainer", menuName = "Resolve/Containers/UI Audio Container")]
public class UIAudioContainer : ScriptableObject
{
    public SECTR_AudioCue buttonHover;
    public SECTR_AudioCue buttonClick;
    public SECTR_AudioCue heroClick;
    public SECTR_AudioCue appear;
    public SECTR_AudioCue disappear;
    public SECTR_AudioCue error;
}
