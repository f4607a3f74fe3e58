// Stand-in for SECTR Audio's SECTR_AudioCue: a sound asset known by its name, played on its bus.
public class SECTR_AudioCue : UnityEngine.ScriptableObject
{
    public SECTR_AudioBus Bus;

    /// <summary>Prints "<c>kind</c> <c>name</c> <c>volume</c>"; nothing when its bus chain is muted or at 0.</summary>
    internal void Play(string kind)
    {
        float volume = Bus != null ? Bus.EffectiveVolume : 1f;
        if (volume > 0f) UnityEngine.Debug.Log(kind + " " + name + " " + volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
    }
}
