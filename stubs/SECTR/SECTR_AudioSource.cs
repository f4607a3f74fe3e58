// Stand-in for SECTR Audio's SECTR_AudioSource: plays its Cue on the cue's bus by printing "[audio] <cue name> <volume>".
public class SECTR_AudioSource : UnityEngine.MonoBehaviour
{
    public SECTR_AudioCue Cue;

    public void Play()
    {
        if (Cue != null) Cue.Play("[audio]");
    }
}
