// Stand-in for SECTR Audio's SECTR_AudioBus: a mixer bus asset holding its mute state, user volume and parent bus.
public class SECTR_AudioBus : UnityEngine.ScriptableObject
{
    public bool Muted;
    public float UserVolume = 1f;
    public SECTR_AudioBus Parent;

    /// <summary>0 when this bus or one above it is muted, else the product of the user volumes up the chain.</summary>
    internal float EffectiveVolume => Muted ? 0f : UserVolume * (Parent != null ? Parent.EffectiveVolume : 1f);
}
