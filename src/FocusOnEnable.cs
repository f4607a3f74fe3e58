/*
 * On each enable, makes this object the EventSystem's selected object, then invokes EventOnEnable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class FocusOnEnable : MonoBehaviour
{
    public UnityEvent EventOnEnable;
    private void OnEnable()
    {
        EventSystem.current.SetSelectedGameObject(gameObject);
        EventOnEnable.Invoke();
    }
}
