// Stand-in for TextMeshPro's text, input field and dropdown components (plug-in not available): values held, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Strikethrough = 64 }

    public abstract class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
        public FontStyles fontStyle { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable, ISubmitHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        public string text { get; set; } = "";
        public SubmitEvent onSubmit = new SubmitEvent();
        // A submit (Enter) while the field is selected passes its text on.
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) onSubmit.Invoke(text); }
    }

    public class TMP_Dropdown : Selectable, ISubmitHandler
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        int m_Value, m_Shown = -1;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        // The chosen option's index, kept within the options; a change fires onValueChanged.
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }

        // Submit shows the list of options (not drawn) on the chosen one; up and down go through it and a second
        // submit chooses; leaving the dropdown hides it.
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (m_Shown < 0) m_Shown = m_Value;
            else { int chosen = m_Shown; m_Shown = -1; value = chosen; }
        }
        public override void OnMove(AxisEventData eventData)
        {
            if (m_Shown < 0) base.OnMove(eventData);
            else if (eventData.moveVector.y != 0)
                m_Shown = Mathf.Clamp(m_Shown - Math.Sign(eventData.moveVector.y), 0, Math.Max(0, options.Count - 1));
        }
        public override void OnDeselect(BaseEventData eventData) { m_Shown = -1; base.OnDeselect(eventData); }
        protected override void OnDisable() { m_Shown = -1; base.OnDisable(); }
    }
}
