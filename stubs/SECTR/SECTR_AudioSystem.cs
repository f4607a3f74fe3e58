// Stand-in for SECTR Audio's SECTR_AudioSystem: holds the master bus; PlayMusic prints "[music] <cue name> <volume>" on the cue's bus.
public class SECTR_AudioSystem : UnityEngine.MonoBehaviour
{
    public SECTR_AudioBus MasterBus;

    public static void PlayMusic(SECTR_AudioCue cue)
    {
        if (cue != null) cue.Play("[music]");
    }
}
