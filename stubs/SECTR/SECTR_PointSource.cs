// Stand-in for SECTR Audio's SECTR_PointSource: an audio source at a point (same as SECTR_AudioSource here).
public class SECTR_PointSource : SECTR_AudioSource
{
}
