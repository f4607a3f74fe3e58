// Stand-in for SECTR Audio's SECTR_AudioBus: a mixer bus asset holding its mute state and user volume.
public class SECTR_AudioBus : UnityEngine.ScriptableObject
{
    public bool Muted;
    public float UserVolume = 1f;
}
