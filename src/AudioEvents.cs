using UnityEngine;

public class AudioEvents : MonoBehaviour
{

    private SECTR_AudioSource footsteps;
    // Start is called before the first frame update
    void Start()
    {
        // Uses the parent unit's footstep source; it must exist when Start runs.
        footsteps = GetComponentInParent<Unit>().footstepSounds;
    }

    public void Footstep() {
        footsteps.Play();
    }
}
