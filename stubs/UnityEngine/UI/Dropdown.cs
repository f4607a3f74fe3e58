// Stand-in for Unity UI's Dropdown: options, the chosen index and its change event.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        private int m_Value;

        public int value
        {
            get => m_Value;
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == m_Value) return;
                m_Value = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public string shownText => m_Value >= 0 && m_Value < options.Count ? options[m_Value].text : "";

        public void AddOptions(List<OptionData> list) => options.AddRange(list);
        /// <summary>
        /// This stub does nothing here. Unity's Dropdown updates its caption to show the chosen
        /// option.
        /// </summary>
        public void RefreshShownValue() { }
    }
}
