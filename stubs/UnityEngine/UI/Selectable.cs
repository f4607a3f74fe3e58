// Stand-in for Unity UI's Selectable, Button, Toggle and Slider: interactable controls with their events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public virtual bool IsInteractable() => interactable;
        public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool m_IsOn = true;

        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    /// <summary>
    /// This stub has a fixed range of 0 to 1. Unity's Slider clamps to its own minValue and
    /// maxValue instead.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        private float m_Value;

        float Clamp(float v) => Mathf.Clamp01(v);
        public float value
        {
            get => Clamp(m_Value);
            set { float v = Clamp(value); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
    }
}
