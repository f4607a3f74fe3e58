/*
 * Plays the hover sound when the pointer enters this UI element, and plays the click sound only if
 * the element's Selectable is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonHandler : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler {
    public void OnPointerClick(PointerEventData eventData) {
        if (GetComponent<Selectable>().IsInteractable()) {
            AudioManager.instance.PlayButtonClick();
        }
        
    }

    public void OnPointerEnter(PointerEventData eventData) {
        AudioManager.instance.PlayButtonHover();
    }
}
