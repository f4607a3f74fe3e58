// Stand-in for SECTR Audio's SECTR_AudioSource: plays its Cue by printing "[audio] <cue name>".
public class SECTR_AudioSource : UnityEngine.MonoBehaviour
{
    public SECTR_AudioCue Cue;

    public void Play()
    {
        if (Cue != null) UnityEngine.Debug.Log("[audio] " + Cue.name);
    }
}
