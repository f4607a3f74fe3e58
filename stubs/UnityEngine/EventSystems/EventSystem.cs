// Stand-in for Unity's EventSystems: UIBehaviour, EventSystem (current, selection), pointer event data and handler interfaces.
using System;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }
        internal EventSystem currentInputModule;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public InputButton button;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem current_;
        [NonSerialized] private GameObject selected;

        internal static void ResetState() => current_ = null;

        public static EventSystem current
        {
            // When no live EventSystem exists, this stub creates one on a new GameObject, unlike
            // Unity, where current is just null.
            get
            {
                if (Object.IsNull(current_))
                {
                    Engine.assetDepth++;
                    try { current_ = new GameObject("EventSystem").AddComponent<EventSystem>(); }
                    finally { Engine.assetDepth--; }
                }
                return current_;
            }
        }

        void OnEnable()
        {
            if (Object.IsNull(current_) || current_.gameObject.isAsset) current_ = this;
        }

        public GameObject currentSelectedGameObject => Object.IsNull(selected) ? null : selected;

        /// <summary>
        /// Only InputField focus follows the selection here, while Unity also sends deselect and
        /// select events to the old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (this.selected == selected) return;
            UI.InputField old = Object.IsNull(this.selected) ? null : this.selected.GetComponent<UI.InputField>();
            this.selected = selected;
            if (old != null && UI.InputField.focused == old) UI.InputField.focused = null;
            UI.InputField field = Object.IsNull(selected) ? null : selected.GetComponent<UI.InputField>();
            if (field != null) UI.InputField.focused = field;
        }
    }
}
