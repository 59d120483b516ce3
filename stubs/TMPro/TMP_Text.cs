// Stand-in for TextMeshPro's text, input field and dropdown components (plug-in not available): values held, nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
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

    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        int m_Value;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        // The chosen option's index, kept within the options.
        public int value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1)); } }
    }
}
