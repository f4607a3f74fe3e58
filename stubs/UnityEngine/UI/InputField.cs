// Stand-in for Unity UI's InputField: text, focus (Select), typed text from the `type` command, Return ends the edit (onEndEdit).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        internal static InputField focused;

        public SubmitEvent onEndEdit = new SubmitEvent();
        private string m_Text = "";

        public string text
        {
            get => m_Text;
            set
            {
                string v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
            }
        }

        public bool isFocused => focused == this && isActiveAndEnabled;

        public override void Select()
        {
            base.Select();
            focused = this;
        }
        internal void DeactivateInputField()
        {
            if (focused == this) focused = null;
            if (EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
        }

        internal void EndEdit()
        {
            DeactivateInputField();
            onEndEdit.Invoke(m_Text);
        }

        // After the frame's Updates, the focused field handles Return (end edit) and Escape (leave).
        internal static void AfterUpdate()
        {
            if (Object.IsNull(focused)) { focused = null; return; }
            if (!focused.isActiveAndEnabled) { focused = null; return; }
            InputField f = focused;
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) f.EndEdit();
            else if (Input.GetKeyDown(KeyCode.Escape)) f.DeactivateInputField();
        }
    }
}
