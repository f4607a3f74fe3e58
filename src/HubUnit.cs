/*
 * Animates and voices a unit on a hub screen: Awake finds the child Animator and an audio source,
 * SelectUnit switches the aiming pose, and PlayVocal plays a voice line when a source exists.
 */
using UnityEngine;
using TMPro;

public class HubUnit : MonoBehaviour
{
    Animator animator;
    [SerializeField]
    SECTR_AudioSource vocalSource;
    [SerializeField]
    UNIT_TYPE type;

    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        if (animator)
        {
            // Each instance gets its own random 0 to 1 cycle offset, so identical units don't
            // animate in step.
            animator.SetFloat("cycleOffset", Random.Range(0.0f, 1.0f));
        }
        if (vocalSource == null)
        {
            vocalSource = GetComponent<SECTR_AudioSource>();
        }
    }

    public void SelectUnit(bool show)
    {
        animator.SetBool("isAiming", show);
        // Assault units turn 90 degrees on select and back on deselect, so select and deselect
        // calls must alternate or the turns add up.
        if (type == UNIT_TYPE.ASSAULT)
        {
            if (show)
            {
                transform.Rotate(new Vector3(0, 90, 0));
            }
            else
            {
                transform.Rotate(new Vector3(0, -90, 0));
            }
        }
        
    }

    public void PlayVocal()
    {
        if (vocalSource)
        {
            vocalSource.Play();
        }
    }

}
