// Stand-in for SECTR Audio's SECTR_AudioCue: a sound asset known by its name.
public class SECTR_AudioCue : UnityEngine.ScriptableObject
{
}
