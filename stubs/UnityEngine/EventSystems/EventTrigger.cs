// Stand-in for Unity's EventTrigger: inspector-style pointer event wiring (enter, exit, click) to UnityEvents.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only three of Unity's trigger types exist, at Unity's numbers, while Unity also handles
    /// down, up, drag, scroll and more.
    /// </summary>
    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerClick = 4 }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry e in triggers.ToArray())
                if (e.eventID == id) e.callback.Invoke(data);
        }

        public void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }
}
