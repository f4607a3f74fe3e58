/*
 * Base mission objective with a description and a fulfilled flag; SetCompleted sets the flag and
 * starts the linked level event. The base CheckObjective does nothing, so a plain Objective
 * completes only when SetCompleted is called.
 */
using UnityEngine;

public class Objective : MonoBehaviour
{
    [SerializeField, TextArea]
    private string description;

    [SerializeField]
    private LevelEvent eventToTriggerOnCompletion;

    public string Description { get { return description; } }

    private bool fulfilled;
    public bool Fulfilled { get { return fulfilled; } }


    public void SetCompleted()
    {
        fulfilled = true;
        if(eventToTriggerOnCompletion != null)
        {
            eventToTriggerOnCompletion.TriggerEvent();
        }
    }

    public virtual void CheckObjective() { }
}
